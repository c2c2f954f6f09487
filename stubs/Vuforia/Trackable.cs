// Stands in for Vuforia's trackables: a target's tracking status, set by the host, told to the registered handlers.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler)) handlers.Add(handler);
        }

        /// <summary>Host: the tracker reports a new status; ignored while the object tracker is stopped.</summary>
        public bool SetStatus(Status status)
        {
            if (!TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive || status == CurrentStatus) return false;
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (ITrackableEventHandler h in handlers.ToArray()) h.OnTrackableStateChanged(previous, status);
            return true;
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        Vector2 size = new Vector2(1f, 1f);

        public Vector2 GetSize() => size;

        /// <summary>Host: the target's size; its transform is scaled uniformly by the longer side.</summary>
        public void SetSize(Vector2 s)
        {
            size = s;
            float m = Mathf.Max(s.x, s.y);
            transform.localScale = new Vector3(m, m, m);
        }
    }
}
