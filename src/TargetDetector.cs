using UnityEngine;

/// <summary>
/// The scan shown while looking for a page: passes of passTime seconds repeat from Start. After
/// StopScanOnEnd the current pass finishes and the scan stays ended until StartScan.
/// </summary>
public class TargetDetector : MonoBehaviour
{
	public float passTime = 1f;
	private float passProgress;
	private bool scanning;
	private bool stopOnEnd;
	private bool scanEnded;
	private TargetBehaviour.TargetPosInfo targetBounds = TargetBehaviour.TargetPosInfo.Default();
	private bool targetDetected;

	void Start()
	{
		StartScan();
	}

	void Update()
	{
		if (!scanning)
			return;
		passProgress += Time.deltaTime / passTime;
		if (passProgress < 1f)
			return;
		passProgress = 0f;
		if (stopOnEnd)
		{
			scanning = false;
			scanEnded = true;
		}
	}

	public void StartScan()
	{
		scanning = true;
		scanEnded = false;
		stopOnEnd = false;
		passProgress = 0f;
	}

	public void StopScanOnEnd()
	{
		stopOnEnd = true;
	}

	public bool IsScanEnded()
	{
		return scanEnded;
	}

	/// <summary>
	/// Called each frame of a scan; a frame that does not call StopScanOnEnd again keeps the scan going.
	/// </summary>
	public void SetTargetBounds(TargetBehaviour.TargetPosInfo info, bool detected)
	{
		targetBounds = info;
		targetDetected = detected;
		stopOnEnd = false;
	}
}
