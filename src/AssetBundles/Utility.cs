/*
 * Bundle folder name: iOS on iPhone players, Android otherwise.
 */
using UnityEngine;

namespace AssetBundles
{
	public class Utility
	{
		public static string GetPlatformName()
		{
			return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
		}
	}
}
