/*
 * Drives a full fishing session through the game's own buttons and checks what happens to the
 * catch. ToThePond starts a seeded game, reaches the map and walks to the pond shore in zone 1
 * with find_path. Catch must run next, on that same run: it presses the one action button through
 * each casting step and reels until the catch window opens. Fish counts the fish in the bag, and
 * the two facts check keeping a catch with room in the bag and with every slot taken.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace TalraRio.Tests
{
    public class FishingTests
    {
        /// <summary>
        /// FishOk's val1 picks the choice in the catch window, 1 for Keep and 0 for Release, as
        /// Catch's last two asserts show.
        /// </summary>
        const int FishStart = 121, FishAction = 118, FishOk = 119, FishEnd = 120;

        static Point Tile(GameRun run)
        {
            var loc = (Vector2)run.At("pc", 0, "loc");
            // Pixels become tiles by dividing by 32 and truncating, e.g. loc (8352, 10272) gives
            // tile (261, 321).
            return new Point((int)(loc.X / 32), (int)(loc.Y / 32));
        }

        static int Zone(GameRun run) => (int)run.Of("party", "zone");
        static int Action(GameRun run) => (int)run.Of("fishing", "action");
        static string ActionText(GameRun run) => (string)run.At("button", run.FindButton(FishAction), "text");

        /// <summary>Walks with the game's own path finding (tap-to-walk), a few tiles at a time.</summary>
        static void WalkTo(GameRun run, int x, int y)
        {
            int zone = Zone(run);
            // Stops after 20 hops, on the target tile, or once the zone changes, so a walk that
            // crosses a map edge ends in the new zone.
            for (int hop = 0; hop < 20 && Tile(run) != new Point(x, y) && Zone(run) == zone; hop++)
            {
                var at = Tile(run);
                // Each hop aims at most 4 tiles along each axis, e.g. from x 38 toward 42 it aims
                // at 42, but from x 30 it aims at 34.
                run.Call("find_path", at.X, at.Y, at.X + Math.Clamp(x - at.X, -4, 4), at.Y + Math.Clamp(y - at.Y, -4, 4), 0);
                Assert.True((bool)run.Get("path_done"), "a path from " + at);
                // A change of zone also ends the wait, because the path cannot finish once the map
                // has switched.
                run.Until(() => !(bool)run.Get("path_done") || Zone(run) != zone, "the end of the path");
            }
        }

        /// <summary>
        /// New Game, then into zone 0 as Begin does (without the Aunt Rose talk that Begin's story
        /// leads to), tap-to-walk chosen in Options, out of Larkwood's north edge into zone 1 and
        /// down to the pond's shore, facing the water.
        /// </summary>
        static GameRun ToThePond(int seed)
        {
            var run = new GameRun(seed: seed);
            run.Press(12);
            run.Until(() => run.Mode == 3 && run.FindButton(55) >= 0, "party creation");
            // Calling these methods directly reaches the map without the story window that
            // NpcTests' NewGame has to tap through.
            run.Call("outfit_party", 0);
            run.Call("rest", 1);
            run.Call("change_mode", 4);
            run.Until(() => run.Mode == 4 && (float)run.Of("mode", "hold") <= 0, "the map");
            run.Press(4);
            run.Press(8, 7);
            run.Press(9);
            // Tile (42, 1) lies at zone 0's north edge, so this walk ends by the zone check once
            // the party crosses into zone 1.
            WalkTo(run, 42, 1);
            run.Until(() => Zone(run) == 1 && (float)run.Of("mode", "hold") <= 0, "zone 1");
            Assert.Equal(new Point(261, 321), Tile(run));
            WalkTo(run, 261, 325);
            // One more frame lets the facing update before it is checked.
            run.Frame();
            Assert.Equal(0, run.At("pc", 0, "face"));
            return run;
        }

        /// <summary>Fish button, then Begin Cast, Cast Now, Stop Line and Reel until the catch window.</summary>
        static void Catch(GameRun run)
        {
            // A fresh seeded Random makes the fish behave the same however many draws the walk
            // used.
            run.Set("random", new Random(2));   // the fish's chances, whatever the walk drew
            int fish = (int)run.Get("fish_button");
            Assert.True(((Rectangle)run.At("button", fish, "rect")).X >= 0, "the fish button is on screen");
            run.Press(FishStart);
            run.Until(() => run.Mode == 7 && run.FindButton(FishAction) >= 0 && Action(run) == 0, "fishing");
            Assert.Equal("Begin Cast", ActionText(run));
            run.Press(FishAction);
            Assert.Equal("Cast Now", ActionText(run));
            run.Frames(30);
            run.Press(FishAction);
            Assert.Equal("Stop Line", ActionText(run));
            run.Frames(15);
            run.Press(FishAction);
            run.Until(() => Action(run) == 3, "the bobber in the water");
            Assert.Equal("Reel", ActionText(run));
            // Presses Reel only while a fish is hooked and reeling plus its pulling is under 280,
            // and otherwise lets a frame pass, e.g. 200 + 70 presses but 150 + 140 waits; the loop
            // stops after 3000 steps.
            for (int i = 0; i < 3000 && Action(run) == 3; i++)
            {
                int hooked = (int)run.Of("fishing", "fish");
                if (hooked >= 0 && (float)run.Of("fishing", "reeling") + (float)run.At("fish", hooked, "pulling") < 280) run.Press(FishAction);
                else run.Frame();
            }
            // A loop that ran out of steps still leaves action at 3, and this assert fails on it.
            Assert.Equal(5, Action(run));
            Assert.True(run.FindButton(FishOk, 1) >= 0, "Keep");
            Assert.True(run.FindButton(FishOk, 0) >= 0, "Release");
        }

        /// <summary>
        /// Counts bag slots, not items: a stack of three fish adds one, and empty slots (num 0) add
        /// nothing.
        /// </summary>
        static int Fish(GameRun run)
        {
            var inv = (Array)run.Of("party", "inv");
            int n = 0, fishType = run.Int("ITEM_FISH");
            for (int i = 0; i < inv.Length; i++)
            {
                var it = inv.GetValue(i);
                if ((int)it.GetType().GetField("num").GetValue(it) > 0 && (int)it.GetType().GetField("item_type").GetValue(it) == fishType) n++;
            }
            return n;
        }

        [Fact]
        public void FishAtThePondKeepTheCatchAndExitToTheMap()
        {
            var run = ToThePond(1);
            Catch(run);
            run.Press(FishOk, 1);
            Assert.Equal(1, Fish(run));
            // Action returns to 0 after Keep, so the session is ready to cast again.
            Assert.Equal(0, Action(run));
            run.Press(FishEnd);
            run.Until(() => run.Mode == 4 && (float)run.Of("mode", "hold") <= 0, "back on the map");
            Assert.Equal(1, Zone(run));
            // Leaving puts the party back on the tile it fished from.
            Assert.Equal(new Point(261, 325), Tile(run));
        }

        [Fact]
        public void KeepingACatchWithAFullBagReleasesIt()
        {
            var run = ToThePond(1);
            Catch(run);
            var inv = (Array)run.Of("party", "inv");
            for (int i = 0; i < inv.Length; i++)
            {
                var it = inv.GetValue(i);
                // Every slot gets num 1, so no slot is free; SetValue writes the changed copy
                // back, because GetValue returns a boxed copy of the struct.
                it.GetType().GetField("num").SetValue(it, 1);
                inv.SetValue(it, i);
            }
            run.Press(FishOk, 1);
            // The full bag means the fish is released, so none is kept.
            Assert.Equal(0, Fish(run));
            Assert.Equal(0, Action(run));
            var windows = (Array)run.Get("window");
            Assert.Contains(Enumerable.Range(0, windows.Length).Select(w => windows.GetValue(w)),
                w => (bool)w.GetType().GetField("active").GetValue(w) && ((string)w.GetType().GetField("prompt").GetValue(w)).Contains("not enough room"));
        }
    }
}
