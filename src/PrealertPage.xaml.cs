/*
 * Loads the PreAlertasBelvoVo web page into a WebView for a logged-in webview user and gives it an
 * empty source otherwise. It reloads only on first appearance, after updateNext is set again, or
 * through Update.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class PrealertPage : ContentPage
{
    public static bool updateNext = true;
    static PrealertPage _instance;
    string _webviewPageURL = "PreAlertasBelvoVo";

    public PrealertPage()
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
        updateNext = false;
        if (AuthService.isWebviewUserLogged)
        {
            webView.Source = Global.WEBActual + AuthService.GetLoginUrl("~/" + _webviewPageURL) + "?fromMobileApp=true";
        }
        else
        {
            webView.Source = "";
        }
    }

    public static void Update()
    {
        // Reloads the last constructed instance, and if none exists yet the call does nothing.
        _instance?.UpdateWebview();
    }
}
