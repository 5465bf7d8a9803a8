/*
 * Shows a loader web page, then navigates to HomePage or MainPage. With a login stored on the
 * device, the wait defaults to three seconds. A duration query value can set the wait, and a tap
 * skips it.
 */
using evdeVo.Services;
using System.Threading.Tasks;

namespace evdeVo;


[QueryProperty("Duration", "duration")]
public partial class LoaderPage : ContentPage
{
    float duration = default;
    public float Duration
    {
        get => duration;
        set
        {
            duration = value;
            OnPropertyChanged();
        }
    }
    readonly string _webviewPageURL = Global.WEBGarteNor + "loader?";
    CancellationTokenSource _countdown = new();

    public LoaderPage()
    {
		InitializeComponent();

        webView.Source = _webviewPageURL + "&fromMobileApp=true";

        // Comprobar si hay datos guardados para hacer el login
        Duration = default;
        if (AuthService.IsLoggedOnDevice()){
            Duration = 3;
            AuthService.isUserLogged = true;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (Duration > 0)
        {
            DelayRedirect();
        }
    }

    private void LoaderTapped(object sender, TappedEventArgs args)
    {
        // A tap redirects before the timer ends and cancels the countdown.
        _countdown.Cancel();
        Duration = 0;
        AfterLoader();
    }

    private async void DelayRedirect() 
    {
        // A fresh source for each countdown lets a tap cancel the pending wait, so DelayRedirect
        // returns without navigating a second time.
        _countdown = new CancellationTokenSource();
        // The wait is truncated to whole seconds: a Duration of 2.7 gives (int)2.7 * 1000 = 2000
        // ms.
        try { await Task.Delay((int)Duration * 1000, _countdown.Token); }
        catch (TaskCanceledException) { return; }
        Duration = 0;
        AfterLoader();
    }
    
    private async void AfterLoader() 
    {
        // Logged-in users get the webview login before going to HomePage, and others go to
        // MainPage.
        if (AuthService.isUserLogged)
        {
            AuthService.LoginWebview();
            await Shell.Current.GoToAsync("//HomePage");
        }
        else
        {
            await Shell.Current.GoToAsync("//MainPage");
        }
    }

    /// <summary>
    /// Passes duration as a query parameter that the QueryProperty attribute maps onto Duration.
    /// </summary>
    public static async void GoToAsync(float duration)
    {
        ShellNavigationQueryParameters queryParams = new()
        {
            {"duration", duration}
        };
        await Shell.Current.GoToAsync("//LoaderPage", queryParams);
    }
}
