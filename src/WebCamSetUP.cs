/*
 * Sets the camera to continuous autofocus on the first Update, and again after each resume,
 * because pausing clears the flag; GetFormat reports the grayscale format only once that has
 * happened.
 */
using Vuforia;
using UnityEngine;

public class WebCamSetUP : MonoBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES

    bool registeredFormat = false;
    Image.PIXEL_FORMAT pixelFormat = Image.PIXEL_FORMAT.GRAYSCALE;

    #endregion // PRIVATE_MEMBER_VARIABLES

    #region MONOBEHAVIOUR_METHODS

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Forces the focus mode to be set again after resume.
            registeredFormat = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (registeredFormat == false)
        {
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
            registeredFormat = true;
        }
    }

    #endregion // MONOBEHAVIOUR_METHODS

    public bool GetFormat(ref Image.PIXEL_FORMAT format)
    {
        if (registeredFormat == false)
        {
            return false;
        }

        format = pixelFormat;
        return true;
    }

}
