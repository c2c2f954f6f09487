using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ApplicationInfo{

	public float applicationVersion;
	public string secretKey;
	public int size;
}

[Serializable]
public class ApplicationInfoFromServer
{
	public ApplicationInfo applicationInfo;

	public static ApplicationInfoFromServer CreateFromJSON (string jsonString) {
		return JsonUtility.FromJson<ApplicationInfoFromServer>(jsonString);
	}
}

/// <summary>
/// Force update controller.
/// </summary>
public class ForceUpdate : MonoBehaviour {

	/// <summary>
	/// The google play link.
	/// </summary>
	const string googlePlayLink = "https://play.google.com/store/apps/details?id=com.SyveZa.MagicBook";

	/// <summary>
	/// The app store link.
	/// </summary>
	const string appStoreLink = "https://itunes.apple.com/ru/app/magic-book/id1061678344";

	/// <summary>
	/// The application project version
	/// </summary>
	public float appVersion = 1.0f;

	/// <summary>
	/// The application info.
	/// </summary>
	private ApplicationInfo applicationInfo;

	/// <summary>
	/// The update window.
	/// </summary>
	public GameObject updateWindow;

	/// <summary>
	/// The force update window.
	/// </summary>
	public GameObject forceUpdate;

	/// <summary>
	/// The ligh version of update app.
	/// </summary>
	public GameObject lightUpdate;

	/// <summary>
	/// Start this instance and download last version of application info.
	/// </summary>
	/// <returns>The start.</returns>
	IEnumerator Start () {

		// wait until NetVerified state
		while (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified) {
			// Polls until reachability is verified, so the version request is never sent offline.
			yield return 0.5f;
		}

		Singleton<PushNotificationsController>.Instance .SendTag ("App Version", appVersion.ToString ());

		string jsonText = string.Empty;

		BestHTTP.HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.All;
		BestHTTP.HTTPManager.Setup ();

		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest (new System.Uri (
			                               Singleton<DLCInitialization>.Instance.baseURLServer +
			"AppInfo/" + AssetBundles.Utility.GetPlatformName() +  "_appInfo.json"),
			                               false,
			                               true,
			                               null);

		request.Send ();
		// Waits until the request finishes before reading the response.
		yield return StartCoroutine (request);

		// No answer, or an error status, leaves the check without a result.
		if (request.Response == null || !request.Response.IsSuccess)
			yield break;

		jsonText = request.Response.DataAsText;

		applicationInfo = JsonUtility.FromJson<ApplicationInfo> (jsonText);

		// A negative appVersion clears the stored known version, so the light-update prompt shows
		// again.
		if (appVersion < 0) {
			SPlayerPrefs.DeleteKey ("UserKnownVersion");
		}

		//read last version known to the user
		float userKnownVersion = SPlayerPrefs.GetFloat ("UserKnownVersion", appVersion);
		//if this is not last version, check compatibility
		if (applicationInfo.applicationVersion != appVersion) {
			// Only the integer part counts as an incompatible change. Example: server 2.1 and app
			// 1.5 force an update; server 1.3 and app 1.1 only offer the light update.
			if (Mathf.FloorToInt(applicationInfo.applicationVersion) > Mathf.FloorToInt(appVersion)) {
				//if front end is not compatible with content, show window and make force update
				forceUpdate.SetActive (true);
				updateWindow.SetActive (true);
			} else {
				// The light prompt shows once per server version, because the shown version is
				// stored right after.
				if (userKnownVersion != applicationInfo.applicationVersion) {				
					//if there are little changes
					updateWindow.SetActive (true);
					lightUpdate.SetActive (true);
					//save last version
					SPlayerPrefs.SetFloat ("UserKnownVersion", applicationInfo.applicationVersion);
				}
			}
		}
	}
	/// <summary>
	/// Later button call.
	/// </summary>
	public void Later(){
		// Hides only the light-update parts; the force-update window stays as it was.
		updateWindow.SetActive (false);
		lightUpdate.SetActive (false);
	}
	/// <summary>
	/// Updates the application.<br/>
	/// Opens the store page of the application
	/// </summary>
	public void UpdateApplication () {
		Application.OpenURL (googlePlayLink);
	}
}
