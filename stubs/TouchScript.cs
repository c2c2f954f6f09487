// Stands in for TouchScript's screen transform gesture: the host feeds a touch move, the gesture raises Transformed.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class ScreenTransformGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Transformed;
        public int NumTouches { get; private set; }
        public Vector3 DeltaPosition { get; private set; }
        public float DeltaScale { get; private set; } = 1f;

        /// <summary>Host: touches moved this frame (one finger drags, two pinch by deltaScale).</summary>
        public void Feed(int touches, Vector2 deltaPosition, float deltaScale = 1f)
        {
            NumTouches = touches;
            DeltaPosition = deltaPosition;
            DeltaScale = deltaScale;
            Transformed?.Invoke(this, EventArgs.Empty);
        }

        void LateUpdate()
        {
            NumTouches = 0;
            DeltaPosition = Vector3.zero;
            DeltaScale = 1f;
        }
    }
}
