/*
 * Flyout handlers for the shell: the website item calls NavOnWebPage.GoToAsync with an empty path,
 * and logout calls AuthService.Logout and LogoutWebview, then routes to MainPage.
 */
using evdeVo.Services;

namespace evdeVo;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }

    private void OnWebsiteClicked(object sender, EventArgs e)
    {
        NavOnWebPage.GoToAsync("");
    }

    private async void OnLogoutClicked(object sender, EventArgs e)
    {
        AuthService.Logout();
        AuthService.LogoutWebview();
        await GoToAsync("//MainPage");
    }
}
