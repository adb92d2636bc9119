/*
 * Paging query for sync tasks, serialized with Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Recreation.EntitiesLibrary.Transmit
{
    public class SyncTaskCondition
    {
        [JsonProperty("taskType")]
        public SyncTaskType TaskType { get; set; }
        [JsonProperty("sortType")]
        public SyncTaskSortType SortType { get; set; }
        [JsonProperty("beginIndex")]
        public int BeginIndex { get; set; }
        /// <summary>
        /// Serialized under the key count. With no StringEnumConverter applied, the two enums above
        /// are written as numbers.
        /// </summary>
        [JsonProperty("count")]
        public int PageSize { get; set; }
    }
}
