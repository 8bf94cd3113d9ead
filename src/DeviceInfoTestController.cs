/*
 * Reads the Android display's pixel size and smallest width in dp through the JNI bridge and shows
 * them in a UI text. The text is set once on Start, and a coroutine appends a second reading two
 * seconds later so both values can be compared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeviceInfoTestController : MonoBehaviour
{
    public Text txt;

    void Start()
    {
        txt.text = GetSWInfo();
        StartCoroutine(ReShow());
    }

    IEnumerator ReShow()
    {
        yield return new WaitForSeconds(2f);
        txt.text += "\n\n" + GetSWInfo();
    }

    string GetSWInfo()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager");
        AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay");
        AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
        // getRealMetrics fills the passed DisplayMetrics object in place with the full display
        // size.
        display.Call("getRealMetrics", metrics);

        AndroidJavaObject resources = currentActivity.Call<AndroidJavaObject>("getResources");
        AndroidJavaObject configuration = resources.Call<AndroidJavaObject>("getConfiguration");

        int smallestWidth = configuration.Get<int>("smallestScreenWidthDp");
        int resolutionWidth = metrics.Get<int>("widthPixels");
        int resolutionHeight = metrics.Get<int>("heightPixels");

        // Swaps so width is always the shorter side whatever the orientation; e.g. 2340x1080
        // becomes 1080x2340, giving aspectRatio 2340/1080 ≈ 2.167.
        if (resolutionHeight < resolutionWidth)
        {
            int t = resolutionWidth;
            resolutionWidth = resolutionHeight;
            resolutionHeight = t;
        }

        float aspectRatio = (float) resolutionHeight / (float) resolutionWidth;
        return "smallestWidth: " + smallestWidth + " resolutionWidth: " + resolutionWidth + " resolutionHeight: " + resolutionHeight + "  aspectRatio: " + aspectRatio;
    }

}
