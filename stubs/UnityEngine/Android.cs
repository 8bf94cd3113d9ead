// Stand-in for Unity's JNI bridge (AndroidJavaObject/Class/Proxy): calls return defaults; UnityPlayer.currentActivity
// is a non-null object whose calls return null/defaults, except the display and configuration objects, whose size fields
// give the Screen's (widthPixels, heightPixels, smallestScreenWidthDp).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        static readonly string[] displayGetters = { "getWindowManager", "getDefaultDisplay", "getResources", "getConfiguration" };
        public T Call<T>(string methodName, params object[] args) =>
            typeof(T) == typeof(AndroidJavaObject) && Array.IndexOf(displayGetters, methodName) >= 0 ? (T)(object)new AndroidJavaObject(methodName) : default;
        public T Get<T>(string fieldName) => typeof(T) != typeof(int) ? default : (T)(object)(fieldName == "widthPixels" ? Screen.width
            : fieldName == "heightPixels" ? Screen.height : fieldName == "smallestScreenWidthDp" ? (int)(Math.Min(Screen.width, Screen.height) * 160 / Screen.dpi) : 0);
        public T GetStatic<T>(string fieldName) =>
            className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)
                ? (T)(object)new AndroidJavaObject("android.app.Activity") : default;
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }
}
