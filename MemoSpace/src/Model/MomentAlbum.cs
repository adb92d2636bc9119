/*
 * Holds one album's creation time, background, name, covers and photos as bindable properties;
 * each setter uses Prism's SetProperty, which notifies only when the value changes.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MemoSpace.Model
{
    public class MomentAlbum : BindableBase
    {
        private string createDataTime;
        public string CreateDataTime
        {
            get { return createDataTime; }
            set { SetProperty(ref createDataTime, value); }
        }

        private string momentBackground;
        public string MomentBackground
        {
            get { return momentBackground; }
            set { SetProperty(ref momentBackground, value); }
        }

        private string momentName;
        public string MomentName
        {
            get { return momentName; }
            set { SetProperty(ref momentName, value); }
        }

        private List<CoverInfo> covers;
        /// <summary>
        /// Changing items in this List raises no notification; only assigning a new list does.
        /// </summary>
        public List<CoverInfo> Covers
        {
            get { return covers; }
            set { SetProperty(ref covers, value); }
        }

        /// <summary>
        /// Unlike Covers, adding or removing items here notifies bound views by itself.
        /// </summary>
        private ObservableCollection<SinglePhotoInfo> photoInfos;
        public ObservableCollection<SinglePhotoInfo> PhotoInfos
        {
            get { return photoInfos; }
            set { SetProperty(ref photoInfos, value); }
        }
    }
}
