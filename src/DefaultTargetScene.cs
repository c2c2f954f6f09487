/*
 * Puts the given texture on this object's Renderer material and logs an error if there is no
 * Renderer. Clearing, Begin and Stop do nothing.
 */
using UnityEngine;

public class DefaultTargetScene : AbstractTargetScene
{
	public override void SetMainTexture(Texture tex) {
		Renderer rend = GetComponent<Renderer>();
		if (rend != null)
			rend.material.mainTexture = tex;
		else
			Debug.LogError ("Can not find Renderer component");
	}

	public override void ClearMainTexture() {

	}

	public override void Begin() {	}
	public override void Stop() {}
}
