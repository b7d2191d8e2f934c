// Replacement for StrangeIoC's injection: [Inject] properties, [PostConstruct] methods and the injection binder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using strange.extensions.injector.api;

[AttributeUsage(AttributeTargets.Property)]
public class InjectAttribute : Attribute
{
    public InjectAttribute()
    {
    }

    public InjectAttribute(object name)
    {
        this.name = name;
    }

    public object name { get; private set; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute
{
}

namespace strange.extensions.injector.api
{
    public interface IInjector
    {
        object Inject(object target);
    }

    public interface IInjectionBinding
    {
        IInjectionBinding To<T>();
        IInjectionBinding To(object typeOrValue);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
        IInjectionBinding CrossContext();
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; }
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type type);
        void Unbind<T>();
        T GetInstance<T>();
        T GetInstance<T>(object name);
        object GetInstance(Type type);
        object GetInstance(Type type, object name);
    }
}

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        public InjectionBinding(Type key)
        {
            this.key = key;
        }

        public Type key { get; private set; }
        public object name { get; private set; }
        public Type concreteType { get; private set; }
        public bool hasValue { get; private set; }
        public object value { get; private set; }
        public bool isSingleton { get; private set; }
        internal object singletonInstance;

        public IInjectionBinding To<T>()
        {
            return To(typeof(T));
        }

        public IInjectionBinding To(object typeOrValue)
        {
            Type type = typeOrValue as Type;
            if (type == null)
            {
                return ToValue(typeOrValue);
            }
            concreteType = type;
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            hasValue = true;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            isSingleton = true;
            return this;
        }

        public IInjectionBinding ToName(object name)
        {
            this.name = name;
            return this;
        }

        /// <summary>
        /// In StrangeIoC this shares the binding with other contexts through the cross-context
        /// binder; here it returns the binding unchanged, so each context resolves only its own
        /// bindings.
        /// </summary>
        public IInjectionBinding CrossContext()
        {
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder, IInjector
    {
        private class InjectionPoints
        {
            public readonly List<KeyValuePair<PropertyInfo, object>> properties = new List<KeyValuePair<PropertyInfo, object>>();
            public readonly List<MethodInfo> postConstructs = new List<MethodInfo>();
        }

        private static readonly ConcurrentDictionary<Type, InjectionPoints> pointsByType = new ConcurrentDictionary<Type, InjectionPoints>();

        private readonly List<InjectionBinding> bindings = new List<InjectionBinding>();
        private readonly Dictionary<Type, object> sharedInstances = new Dictionary<Type, object>();
        private readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();
        private readonly HashSet<string> warned = new HashSet<string>();

        public InjectionBinder()
        {
            Bind<IInjectionBinder>().ToValue(this);
        }

        public IInjector injector
        {
            get { return this; }
        }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type type)
        {
            InjectionBinding binding = new InjectionBinding(type);
            bindings.Add(binding);
            return binding;
        }

        public void Unbind<T>()
        {
            bindings.RemoveAll(b => b.key == typeof(T) && b.name == null);
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public T GetInstance<T>(object name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public object GetInstance(Type type)
        {
            return GetInstance(type, null);
        }

        /// <summary>
        /// StrangeIoC throws an InjectionException when a type has no binding. Here a missing named
        /// binding gives null with a warning. An unnamed type with no binding is built with its
        /// parameterless constructor and kept as one shared instance. It gives null with a warning
        /// instead when it is abstract, a Unity object, or has no such constructor.
        /// </summary>
        public object GetInstance(Type type, object name)
        {
            InjectionBinding binding = bindings.FindLast(b => b.key == type && Equals(b.name, name));
            if (binding != null)
            {
                return Resolve(binding);
            }
            if (name != null)
            {
                Warn("no binding for " + type.FullName + " named " + name);
                return null;
            }
            object instance;
            if (sharedInstances.TryGetValue(type, out instance))
            {
                return instance;
            }
            return Create(type, created => sharedInstances[type] = created);
        }

        public object Inject(object target)
        {
            if (target == null || injected.TryGetValue(target, out _))
            {
                return target;
            }
            injected.Add(target, null);
            InjectionPoints points = pointsByType.GetOrAdd(target.GetType(), FindInjectionPoints);
            foreach (KeyValuePair<PropertyInfo, object> point in points.properties)
            {
                object value = GetInstance(point.Key.PropertyType, point.Value);
                point.Key.SetValue(target, value, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            foreach (MethodInfo method in points.postConstructs)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            return target;
        }

        private object Resolve(InjectionBinding binding)
        {
            if (binding.hasValue)
            {
                return Inject(binding.value);
            }
            if (binding.isSingleton && binding.singletonInstance != null)
            {
                return binding.singletonInstance;
            }
            Type type = binding.concreteType ?? binding.key;
            if (binding.isSingleton)
            {
                return Create(type, created => binding.singletonInstance = created);
            }
            return Create(type, null);
        }

        private object Create(Type type, Action<object> register)
        {
            ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
            if (type.IsAbstract)
            {
                Warn("no binding for " + type.FullName);
                return null;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || constructor == null)
            {
                Warn(type.FullName + " cannot be created with new: bind it to a value");
                return null;
            }
            object instance = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, Array.Empty<object>(), null);
            if (register != null)
            {
                register(instance);
            }
            return Inject(instance);
        }

        private void Warn(string message)
        {
            if (warned.Add(message))
            {
                Console.WriteLine("Injection warning: " + message + "; giving null.");
            }
        }

        private static InjectionPoints FindInjectionPoints(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            InjectionPoints points = new InjectionPoints();
            HashSet<MethodInfo> called = new HashSet<MethodInfo>();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (PropertyInfo property in t.GetProperties(flags))
                {
                    InjectAttribute inject = property.GetCustomAttribute<InjectAttribute>();
                    if (inject != null && property.SetMethod != null)
                    {
                        points.properties.Add(new KeyValuePair<PropertyInfo, object>(property, inject.name));
                    }
                }
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.GetCustomAttribute<PostConstructAttribute>() != null && called.Add(method.GetBaseDefinition()))
                    {
                        points.postConstructs.Add(method);
                    }
                }
            }
            return points;
        }
    }
}
