/*
 * Keeps the session in device storage and in static flags. Login and Logout write the credentials
 * to preferences and secure storage. The flags record whether the app and the embedded web views
 * are logged in. GetUserID reads the stored values back, GetLoginUrl builds a web login path from
 * them, and AuthenticateUser checks credentials against the API.
 */
using evdeVo.Models;
using evdeVo.Views;
using System.Net.Http;
using System.Text.Json;

namespace evdeVo.Services
{
    public class AuthService
    {
        public static bool isUserLogged { get; set; }
        public static bool isWebviewUserLogged { get; set; }

        public static void Login(tbUserID auth)
        {
            Preferences.Set("SessionUsr", auth.userName);
            // Wait blocks until the secure write finishes, so the password is stored before the
            // flag is set.
            SecureStorage.Default.SetAsync("SessionPsw", auth.passWord).Wait();
            Preferences.Set("SessionLanguage", auth.language);
            Preferences.Set("SessionHrefLang", auth.hreflang);
            isUserLogged = true;
        }

        public static void LoginWebview()
        {
            isWebviewUserLogged = true;
            UpdateWebview();
        }

        public static void UpdateWebview()
        {
            // Raises the flag on eight page classes. AccountPage, for example, rebuilds its web
            // view source on its next appearance and then clears the flag.
            AccountPage.updateNext = true;
            ForgotPasswordPage.updateNext = true;
            RegisterPage.updateNext = true;
            CalculatorPage.updateNext = true;
            HomePage.updateNext = true;
            PrealertPage.updateNext = true;
            TrackingPage.updateNext = true;
            MainPage.updateNext = true;
        }

        public static void Logout()
        {
            Preferences.Set("SessionUsr", "");
            // Earlier versions kept the password in preferences.
            Preferences.Set("SessionPsw", "");
            SecureStorage.Default.Remove("SessionPsw");
            // GetUserID uses this same Spanish default when the key is absent.
            Preferences.Set("SessionLanguage", "Spanish");
            Preferences.Set("SessionHrefLang", "");
            isUserLogged = false;
        }
        public static void LogoutWebview()
        {
            isWebviewUserLogged = false;
            UpdateWebview();
        }

        public static bool IsLoggedOnDevice()
        {
            string sessionUsr = Preferences.Get("SessionUsr", "");

            // Any non-empty stored user name counts as logged on, and Logout writes an empty one.
            return sessionUsr != "";
        }
        public static tbUserID GetUserID()
        {
            if (IsLoggedOnDevice())
            {
                tbUserID auth = new tbUserID();
                auth.userName = Preferences.Get("SessionUsr", "");
                // A null from secure storage falls back to the preferences value, and then to an
                // empty string.
                auth.passWord = SecureStorage.Default.GetAsync("SessionPsw").Result ?? Preferences.Get("SessionPsw", "");
                auth.language = Preferences.Get("SessionLanguage", "Spanish");
                auth.hreflang = Preferences.Get("SessionHrefLang", "");
                return auth;
            }
            else
            {
                return new tbUserID();
            }
        }
        public static string GetLoginUrl(string returnUrl = "~/")
        {
            if (IsLoggedOnDevice())
            {
                tbUserID auth = GetUserID();
                string language = "Spanish";
                string usr = auth.userName;
                string psw = auth.passWord;
                string lng = auth.language;
                if (lng != "")
                {
                    language = lng;
                }

                // Only the exact value English maps to EN. Spanish, or any other value, maps to
                // SP.
                if (language == "English") language = "EN";
                else language = "SP";

                return $"Identity/Account/Login?usr={Uri.EscapeDataString(usr ?? "")}&psw={Uri.EscapeDataString(psw ?? "")}&DWBerPIxh3KI={language}&returnUrl={returnUrl}";
            }


            return "";
        }
        public async Task<tbUserAuth> AuthenticateUser(string token, string username, string password)
        {
            // Without the app's ApiService instance, the method returns an empty reply and makes
            // no call.
            if (App._apiService == null)
            {
                return new tbUserAuth();
            }
            var response = await App._apiService.GetAsync($"aut/User?token={Uri.EscapeDataString(token ?? "")}&usr={Uri.EscapeDataString(username ?? "")}&psw={Uri.EscapeDataString(password ?? "")}");
            // A JSON null gives a null object, which falls through to the empty reply. Malformed
            // JSON throws JsonException out of this method.
            var tbuserAuth = JsonSerializer.Deserialize<tbUserAuth>(response);
            if (tbuserAuth != null)
            {
                return tbuserAuth;
            }
            return new tbUserAuth();
        }
    }
}
