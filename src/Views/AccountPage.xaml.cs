/*
 * Shows account management in a web view. When the web view user is logged in, it loads a login
 * URL that returns to Identity/Account/Manage; otherwise it loads an empty source.
 */
using evdeVo.Services;

namespace evdeVo.Views
{
    public partial class AccountPage : ContentPage
    {
        public static bool updateNext = true;
        /// <summary>
        /// Holds the last page constructed, so that the static Update can reload it.
        /// </summary>
        static AccountPage? _instance;
        readonly string _webviewPageURL = "Identity/Account/Manage";

        public AccountPage()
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
            // The flag is cleared first, so later appearances keep the loaded page until
            // AuthService raises the flag again.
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
}
