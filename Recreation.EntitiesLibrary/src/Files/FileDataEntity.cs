/*
 * Plain data holder that groups a collection of FilesEntity items with a parent path, an offset
 * and a more-results flag.
 */
using System.Collections.ObjectModel;

namespace Recreation.EntitiesLibrary.Files
{
	public class FileDataEntity
	{
		public bool HasMore { get; set; }

		public string ParentPath { get; set; }

		public long Offset { get; set; }

		/// <summary>
		/// ObservableCollection raises change events when items are added or removed, which lets
		/// bound views follow updates.
		/// </summary>
		public ObservableCollection<FilesEntity> Files { get; set; }
	}
}
