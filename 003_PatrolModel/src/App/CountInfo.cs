/*
 * Holds statistics as four parallel lists: the entries at index i of DutyCounts, PatrolledCounts
 * and MissedCounts belong to Names[i]. Every list starts out empty.
 */
using System.Collections.Generic;

namespace PatrolModel.App
{
    /// <summary>
    /// 统计信息：Names[i] 的应巡、已巡、漏巡次数（按巡检员或按路线）
    /// </summary>
    public class CountInfo
    {
        public List<string> Names { get; set; } = new List<string>();
        public List<int> DutyCounts { get; set; } = new List<int>();
        public List<int> PatrolledCounts { get; set; } = new List<int>();
        public List<int> MissedCounts { get; set; } = new List<int>();
    }
}
