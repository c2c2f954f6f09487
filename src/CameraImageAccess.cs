using UnityEngine;

/// <summary>
/// Cuts the page out of the camera image: renders the background plane into a render texture and
/// resamples the target's quad, as the main camera sees it, into a texture of the page's aspect.
/// </summary>
public class CameraImageAccess : MonoBehaviour
{
	public BackgroundPlaneCameraScript backgroundPlaneCamera;
	public int renderWidth = 512;
	public int textureHeight = 256;

	public Texture GetTargetTextureSecondSolution(Transform target, Vector2 size, float aspect)
	{
		Camera cam = Camera.main;
		if (backgroundPlaneCamera == null || cam == null)
			return null;
		float frameAspect = backgroundPlaneCamera.GetAspect();
		RenderTexture rt = new RenderTexture(renderWidth, Mathf.RoundToInt(renderWidth / frameAspect), 24);
		backgroundPlaneCamera.Render(ref rt);
		if (!rt.IsCreated())
			return null;
		Texture2D frame = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = rt;
		frame.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		frame.Apply();
		RenderTexture.active = previous;
		rt.Release();
		Destroy(rt);

		// The target's quad keeps its longer side 1, as in TargetBehaviour.getInfo.
		float targetAspect = size.x / size.y;
		float sx = targetAspect <= 1 ? targetAspect : 1f;
		float sz = targetAspect <= 1 ? 1f : 1f / targetAspect;
		Matrix4x4 m = cam.projectionMatrix * cam.worldToCameraMatrix * target.localToWorldMatrix;
		// The screen shows the middle of the camera frame, cropped to the screen's aspect.
		float cropX = Mathf.Min(1f, cam.aspect / frameAspect);
		float cropY = Mathf.Min(1f, frameAspect / cam.aspect);
		int h = textureHeight;
		int w = Mathf.RoundToInt(h * (aspect > 0 ? aspect : targetAspect));
		Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				Vector4 p = m * new Vector4(((x + 0.5f) / w - 0.5f) * sx, 0f, ((y + 0.5f) / h - 0.5f) * sz, 1f);
				tex.SetPixel(x, y, frame.GetPixelBilinear(0.5f + 0.5f * cropX * p.x / p.w, 0.5f + 0.5f * cropY * p.y / p.w));
			}
		}
		tex.Apply();
		Destroy(frame);
		return tex;
	}
}
