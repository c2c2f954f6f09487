// Stand-in for Vuforia's camera device: the focus mode it was asked to use (readable by the host).
using UnityEngine;

namespace Vuforia
{
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_CONTINUOUSAUTO }

        static CameraDevice instance;

        static CameraDevice()
        {
            Engine.Resetting += () => instance = null;
        }

        public static CameraDevice Instance { get { return instance ?? (instance = new CameraDevice()); } }

        public FocusMode CurrentFocusMode { get; private set; }

        public bool SetFocusMode(FocusMode mode)
        {
            CurrentFocusMode = mode;
            return true;
        }
    }
}
