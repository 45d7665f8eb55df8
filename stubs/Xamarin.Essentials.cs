// Stand-in for Xamarin.Essentials (its NuGet package only throws off Android): the members the
// game calls. Launcher records each address it is asked to open instead of starting a browser.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public static class DeviceInfo
    {
        public static string Model => Environment.MachineName;
    }

    public static class Launcher
    {
        public static readonly List<Uri> Opened = new List<Uri>();
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            lock (Opened) Opened.Add(uri);
            return Task.FromResult(true);
        }
    }
}
