/*
 * Loads the account registration web page into a WebView without any login check. It reloads on
 * first appearance, after updateNext is set again, or when Update is called.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class RegisterPage : ContentPage
{
    public static bool updateNext = true;
    static RegisterPage _instance;
    readonly string _webviewPageURL = "Identity/Account/Register";

    public RegisterPage()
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
        webView.Source = Global.WEBActual + _webviewPageURL + "?fromMobileApp=true";
    }

    public static void Update()
    {
        // Has no effect until a page has been constructed.
        _instance?.UpdateWebview();
    }
}
