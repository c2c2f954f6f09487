/*
 * Shares one texture across every material in colBockMaterials and keeps it in currentTexture.
 * Clearing sets both to null, then unloads assets that are no longer referenced so the released
 * texture can be freed.
 */
using UnityEngine;

public class RalsaroTargetScene : AbstractTargetScene
{
	public Material[] colBockMaterials;
	[HideInInspector]
	public Texture currentTexture;

	public override void SetMainTexture(Texture tex)
	{
		currentTexture = tex;

		foreach (Material mat in colBockMaterials)
			mat.mainTexture = currentTexture;
	}

	public override void ClearMainTexture ()
	{
		currentTexture = null;

		foreach (Material mat in colBockMaterials)
			mat.mainTexture = null;

		Resources.UnloadUnusedAssets();
	}

	public override void Begin() {}
	public override void Stop() {}
}
