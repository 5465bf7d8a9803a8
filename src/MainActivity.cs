/*
 * Connects the Android process to the MAUI app: MainApplication builds it through
 * MauiProgram.CreateMauiApp, and MainActivity is the launcher activity, first shown with the
 * splash theme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace evdeVo
{
    /// <summary>
    /// The listed configuration changes are handled in place, so they do not recreate the activity.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }

    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
            : base(handle, ownership)
        { 

        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
