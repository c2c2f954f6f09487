using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Photo controller.
/// </summary>
public class PhotoController : MonoBehaviour {

	public GameObject objHide;
	public GameObject panelPhoto;
	public GameObject freezePanel;
	public static Texture2D textureScreenShot;
	public GameObject flashPanel;

	private string screenName;
	public NativeShare shareController;
	public string textWithShare_RU;
	public VKscript vkScript;

	public GameObject iOSShare;
	public GameObject AndroidShare;
	private Texture2D currentPhotoTexture;

	void Start(){
		ScreenshotManager screenshotManager = ScreenshotManager.Instance;
		iOSShare.SetActive (false);
		AndroidShare.SetActive (true);

	}
	void Update(){
        
    }

	/// <summary>
	/// Takes the screenshoot.
	/// </summary>
	public void TakeScreenshoot()
    {
        // The object is hidden before capture so it stays out of the photo; Flash shows it again
        // after about 0.2 seconds.
        objHide.SetActive (false);
        StartCoroutine(GrabScreenshot());
        StartCoroutine (Flash ());
    }

	/// <summary>
	/// Shares the screenshot.
	/// </summary>
	public void ShareScreenshot()
    {
        string textWithShare = ScriptLocalization.Get("shareText");
        shareController.DelayedShare(ScreenshotManager.lastSavedPhotoName, textWithShare);
    }

	/// <summary>
	/// Shares the screenshot via VK.
	/// </summary>
	public void ShareScreenshotViaVK()
    {
        string textWithShare = ScriptLocalization.Get("shareText");
        vkScript.PostToVK(screenName, textureScreenShot, textWithShare);
	}

	/// <summary>
	/// Grabs the screenshot.
	/// </summary>
	/// <returns>The screenshot.</returns>
	IEnumerator GrabScreenshot()
	{
		// ReadPixels must run after rendering finishes, or it reads an incomplete frame.
		yield return new WaitForEndOfFrame();
		screenName = "ZalneTix_"+ System.DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
		Rect screenArea = new Rect(0.0f, 0.0f, Screen.width, Screen.height);

		// The previous photo's texture, and the panel's sprite made from it, are released first.
		if (textureScreenShot != null)
		{
			Image photoImage = panelPhoto.GetComponent<Image>();
			if (photoImage.sprite != null && photoImage.sprite.texture == textureScreenShot)
				Destroy(photoImage.sprite);
			Destroy(textureScreenShot);
		}
        textureScreenShot = new Texture2D((int)screenArea.width, (int)screenArea.height, TextureFormat.RGB24, false);
		textureScreenShot.ReadPixels(screenArea, 0, 0);
		textureScreenShot.Apply();
		currentPhotoTexture = textureScreenShot;
		
	   ScreenshotManager.SaveImage(textureScreenShot, screenName, "jpg");
	}

	/// <summary>
	/// Flash this instance.
	/// </summary>
	public IEnumerator Flash(){
		yield return new WaitForSeconds (0.1f);
		flashPanel.SetActive (true);
		yield return new WaitForSeconds (0.1f);
		flashPanel.SetActive (false);
		objHide.SetActive (true);
		yield return new WaitForSeconds (0.1f);
		// Tracking stays off while the photo is shown; CancelFull turns it back on.
		Singleton<ARController> .Instance .EnableTracking(false);
		FullPhoto ();
    }

	/// <summary>
	/// Creates the photo from sprite.
	/// </summary>
	public void FullPhoto()
	{
		panelPhoto.SetActive(true);

        panelPhoto.GetComponent<Image>().sprite = Sprite.Create(textureScreenShot,
                  new Rect(0.0f, 0.0f, textureScreenShot.width, textureScreenShot.height), new Vector2(textureScreenShot.width / 2, textureScreenShot.height / 2));
    }

	/// <summary>
	/// Cancels the full.
	/// </summary>
	public void CancelFull()
	{
		Singleton<ARController>.Instance.EnableTracking (true);
		panelPhoto.SetActive(false);
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public void Exit()
	{
		Application.LoadLevel("MainMenu");
	}
}
