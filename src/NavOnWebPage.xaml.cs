/*
 * Asks the user whether to open the web site in the system browser, then goes back to MainPage
 * either way. Callers reach the page through the static GoToAsync, and Shell passes the
 * WebQueryModel to the WebQuery property under the webQuery key. AfterLoader reads that query a
 * moment after the page appears and then drops it.
 */
using evdeVo.Models;

namespace evdeVo;

[QueryProperty(nameof(WebQuery), "webQuery")]
public partial class NavOnWebPage : ContentPage
{
    WebQueryModel webQuery;
    public WebQueryModel WebQuery
    {
        get => webQuery;
        set
        {
            webQuery = value;
            OnPropertyChanged("WebQuery");
        }
    }
    public NavOnWebPage()
	{
		InitializeComponent();
        webQuery = new();
        BindingContext = this;
    }
    private async void AfterLoader()
    {
        bool gotoBrowser = false;
        string webUrl = Services.Global.WEBGarteNor;
        if (await DisplayAlert("¿Desea ir al sitio web?", "Se abrirá el navegador", "Si", "No"))
        {
            gotoBrowser = true;
            // Only a query sent with status true extends the root. For example, url "a/" opens
            // WEBGarteNor + "a/?fromMobileApp=true".
            if (webQuery.status) webUrl += webQuery.url;
        }
        // The query serves this visit alone.
        webQuery = new();
        if (gotoBrowser)
        {
            Uri uri = new Uri(webUrl + "?fromMobileApp=true");
            await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            await Shell.Current.GoToAsync("//MainPage");
        }
        else
        {
            await Shell.Current.GoToAsync("//MainPage");
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        Shell.Current.FlyoutIsPresented = false;
        // The timer fires once, because returning false stops it after the first tick.
        Dispatcher.StartTimer(TimeSpan.FromMilliseconds(300), () =>
        {
            AfterLoader();
            return false;
        });
    }
    public static async void GoToAsync(string url)
    {
        ShellNavigationQueryParameters pairs = new ShellNavigationQueryParameters
        {
            { "webQuery", new WebQueryModel { status = true, url = url } }
        };
        await Shell.Current.GoToAsync("//NavOnWebPage", pairs);
    }
}
