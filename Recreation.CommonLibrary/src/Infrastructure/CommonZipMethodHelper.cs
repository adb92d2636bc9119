/*
 * Finds the first file in a folder tree whose extension occurs in a given extension string, which
 * defaults to ".ZIP".
 */
using System.IO;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class CommonZipMethodHelper
    {
        public static void ZipFile(string strFile, string strZip)
        {
        }

        public static string UnZipFile(string targetFile, string fileDir)
        {
            return null;
        }

        /// <summary>
        /// Search is depth-first: a folder's own files are tested before any subfolder, and the
        /// first hit ends the whole search. The result is null if nothing matches, and a missing
        /// path makes Directory.GetDirectories throw.
        /// </summary>
        public static System.IO.FileInfo GetDirectorie(string path, string extName=".ZIP")
        {
            System.IO.FileInfo fileInfo = null;
            string[] directories = Directory.GetDirectories(path);//获取所有文件夹

            DirectoryInfo folder = new DirectoryInfo(path);
            FileInfo[] files = folder.GetFiles();

            if (files.Length == 0&directories.Length==0)
            {
                return fileInfo;
            }
            else
            {
                foreach (FileInfo file in files)
                {
                    // This is a case-insensitive substring test, so extension ".zip" matches
                    // extName ".ZIP". Files with no extension are skipped.
                    if (file.Extension.Length > 0 && extName.ToLower().IndexOf(file.Extension.ToLower()) >= 0)
                    {
                        return file;
                    }
                }

                foreach (string dir in directories)
                {
                    FileInfo found = GetDirectorie(dir, extName);//递归子文件夹
                    if (found != null)
                    {
                        return found;
                    }
                }

                return fileInfo;
            }

            
        }

    }
}
