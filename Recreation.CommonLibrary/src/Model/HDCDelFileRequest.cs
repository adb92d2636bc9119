/*
 * Request to delete a user's files, with a response listing ids. FileExtend adds a Name to
 * PhotoFileInfo's fileId.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCDelFileRequest : BaseRequest
    {
        public string UserId { get; set; }

        /// <summary>
        /// Each member is written with "fileId" from PhotoFileInfo and with "Name" under its C#
        /// name.
        /// </summary>
        public List<FileExtend> Membs { get; set; }
    }

    public class HDCDelFileResponse : BaseResponse
    {
        public List<DelFile> Data { get; set; }
    }

    public class DelFile
    {
        public long Id { get; set; }
    }

    public class FileExtend : PhotoFileInfo
    {
        public string Name { get; set; }


    }
}
