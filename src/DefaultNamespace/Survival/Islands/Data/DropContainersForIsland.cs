/*
 * Serializable holder for one drop container in an island's saved list.
 */
using System;
using Survival.Controllers;

namespace DefaultNamespace.Survival.Islands.Data
{
    [Serializable]
    public class DropContainersForIsland
    {
        public DropContainerManager.Container Container;
    }
}
