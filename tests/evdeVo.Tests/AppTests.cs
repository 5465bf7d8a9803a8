/*
 * Drives the app end to end through DeviceHost, with one ApiServer on a free loopback port for the
 * whole run. Each test starts with Boot, either directly or through SignIn: Boot points the
 * preferences file and both base addresses at per-test values through environment variables,
 * resets AuthService's statics, and only then starts a fresh device, which reads those values. Run
 * sends commands and keeps only the last screen in _screen, which the assertions then read. Tests
 * run one at a time because they share the environment variables, AuthService's statics and the
 * server. xUnit makes a new instance for each test, so each test gets its own preferences file,
 * which Dispose deletes.
 */
using System.Net;
using System.Net.Sockets;
using evdeVo.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evdeVo;

/// <summary>Boots the app through the device stand-in, as ./start does, with the API stand-in on a free port.</summary>
public class AppTests : IDisposable
{
    /// <summary>
    /// Static initializers run in the order they are written, so Port is already chosen when
    /// StartApi reads it on the next line.
    /// </summary>
    static readonly int Port = FreePort();
    static readonly ApiServer Api = StartApi();
    /// <summary>
    /// DeviceHost keeps secure storage beside this file by changing its extension to .secure.json,
    /// so Dispose deletes both files.
    /// </summary>
    readonly string _preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
    DeviceHost _device = null!;
    string _screen = "";

    /// <summary>
    /// Boot does not override this base address, so expected portal links are built from whatever
    /// value Global.WEBActual holds.
    /// </summary>
    string Portal => Global.WEBActual;

    void Boot()
    {
        // These three values must be set before _device.Start, because Start reads them once while
        // booting.
        Environment.SetEnvironmentVariable("EVDEVO_PREFERENCES", _preferences);
        Environment.SetEnvironmentVariable("EVDEVO_APIACTUAL", $"http://127.0.0.1:{Port}/");
        Environment.SetEnvironmentVariable("EVDEVO_WEBGARTENOR", $"http://127.0.0.1:{Port}/");
        // A new process on the phone: the statics start as they were.
        AuthService.isUserLogged = false;
        AuthService.LogoutWebview();
        _device = new DeviceHost();
        _screen = _device.Start();
    }

    /// <summary>
    /// Each command's output replaces the previous one, so an alert can only be asserted if the
    /// last command in the call printed it.
    /// </summary>
    string Run(params string[] commands)
    {
        foreach (var command in commands)
            _screen = _device.Run(command);
        return _screen;
    }

    /// <summary>
    /// The bare tap fires the loader's tap gesture to reach MainPage. In English the submit
    /// button's text changes, so the final tap uses "Sign in".
    /// </summary>
    void SignIn(string user, string password, bool english = false)
    {
        Boot();
        Run("tap", "tap Iniciar sesión");
        if (english)
            Run("tap LanguageButton");
        Run("type EmailEntry " + user, "type PasswordEntry " + password, english ? "tap Sign in" : "tap Iniciar sesión");
    }

    [Fact]
    public void GuestStartShowsLoaderThenServicesAndButtons()
    {
        Boot();
        Assert.Contains($"web: http://127.0.0.1:{Port}/loader?&fromMobileApp=true", _screen);
        Run("tap");
        Assert.StartsWith("== MainPage", _screen);
        // TakeOutput prints one "item:" line for each carousel entry, so this counts the six
        // entries of the guest carousel.
        Assert.Equal(6, _screen.Split('\n').Count(l => l.StartsWith("item: ")));
        Assert.Contains("item: Pickup | Recogemos tus paquetes en cualquier parte del mundo.", _screen);
        Assert.Contains("button: Iniciar sesión\nbutton: Regístrate", _screen);
    }

    [Fact]
    public void MainPageButtonsOpenLoginAndRegister()
    {
        Boot();
        Assert.StartsWith("== LoginPage", Run("tap", "tap Iniciar sesión"));
        // The Inicio flyout item goes back to MainPage before Regístrate is tapped.
        Assert.StartsWith("== RegisterPage", Run("menu Inicio", "tap Regístrate"));
    }

    [Fact]
    public void EmptySignInAlertsInEitherLanguage()
    {
        Boot();
        Run("tap", "tap Iniciar sesión", "type EmailEntry cliente@example.com");
        // The password is still empty, which brings up this alert. It has only an OK button, so it
        // resolves at once and the page stays open.
        Assert.Contains("alert: Error | Debe indicar usuario y clave [OK]", Run("tap Iniciar sesión"));
        Run("tap LanguageButton");
        Assert.Contains("label: Email / Parcelia ID\nentry EmailEntry: cliente@example.com\nlabel: Password\nentry PasswordEntry: Enter your Password\nbutton: Sign in\nlabel: Not enrolled yet?\nbutton: Sign Up", _screen);
        Assert.Contains("alert: Error | Have to fill user and password [OK]", Run("tap Sign in"));
        Assert.Contains("button: Iniciar sesión", Run("tap LanguageButton"));
    }

    [Fact]
    public void LoginLinksAndTrackingOpenThePortal()
    {
        Boot();
        Run("tap", "tap Iniciar sesión");
        // _signUpButton is matched through NameOf, by the page field that holds the button rather
        // than by its text.
        Assert.Contains($"== RegisterPage\nweb: {Portal}Identity/Account/Register?fromMobileApp=true", Run("tap _signUpButton"));
        Run("menu Iniciar sesión");
        Assert.Contains($"== ForgotPasswordPage\nweb: {Portal}Identity/Account/ForgotPassword?fromMobileApp=true", Run("tap ¿Olvidó su contraseña?"));
        Assert.Contains($"== TrackingPage\nweb: {Portal}SearchGuide?fromMobileApp=true", Run("menu Rastreo"));
    }

