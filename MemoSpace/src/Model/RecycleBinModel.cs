using Recreation.EntitiesLibrary.Files;

namespace MemoSpace.Model
{
    /// <summary>
    /// 回收站列表中的一项(设备返回的条目)
    /// </summary>
    public class RecycleBinModel : RecycleFileEntity
    {
    }
}
