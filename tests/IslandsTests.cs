/*
 * Tests island generation, saving and loading through the real installer: each test boots the
 * scene, often after ReturningPlayer, and resolves IslandsGenerator, IslandsFabric and signal
 * objects from the container. Saved reads the island list back from file, so the asserts check
 * what was persisted rather than what is in memory. Restart checks that a new boot rebuilds the
 * same state. Json serialises every manager's model so that two runs can be compared as one
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService;
using Acme.Cloud.DataService.Interfaces;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.Data;
using Newtonsoft.Json;
using Quests.Signals;
using Statistics;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Xunit;
using Index = DefaultNamespace.Survival.Islands.Data.Index;

namespace Game.Tests
{
    public class IslandsTests : GameTest
    {
        /// <summary>
        /// A new FileDataService is used, so this sees only what was saved, not the booted
        /// container's in-memory data.
        /// </summary>
        private static List<IslandModel> Saved() =>
            new FileDataService().GetObject<IslandsGenerator.IslandModels>(IslandsGenerator.ISLANDS_SAVE_KEY).Models;

        private static string Json(IEnumerable<IslandManager> managers) => JsonConvert.SerializeObject(managers.Select(m => m.GetModel()));

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so this counts only the shown objects with
        /// that name.
        /// </summary>
        private static int Active(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

        [Fact]
        public void ReturningPlayerGetsStartIslandsSavedAndTheSameIslandsOnRestart()
        {
            ReturningPlayer(tutorialDone: true);

            var islands = Boot().Resolve<IslandsGenerator>().IslandManagers;

            // A returning player who finished the tutorial gets four start islands, three in
            // archipelago 1 and one in archipelago 2, all open.
            Assert.Equal(new[] {1, 1, 1, 2}, islands.Select(m => m.GetModel().Index.Arcipelago));
            Assert.All(islands, m => Assert.True(m.GetModel().Available));
            Assert.Equal(4, Saved().Count);
            // Equal serialised models after Restart show that the islands were loaded from the
            // save and not generated again.
            Assert.Equal(Json(islands), Json(Restart().Resolve<IslandsGenerator>().IslandManagers));
        }

        [Fact]
        public void NewPlayerLoadsNothingAndPauseSavesTheIslands()
        {
            var container = Boot();
            var generator = container.Resolve<IslandsGenerator>();
            // A new player's boot loads no islands; the one created next is written only once
            // Pause(true) fires.
            Assert.Empty(generator.IslandManagers);

            generator.CreateIsland(1, true);
            container.Resolve<Pause>().Fire(true);

            Assert.Equal("1.1", Saved().Single().id);
        }

        [Fact]
        public void VoyageResumesWithTheDistanceLeftAndLandingEndsIt()
        {
            ReturningPlayer(tutorialDone: true);
            var container = Boot();
            var island = container.Resolve<IslandsGenerator>().IslandManagers[2].GetModel();
            // -1 means no voyage has been saved yet.
            Assert.Equal(-1, container.Resolve<IslandSwimSaver>().GetRemainingDistance());

            container.Resolve<IslandsGenerator>().IslandManagers[2].StartMovingToIsland();
            var data = container.Resolve<IDataService>();
            // Starting a voyage saves the island's full distance as the distance remaining.
            Assert.Equal(island.Distance, data.GetObject<IslandSwimSaver.SaveSwimEntry>("swim.to.island").DistanceRemaining);
            // Worked case: the voyage started 30 seconds ago with 500 left, and after Restart 200
            // remain, so 300 were covered. At 60 seconds the next check expects 0, not a negative
            // distance.
            data.SetObject("swim.to.island", new IslandSwimSaver.SaveSwimEntry(island.id, DateTime.Now.AddSeconds(-30).Ticks, 500));
            data.Save();

            var resumed = Restart().Resolve<IslandsGenerator>().IslandManagers;
            Assert.Equal(200, resumed.Single(m => m.GetModel().id == island.id).GetModel().Distance);

            data = new FileDataService();
            data.SetObject("swim.to.island", new IslandSwimSaver.SaveSwimEntry(island.id, DateTime.Now.AddSeconds(-60).Ticks, 500));
            data.Save();
            container = Restart();
            Assert.Equal(0, container.Resolve<IslandsGenerator>().IslandManagers.Single(m => m.GetModel().id == island.id).GetModel().Distance);

            // Starting an island's scene ends the voyage and removes its save entry.
            container.Resolve<IslandsGenerator>().IslandManagers[0].StartScene();
            Assert.False(container.Resolve<IDataService>().Has("swim.to.island"));
        }

        [Fact]
        public void MadeIslandsFollowTheirTypeSectorAndPlaces()
        {
            var container = Boot();
            var fabric = container.Resolve<IslandsFabric>();
            var environment = container.Resolve<IslandsEnvironmentObjects>();
            var enemyTable = container.Resolve<EnemyOnIslands>();

            for (var number = 1; number <= 12; number++)
            {
                // number % 2 + 1 gives archipelago 2 for odd numbers and 1 for even ones, so each
                // archipelago gets six islands.
                var archipelago = number % 2 + 1;
                var model = fabric.CreateIsland(new Index(archipelago, number), false).GetModel();
                var type = model.IslandType;
                // Atan2 gives degrees in -180..180, and adding 360 then taking % 360 folds that
                // into 0..360. For example, a position at (0, 0, -400) gives -90, which becomes
                // 270.
                var angle = (Math.Atan2(model.Position.z, model.Position.x) * 180 / Math.PI + 360) % 360;

                Assert.InRange(model.Distance, 800, 1299);
                // Islands sit on a circle of radius 400; archipelago 2 must fall within 0..120
                // degrees and archipelago 1 within 120..360, with a small tolerance at the shared
                // edge.
                Assert.Equal(400, model.Position.magnitude, 2);
                if (archipelago == 2) Assert.InRange(angle, 0, 120.01);
                else Assert.InRange(angle, 119.99, 360);
                var maxDrops = environment.GetMaxDropPlacesForIsland(type);
                // Worked cases: if maxDrops is 0 or 1, the range is exactly 1 container; if
                // maxDrops is 5, it is 2 to 5.
                Assert.InRange(model.Containers.Count, maxDrops < 2 ? 1 : 2, Math.Max(1, maxDrops));
                // The enemy count comes from the table for this index, capped by the places the
                // island type offers.
                Assert.Equal(Math.Min(enemyTable.Get(model.Index).EnemyCount, environment.GetMaxEnemiesPlacesForIsland(type)), model.Enemies.Count);
                Assert.All(model.Enemies, e => Assert.Equal(enemyTable.Get(model.Index).EnemyUid, e.Uid));
                // No two trash items may share a place.
                Assert.Equal(model.Trash.Count, model.Trash.Select(t => t.Place).Distinct().Count());
                Assert.False(model.Available);
            }

            var tutorial = fabric.CreateTutorialIsland().GetModel();
            // The tutorial island always has the same type, distance and id, unlike the random
            // islands above.
            Assert.Equal((IslandTypes.Sandbank2, 900f, "0.0"), (tutorial.IslandType, tutorial.Distance, tutorial.id));
            Assert.Equal(environment.GetAvailableDropContainers(IslandTypes.Sandbank2).Take(3), tutorial.Containers.Select(c => c.Container));
            Assert.Same(environment.GetAvailableEnemies()[1], tutorial.Enemies.Single());
        }

        [Fact]
        public void CrowdedSectorRefusesSpotsAndThrowsAfterTwoHundredTries()
        {
            var fabric = Boot().Resolve<IslandsFabric>();
            fabric.CreateIsland(new Index(2, 1), true);
            // A collider is placed every degree from 0 to 120 on the 400 circle, so every spot in
            // archipelago 2's sector is taken and CreateIsland can only give up by throwing.
            for (var degree = 0; degree <= 120; degree++)
            {
                var crowd = new GameObject("crowd");
                crowd.transform.position = new Vector3(400 * Mathf.Cos(degree * Mathf.Deg2Rad), 0, 400 * Mathf.Sin(degree * Mathf.Deg2Rad));
                crowd.AddComponent<Collider>();
            }

            Assert.Throws<Exception>(() => fabric.CreateIsland(new Index(2, 2), true));
        }

        [Fact]
        public void LockedIslandOpensWhenItsTimerEndsAndTimersOutliveARestart()
        {
            ReturningPlayer(tutorialDone: true);
            var container = Boot();
            var generator = container.Resolve<IslandsGenerator>();

            generator.CreateIsland(1, false);
            var locked = generator.IslandManagers.Last().GetModel();
            // A locked island has a positive TimerId until EndGameTimer fires with that id; that
            // opens it, resets the id to 0 and saves it.
            Assert.True(locked.TimerId > 0);
            Assert.False(locked.Available);

            container.Resolve<EndGameTimer>().Fire(locked.TimerId);
            Assert.True(locked.Available);
            Assert.Equal(0, locked.TimerId);
            Assert.True(Saved().Single(m => m.id == locked.id).Available);

            // A timer started in the old container is expected to reach the listener of a newly
            // woken container on its first Update, so pending timers outlive a rebuilt scene.
            var timer = container.Resolve<GameTimer>().Start(0);
            // Woken but not started, so the listener is attached before the Update that delivers
            // the ended timer.
            var (scene, restarted) = Wake();
            var ended = new List<int>();
            restarted.Resolve<EndGameTimer>().Listen(ended.Add);
            scene.SendMessage("Update");
            Assert.Equal(new[] {timer}, ended);
        }

        [Fact]
        public void TutorialQuestsMakeLandAndClearTheTutorialIslandThenMakeStartIslands()
        {
            var container = Boot();
            var generator = container.Resolve<IslandsGenerator>();
            var start = container.Resolve<TutorialQuestStart>();
            var done = container.Resolve<QuestSignals>().Done;
            var tutorialDone = 0;
            container.Resolve<TutorialDone>().Listen(() => tutorialDone++);

            // The player's position matters: at 500 on x the tutorial island gets one Marker,
            // while at the origin Tutorial37 leaves none.
            container.Resolve<MovementController>().transform.position = new Vector3(500, 0, 0);
            start.Fire("Tutorial38_ReturnToRaft");
            start.Fire("Tutorial35_NewIsland");
            start.Fire("Tutorial36_IslandZombie");
            Assert.Equal("0.0", generator.IslandManagers.Single().GetModel().id);
            Assert.Equal(1, Active("Marker"));

            container.Resolve<MovementController>().transform.position = Vector3.zero;
            start.Fire("Tutorial37_FindBoxes");
            Assert.Single(generator.IslandManagers);
            Assert.Equal(0, Active("Marker"));

            start.Fire("Tutorial38_ReturnToRaft");
            // Only one return is counted, even though ReturnToRaft was started twice.
            Assert.Equal(1, container.Resolve<StatisticsManager>().GetEntry("click.return.raft").Total);
            Assert.Equal(0, Active("0.0"));
            done.Fire("Tutorial38_ReturnToRaft");

            var end = container.Resolve<Quests.TutorialManager>().EndTutorialQuestName;
            // While the end quest runs, NewIsland creates nothing; only Done on the end quest
            // makes the four start islands and fires TutorialDone once.
            start.Fire(end);
            start.Fire("Tutorial35_NewIsland");
            Assert.Empty(generator.IslandManagers);
            done.Fire(end);
            Assert.Equal(4, generator.IslandManagers.Count);
            Assert.Equal(1, tutorialDone);
            Assert.True(container.Resolve<Quests.TutorialManager>().TutorDone());
        }

        [Fact]
        public void LoadRepairsNullEmptyAndPartlyNullContainers()
        {
            ReturningPlayer(tutorialDone: true);
            // Three saved islands with broken containers: a null list, an empty list, and a list
            // with one null container and one empty container.
            var models = new IslandsGenerator.IslandModels();
            var broken = new[]
            {
                null, new List<DropContainersForIsland>(),
                new List<DropContainersForIsland> {new DropContainersForIsland(), new DropContainersForIsland {Container = new DropContainerManager.Container()}}
            };
            for (var i = 0; i < broken.Length; i++)
                models.Models.Add(new IslandModel(IslandTypes.Sandbank, new Index(1, i + 1), 1000, new Vector3(400, 0, 0)) {Containers = broken[i]});
            var data = new FileDataService();
            data.SetObject(IslandsGenerator.ISLANDS_SAVE_KEY, models);
            data.Save();

            var islands = Boot().Resolve<IslandsGenerator>().IslandManagers;

            Assert.Equal(3, islands.Count);
            // After loading, each island has between 2 and 4 real containers and no null ones,
            // whichever broken form it was saved in.
            Assert.All(islands, m => Assert.InRange(m.GetModel().Containers.Count(c => c.Container != null), 2, 4));
            Assert.All(islands, m => Assert.DoesNotContain(m.GetModel().Containers, c => c.Container == null));
        }
    }
}
