using UnityEngine;
using Vuforia;

/// <summary>
/// Switches the tracker on and off and tells whether the device is held at the right angle for a scan.
/// </summary>
public class ARController : Singleton<ARController>
{
    public bool isVRMode = false;
    /// <summary>
    /// Largest angle, in degrees, between the device and lying flat with its camera looking down.
    /// </summary>
    public float maxAngle = 30f;

    public void EnableTracking(bool enable)
    {
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (enable)
            tracker.Start();
        else
            tracker.Stop();
    }

    /// <summary>
    /// Gravity reads (0, 0, -1) while the device lies flat with its screen up and its camera looking down.
    /// </summary>
    public bool IsCameraInRightAngle()
    {
        return Vector3.Angle(Input.acceleration, new Vector3(0f, 0f, -1f)) <= maxAngle;
    }
}