    [Fact]
    public void PortalPagesStayBlankWithoutWebSession()
    {
        Boot();
        Run("tap");
        foreach (var (menu, route) in new[] { ("Mi casillero", "HomePage"), ("Calculadora", "CalculatorPage"), ("Prealertas", "PrealertPage"), ("Mi cuenta", "AccountPage") })
            Assert.Equal($"== {route}\nweb: \n", Run("menu " + menu).ReplaceLineEndings("\n"));
    }

    [Fact]
    public void SiteMenuAsksThenOpensBrowser()
    {
        Boot();
        Run("tap");
        // This alert has both Si and No, so it stays open and is shown as "open alert" until yes
        // or no is sent.
        Assert.Contains("open alert: ¿Desea ir al sitio web? | Se abrirá el navegador [Si / No]", Run("menu Sitio web"));
        Assert.Contains($"browser: http://127.0.0.1:{Port}/?fromMobileApp=true", Run("yes"));
        // The output of yes begins with the browser line, so the route is on the second line.
        Assert.StartsWith("== MainPage", _screen.Split('\n')[1]);
        Run("menu Sitio web");
        Assert.DoesNotContain("browser:", Run("no"));
        Assert.StartsWith("== MainPage", _screen);
    }

    [Fact]
    public void SignInSavesSessionAndCountsDownToHome()
    {
        SignIn("cliente@example.com", "Clave123");
        var user = AuthService.GetUserID();
        Assert.Equal(("cliente@example.com", "Clave123", "Spanish", "es-pa"), (user.userName, user.passWord, user.language, user.hreflang));
        // Only the plain preferences file is checked here; the secure-storage file is kept
        // separately.
        Assert.DoesNotContain("Clave123", File.ReadAllText(_preferences));
        Assert.StartsWith("== LoaderPage", _screen);
        // The countdown is still running when Settle gives up, so the 3-second wait is needed to
        // reach HomePage. The address carries the user with @ encoded as %40, and the language as
        // SP.
        Assert.Contains($"== HomePage\nweb: {Portal}Identity/Account/Login?usr=cliente%40example.com&psw=Clave123&DWBerPIxh3KI=SP&returnUrl=~/Index?fromMobileApp=true", Run("wait 3"));

        Run("menu Cerrar sesión");
        // After signing out, a second user signs in in English, and the language parameter becomes
        // EN.
        SignIn("PTY1001", "Secreta9", english: true);
        Assert.Contains("&DWBerPIxh3KI=EN&returnUrl=~/Index", Run("wait 3"));
    }

    [Fact]
    public void WrongPasswordAlertsAndSavesNothing()
    {
        SignIn("cliente@example.com", "otra");
        Assert.Contains("alert: Inténtelo de nuevo | El nombre de usuario o la contraseña no coinciden. [OK]\n== LoginPage", _screen.ReplaceLineEndings("\n"));
        Assert.False(AuthService.IsLoggedOnDevice());
        Assert.Contains("alert: Please try again | The username or password does not match. [OK]", Run("tap LanguageButton", "tap Sign in"));
        Assert.False(AuthService.IsLoggedOnDevice());
    }

    [Fact]
    public void SignedInMainPageShowsNewsWithoutButtons()
    {
        SignIn("cliente@example.com", "Clave123");
        Run("wait 3", "menu Inicio");
        Assert.Equal(2, _screen.Split('\n').Count(l => l.StartsWith("item: ")));
        Assert.Contains("item: Nueva sucursal | Visítanos en nuestra nueva sucursal del centro.", _screen);
        Assert.DoesNotContain("button:", _screen);
    }

    [Fact]
    public void RestartWithSavedSessionSignsInOnTheWeb()
    {
        SignIn("cliente@example.com", "Clave123");
        Run("wait 3");
        // This boot reuses the same preferences file, so the saved session is found and the app
        // goes from the loader to HomePage without signing in again.
        Boot();
        Assert.StartsWith("== LoaderPage", _screen);
        Assert.StartsWith("== HomePage", Run("wait 3"));
        string login = $"{Portal}Identity/Account/Login?usr=cliente%40example.com&psw=Clave123&DWBerPIxh3KI=SP&returnUrl=~/";
        Assert.Contains(login + "Calculator?", Run("menu Calculadora"));
        Assert.Contains(login + "PreAlertasBelvoVo?", Run("menu Prealertas"));
        Assert.Contains(login + "Identity/Account/Manage?", Run("menu Mi cuenta"));
    }

    [Fact]
    public void SignOutForgetsSessionAndShowsGuestStart()
    {
        SignIn("cliente@example.com", "Clave123");
        Run("wait 3", "menu Cerrar sesión");
        Assert.False(AuthService.IsLoggedOnDevice());
        Assert.StartsWith("== MainPage", _screen);
        Assert.Equal(6, _screen.Split('\n').Count(l => l.StartsWith("item: ")));
        Assert.Contains("button: Iniciar sesión\nbutton: Regístrate", _screen);
        // After signing out, the portal page is blank again because the web session is gone as
        // well.
        Assert.Equal($"== HomePage\nweb: \n", Run("menu Mi casillero").ReplaceLineEndings("\n"));
    }

    public void Dispose()
    {
        // File.Delete does not throw when the file is missing, for example when a test never wrote
        // to secure storage.
        File.Delete(_preferences);
        File.Delete(Path.ChangeExtension(_preferences, ".secure.json"));
    }

    static int FreePort()
    {
        // Port 0 makes the system choose a free port. The listener is stopped again so that
        // ApiServer can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static ApiServer StartApi()
    {
        // Started once for the whole test run and never stopped.
        var api = new ApiServer(Port);
        api.Start();
        return api;
    }
}
