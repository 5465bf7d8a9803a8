/*
 * Loads the SearchGuide web page into a WebView with no login check. It reloads only on first
 * appearance, after updateNext is set again, or when Update is called.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class TrackingPage : ContentPage
{
    public static bool updateNext = true;
    static TrackingPage _instance;
    readonly string _webviewPageURL = "SearchGuide";

    public TrackingPage()
    {
        _instance = this;
		InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (updateNext)
        {
            UpdateWebview();
        }
    }

    private void UpdateWebview()
    {
        // Cleared before loading so the next appearance skips reloading.
        updateNext = false;
        webView.Source = Global.WEBActual + _webviewPageURL + "?fromMobileApp=true";
    }

    public static void Update()
    {
        _instance?.UpdateWebview();
    }
}
