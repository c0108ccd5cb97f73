/*
 * Builds island managers from either fresh random data or saved models. A fresh island gets a
 * random type, then a travel distance from that type and a point on a ring around the origin in
 * its archipelago's sector. Containers, enemies and trash are then filled in from the environment
 * object lists. Every manager gets Zenject injection before CreateIsland, and all islands are
 * parented under one shared scene object.
 */
using System;
using System.Collections.Generic;
using DefaultNamespace.Survival.Islands.Data;
using Survival.Controllers;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;
using Index = DefaultNamespace.Survival.Islands.Data.Index;

namespace DefaultNamespace.Survival.Islands {
    public class IslandsFabric {
        /// <summary>
        /// Radius of the ring on the XZ plane where islands are placed.
        /// </summary>
        private const float RADIUS_EARTH = 400F;
        
        float _lastAngle = 0;
        Transform _parent;
        private readonly DiContainer _di;
        private readonly IslandsEnvironmentObjects _environmentObjects;
        private readonly EnemyOnIslands _enemyOnIslands;

        public IslandsFabric(DiContainer di, IslandsEnvironmentObjects environmentObjects, EnemyOnIslands enemyOnIslands)
        {
            _di = di;
            _environmentObjects = environmentObjects;
            _enemyOnIslands = enemyOnIslands;
        }

        /// <summary>
        /// Creates the "Islands" object lazily, and again if it was destroyed, since Unity's ==
        /// null is true for destroyed objects.
        /// </summary>
        Transform GetParent() {
            if (_parent == null) {
                _parent = new GameObject("Islands").transform;
            }
            return _parent;
        }

        public IslandManager CreateIsland(Index index, bool available) {
            var manager = new IslandManager();
            // Injection comes before CreateIsland so the manager has its dependencies when the
            // island is built.
            _di.Inject(manager);
            var randomType = GetRandomType();
            var islandModel = new IslandModel(randomType, index, GetRandomDistance(randomType), GetRandomPosition(index.Arcipelago));
            islandModel.Containers = CreateRandomContainers(randomType);
            islandModel.Enemies = CreateEnemies(index, randomType);
            islandModel.Trash = CreateTrash(_environmentObjects.GetAvailableTrash(), _environmentObjects.GetMaxTrashPlacesForIsland(randomType));
            islandModel.Available = available;
            manager.CreateIsland( islandModel, GetParent() );
            return manager;
        }

        private List<Enemy> CreateEnemies(Index index, IslandTypes type)
        {
            // The enemy count and kind come from the per-index setting in EnemyOnIslands. The
            // count is capped by the number of enemy places this island type has.
            var max = _environmentObjects.GetMaxEnemiesPlacesForIsland(type);
            var enemyOI = _enemyOnIslands.Get(index);
            var enemy = _environmentObjects.GetAvailableEnemies().Find(e => e.Uid == enemyOI.EnemyUid);
            var enemies = new List<Enemy>();
            var amount = enemyOI.EnemyCount;
            if (amount > max)
            {
                Debug.LogErrorFormat("Врагов больше чем мест для них !!! Для острова '{0}', и индекса = {1}\n Врагов - {2}, мест - {3}", type.ToString(), index.GetUid(), amount, max);
                // Example: 5 enemies configured and 3 places gives an error log and 3 enemies.
                amount = max;       
            }
            for (int i = 0; i < amount; i++)
            {
                // The list repeats the same Enemy reference once per place.
                enemies.Add(enemy);
            }
            Debug.LogFormat("[IslandFabric] Create {0} enemies\n for island {1}", enemies.Count, index.GetUid());
            return enemies;
        }

