/*
 * Shows the web forgot-password page in a web view, loading it on appearance only while the shared
 * flag is set, or at once through the static Update.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class ForgotPasswordPage : ContentPage
{
    /// <summary>
    /// Each load clears this, so later appearances keep the current page until something sets it
    /// back to true.
    /// </summary>
    public static bool updateNext = true;
    /// <summary>
    /// The last constructed page; Update does nothing while this is still null.
    /// </summary>
    static ForgotPasswordPage _instance;

    readonly string _webviewPageURL = "Identity/Account/ForgotPassword";

    public ForgotPasswordPage()
    {
        _instance = this;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (updateNext)
            UpdateWebview();
    }

    private void UpdateWebview()
    {
        updateNext = false;
        webView.Source = Global.WEBActual + _webviewPageURL + "?fromMobileApp=true";
    }

    public static void Update()
    {
        if (_instance != null)
            _instance.UpdateWebview();
    }
}
