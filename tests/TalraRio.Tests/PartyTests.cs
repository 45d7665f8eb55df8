using System;
using System.Linq;
using Xunit;

namespace TalraRio.Tests
{
    public class PartyTests
    {
        static GameRun NewParty(GameRun run = null)
        {
            run ??= new GameRun();
            run.Press(12);   // New Game
            run.Until(() => run.Mode == 3, "Create Your Party");
            run.Frames(30);
            Tap(run, run.Int("GAME_W") / 2, run.Int("GAME_H") / 2);   // the welcome text over it, then its OK
            run.Press(3);
            run.Frames(15);
            Assert.Equal(1, Enumerable.Range(1, 18).Count(w => (bool)run.At("window", w, "active")));
            return run;
        }

        /// <summary>Begin, then the story window's text tapped through to the map.</summary>
        static GameRun Begin(GameRun run)
        {
            run.Press(55);
            run.Until(() => run.Mode == 6, "story");
            for (int i = 0; i < 10 && run.Mode == 6; i++)
            {
                Tap(run, run.Int("GAME_W") / 2, run.Int("GAME_H") / 2);
                if (run.FindButton(3) >= 0) run.Press(3);
                run.Frames(30);
            }
            run.Until(() => run.Mode == 4 && run.Of("mode", "hold") is float h && h <= 0, "map");
            return run;
        }

        static void Tap(GameRun run, int x, int y)
        {
            run.FrameWith(() => { run.Set("click", 1); run.Set("click_x", x); run.Set("click_y", y); });
            run.Frame();
        }

        static (int, int) Tile(GameRun run)
        {
            var loc = run.At("pc", 0, "loc");
            float F(string n) => Convert.ToSingle(loc.GetType().GetField(n).GetValue(loc));
            return ((int)F("X") / 32, (int)F("Y") / 32);
        }

        [Fact]
        public void NewGameCreatesThePartyAndBeginsInLarkwood()
        {
            var run = NewParty();
            run.SetAt("pc", 1, "cls", 1);
            run.Press(51, 1);   // member two's left arrow from class 1 skips class 0
            Assert.Equal(9, Convert.ToInt32(run.At("pc", 1, "cls")));
            string name = (string)run.At("pc", 2, "name");
            run.Press(53, 2);   // Rename member three: the keyboard opens with the name
            while (run.Get("keyboard_text") is string t && t.Length > 0) run.Press(34, 37);   // backspace
            run.Press(35);   // Done with nothing typed: the name stays
            Assert.Equal(name, run.At("pc", 2, "name"));
            Assert.Equal(-1, run.FindButton(35));
            run.Press(53, 2);
            while (run.Get("keyboard_text") is string t && t.Length > 0) run.Press(34, 37);
            for (int i = 0; i < 16; i++) run.Press(34, 10 + i);   // A..P: the keyboard keeps 15
            run.Press(35);
            Assert.Equal("ABCDEFGHIJKLMNO", run.At("pc", 2, "name"));
            Begin(run);
            Assert.Equal(0, run.Of("party", "zone"));
            Assert.Equal((42, 29), Tile(run));
        }
    
        static void Hold(GameRun run, int dir, int frames)   // the D-pad held: input_button 2 up, 3 down, 4 left, 5 right
        {
            for (int i = 0; i < frames; i++) run.FrameWith(() => ((int[])run.Get("input_button"))[dir] = 1);
        }

        /// <summary>
        /// Taps through the opening talk. NPC 39 comes from load_npcs; while the table lacks it,
        /// start_npc leaves the party engaged with it, which holds the zone's exits shut.
        /// </summary>
        static GameRun Talked(GameRun run)
        {
            for (int i = 0; i < 20 && Enumerable.Range(1, 18).Any(w => (bool)run.At("window", w, "active")); i++)
            {
                Tap(run, run.Int("GAME_W") / 2, run.Int("GAME_H") / 2);
                if (run.FindButton(3) >= 0) run.Press(3);
                run.Frames(15);
            }
            if (Convert.ToInt32(run.At("npc", 39, "status")) == 0) SetParty(run, "engaged_npc", 0);
            return run;
        }

