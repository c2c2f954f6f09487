using UnityEngine;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

public class iOSPushActivator : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
#if UNITY_IOS
        NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge |
            NotificationType.Sound);
#endif
	}
}
