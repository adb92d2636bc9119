/*
 * Equality by identity for the lists that are refreshed page by page: a recycle-bin entry by its
 * rid, a sync task by its id and a menu by its id.
 */
using MemoSpace.Model;
using Recreation.EntitiesLibrary.App.dto;
using Recreation.EntitiesLibrary.Transmit;
using System.Collections.Generic;

namespace MemoSpace.Comparers
{
    public class RecycleBinModelComparer : IEqualityComparer<RecycleBinModel>
    {
        public bool Equals(RecycleBinModel x, RecycleBinModel y)
        {
            return x?.Rid == y?.Rid;
        }

        public int GetHashCode(RecycleBinModel obj)
        {
            return obj.Rid.GetHashCode();
        }
    }

    public class TranSynEntifyComparer : IEqualityComparer<TranSynEntify>
    {
        public bool Equals(TranSynEntify x, TranSynEntify y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(TranSynEntify obj)
        {
            return obj.Id.GetHashCode();
        }
    }

    public class TreeModelComparer : IEqualityComparer<TreeModel>
    {
        public bool Equals(TreeModel x, TreeModel y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(TreeModel obj)
        {
            return (obj.Id ?? string.Empty).GetHashCode();
        }
    }
}
