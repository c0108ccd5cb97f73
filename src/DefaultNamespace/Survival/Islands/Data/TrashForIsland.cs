using System;

namespace DefaultNamespace.Survival.Islands.Data
{
    /// <summary>
    /// A piece of trash and the island place it lies on.
    /// </summary>
    [Serializable]
    public class TrashForIsland
    {
        public string Uid;
        public int Place;

        public TrashForIsland(string uid, int place)
        {
            Uid = uid;
            Place = place;
        }
    }
}
