/*
 * Record of one incremental photo change: file id, row id, operation code and device id.
 */
using System.Collections.Generic;

namespace Recreation.CommonLibrary.Model
{
    public class HDCIncPhotoResponse
    {
        public long FileId { get; set; }
        public long RowId { get; set; }
        public long Operation { get; set; }
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// Pairs the list of change records with a payload whose type T the caller chooses.
    /// </summary>
    public class InclPhoto<T>
    {
        public List<HDCIncPhotoResponse> IncPhotos { get; set; }
        public T Photos { get; set; }
    }
}
