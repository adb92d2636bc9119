/*
 * Zips a directory tree into a new archive, or appends one entry to an existing archive. Compress
 * writes each folder's files first and then recurses into its subfolders. Each subfolder's
 * relative path, ending in "/", becomes the entry-name prefix. A file whose direct read throws is
 * read through a temporary ".bak" copy instead.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Recreation.CommonLibrary.SDK
{
    public class ZIPHelper
    {
        public static bool CompressDirectory(string path, string zipFile)
        {
            // Returns false without creating any archive.
            if (path == null || zipFile == null || !Directory.Exists(path))
            {
                return false;
            }

            FileStream fileStream = null;
            ZipArchive zipArchive = null;
            try
            {
                // FileMode.Create overwrites an existing file of the same name.
                fileStream = new FileStream(zipFile, FileMode.Create);
                // With leaveOpen set to true, disposing the archive leaves the stream open. The
                // finally block therefore disposes the archive, which writes the zip directory,
                // before it closes the stream.
                zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Create, true);
                Compress(zipArchive, path, "");
                fileStream.Flush();
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("compress directory exception");
                // The finally block still runs, and the partly written archive stays on disk.
                return false;
            }
            finally
            {
                zipArchive?.Dispose();
                fileStream?.Close();
            }

            return true;
        }

        private static void Compress(ZipArchive archive, string path, string parentEntry)
        {
            if (archive == null || path == null)
            {
                return;
            }

            //先压缩文件
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                // With parentEntry "logs/" and file a.txt, the entry is "logs/a.txt", while files
                // in the root folder get no prefix.
                string entry = parentEntry + Path.GetFileName(file);
                try
                {
                    var buffer = SafetyReadFile(file);
                    Stream stream = archive.CreateEntry(entry).Open();
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Flush();
                    stream.Close();
                }
                catch (Exception)
                {
                    // A failed file is skipped, and the remaining files and folders are still
                    // processed.
                    SystemLogHelper.WriteErrorInfo("compress file exception : " + entry);
                }
            }

            //在压缩目录
            foreach (string directory in Directory.GetDirectories(path))
            {
                Compress(archive, directory, parentEntry + Path.GetFileName(directory) + "/");
            }
        }

        private static byte[] SafetyReadFile(string path)
        {
            var data = new byte[0];
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                //被占用
                //拷贝文件
                string tempPath = path + ".bak";
                // File.Copy throws if the ".bak" file already exists. That exception reaches the
                // catch in Compress, and the file is skipped.
                File.Copy(path, tempPath);
                data = File.ReadAllBytes(tempPath);
                File.Delete(tempPath);
            }

            return data;
        }

        /// <summary>
        /// Opens the existing archive in Update mode. CreateEntry adds a new entry without
        /// replacing one that has the same name.
        /// </summary>
        public static bool CompressEntry(string zipFile, string entryName, byte[] entryBuffer)
        {
            if (zipFile == null || entryName == null || !File.Exists(zipFile))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(zipFile, FileMode.Open))
                {
                    ZipArchive zipArchive = new ZipArchive(fs, ZipArchiveMode.Update, true);
                    using (Stream stream = zipArchive.CreateEntry(entryName).Open())
                    {
                        // A null entryBuffer throws here, and the method returns false.
                        stream.Write(entryBuffer, 0, entryBuffer.Length);
                        stream.Flush();
                        stream.Close();
                    }

                    // Disposing the archive writes the update into fs, so it must come before fs
                    // is closed.
                    zipArchive.Dispose();
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("compress entry exception");
                return false;
            }

            return true;
        }
    }
}
