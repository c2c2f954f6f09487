using UnityEngine;

/// <summary>
/// Scrolls the texture of this object's material while enabled (the runner game's ground and
/// background); TriceratopsController switches it on and off with the run.
/// </summary>
public class AnimatedUVs : MonoBehaviour
{
	public Vector2 rate = new Vector2(0.5f, 0);

	void Update ()
	{
		Material material = GetComponent<Renderer>().material;
		material.mainTextureOffset += rate * Time.deltaTime;
	}
}