        [Fact]
        public void LeaderWalksByPadAndTapStopsAtWallsAndLeavesByTheEdge()
        {
            var run = Talked(Begin(NewParty()));
            var grid = (Array)run.Get("grid");
            void Wall(int wx, int wy) { var c = grid.GetValue(wx, wy); c.GetType().GetField("solid").SetValue(c, 1); grid.SetValue(c, wx, wy); }
            Wall(45, 29);   // three tiles right of the start
            Hold(run, 5, 60);   // D-pad right
            Assert.Equal((44, 29), Tile(run));

            Wall(44, 31);   // across the way to the tapped tile: the path goes round it
            run.SetAt("setting", 7, "val", 0);   // tap-to-walk
            float zoom = Convert.ToSingle(run.Of("camera", "zoom"));
            int x = run.Int("GAME_W") / 2, y = run.Int("GAME_H") / 2 + (int)(3 * 32 * zoom);
            run.FrameWith(() => { run.Set("click", 1); run.Set("click_x", x); run.Set("click_y", y); });
            run.FrameWith(() => { run.Set("click", 3); run.Set("click_x", x); run.Set("click_y", y); });
            run.Frames(90);
            Assert.Equal((44, 32), Tile(run));

            run.SetAt("setting", 7, "val", 1);
            ToOverworld(run);

            // Arriving on Larkwood's door did not take the party back in; off it and on again,
            // walking south, does: in at Larkwood's entry point for that facing. Into a safe zone
            // from an unsafe one: the autosave slot is written.
            Assert.Null(GameRun.ReadStored("slot_4"));
            Hold(run, 2, 15);
            for (int i = 0; i < 60 && Convert.ToSingle(run.Of("mode", "hold")) <= 0; i++) Hold(run, 3, 1);
            run.Until(() => Convert.ToInt32(run.Of("party", "zone")) == 0 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "Larkwood's door");
            Assert.Equal((24, 2), Tile(run));
            run.Until(() => GameRun.ReadStored("slot_4") != null, "autosave");
        }
    
        static object Party(GameRun run, string field) => run.Of("party", field);

        static void SetParty(GameRun run, string field, object value)
        {
            var party = run.Get("party");
            party.GetType().GetField(field).SetValue(party, value);
            run.Set("party", party);
        }

        /// <summary>What a save holds of the party, as text, to compare before and after.</summary>
        static string Snapshot(GameRun run)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append($"gold {Party(run, "gold")} zone {Party(run, "zone")} at {Tile(run)}\n");
            for (int p = 0; p < 4; p++)
            {
                var stat = (float[])run.At("pc", p, "stat");
                var equip = (Array)run.At("pc", p, "equip");
                sb.Append($"{run.At("pc", p, "name")} cls {run.At("pc", p, "cls")} lv {run.At("pc", p, "level")} hp {stat[8]} mp {stat[9]} exp {stat[11]} ");
                sb.Append(string.Join(",", (float[])run.At("pc", p, "stat_base")) + " " + string.Join(",", (float[])run.At("pc", p, "stat_extra")) + " ");
                for (int e = 0; e < 8; e++) { var it = equip.GetValue(e); object F(string n) => it.GetType().GetField(n).GetValue(it); if ((int)F("num") > 0) sb.Append(F("name") + ";"); }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        [Fact]
        public void SaveStateReturnsToTitleAndResumeBringsThePartyBack()
        {
            var run = Talked(Begin(NewParty()));
            Hold(run, 5, 20);
            Hold(run, 3, 20);
            SetParty(run, "gold", 123);
            var stat = (float[])run.At("pc", 1, "stat");
            stat[8] = 7; stat[9] = 1; stat[11] = 42;   // a wounded, tired member with some experience
            string before = Snapshot(run);

            run.Press(4);    // Options
            run.Press(28);   // Save State and Exit
            run.Press(63, 6);   // Yes
            run.Until(() => run.Mode == 2 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "title");
            Assert.NotNull(GameRun.ReadStored("slot_5"));
            Assert.Equal(-1, run.FindButton(10));

            run.Press(36);   // Resume
            run.Until(() => run.Mode == 4, "map");
            Assert.Equal(before, Snapshot(run));
            Assert.Null(GameRun.ReadStored("slot_5"));
            Assert.Equal(2, run.At("savegame", 4, "status"));
        }

        [Fact]
        public void LoadListsSlotsAndRefusesEmptyAndForeignOnes()
        {
            var run = Talked(Begin(NewParty()));
            run.Call("open_window", 55, 0);   // the save-slot list an inn opens
            run.Press(73, 0);   // Slot 1
            run.Press(63, 1);   // Yes
            run.Until(() => GameRun.ReadStored("slot_1") != null, "slot 1 saved");
            string saved = Snapshot(run);
            Game1.WriteStringToDisk("slot_2", "this is not a saved game");
            Game1.WriteStringToDisk("slot_3", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("nor is this one")));

            run = new GameRun(clearStorage: false);
            run.Press(10);   // Load Game
            Assert.False(Button(run, 11, 0, "disabled") is true);
            Assert.Contains((string)run.At("savegame", 0, "description"), Texts(run));
            for (int slot = 1; slot <= 3; slot++)   // text that is not a save (twice), the empty autosave
                Assert.True((bool)Button(run, 11, slot, "disabled"), "slot " + (slot + 1));
            run.Press(11, 0);
            run.Until(() => run.Mode == 4, "map");
            Assert.Equal(saved, Snapshot(run));
        }

