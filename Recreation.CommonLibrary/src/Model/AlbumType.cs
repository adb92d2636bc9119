/*
 * Album type codes stored as fixed integers 0 to 8, plus a media type enum whose only member, 视频,
 * has the value 2.
 */
namespace Recreation.CommonLibrary.Model
{
    /// <summary>
    /// 相册类型
    /// </summary>
    public enum AlbumType
    {
        Ablum = 0,
        Custom = 1,
        Shared = 2,
        Screenshot = 3,
        ScreenRecord = 4,
        IsBirth = 5,
        BirtShared = 6,
        COMMON_ALBUM = 7,
        HODLER_ALBUM = 8,
    }

    /// <summary>
    /// 媒体类型
    /// </summary>
    public enum PhotoType
    {
        视频 = 2,
    }
}
