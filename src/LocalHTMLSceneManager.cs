using UnityEngine;
using UnityEngine.UI;

public class LocalHTMLSceneManager : MonoBehaviour
{
    public string fileName;
    public string htmlText;

    public void LoadFromFile() {
        UniWebView webview = CreateWebView();
        #if UNITY_ANDROID && !UNITY_EDITOR
        webview.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
        #else
        webview.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
        #endif
        webview.Load();            
        webview.Show();
    }

    public void LoadFromText() {
        UniWebView webview = CreateWebView();
        webview.LoadHTMLString(htmlText, null);
        webview.Show();
    }

    UniWebView CreateWebView() {
        GameObject webview = GameObject.Find("WebView");
        if (webview == null) {
            webview = new GameObject("WebView");    
        }

        UniWebView component = webview.AddComponent<UniWebView>();
        component.toolBarShow = true;

        return component;
    }
}
