/*
 * Plain holder for two status flags, the ProHwnd value as a long and an integer ViewType.
 */
namespace Recreation.EntitiesLibrary.Setting
{
    public class StatusConfigEntify
    {
        public bool IsInstallHmsCore { get; set; }
        public bool IsStart { get; set; }
        public long ProHwnd { get; set; }
        public int ViewType { get; set; }
    }
}
