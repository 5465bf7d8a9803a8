/*
 * Loads the Index web page into a WebView for a logged-in webview user and gives it an empty
 * source otherwise. The static updateNext flag decides whether appearing reloads it.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class HomePage : ContentPage
{
    public static bool updateNext = true;
    static HomePage _instance;
    string _webviewPageURL = "Index";

    public HomePage()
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
        // Cleared so later appearances skip reloading until updateNext is set or Update runs.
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
        _instance?.UpdateWebview();
    }
}
