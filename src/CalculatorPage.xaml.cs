/*
 * Loads the Calculator web page into a WebView for a logged-in webview user and clears it
 * otherwise. It reloads only on first appearance, after updateNext is set again, or when Update is
 * called.
 */
using CommunityToolkit.Maui.Extensions;
using evdeVo.Services;

namespace evdeVo;

public partial class CalculatorPage : ContentPage
{
    public static bool updateNext = true;
    static CalculatorPage _instance;
    string _webviewPageURL = "Calculator";

    public CalculatorPage()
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
        if (AuthService.isWebviewUserLogged){
            webView.Source = Global.WEBActual + AuthService.GetLoginUrl("~/"+_webviewPageURL) + "?fromMobileApp=true";
        }
        else
        {
            webView.Source = "";
        }
    }

    public static void Update()
    {
        // Acts on the most recently constructed page and does nothing before one exists.
        _instance?.UpdateWebview();
    }
}
