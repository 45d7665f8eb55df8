// Stand-in for the Android host (Mono.Android and MonoGame's Android activity): only the members
// that ObneRia.Activity1 uses, doing nothing that the desktop build needs. The real host creates
// the activity and calls OnCreate; Program.cs does that here.
using System;

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80, ScreenLayout = 0x100, ScreenSize = 0x400 }
    public enum LaunchMode { SingleInstance = 3 }
    public enum ScreenOrientation { ReverseLandscape = 8 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Views
{
    [Flags]
    public enum SystemUiFlags { Fullscreen = 0x4, HideNavigation = 0x2, Immersive = 0x800, ImmersiveSticky = 0x1000 }
    public enum StatusBarVisibility { Visible = 0 }
    public class View
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }
    }
    public class Window
    {
        public View DecorView { get; } = new View();
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public bool Immersive { get; set; }
    }

    public class Activity
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();
        public Android.Views.View ContentView { get; private set; }
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        // What the system calls when it starts the activity.
        public void PerformCreate(Android.OS.Bundle savedInstanceState) { OnCreate(savedInstanceState); }
        // The view is the device's touch screen: here the pointer acts as the finger.
        public void SetContentView(Android.Views.View view)
        {
            ContentView = view;
            Android.Views.TouchScreen.Attach();
        }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity { }
}