        /// <summary>
        /// Picks a random number of containers, with repeats allowed, from the containers available
        /// for the type. Any exception is caught and logged, so the caller always gets a list,
        /// possibly partial or empty.
        /// </summary>
        public List<DropContainersForIsland> CreateRandomContainers(IslandTypes type)
        {
            var availableDropContainers = _environmentObjects.GetAvailableDropContainers(type);
            var maxDropPlacesForIsland = _environmentObjects.GetMaxDropPlacesForIsland(type);
            var str = "Can't CreateRandomContainers(..) ";
            var list = new List<DropContainersForIsland>();
            try
            {
                if (availableDropContainers == null)
                {
                    throw new Exception(str + "availableDropContainers == null");
                }
                // Random.Range with ints excludes the upper bound, hence the +1. Example: max 4
                // gives 2, 3 or 4 containers, and a max below 2 gives exactly 1.
                var count = maxDropPlacesForIsland < 2 ? 1 : Random.Range(2, maxDropPlacesForIsland + 1);
                Debug.Log($"create drop containers, amount={count}");
                 var countSC = 0;
                for (var i = 0; i < count; i++)
                {
                    var index = Random.Range(0, availableDropContainers.Count);
                    // Counts how many StorageClose containers were picked.
                    if (availableDropContainers[index].Type == DropContainerManager.Container.ContainerType.StorageClose)
                    {
                        countSC++;
                    }
                    
                    // After the third StorageClose pick, this and every later iteration rolls the
                    // index once more without looking at the type.
                    if (countSC > 2)
                    {
                        index = Random.Range(0, availableDropContainers.Count);
                    }
                    var drops = new DropContainersForIsland();
                    drops.Container = availableDropContainers[index];
                    if (drops.Container == null)
                    {
                        // Filling the list stops here, and the containers added so far are still
                        // returned.
                        throw new Exception(str + "null container randomThing = " + index);
                    }
                  

                    list.Add(drops);
                }
                if (list.Count == 0)
                {
                    throw new Exception(str + "drops.Count == 0");
                }
            }
            catch (Exception ex)
            {  
                // Logs context for the error and swallows it. The caller receives the list as it
                // stood when the exception was thrown.
                if (availableDropContainers == null)
                {
                    Debug.LogError("[IslandsFabric] availableCont == null");
                }
                else
                {
                    Debug.LogErrorFormat("[IslandsFabric] availableCont.={0} max={1}\n{2}" , availableDropContainers.Count , maxDropPlacesForIsland , ex);
                }
            }
            return list;
        }

        IslandTypes GetRandomType() {
            //Получаем случайный тип из всех существующих
            var randomTypeId = Random.Range(0, Enum.GetNames(typeof(IslandTypes)).Length);
            return ((IslandTypes)randomTypeId);
        }
        
        /// <summary>
        /// Gives a travel distance in a per-type range whose upper bound is excluded. For example,
        /// Sandbank gives 1000 to 1149, and types without a case use 1000 to 1199.
        /// </summary>
        int GetRandomDistance (IslandTypes type) {
            switch(type) {
                case IslandTypes.Sandbank:
                    return Random.Range(1000, 1150);
                case IslandTypes.Sandbank2: 
                    return Random.Range(950, 1250);
                case IslandTypes.Sandbank3:                    
                    return Random.Range(950, 1250);
                case IslandTypes.Sandbank4: 
                    return Random.Range(850, 1200);
                case IslandTypes.Sandbank5:                   
                    return Random.Range(800, 1300);
                case IslandTypes.Sandbank6: 
                    return Random.Range(1000, 1100);
                case IslandTypes.Sandbank7:                 
                    return Random.Range(800, 1100);
                case IslandTypes.Sandbank8: 
                    return Random.Range(1000, 1150);
                case IslandTypes.Sandbank9:                    
                    return Random.Range(800, 1250);
                case IslandTypes.Sandbank10: 
                    return Random.Range(1200, 1250);
                case IslandTypes.Container2: 
                    return Random.Range(800, 950);
                case IslandTypes.Container3: 
                    return Random.Range(900, 1050);
                default: 
                    return Random.Range(1000, 1200);
            }
        }

