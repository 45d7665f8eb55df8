// Stand-in for the Android host's start: Android creates the MainLauncher activity and calls its
// OnCreate, which creates the game and runs it.
public static class Program
{
    public static void Main()
    {
        new ObneRia.Activity1().PerformCreate(null);
    }
}
