// Stands in for Vuforia's tracker manager and object tracker: while stopped, no target status changes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public abstract class Tracker
    {
        public bool IsActive { get; private set; } = true;
        public bool Start() { IsActive = true; return true; }
        public void Stop() { IsActive = false; }
    }

    public class ObjectTracker : Tracker { }

    public class TrackerManager
    {
        static TrackerManager instance;
        readonly Dictionary<Type, Tracker> trackers = new Dictionary<Type, Tracker>();

        static TrackerManager() { Engine.Resetting += () => instance = null; }

        public static TrackerManager Instance => instance ?? (instance = new TrackerManager());

        public T GetTracker<T>() where T : Tracker, new()
        {
            // The tracker is made on first request, while Vuforia returns null before InitTracker.
            if (!trackers.TryGetValue(typeof(T), out Tracker t)) trackers[typeof(T)] = t = new T();
            return (T)t;
        }
    }
}
