/*
 * A scene-wide singleton component exposing SendTag and SendTags, whose bodies perform no work.
 */
using System.Collections.Generic;
using UnityEngine;


public class PushNotificationsController : Singleton<PushNotificationsController>
{
    private void Start()
    {
    }

    public void SendTag(string key, string value)
    {
    }

    public void SendTags(Dictionary<string, string> tagsPackage)
    {
    }
}
