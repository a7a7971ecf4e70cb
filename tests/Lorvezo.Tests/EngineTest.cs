using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorvezo.Tests
{
    /// <summary>
    /// Base of every test that runs on the engine stand-in: a fresh player per test, its log kept,
    /// and a test fails when a script threw.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<(LogType type, string message)> Logs = new List<(LogType, string)>();

        protected EngineTest()
        {
            EngineLoop.Reset();
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type) => Logs.Add((type, condition));

        protected IEnumerable<string> Errors() => Logs.FindAll(l => l.type == LogType.Error).ConvertAll(l => l.message);

        /// <summary>
        /// A component on a new object, its serialized fields set by configure before the object
        /// wakes, as when a scene loads.
        /// </summary>
        protected static T Spawn<T>(Action<T> configure = null) where T : Component
        {
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            configure?.Invoke(component);
            gameObject.SetActive(true);
            return component;
        }

        /// <summary>A UnityEvent that adds what to heard each time it is raised.</summary>
        protected static UnityEvent Recording(List<string> heard, string what)
        {
            var unityEvent = new UnityEvent();
            unityEvent.AddListener(() => heard.Add(what));
            return unityEvent;
        }

        protected static T Asset<T>(string name) where T : ScriptableObject => Example.Prefabs.Asset<T>(name);

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            var exception = Logs.Find(l => l.type == LogType.Exception);
            Assert.True(exception.message == null, "A script threw: " + exception.message);
        }
    }
}
