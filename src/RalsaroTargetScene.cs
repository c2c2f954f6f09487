using UnityEngine;

/// <summary>
/// Puts one page texture onto every material in colBockMaterials, so all coloured models share the
/// same image.
/// </summary>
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
		Texture _prevTexture = null;

		currentTexture = null;

		if (colBockMaterials.Length > 0)
			_prevTexture = 	colBockMaterials [0].mainTexture;

		foreach (Material mat in colBockMaterials)
			mat.mainTexture = null;

		// Unloads assets with no remaining references, which lets the detached page texture be
		// freed.
		Resources.UnloadUnusedAssets();
	}

	public override void Begin() {}
	public override void Stop() {}
}
