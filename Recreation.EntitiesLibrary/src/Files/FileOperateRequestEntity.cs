/*
 * Plain data holder that carries a path, a name and a category as strings.
 */
namespace Recreation.EntitiesLibrary.Files
{
	public class FileOperateRequestEntity
	{
		public string Path { get; set; }

		public string Name { get; set; }

		public string Category { get; set; }
	}
}
