// Stand-in for the Unity engine (plain): the log, the application and the device it runs on.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, "save");

        public static void OpenURL(string url) => Debug.Log("[Application] OpenURL " + url);
    }

    /// <summary>The device's Java side: answers for the packages installed on it.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static List<string> InstalledPackages { get; } = new List<string>();

        /// <summary>No Java reference is held here, so there is nothing to release.</summary>
        public void Dispose()
        {
        }

        public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject =>
            methodName == "getLaunchIntentForPackage" && !InstalledPackages.Contains((string) args[0])
                ? null
                : (T) new AndroidJavaObject();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject => (T) new AndroidJavaObject();
    }

    public class Texture2D : Object
    {
        private byte[] _png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Takes a PNG's size from its header; false for anything that is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            _png = data;
            return true;
        }

        public byte[] EncodeToPNG() => _png;
    }
}
