using System;

namespace Survival.Controllers
{
    public class DropContainerManager
    {
        /// <summary>
        /// A container that can be dropped on an island.
        /// </summary>
        [Serializable]
        public class Container
        {
            public ContainerType Type;

            public enum ContainerType
            {
                StorageOpen,
                StorageClose
            }
        }
    }
}