        static object Button(GameRun run, int type, int val1, string field)
        {
            var b = ((Array)run.Get("button")).GetValue(run.FindButton(type, val1));
            return b.GetType().GetField(field).GetValue(b);
        }

        static string[] Texts(GameRun run) => ((Array)run.Get("button")).Cast<object>()
            .Where(b => (bool)b.GetType().GetField("active").GetValue(b)).Select(b => (string)b.GetType().GetField("text").GetValue(b)).ToArray();
    
        static bool Open(GameRun run, int type) => Enumerable.Range(1, 18).Any(w => (bool)run.At("window", w, "active") && (int)run.At("window", w, "type") == type);

        [Fact]
        public void OptionsToggleSaveAndSurviveARestart()
        {
            var run = new GameRun();
            int[] toggles = { 0, 1, 2, 6, 7, 10 };   // music, sound, fast battle, auto rebuff, D-pad, cloud save
            var before = toggles.Select(j => (int)run.At("setting", j, "val")).ToArray();
            run.Press(4);   // Options
            foreach (int j in toggles)
            {
                run.Press(8, j);
                Assert.Equal(1 - before[Array.IndexOf(toggles, j)], run.At("setting", j, "val"));
                Assert.Equal((int)run.At("setting", j, "val") == 1 ? "X" : "", Button(run, 8, j, "text"));
            }
            foreach (int type in new[] { 17, 15, 16 })   // What's New, About, Credits open and close
            {
                run.Press(type);
                int wt = type == 17 ? 10 : type == 15 ? 3 : 7;
                Assert.True(Open(run, wt), "window " + wt);
                run.Press(1);
                run.Frames(15);
                Assert.False(Open(run, wt), "window " + wt);
            }
            run.Press(4);
            run.Press(9);   // Done
            var stored = GameRun.ReadStored("settings").Split(';');
            foreach (int j in toggles) Assert.Equal((1 - before[Array.IndexOf(toggles, j)]).ToString(), stored[3 + j]);

            run = new GameRun(clearStorage: false);
            foreach (int j in toggles) Assert.Equal(1 - before[Array.IndexOf(toggles, j)], run.At("setting", j, "val"));

            Talked(Begin(NewParty(run)));
            run.Press(4);
            run.Press(7);   // Main Menu
            run.Press(63, 2);   // Yes
            run.Until(() => run.Mode == 2 && run.FindButton(12) >= 0, "title");
        }
    
        static int Titled(GameRun run, string title) => Enumerable.Range(1, 18).FirstOrDefault(w => (bool)run.At("window", w, "active") && (string)run.At("window", w, "title") == title);

