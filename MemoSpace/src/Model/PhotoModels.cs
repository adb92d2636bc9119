/*
 * The gallery's display models: a photo, a personal album, a shared album, and a device's
 * storage share.
 */
using Recreation.CommonLibrary.Model;
using System.Collections.Generic;

namespace MemoSpace.Model
{
    /// <summary>
    /// A gallery photo as displayed. These are plain auto-properties with no change notification,
    /// so edits made after binding are not seen by the view.
    /// </summary>
    public class SinglePhotoInfo
    {
        public long ID { get; set; }

        public string PhotoPath { get; set; }

        public string LcdFilePath { get; set; }

        public string HdcFilePath { get; set; }

        public string Thumbnail { get; set; }

        public bool IsFavorite { get; set; }

        public long Duration { get; set; }

        public long MediaType { get; set; }

        /// <summary>
        /// CreateTime is kept as text here, while DateModified is a number.
        /// </summary>
        public string CreateTime { get; set; }

        public long Size { get; set; }

        public long DateModified { get; set; }

        public string OwnerName { get; set; }

        public int OwnerId { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// A personal album. It holds its attributes as the common library's AlbumAttrInfo, also
    /// without change notification.
    /// </summary>
    public class PersonPhotoAlbum
    {
        public long AlbumId { get; set; }

        public string AlbumName { get; set; }

        public long Num { get; set; }

        public int AlbumType { get; set; }

        public string PhotoAlbumBackground { get; set; }

        public AlbumAttrInfo AlbumAttr { get; set; }

        public long CreateTime { get; set; }

        public string OwnerName { get; set; }
    }

    /// <summary>
    /// A shared album. The Thumhnails and HdcFilePath lists stay null until set, so readers must
    /// check them before enumerating.
    /// </summary>
    public class SharedPhotoAlbum
    {
        public long AlbumId { get; set; }

        public string PhotoAlbumName { get; set; }

        public int PhotoCount { get; set; }

        public bool PhotoSubject { get; set; }

        public List<string> Thumhnails { get; set; }

        public List<string> HdcFilePath { get; set; }

        public AlbumAttrInfo Attr { get; set; }

        public string OwnerName { get; set; }
    }

    /// <summary>
    /// 设备的存储使用
    /// </summary>
    public class Device
    {
        /// <summary>
        /// A device's storage figures, held as doubles; nothing here checks that the personal and
        /// other sizes add up to the total.
        /// </summary>
        public bool IsUse { get; set; }

        public double Capacity_Total { get; set; }

        public double Capacity_PersonSize { get; set; }

        public double Capacity_OtherSize { get; set; }
    }
}
