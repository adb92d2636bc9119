/*
 * Plain data holder that pairs a name with a long Rid.
 */
namespace Recreation.EntitiesLibrary.Files
{
	public class FileRecycleBinEntity
	{
		public string Name { get; set; }

		public long Rid { get; set; }
	}
}
