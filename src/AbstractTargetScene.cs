using UnityEngine;

/// <summary>
/// A page's scene: takes the page texture captured from the camera image.
/// </summary>
public abstract class AbstractTargetScene : MonoBehaviour
{
	public abstract void SetMainTexture(Texture tex);
	public abstract void ClearMainTexture();
	public abstract void Begin();
	public abstract void Stop();
}
