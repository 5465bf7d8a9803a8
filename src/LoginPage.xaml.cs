/*
 * Runs a login screen that checks both fields are filled, asks the shared AuthService to
 * authenticate them, and on an "ok" result records the session and hands off to LoaderPage. A
 * single language flag, toggled between English and Spanish, picks the alert texts and, through
 * SetLanguage, the control texts and the persisted "SessionLanguage" preference. The services come
 * from static App fields in the constructor, so App must set them before this page is built.
 */
using evdeVo.Models;
using evdeVo.Services;

namespace evdeVo;

public partial class LoginPage : ContentPage
{
    public ApiService apiService;
    private AuthService authService;
    /// <summary>
    /// Starts as "Spanish", so the constructor's first SetLanguage call shows Spanish texts; only
    /// "English" and "Spanish" are ever assigned.
    /// </summary>
    private string _language = "Spanish";
    private readonly string apiUsrToken = "YOUR_API_TOKEN";
    public LoginPage()
    {
        InitializeComponent();
        apiService = App._apiService;
        authService = App._authService;

        // Must follow InitializeComponent, because SetLanguage writes to the named controls it
        // creates.
        SetLanguage(_language);
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    private async void Login_Clicked(object sender, EventArgs e)
    {
        try
        {
            string userName = EmailEntry.Text;
            string passWord = PasswordEntry.Text;

            // A null or empty value in either field shows an alert and skips authentication
            // entirely.
            if ((string.IsNullOrEmpty(userName)) || (string.IsNullOrEmpty(passWord)))
            {
                if (_language == "English")
                {
                    await DisplayAlert("Error", "Have to fill user and password", "OK");
                }
                else
                {
                    await DisplayAlert("Error", "Debe indicar usuario y clave", "OK");
                }
            }
            else
            {
                // When authService is null, a filled-in login does nothing and shows no alert.
                if (authService != null)
                {
                    var usrData = await authService.AuthenticateUser(apiUsrToken, userName, passWord);
                    string hreflang = usrData.hreflang;
                    string result = usrData.result;

                    // Any result other than exactly "ok" counts as a mismatch; on success the
                    // hreflang returned by the service is stored with the credentials and current
                    // language.
                    if (result == "ok")
                    {
                        AuthService.Login(new tbUserID
                        {
                        	userName = userName,
                            passWord = passWord,
                            language = _language,
                            hreflang = hreflang
                        });

                        LoaderPage.GoToAsync(3f);
                    }
                    else
                    {
                        if (_language == "English")
                        {
                            await DisplayAlert("Please try again", "The username or password does not match.", "OK");
                        }
                        else
                        {
                            await DisplayAlert("Inténtelo de nuevo", "El nombre de usuario o la contraseña no coinciden.", "OK");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Shows the raw exception message, untranslated, for any failure in authentication or
            // login.
            await DisplayAlert("Error", ex.Message, "OK");
        }
    }

    void LanguageButton_Clicked(object sender, EventArgs e)
    {
        // Any value other than "English" becomes "English", so repeated taps alternate strictly
        // between the two languages.
        if (_language == "English")
            _language = "Spanish";
        else
            _language = "English";

        SetLanguage(_language);
    }

    private async void OnSignUpTapped(object sender, EventArgs e)
    {
        // The "//" prefix makes Shell navigate to an absolute route rather than pushing onto the
        // current stack.
        await Shell.Current.GoToAsync("//RegisterPage");
    }

    private async void OnForgotPasswordTapped(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("//ForgotPasswordPage");
    }

    void SetLanguage(string language)
    {
        // The preference is written before the switch, so an unmatched language would still be
        // saved while every text stays unchanged.
        Preferences.Set("SessionLanguage", _language);

        switch (language)
        {
            case "English":
                EmailLabel.Text = "Email / Parcelia ID";
                EmailEntry.Placeholder = "Email or Parcelia ID";
                PasswordLabel.Text = "Password";
                PasswordEntry.Placeholder = "Enter your Password";

                LoginButton.Text = "Sign in";
                notEnrolledYet.Text = "Not enrolled yet?";
                _signUpButton.Text = "Sign Up";
                _forgotPasswordButton.Text = "Forgot password?";
                break;

            case "Spanish":
                EmailLabel.Text = "Correo electrónico / Casillero";
                EmailEntry.Placeholder = "Correo electrónico o Casillero";
                PasswordLabel.Text = "Contraseña";
                PasswordEntry.Placeholder = "Introduzca su contraseña";

                LoginButton.Text = "Iniciar sesión";
                notEnrolledYet.Text = "¿Primera vez en belvoVo?";
                _signUpButton.Text = "Regístrate";
                _forgotPasswordButton.Text = "¿Olvidó su contraseña?";
                break;
        }
    }
}
