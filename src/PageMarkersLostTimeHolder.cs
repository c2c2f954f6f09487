using UnityEngine;

/// <summary>
/// Sits on the parent of a page's targets (markers), so a loss of one opens the repaint window for all.
/// </summary>
public class PageMarkersLostTimeHolder : MonoBehaviour
{
	[HideInInspector]
	public TargetBehaviour foundedMarker;

	public void SetLostTime(float time)
	{
		foreach (TargetBehaviour marker in GetComponentsInChildren<TargetBehaviour>())
			marker.prevLostTime = time;
	}

	public void PageWasFound()
	{
		SetLostTime(-1f);
	}
}
