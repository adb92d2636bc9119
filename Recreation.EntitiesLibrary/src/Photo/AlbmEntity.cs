/*
 * Display models for photo views. A PhotoCollectionEntity groups SinglePhotoEntity items under a
 * date, address and author, and the travel, moment and person album models nest those collections
 * or photos in ObservableCollection properties. The collections raise change notices when items
 * are added or removed. None of these classes raise a notice when a property itself is reassigned,
 * so a bound view sees a replaced value only if it rebinds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Recreation.EntitiesLibrary.Photo
{
    /// <summary>
    /// 通用的照片展示实体
    /// </summary>
    public class PhotoCollectionEntity
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public ObservableCollection<string> Address { get; set; }
        /// <summary>
        /// 单个照片实体
        /// </summary>
        public ObservableCollection<SinglePhotoEntity> PhotoInfos { get; set; }
        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }
        /// <summary>
        /// 作者头像
        /// </summary>
        public string AuthorAvatar { get; set; }
    }

    /// <summary>
    /// One photo, used by the collection, moment and person album models through their PhotoInfos
    /// lists.
    /// </summary>
    public class SinglePhotoEntity
    {
        public int ID { get; set; }
        public string CreateTime { get; set; }
        public string Thumbnail { get; set; }
        public string PhotoPath { get; set; }
        public bool IsFavorite { get; set; }
        public float Score { get; set; }
        public string Author { get; set; }
    }
    /// <summary>
    /// Nests whole PhotoCollectionEntity groups, so each group keeps its own date, address and
    /// author beside CoverAuthor.
    /// </summary>
    public class TravelAlbumEntity
    {
        public ObservableCollection<string> CoverMaps { get; set; }
        public string CoverName { get; set; }
        public string CoverAuthor { get; set; }
        public ObservableCollection<PhotoCollectionEntity> PhotoCollections { get; set; }
    }
    public class MomentAlbumEntity
    {
        public string CreateDataTime { get; set; }

        public string MomentBackground { get; set; }
        public string MomentFont { get; set; }
        public ObservableCollection<SinglePhotoEntity> PhotoInfos { get; set; }
    }

    /// <summary>
    /// PhotoCount is stored apart from PhotoInfos, and nothing here keeps it equal to the
    /// collection's Count.
    /// </summary>
    public class PersonPhotoAlbumEntity
    {

        public string PhotoAlbumName { get; set; }
        public int PhotoCount { get; set; }
        public int PhotoSubject { get; set; }
        public string PhotoAlbumBackground { get; set; }
        public ObservableCollection<SinglePhotoEntity> PhotoInfos { get; set; }
    }

    public class SharedPhotoAlbumEntity
    {
        public string PhotoAlbumName { get; set; }
        public int PhotoCount { get; set; }
        public int PhotoSubject { get; set; }
        public Dictionary<int, string> Thumhnails { get; set; }
    }

    public class DiscoverAlbumEntity
    {
        public string TypeDescription { get; set; }
        public string PhotoAlbumName { get; set; }
    }
    public class DeletedAlbumEntity
    {
        public string CreateDataTime { get; set; }

        public string Background { get; set; }
        public string Moment { get; set; }

    }
}
