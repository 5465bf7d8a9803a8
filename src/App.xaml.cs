using evdeVo.Services;

namespace evdeVo;

public partial class App : Application
{
    public static ApiService? _apiService;
    public static AuthService? _authService;

    public App()
    {
        // Set before any page is made: LoginPage and MainPage read them in their constructors.
        _apiService = new ApiService();
        _authService = new AuthService();
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new AppShell());
    }
}
