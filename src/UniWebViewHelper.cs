using UnityEngine;

public class UniWebViewHelper {
    /// <summary>
    /// Get current screen height, taken in to consideration the screen orientation.
    /// </summary>
    public static int screenHeight {
        get {
            return Screen.height;
        }
    }

    /// <summary>
    /// Get current screen width, taken in to consideration the screen orientation.
    /// </summary>
    public static int screenWidth {
        get {
            return Screen.width;
        }
    }


    /// <summary>
    /// Gets the screen scale with which to compensate any UI Element size for differing resolutions. This is used for <see cref=" UniWebViewToolbar"/>.
    /// 
    /// Currently UniWebView always returns 1 for normal screen (without retina), and 2 for retina screen.
    /// </summary>
    public static int screenScale {
        get {
            #if UNITY_EDITOR

            return 1;

            #elif UNITY_IOS

            float scale = 1.0f;

            #pragma warning disable 618
            scale = iPhone.generation == iPhoneGeneration.iPhone4S ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPad3Gen ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPadMini1Gen ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPadAir1 ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPadAir2 ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPad4Gen ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPadMini2Gen ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPadMini3Gen ? 2 : scale;
            scale = iPhone.generation == iPhoneGeneration.iPhone5C ? 2 : scale;
            #pragma warning restore 618
            scale = Screen.width == 1136 ? 2 : scale;
            scale = Screen.width == 1334 ? 2 : scale;
            scale = Screen.width == 2208 ? 2 : scale;

            return (int)scale;

            #elif UNITY_ANDROID

            return 1;

            #else

            return 1;

            #endif
        }
    }

    /// Gets streaming path URL for a file under Application.streamingAssetsPath combined with given path.
    public static string streamingAssetURLForPath(string path) {
        #if UNITY_ANDROID && !UNITY_EDITOR
        return "file:///android_asset/"+path;
        #else
        return "file://"+Application.streamingAssetsPath+"/"+path;
        #endif
    }

}
