// Stand-in for the Zenject library (working): contexts, installers, signals and ModestTree's IsEmpty.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container;

        public abstract void InstallBindings();
    }

    public class ProjectContext : MonoBehaviour
    {
    }

    /// <summary>Runs the installers on its object when it wakes, then Initialize on Start and Tick on each Update.</summary>
    public class SceneContext : MonoBehaviour
    {
        public DiContainer Container { get; } = new DiContainer();

        private void Awake()
        {
            if (FindObjectOfType<ProjectContext>() == null)
                new GameObject("ProjectContext").AddComponent<ProjectContext>();

            // Installers are found as components on the context's own object; Zenject's
            // SceneContext runs the ones listed in its inspector fields.
            foreach (var installer in gameObject.Components.OfType<MonoInstaller>())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveRoots();
        }

        private void Start()
        {
            foreach (var initializable in Container.ResolveAll<IInitializable>())
                initializable.Initialize();
        }

        private void Update()
        {
            foreach (var tickable in Container.ResolveAll<ITickable>())
                tickable.Tick();
        }
    }

    public abstract class Signal<TDerived>
    {
        private event Action Listeners;

        public void Listen(Action listener) => Listeners += listener;

        public void Fire() => Listeners?.Invoke();
    }

    public abstract class Signal<TParam1, TDerived>
    {
        private event Action<TParam1> Listeners;

        public void Listen(Action<TParam1> listener) => Listeners += listener;

        public void Fire(TParam1 param1) => Listeners?.Invoke(param1);
    }
}

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable) => !enumerable.Any();
    }
}
