// Stand-in for the Android host's start: Android creates the MainLauncher activity and calls its
// OnCreate. The pointer acts as the device's finger, since the game reads only the touch panel.
using Microsoft.Xna.Framework.Input.Touch;

public static class Program
{
    public static void Main()
    {
        TouchPanel.EnableMouseTouchPoint = true;
        new ObneRia.Activity1().PerformCreate(null);
    }
}
