// Stand-in for the engine's Java bridge, serving the one Java class the scripts make: android.os.StatFs,
// which reports the path's file system (here through .NET's DriveInfo) in blocks of 4096 bytes.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        const int BlockSize = 4096;
        readonly DriveInfo drive;

        public AndroidJavaObject(string className, params object[] args)
        {
            if (className != "android.os.StatFs") throw new NotSupportedException(className);
            drive = new DriveInfo((string)args[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getBlockSize": return (T)(object)BlockSize;
                case "getAvailableBlocks": return (T)(object)(int)(drive.AvailableFreeSpace / BlockSize);
                default: throw new NotSupportedException(methodName);
            }
        }

        public void Dispose() { }
    }
}
