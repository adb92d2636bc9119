/*
 * Two plain data holders: FileDetail pairs a version string with a FileDetailResponseData that
 * carries a name, size, Mtime, and folder and file counts.
 */
namespace Recreation.EntitiesLibrary.Files
{
	public class FileDetail
	{
		public string Version { get; set; }

		/// <summary>
		/// File or Folder Detail
		/// </summary>
		public FileDetailResponseData Data { get; set; }
	}

	public class FileDetailResponseData
	{
		public string Name { get; set; }

		public long Size { get; set; }

		public long Mtime { get; set; }

		public int DirCount { get; set; }

		public int fileCount { get; set; }
	}
}
