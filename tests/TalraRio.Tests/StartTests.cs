/*
 * Two xUnit tests. The first reads values from game data that GameRun builds, looking them up by
 * kind, index and field. The second starts the activity on its own thread and reads the activity's
 * private game field by reflection until a Game1 appears. It then waits for loading to finish and
 * the title mode, checks the title buttons, and exits.
 */
using System.Reflection;
using System.Threading;
using Xunit;

namespace TalraRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameDataBuilds()
        {
            using var run = new GameRun();
            Assert.Equal("Larkwood", run.At("zone", 0, "name"));
            Assert.Equal(512, run.At("zone", 1, "size"));
            Assert.Equal("Blackguard", run.At("cls", 2, "name"));
            Assert.Equal("Rusted Key", run.At("item", 2, "name"));
        }

        [Fact]
        public void ActivityStartsTheGameToItsTitleScreen()
        {
            GameRun.ClearStorage();
            var activity = new ObneRia.Activity1();
            var gameField = typeof(ObneRia.Activity1).GetField("_game", BindingFlags.Instance | BindingFlags.NonPublic);
            var host = new Thread(() =>
            {
                GameRun.UseThisThread();
                activity.PerformCreate(null);   // returns when the game exits
            });
            host.Start();

            GameRun run = null;
            // Polls at most 600 times at 50 ms each, about 30 seconds. It stops once a run exists,
            // load_complete is -1 and Mode is 2.
            for (int i = 0; i < 600 && (run == null || run.Int("load_complete") != -1 || run.Mode != 2); i++)
            {
                Thread.Sleep(50);
                if (run == null && gameField.GetValue(activity) is Game1 g) run = new GameRun(g);
            }
            Assert.NotNull(run);
            Thread.Sleep(200);   // the title's buttons are made on the frame that enters mode 2
            Assert.Equal(2, run.Mode);
            Assert.True(run.FindButton(12) >= 0, "New Game");
            Assert.True(run.FindButton(10) >= 0, "Load Game");
            Assert.True(run.FindButton(4) >= 0, "Options");
            run.G.Exit();
            // Exit lets PerformCreate return and the host thread end. Join fails the test if that
            // takes over ten seconds.
            Assert.True(host.Join(10000));
        }
    }
}
