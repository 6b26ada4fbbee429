// Small working replacement for Zenject: DiContainer with ToSingle bindings, [Inject]/[PostInject],
// MonoInstaller, and the scene and project composition roots (Initialize once, Tick every frame).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public sealed class InjectAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PostInjectAttribute : Attribute { }

    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface IInstaller { void InstallBindings(); }

    public class ZenjectResolveException : Exception { public ZenjectResolveException(string message) : base(message) { } }

    public abstract class MonoInstaller : MonoBehaviour, IInstaller
    {
        public DiContainer Container { get; internal set; }
        public abstract void InstallBindings();
    }

    /// <summary>
    /// Has no members here, so a binding cannot be narrowed with a When condition as in Zenject;
    /// every binding made through BinderGeneric applies to every request for its contract.
    /// </summary>
    public class BindingConditionSetter { }

    public class BinderGeneric<TContract>
    {
        readonly DiContainer container;
        internal BinderGeneric(DiContainer container) { this.container = container; }

        public BindingConditionSetter ToSingle<TConcrete>() where TConcrete : TContract => container.AddBinding(typeof(TContract), typeof(TConcrete), false);
        public BindingConditionSetter ToSingle() => container.AddBinding(typeof(TContract), typeof(TContract), false);
        public BindingConditionSetter ToSingleGameObject() => container.AddBinding(typeof(TContract), typeof(TContract), true);
    }

    public class DiContainer
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly Dictionary<Type, List<(Type concrete, bool gameObject)>> bindings = new Dictionary<Type, List<(Type, bool)>>();
        readonly Dictionary<Type, object> singles = new Dictionary<Type, object>();
        readonly HashSet<object> injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly HashSet<Type> constructing = new HashSet<Type>();

        public DiContainer() { }
        public DiContainer(DiContainer parent) { Parent = parent; }
        public DiContainer Parent { get; }

        public BinderGeneric<TContract> Bind<TContract>() => new BinderGeneric<TContract>(this);

        internal BindingConditionSetter AddBinding(Type contract, Type concrete, bool gameObject)
        {
            if (!bindings.TryGetValue(contract, out var list)) bindings[contract] = list = new List<(Type, bool)>();
            if (!list.Contains((concrete, gameObject))) list.Add((concrete, gameObject));
            return new BindingConditionSetter();
        }

        public bool HasBinding<T>() => HasBinding(typeof(T));
        public bool HasBinding(Type contract) => bindings.ContainsKey(contract) || (Parent?.HasBinding(contract) ?? false);

        public T Resolve<T>() => (T)Resolve(typeof(T));
        public object Resolve(Type contract)
        {
            if (contract == typeof(DiContainer)) return this;
            if (bindings.TryGetValue(contract, out var list))
            {
                var found = list.Select(b => Single(b.concrete, b.gameObject)).Distinct(ReferenceEqualityComparer.Instance).ToList();
                if (found.Count > 1) throw new ZenjectResolveException("Found multiple matches when only one was expected for type '" + contract.FullName + "'");
                return found[0];
            }
            if (Parent != null) return Parent.Resolve(contract);
            throw new ZenjectResolveException("Unable to resolve type '" + contract.FullName + "': it has no binding in the container or its parents");
        }

        /// <summary>Every instance bound to T here and in the parent containers.</summary>
        public List<T> ResolveAll<T>() => ResolveAll(typeof(T), true).Cast<T>().ToList();
        internal List<object> ResolveAll(Type contract, bool withParents)
        {
            var all = bindings.TryGetValue(contract, out var list) ? list.Select(b => Single(b.concrete, b.gameObject)).ToList() : new List<object>();
            if (withParents && Parent != null) all.AddRange(Parent.ResolveAll(contract, true));
            return all.Distinct(ReferenceEqualityComparer.Instance).ToList();
        }

        /// <summary>One instance per concrete type in this container, shared by all its bindings.</summary>
        object Single(Type concrete, bool gameObject)
        {
            if (singles.TryGetValue(concrete, out var obj) && !(obj is Object o && !o)) return obj;
            if (typeof(Component).IsAssignableFrom(concrete))
            {
                Object found = gameObject ? null : Object.FindObjectOfType(concrete);
                obj = found ? found : new GameObject(concrete.Name).AddComponent(concrete);
                singles[concrete] = obj;
            }
            else
            {
                if (!constructing.Add(concrete)) throw new ZenjectResolveException("Circular constructor dependency on type '" + concrete.FullName + "'");
                try
                {
                    var ctor = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .OrderByDescending(c => c.IsDefined(typeof(InjectAttribute), false)).ThenByDescending(c => c.IsPublic).ThenByDescending(c => c.GetParameters().Length).FirstOrDefault()
                        ?? throw new ZenjectResolveException("Type '" + concrete.FullName + "' has no constructor");
                    obj = ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
                }
                catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                finally { constructing.Remove(concrete); }
                singles[concrete] = obj;
            }
            Inject(obj);
            return obj;
        }

        /// <summary>Fills [Inject] fields and properties (any access level, base classes too), then runs [PostInject] methods.</summary>
        public void Inject(object target)
        {
            if (target == null || !injected.Add(target)) return;
            var chain = new List<Type>();
            for (var t = target.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Any)) if (f.IsDefined(typeof(InjectAttribute), true)) f.SetValue(target, Resolve(f.FieldType));
                foreach (var p in t.GetProperties(Any))
                    if (p.IsDefined(typeof(InjectAttribute), true))
                    {
                        object v = Resolve(p.PropertyType);
                        if (p.CanWrite) p.SetValue(target, v);
                        else t.GetField("<" + p.Name + ">k__BackingField", Any)?.SetValue(target, v);
                    }
            }
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Any))
                    if (m.IsDefined(typeof(PostInjectAttribute), true))
                    {
                        try { m.Invoke(target, m.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray()); }
                        catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                    }
        }

        internal void RunInstallers(IEnumerable<IInstaller> installers)
        {
            foreach (var i in installers)
            {
                if (i is MonoInstaller mi) mi.Container = this;
                i.InstallBindings();
            }
        }
    }

    /// <summary>Common part of the two roots: Initialize once on Start, Tick every Update.</summary>
    public abstract class CompositionRoot : MonoBehaviour
    {
        public DiContainer Container { get; protected set; }
        List<ITickable> tickables;

        internal void InitializeOnce()
        {
            if (tickables != null || Container == null) return;
            tickables = new List<ITickable>();
            foreach (IInitializable i in Container.ResolveAll(typeof(IInitializable), false)) Guard(i.Initialize);
            tickables = Container.ResolveAll(typeof(ITickable), false).Cast<ITickable>().ToList();
        }

        protected void InjectAll(IEnumerable<MonoBehaviour> behaviours)
        {
            foreach (var mb in behaviours.ToArray()) Guard(() => Container.Inject(mb));
        }

        /// <summary>Logs a failure (kept in Engine.Exceptions) and goes on with the next object, as Unity's log does.</summary>
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); Engine.Exceptions.Add(e); }
        }

        protected virtual void Start() => InitializeOnce();

        protected virtual void Update()
        {
            if (tickables == null) return;
            foreach (var t in tickables.ToArray()) Guard(t.Tick);
        }
    }

    /// <summary>The host makes it the first object of a scene, with the scene's installers.</summary>
    public class SceneCompositionRoot : CompositionRoot
    {
        public MonoInstaller[] Installers = new MonoInstaller[0];

        void Awake()
        {
            var project = ProjectCompositionRoot.EnsureExists();
            Container = new DiContainer(project.Container);
            var installers = Installers != null && Installers.Length > 0 ? Installers : GetComponents<MonoInstaller>();
            Container.RunInstallers(installers.Where(i => i));
            InjectAll(Engine.components.OfType<MonoBehaviour>().Where(mb => !mb.destroyed && !mb.transform.root.gameObject.keepOnLoad));
        }

        protected override void Start()
        {
            ProjectCompositionRoot.EnsureExists().InitializeOnce();
            InitializeOnce();
        }
    }

    /// <summary>Kept across scenes; its installers are the types in InstallerTypes, which the host fills.</summary>
    public class ProjectCompositionRoot : CompositionRoot
    {
        public static readonly List<Type> InstallerTypes = new List<Type>();
        static ProjectCompositionRoot instance;
        static ProjectCompositionRoot() { Engine.ResetEvent += () => instance = null; }

        public static ProjectCompositionRoot Instance => instance ? instance : null;

        internal static ProjectCompositionRoot EnsureExists()
        {
            if (!instance)
            {
                var go = new GameObject("ProjectCompositionRoot");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ProjectCompositionRoot>();
            }
            return instance;
        }

        void Awake()
        {
            if (Container != null) return;
            instance = this;
            Container = new DiContainer();
            Container.RunInstallers(InstallerTypes.Select(t => typeof(Component).IsAssignableFrom(t) ? (IInstaller)gameObject.AddComponent(t) : (IInstaller)Activator.CreateInstance(t)).ToList());
            InjectAll(GetComponentsInChildren<MonoBehaviour>(true));
        }
    }
}
