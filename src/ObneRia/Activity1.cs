/*
 * Android launcher activity that hosts the game. On creation it initializes Xamarin.Essentials,
 * hides the system bars in sticky immersive mode, configures the tracker, builds Game1, shows the
 * game's View as the screen content and starts the game. Permission results go to
 * Xamarin.Essentials first, then to the base handler.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using TalraRio;
using Microsoft.Xna.Framework;
using Xamarin.Essentials;
using Microsoft.Xna.Framework.Graphics;

namespace ObneRia
{
    /// <summary>
    /// The listed configuration changes are handled by the activity itself rather than recreating
    /// it, so rotation or keyboard changes do not tear down the running game.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, Icon = "@drawable/icon", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.ReverseLandscape, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize, Immersive = true)]
    public class Activity1 : Microsoft.Xna.Framework.AndroidGameActivity
    {
        Game1 _game;
        View _view;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Platform.Init(this, bundle);
            SystemUiFlags flags = SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.Immersive | SystemUiFlags.ImmersiveSticky;
            this.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;

            // This will configure the Tracker with your settings.
            Kochava.Tracker.Client.Configure(
                new Kochava.Tracker.Configuration
                {
                    AndroidAppGuid = "_YOUR_ANDROID_APP_GUID_",
                    IosAppGuid = "_YOUR_IOS_APP_GUID_"
                }
            );
            
            _game = new Game1();
            // The View is fetched from the game's services only after Game1 is constructed, and
            // must be set as content before Run.
            _view = _game.Services.GetService(typeof(View)) as View;

            SetContentView(_view);
            _game.Run();
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
           // Xamarin.Essentials needs these results to complete its own permission requests.
           Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        void Core_LoggingEvent(string message)
        {
        }
    }
}