        static void CastPortal(GameRun run, int zone)
        {
            var effects = (Array)run.Get("effect");
            int portal = Enumerable.Range(1, effects.Length - 1).First(e => run.At("effect", e, "port") is var p && Convert.ToInt32(p.GetType().GetField("zone").GetValue(p)) == zone);
            run.Call("cast", portal, -1, 4, 1f);
            run.Until(() => Convert.ToInt32(Party(run, "zone")) == zone && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "zone " + zone);
        }

        [Fact]
        public void ZoneMapNeedsAMapAndQuestLogOpenFromTheMapScreen()
        {
            var run = Talked(Begin(NewParty()));
            run.Press(100);   // Map: Larkwood has its own
            Assert.True(Open(run, 61));
            run.Press(1);
            run.Frames(15);
            Assert.False(Open(run, 61));
            run.Press(117);   // Quest log
            Assert.True(Titled(run, "Quest Log") > 0);
            run.Press(1);
            run.Frames(15);
            Assert.Equal(0, Titled(run, "Quest Log"));

            // The Underworld has no map of its own: past Sharkuk Camp's edge, the map needs one found.
            CastPortal(run, 40);
            for (int i = 0; i < 300 && Convert.ToSingle(run.Of("mode", "hold")) <= 0; i++) Hold(run, 5, 1);
            run.Until(() => Convert.ToInt32(Party(run, "zone")) == 39 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "the Underworld");
            run.Press(100);
            Assert.False(Open(run, 61));
            Assert.Contains(Enumerable.Range(1, 18), w => (bool)run.At("window", w, "active") && ((string)run.At("window", w, "prompt")).StartsWith("You have not yet found a map"));
            run.Press(1);
            ((int[])Party(run, "has_map"))[39] = 1;   // as a map found in battle marks it
            run.Frames(15);
            run.Press(100);
            Assert.True(Open(run, 61));
        }

        /// <summary>The D-pad held down to Larkwood's south edge, which leads into the Overworld (zone 1).</summary>
        static void ToOverworld(GameRun run)
        {
            for (int i = 0; i < 300 && Convert.ToSingle(run.Of("mode", "hold")) <= 0; i++) Hold(run, 3, 1);
            run.Until(() => Convert.ToInt32(Party(run, "zone")) == 1 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "zone 0's exit");
            Assert.Equal((261, 321), Tile(run));
        }

        [Fact]
        public void BoatSailsThePondAndLandsAtTheDockAirshipFliesAndLands()
        {
            var run = Talked(Begin(NewParty()));
            void Aboard(int vehicle) => run.Until(() => Convert.ToInt32(Party(run, "vehicle")) == vehicle && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "vehicle " + vehicle, 900);
            SetParty(run, "boat_x", 256); SetParty(run, "boat_y", 326); SetParty(run, "boat_z", 1);   // below Larkwood's dock (256,325)
            SetParty(run, "air_x", 254); SetParty(run, "air_y", 328); SetParty(run, "air_z", 1);   // west of the pond
            run.SetAt("setting", 7, "val", 0);   // tap-to-walk
            ToOverworld(run);
            run.Call("find_path", 261, 321, 256, 326, 0);   // as a tap on the boat: walked to, then boarded
            Aboard(1);
            Assert.Equal((256, 326), Tile(run));
            Hold(run, 5, 15);
            Assert.Equal((259, 326), Tile(run));
            Hold(run, 5, 60);   // the pond's east shore stops it
            Assert.Equal((267, 326), Tile(run));
            Hold(run, 4, 90);
            Assert.Equal((256, 326), Tile(run));
            Tap(run, run.Int("GAME_W") / 2, run.Int("GAME_H") / 2 - (int)(32 * Convert.ToSingle(run.Of("camera", "zoom"))));   // the dock
            Aboard(0);
            Assert.Equal((256, 325), Tile(run));
            Assert.Equal((256, 326), ((int)Party(run, "boat_x"), (int)Party(run, "boat_y")));

            run.Call("find_path", 256, 325, 254, 328, 0);   // the airship
            Aboard(2);
            Hold(run, 5, 45);   // across the pond
            Assert.Equal((269, 328), Tile(run));
            run.Press(101);   // Land
            Aboard(0);
            Assert.Equal((269, 328), ((int)Party(run, "air_x"), (int)Party(run, "air_y")));
        }
    }
}
