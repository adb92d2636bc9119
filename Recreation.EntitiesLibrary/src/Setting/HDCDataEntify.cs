/*
 * Plain holder for a start flag, device id, serial number and status text.
 */
namespace Recreation.EntitiesLibrary.Setting
{
    public class HDCDataEntify
    {
        public bool IsStart { get; set; }
        public string DevId { get; set; }
        public string DeviceSN { get; set; }
        public string Status { get; set; }
    }
}
