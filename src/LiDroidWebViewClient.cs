/*
 * Keeps every page navigation inside the app's WebView and, after each page finishes loading, asks
 * the current main activity, if one exists, to replace its splash screen with the WebView.
 */
using Android.Webkit;

namespace Meltalor.Extractor.Droid
{
    class LiDroidWebViewClient : WebViewClient
    {
        public override bool ShouldOverrideUrlLoading(WebView webView, IWebResourceRequest request)
        {
            webView.LoadUrl(request.Url.ToString());
            return true;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            LiDroidMainActivity.current?.SetWebView();
        }

        public override void OnPageCommitVisible(WebView view, string url)
        {
            base.OnPageCommitVisible(view, url);
        }



    }

}
