// Stand-in for Android.Views, Android.Widget, Android.Webkit and Android.Graphics of the Android host:
// views keep what they were given to show; the web view renders and fetches nothing.
using Android.Content;
using Android.OS;
using System.Collections.Generic;

namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
}

namespace Android.Views
{
    public enum Keycode { Back = 4 }
    public enum LayerType { Hardware = 2 }
    public enum TextAlignment { ViewStart = 5 }
    public enum LayoutDirection { Rtl = 1 }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public class WindowManager : Java.Lang.Object
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetSize(Android.Graphics.Point outSize) => (outSize.X, outSize.Y) = (Device.DisplayWidth, Device.DisplayHeight);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public object LayoutParameters { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
        public Handler Handler { get; } = new Handler();
    }

    public class ViewGroup
    {
        public class LayoutParams
        {
            public const int MatchParent = -1;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }

    public class ImageView : View
    {
        public enum ScaleType { CenterInside }

        public ImageView(Context context) : base(context)
        {
        }

        public int ImageResource { get; private set; }
        public Android.Net.Uri ImageUri { get; private set; }
        public void SetImageResource(int resId) => ImageResource = resId;
        public void SetImageURI(Android.Net.Uri uri) => ImageUri = uri;
        public void SetScaleType(ScaleType scaleType) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }
    }

    public class LinearLayout : View
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
        public List<View> Children { get; } = new();
        public void AddView(View child) => Children.Add(child);
    }

    public class RelativeLayout
    {
        public class LayoutParams
        {
            public LayoutParams(int width, int height)
            {
            }
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) => _text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Device.Toasts.Add(_text);
    }
}

namespace Android.Webkit
{
    using Android.Views;

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public void SetSupportMultipleWindows(bool support) { }
    }

    /// <summary>
    /// LoadUrl records the address in the history and reports the page finished; ClickLink and
    /// OpenWindow are what a user does on a page, FocusedHref the link the page has focused.
    /// </summary>
    public class WebView : View
    {
        readonly List<string> _history = new();
        int _index = -1;

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url => _index < 0 ? null : _history[_index];
        public string FocusedHref { get; set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void ClearCache(bool includeDiskFiles) { }
        public void SetLayerType(LayerType layerType, object paint) { }

        public void LoadUrl(string url)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            _index++;
            // Android calls OnPageFinished later, on the UI thread. Here the client is told before
            // LoadUrl returns.
            WebViewClient?.OnPageFinished(this, url);
        }

        public bool CanGoBack() => _index > 0;

        public void GoBack()
        {
            if (CanGoBack())
            {
                // Android's GoBack loads the earlier page and calls the client's callbacks. This
                // stub only moves the history index, so OnPageFinished is not called.
                _index--;
            }
        }

        /// <summary>
        /// Android also fills the title and src entries and sends the message to its target
        /// handler. This stub only stores the url and sends nothing.
        /// </summary>
        public void RequestFocusNodeHref(Message hrefMsg) => hrefMsg.Data.PutString("url", FocusedHref);

        public void ClickLink(string url)
        {
            if (WebViewClient?.ShouldOverrideUrlLoading(this, new Request(url)) != true)
            {
                LoadUrl(url);
            }
        }

        public bool OpenWindow() => WebChromeClient?.OnCreateWindow(this, false, true, Handler.ObtainMessage()) == true;

        class Request : IWebResourceRequest
        {
            public Request(string url) => Url = Android.Net.Uri.Parse(url);
            public Android.Net.Uri Url { get; }
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnPageCommitVisible(WebView view, string url) { }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg) => false;
    }
}
