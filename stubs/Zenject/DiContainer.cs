// Stand-in for the Zenject library (working): bindings, constructor and field injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<Binding> _nonLazy = new List<Binding>();

        public DiContainer()
        {
            Bind<DiContainer>().FromInstance(this);
        }

        public Binding Bind<T>() => Bind(new Binding(this, typeof(T)), typeof(T));

        public Binding BindInterfacesAndSelfTo<T>() => Bind(new Binding(this, typeof(T)), typeof(T).GetInterfaces().Append(typeof(T)).ToArray());

        public T Resolve<T>() => (T) Resolve(typeof(T));

        public IEnumerable<T> ResolveAll<T>() =>
            _bindings.TryGetValue(typeof(T), out var list) ? list.Select(b => (T) b.Get()).ToList() : new List<T>();

        public object Resolve(Type type)
        {
            // A type with no binding throws InvalidOperationException here, where Zenject throws
            // its ZenjectException.
            if (!_bindings.TryGetValue(type, out var list))
                throw new InvalidOperationException("Unable to resolve type " + type.FullName);
            // With several bindings for one type this returns the last one bound, whereas
            // Zenject's Resolve throws when more than one matches.
            return list[list.Count - 1].Get();
        }

        /// <summary>Fills the [Inject] fields of an object made elsewhere.</summary>
        public void Inject(object target)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsDefined(typeof(InjectAttribute)))
                        field.SetValue(target, Resolve(field.FieldType));
        }

        /// <summary>Makes what is bound NonLazy, and what is initialized or ticked, once the bindings are in.</summary>
        internal void ResolveRoots()
        {
            foreach (var binding in _nonLazy.Concat(_bindings.Where(p => p.Key == typeof(IInitializable) || p.Key == typeof(ITickable)).SelectMany(p => p.Value)))
                binding.Get();
        }

        private Binding Bind(Binding binding, params Type[] types)
        {
            foreach (var type in types)
            {
                if (!_bindings.TryGetValue(type, out var list))
                    _bindings[type] = list = new List<Binding>();
                list.Add(binding);
            }
            return binding;
        }

        private object Instantiate(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            Inject(instance);
            return instance;
        }

        /// <summary>One binding; every binding here is a single instance, made on first use.</summary>
        public class Binding
        {
            private readonly DiContainer _container;
            private Type _concrete;
            private object _instance;
            private bool _onNewGameObject;

            internal Binding(DiContainer container, Type type)
            {
                _container = container;
                _concrete = type;
            }

            public Binding To<TConcrete>()
            {
                _concrete = typeof(TConcrete);
                return this;
            }

            public Binding FromInstance(object instance)
            {
                _instance = instance;
                return this;
            }

            public Binding FromNewComponentOnNewGameObject()
            {
                _onNewGameObject = true;
                return this;
            }

            /// <summary>
            /// Does nothing because every binding here caches its first instance, so a binding
            /// without AsSingle is single too, unlike Zenject's default transient scope.
            /// </summary>
            public Binding AsSingle() => this;

            public void NonLazy() => _container._nonLazy.Add(this);

            internal object Get()
            {
                if (_instance != null) return _instance;
                if (!_onNewGameObject) return _instance = _container.Instantiate(_concrete);
                _instance = new GameObject(_concrete.Name).AddComponent(_concrete);
                _container.Inject(_instance);
                return _instance;
            }
        }
    }
}
