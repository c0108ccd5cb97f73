/*
 * Base fixture for the game's xunit tests: the constructor resets process-wide state (scene
 * objects, data folder, network reachability, installed packages, the cross-promo singleton) and
 * sends console output into Log, and Dispose undoes the redirect and deletes the folder. Test
 * parallelization is switched off because every test shares that static state. The scene is built
 * in two steps, Wake and then Start, so a test can inspect a woken container or boot fully.
 * Restart repeats the boot on the same saved data, and ReturningPlayer writes save data before a
 * boot.
 */
using System;
using System.IO;
using Acme.Cloud.DataService;
using Installers;
using Plugins.Extensions.CrossPromoModule;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test gets an empty scene, a data folder of its own, an online device with no apps
    /// installed, and the log.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can put the real console back after Log has captured the test's
        /// output.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();

        protected GameTest()
        {
            ClearScene();
            // Each test gets a fresh temporary folder, and Dispose deletes it with everything
            // inside.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("game-tests").FullName;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            AndroidJavaObject.InstalledPackages.Clear();
            CrossPromoManager.Instance = null;
            // Redirected last so that Log holds only output from the test body, which tests such
            // as the WoodChop one search.
            Console.SetOut(Log);
        }

        public virtual void Dispose()
        {
            Console.SetOut(_console);
            Directory.Delete(Application.persistentDataPath, true);
        }

        protected static void ClearScene()
        {
            // Every transform is found, children included, so all objects in the scene are
            // destroyed.
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
                UnityEngine.Object.Destroy(transform.gameObject);
        }

        /// <summary>Wakes the scene as the engine does: the installer runs, nothing is started yet.</summary>
        protected static (GameObject scene, DiContainer container) Wake()
        {
            var scene = new GameObject("SceneContext");
            scene.AddComponent<GameInstaller>();
            return (scene, scene.AddComponent<SceneContext>().Container);
        }

        protected static DiContainer Boot()
        {
            var (scene, container) = Wake();
            // Start is sent only after Wake has run the installer, so the bindings exist before
            // anything starts.
            scene.SendMessage("Start");
            return container;
        }

        /// <summary>A new start of the game on the same saved data.</summary>
        protected static DiContainer Restart()
        {
            // The scene is cleared but persistentDataPath is kept, so the next boot sees whatever
            // earlier runs saved.
            ClearScene();
            return Boot();
        }

        protected static void ReturningPlayer(bool tutorialDone)
        {
            // Saves through a fresh FileDataService, so the next Boot finds a launched player with
            // the given tutorial state.
            var data = new FileDataService();
            data.SetBool("player.launched", true);
            data.SetObject("tutorial.save", new Quests.TutorialManager.TutorialJson {IsTutorialDone = tutorialDone});
            data.Save();
        }

        /// <summary>
        /// Sets a private instance field by reflection; if no field has that name, GetField returns
        /// null and the call throws.
        /// </summary>
        protected static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(target, value);
    }
}