        /// <summary>
        /// Получает позицию на окружности земли и в секторе общей окружности.
        /// Архипелаг: 2 - 0-120, остальные - 120-360
        /// </summary>
        Vector3 GetRandomPosition (int archipelago) {
            var direction = new Vector3();
            // Any archipelago other than 2, including the tutorial's 0, uses the 120 to 360
            // sector.
            var sectorL = 120;
            var sectorR = 360;
            if (archipelago == 2)
            {
                sectorL = 0;
                sectorR = 120;
            }
            
            // https://www.mathsisfun.com/polar-cartesian-coordinates.html
            for (int i = 0; i < 200; i++)
            {
                //Получаем случайный угол в градусах внутри сектора архипелага
                float randomAngle = Random.Range(sectorL, sectorR);
                // Converts whole degrees, upper bound excluded, to a point on the ring at height
                // 0. Example: 180 degrees gives (-400, 0, 0).
                direction = new Vector3(RADIUS_EARTH * Mathf.Cos(randomAngle * Mathf.Deg2Rad), 0, RADIUS_EARTH * Mathf.Sin(randomAngle * Mathf.Deg2Rad));
                var islands = Physics.OverlapSphere(direction, 60);
                // Accepts the spot when at most two colliders lie within 60 units, so islands keep
                // some spacing.
                if (islands.Length <= 2)
                {
                    return direction;
                }
            }
            // Thrown after 200 rejected angles.
            throw new Exception("Cant't GetRandomPosition() for island.");
        }
        
        /// <summary>
        /// Rebuilds an island from a saved model without any random generation.
        /// </summary>
        public IslandManager CreateFromModel(IslandModel model) {
            var manager = new IslandManager();
            _di.Inject(manager);
            manager.CreateIsland(model, GetParent());

            return manager;
        }
        
        public IslandManager CreateTutorialIsland () {
            var manager = new IslandManager();
            _di.Inject(manager);
            var randomType = IslandTypes.Sandbank2;
            // Tutorial island: fixed type, tutorial index, distance 900, and a position in the 120
            // to 360 sector.
            var islandModel = new IslandModel(randomType, Index.GetTutorial(), 900, GetRandomPosition(0));
            islandModel.Containers = CreateTutorialContainers(randomType);
            islandModel.Enemies = CreateTutorialEnemyForIsland(_environmentObjects.GetAvailableEnemies());
            islandModel.Trash = CreateTrash(_environmentObjects.GetAvailableTrash(), _environmentObjects.GetMaxTrashPlacesForIsland(randomType));
            islandModel.Available = true; 
            manager.CreateIsland(islandModel, GetParent() );
            return manager;
        }

        /// <summary>
        /// Builds a weighted pool in which each trash uid appears Probability times. Example: A
        /// with 3 and B with 1 gives [A, A, A, B], so A is picked 75% of the time.
        /// </summary>
        private List<TrashForIsland> CreateTrash(List<IslandsEnvironmentObjects.Trashes> trashes, int maxTrash)
        {
            var allIDs = new List<string>();
            foreach (var trashe in trashes)
            {
                for (int i = 0; i < trashe.Probability; i++)
                {
                    allIDs.Add(trashe.Uid);
                }
            }

            List<TrashForIsland> res = new List<TrashForIsland>();
            int trashCounter = 0;
            // Places run from 0 to maxTrash - 1, and each holds at most one trash item. At most
            // maxTrash * 3 attempts are made, so fewer items than places can result. Example:
            // maxTrash 4 allows up to 12 attempts.
            for (int i=0; trashCounter<maxTrash && i < maxTrash*3; i++)
            {
                int trashId = Random.Range(0, allIDs.Count);
                int randomPlace = Random.Range(0, maxTrash);
                // A place that is already taken is skipped, but the attempt still counts.
                if (res.FindIndex(x=>x.Place==randomPlace)==-1)
                {
                    var trash = new TrashForIsland(allIDs[trashId], randomPlace);
                    res.Add(trash);
                    trashCounter++;
                }
            }
            return res;
        }

        /// <summary>
        /// Uses the first three available containers in list order, so the list must hold at least
        /// three.
        /// </summary>
        public List<DropContainersForIsland> CreateTutorialContainers(IslandTypes type)
        {
            var availableDropContainers = _environmentObjects.GetAvailableDropContainers(type);
            var drops = new List<DropContainersForIsland>();
            var countContainers = 3;
            for (int i = 0; i < countContainers; i++)
            {
                var d = new DropContainersForIsland();
                d.Container = availableDropContainers[i];
                drops.Add(d);
            }
            return drops;
        }
        
        List<Enemy> CreateTutorialEnemyForIsland(List<Enemy> availableEnemies)
        {
            var enemies = new List<Enemy>();
            // Always takes the second available enemy, so the list needs at least two entries.
            var enemy = availableEnemies[1];
            enemies.Add(enemy);
            return enemies;
        }


    }
}
