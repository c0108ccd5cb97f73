using System.Collections.Generic;
using DefaultNamespace.Survival.Islands.Data;

namespace DefaultNamespace.Survival.Islands
{
    /// <summary>
    /// Which enemy an island holds and how many, by the island's uid. Read from
    /// Data/EnemyOnIslands.json.
    /// </summary>
    public class EnemyOnIslands
    {
        public List<Row> Rows = new List<Row>();

        public class Row
        {
            public string Uid;
            public string EnemyUid;
            public int EnemyCount;
        }

        /// <summary>
        /// An island with no row of its own takes the last row.
        /// </summary>
        public Row Get(Index index) => Rows.Find(row => row.Uid == index.GetUid()) ?? Rows[Rows.Count - 1];
    }
}
