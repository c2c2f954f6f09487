/*
 * Returns free bytes under the persistent data path by asking Android's StatFs, then multiplying
 * block size by available blocks in long.
 */
using UnityEngine;

public class DiskSpace {

	public static long GetFreeDeviceSpace{
		get {
			using (AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath)) {
				
				return ((long)statFs.Call<int>("getBlockSize") * statFs.Call<int>("getAvailableBlocks"));
				
			}
		}
	}

}
