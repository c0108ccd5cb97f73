/*
 * Zenject installer that fills the game's container. Each binding is one shared instance, and
 * MonoBehaviours are made as components on new GameObjects. The two island configs are read from
 * JSON files next to the program while InstallBindings runs. IslandsGenerator is bound NonLazy, so
 * Zenject builds it, and through it the islands, as soon as the container is ready, even if
 * nothing asks for it. OnApplicationPause passes the engine's pause flag on to the Pause signal.
 */
using System;
using System.IO;
using Acme.Analytics;
using Acme.Cloud.DataService;
using Acme.Cloud.DataService.Interfaces;
using Acme.Gui.Controllers;
using Adrvertise;
using Advertising;
using DefaultNamespace;
using DefaultNamespace.Survival.Islands;
using DefaultNamespace.Survival.Islands.View;
using Newtonsoft.Json;
using Other;
using Quests;
using Quests.Signals;
using Statistics;
using Statistics.Signals;
using Survival.Components;
using Survival.Controllers;
using Survival.Helpers;
using Survival.Signals;
using UnityEngine.Audio;
using Zenject;

namespace Installers
{
    /// <summary>
    /// The game's start: binds what the game's classes take, makes the islands at once, and turns
    /// the engine's pause into the Pause signal.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IDataService>().To<FileDataService>().AsSingle();
            Container.Bind<AnalyticsManager>().AsSingle();
            Container.Bind<WindowsController>().AsSingle();
            Container.Bind<AdvertiseManager>().AsSingle();
            Container.Bind<AudioMixer>().AsSingle();

            Container.Bind<Pause>().AsSingle();
            Container.Bind<TestAdvSwitch>().AsSingle();
            Container.Bind<TutorialDone>().AsSingle();
            Container.Bind<EndGameTimer>().AsSingle();
            Container.Bind<StatisticsInc>().AsSingle();
            Container.Bind<TutorialQuestStart>().AsSingle();
            Container.Bind<QuestSignals>().AsSingle();

            // Components cannot be made with new, so each of these is added to a fresh GameObject
            // when first resolved.
            Container.Bind<AdvertiseSplash>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<Loading>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<MovementController>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<Boat>().FromNewComponentOnNewGameObject().AsSingle();

            Container.Bind<PlayerManager>().AsSingle();
            Container.Bind<TutorialManager>().AsSingle();
            // BindInterfacesAndSelfTo also binds IInitializable and ITickable, which is how
            // Zenject comes to call StatisticsManager.Initialize and GameTimer.Tick.
            Container.BindInterfacesAndSelfTo<StatisticsManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameTimer>().AsSingle();

            Container.Bind<AdvertiseShow.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<AdvertiseShow>().AsSingle();
            Container.Bind<AnalyticsRaft>().AsSingle();
            Container.Bind<InterstitialController>().AsSingle();

            // The file is read now, during binding; a missing file throws and stops the install.
            Container.Bind<IslandsEnvironmentObjects>().FromInstance(ReadData<IslandsEnvironmentObjects>());
            Container.Bind<EnemyOnIslands>().FromInstance(ReadData<EnemyOnIslands>());
            Container.Bind<IslandsFabric>().AsSingle();
            Container.Bind<IslandSwimSaver>().AsSingle();
            Container.Bind<IslandsGenerator>().AsSingle().NonLazy();
        }

        private void OnApplicationPause(bool pause)
        {
            Container.Resolve<Pause>().Fire(pause);
        }

        /// <summary>
        /// The path is Data/&lt;type name&gt;.json under the program's folder, e.g.
        /// Data/EnemyOnIslands.json.
        /// </summary>
        private static T ReadData<T>() =>
            JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", typeof(T).Name + ".json")));
    }
}
