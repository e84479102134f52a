// Stand-ins for the three outside plug-ins the scripts use, none of which can be had here:
// - com.adobe.mobile.ADBMobile, an analytics service: each call and its parameters go to the log.
// - UniWebView, a web view (a browser, not rebuilt): it keeps and logs what it would show.
// - Ferr2DT_PathTerrain, a terrain plug-in: its TerrainMaterial's layer tells the ground's kind.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.adobe.mobile
{
	public static class ADBMobile
	{
		public static void SetContext() { Debug.Log("[analytics] SetContext"); }
		public static void CollectLifecycleData() { Debug.Log("[analytics] CollectLifecycleData"); }
		public static void PauseCollectingLifecycleData() { Debug.Log("[analytics] PauseCollectingLifecycleData"); }
		public static void TrackState(string state, Dictionary<string, object> cdata) { Debug.Log("[analytics] TrackState " + state + " " + Format(cdata)); }
		public static void TrackAction(string action, Dictionary<string, object> cdata) { Debug.Log("[analytics] TrackAction " + action + " " + Format(cdata)); }
		static string Format(Dictionary<string, object> cdata)
		{
			return "{" + string.Join(", ", cdata.Select(p => p.Key + "=" + p.Value)) + "}";
		}
	}
}

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;
	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top; this.left = left; this.bottom = bottom; this.right = right;
	}
	public override string ToString() { return string.Format("({0}, {1}, {2}, {3})", top, left, bottom, right); }
}

public class UniWebView : MonoBehaviour
{
	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool toolBarShow;
	public bool autoShowWhenLoadComplete;
	/// <summary>What the view holds and whether it is on screen.</summary>
	public string loadedUrl, loadedHtml;
	public bool shown;

	public void Load()
	{
		loadedUrl = url;
		Debug.Log("[webview] load " + url);
	}

	public void LoadHTMLString(string htmlString, string baseUrl)
	{
		loadedHtml = htmlString;
		Debug.Log("[webview] load html " + htmlString);
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		shown = true;
		Debug.Log("[webview] show " + (loadedHtml ?? loadedUrl) + " insets " + insets + (toolBarShow ? " with toolbar" : ""));
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		shown = false;
		Debug.Log("[webview] hide");
	}
}

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public Component TerrainMaterial;
}
