// Replacement for MobCAT's ServiceContainer: a process-wide registry of shared services.
using System;
using System.Collections.Concurrent;

namespace Microsoft.MobCAT
{
    public static class ServiceContainer
    {
        static readonly ConcurrentDictionary<Type, Lazy<object>> services = new ConcurrentDictionary<Type, Lazy<object>>();

        public static void Register<T>(T service) => services[typeof(T)] = new Lazy<object>(() => service);

        /// <summary>
        /// The factory runs once, on the first Resolve; every later Resolve gets that same object.
        /// </summary>
        public static void Register<T>(Func<T> factory) => services[typeof(T)] = new Lazy<object>(() => factory());

        public static T Resolve<T>() => services.TryGetValue(typeof(T), out var service)
            ? (T)service.Value
            : throw new InvalidOperationException($"{typeof(T).Name} is not registered");
    }
}
