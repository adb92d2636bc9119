/*
 * Copies directory trees and single files, and sets attributes on everything below a path.
 * CopyFolder and CopyChildFolder call each other to walk the tree. CopyFolder sends each entry of
 * the source either to CopyChildFolder, which creates the matching subfolder and recurses, or to
 * CopyFile. CopyFile creates its target folder on demand through CreateDirectory, which turns any
 * failure into false, so a file whose folder cannot be created is skipped without an error.
 */
using System.IO;
using System.IO.Compression;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class FileUtils
    {
        /// <summary>
        ///     Copy a folder (including the folder itself)
        ///     <example>CopyFolder(@"c:\abc", @"f:\aa");</example>
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="targetFolder"></param>
        /// <param name="overwrite"></param>
        public static void CopyFolder(string sourceFolder, string targetFolder, bool overwrite = false)
        {
            if (string.IsNullOrEmpty(sourceFolder) || string.IsNullOrEmpty(targetFolder)) return;

            try
            {
                // The contents go to targetFolder\name, so c:\abc copied to f:\aa fills f:\aa\abc.
                // If sourceFolder ends with a separator, the name is empty and the contents land
                // directly in targetFolder.
                var folderName = Path.GetFileName(sourceFolder);
                var newTargetFolderPath = Path.Combine(targetFolder, folderName);
                var files = Directory.GetFileSystemEntries(sourceFolder);

                // An empty top-level source creates nothing, because the target folder is only
                // made when a file or child folder is copied into it.
                foreach (var file in files)
                    if (Directory.Exists(file))
                        CopyChildFolder(file, newTargetFolderPath, overwrite);
                    else
                        CopyFile(file, newTargetFolderPath, overwrite);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        ///     Create a directory if it does not exist; return true if the directory exists afterwards, else return false
        /// </summary>
        /// <param name="dirPath">directory</param>
        public static bool CreateDirectory(string dirPath)
        {
            var exists = false;

            if (string.IsNullOrEmpty(dirPath)) return exists;

            try
            {
                // Also returns true when the directory already existed.
                if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);

                exists = true;
            }
            catch
            {
                exists = false;
            }

            return exists;
        }

        /// <summary>
        ///     Copy a file
        ///     <example>CopyFile(@"c:\abc.txt", @"f:\dddd", true);</example>
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <param name="targetFolderPath"></param>
        /// <param name="overwrite"></param>
        public static void CopyFile(string sourceFilePath, string targetFolderPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourceFilePath) || string.IsNullOrEmpty(targetFolderPath)) return;

            var file = Path.GetFileName(sourceFilePath);
            var target = Path.Combine(targetFolderPath, file);
            // With overwrite false, File.Copy throws if the target file already exists.
            if (CreateDirectory(targetFolderPath)) File.Copy(sourceFilePath, target, overwrite);
        }

        /// <summary>
        ///     Set file atrributes
        /// </summary>
        /// <param name="path"></param>
        /// <param name="attributes"></param>
        public static void SetFileAttributes(string path, FileAttributes attributes)
        {
            if (string.IsNullOrEmpty(path)) return;

            if (File.Exists(path))
            {
                File.SetAttributes(path, attributes);
            }
            else
            {
                if (!Directory.Exists(path)) return;

                // For a directory, attributes are set on every file beneath it at any depth, while
                // the directories themselves are only recursed into. A failure on one item is
                // ignored and the loop continues.
                var items = Directory.GetFileSystemEntries(path);
                foreach (var item in items)
                    try
                    {
                        if (Directory.Exists(item))
                            SetFileAttributes(item, attributes);
                        else
                            File.SetAttributes(item, attributes);
                    }
                    catch
                    {
                    }
            }
        }

        private static void CopyChildFolder(string sourcePath, string targetFolderPath, bool overwrite)
        {
            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetFolderPath)) return;

            // Creating the child target first reproduces empty subfolders. CopyFolder receives the
            // parent target because it appends the folder name itself.
            if (CreateDirectory(Path.Combine(targetFolderPath, Path.GetFileName(sourcePath))))
                CopyFolder(sourcePath, targetFolderPath, overwrite);
        }
    }
}
