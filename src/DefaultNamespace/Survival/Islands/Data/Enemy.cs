/*
 * Serializable record naming an enemy by uid, for islands and config.
 */
using System;

namespace DefaultNamespace.Survival.Islands.Data
{
    [Serializable]
    public class Enemy
    {
        public string Uid;
    }
}
