using System;

namespace DefaultNamespace.Survival.Islands.Data
{
    /// <summary>
    /// An island's number within its archipelago; archipelago 0 holds the tutorial island.
    /// </summary>
    [Serializable]
    public class Index
    {
        public int Arcipelago;
        public int Island;

        public Index(int arcipelago, int island)
        {
            Arcipelago = arcipelago;
            Island = island;
        }

        public string GetUid() => Arcipelago + "." + Island;

        public bool IsTutorial() => Arcipelago == 0;

        public static Index GetTutorial() => new Index(0, 0);
    }
}
