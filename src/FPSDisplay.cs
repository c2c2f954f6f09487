using System.Collections.Generic;
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	/// <summary>
	/// Frame times are averaged over the last 60 frames; the buffer starts at 1 second per entry,
	/// so the reading starts near 1 fps and climbs as real frames replace the seeds.
	/// </summary>
	const int BufSize=60;
	List<float> dtList=new List<float>();
	void Awake(){
		for(int i=0;i<BufSize;++i)
			dtList.Add(1.0f);
	}
	void Update(){
		dtList.RemoveAt(0);
		// The unscaled time is the real frame time even when game time is slowed, sped up or
		// stopped.
		dtList.Add(Time.unscaledDeltaTime);
	}
	void OnGUI()
	{
		float dt=0;
		foreach(float v in dtList)
			dt+=v;

		dt/=BufSize;

		int w = Screen.width, h = Screen.height;

		GUIStyle style = new GUIStyle();

		Rect rect = new Rect(0, h*20/100, w, h*22/100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = h * 2 / 20;
		style.normal.textColor = Color.red;
		// Example: an average frame time of 0.02 s shows "050 fps".
		float fps = 1/dt;
		string text= System.String.Format("{0:000.} fps", fps);
		GUI.Label(rect, text, style);
	}
}
