/*
 * Generic response holder with an integer version and code, a description, and a TasksEntity<T>
 * payload whose item type the caller chooses.
 */
namespace Recreation.EntitiesLibrary.Files
{
	public class FileOperationResponseEntity<T>
	{
		public int Version
		{
			get;
			set;
		}

		public int Code
		{
			get;
			set;
		}

		public string Desc
		{
			get;
			set;
		}

		public TasksEntity<T> Data
		{
			get;
			set;
		}
	}
}
