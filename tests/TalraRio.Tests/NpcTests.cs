/*
 * Exercises the NPC table through start_npc, checking each NPC's effect by reading the text of the
 * open windows. NewGame taps through the story to the map, where the first NPC window is already
 * open; most facts call Ok once to close it before talking to anyone. Game state is read and
 * written by reflection through GameRun, and struct values such as party have to be written back
 * after a change.
 */
using System;
using System.Linq;
using Xunit;

namespace TalraRio.Tests
{
    /// <summary>The NPC table load_npcs builds, used through start_npc as a tap or step does.</summary>
    public class NpcTests
    {
        /// <summary>New Game, Begin, then the story window's OK tapped through to the map.</summary>
        static GameRun NewGame()
        {
            var r = new GameRun();
            r.Press(12);
            r.Until(() => r.Mode == 3, "Create Your Party");
            r.Press(55);
            r.Until(() => r.Mode == 6, "story");
            // Taps through at most 10 story pages, each wait allowing up to 1500 frames for the OK
            // button while the text comes out.
            for (int i = 0; i < 10 && r.Mode == 6; i++)
            {
                r.Until(() => r.FindButton(3) >= 0 || r.Mode != 6, "the story's OK", 1500);
                if (r.Mode == 6) r.Press(3);
            }
            r.Until(() => r.Mode == 4 && (float)r.Of("mode", "hold") <= 0, "map");
            return r;
        }

        /// <summary>Taps the open window's OK once its text is out, and lets the window close.</summary>
        static void Ok(GameRun r)
        {
            r.Until(() => r.FindButton(3) >= 0 || r.FindButton(1) >= 0, "OK", 1500);
            // Takes whichever closing button is shown, preferring type 3 over type 1.
            r.Press(r.FindButton(3) >= 0 ? 3 : 1);
            r.Frames(15);
        }

        static void CloseAll(GameRun r)
        {
            // Closes at most 10 windows, waiting 15 frames after each so the next one can show its
            // button.
            for (int i = 0; i < 10 && r.FindButton(1) >= 0; i++) { r.Press(1); r.Frames(15); }
        }

        /// <summary>
        /// Two frames after start_npc let the window open before Texts reads it.
        /// </summary>
        static void Talk(GameRun r, int n) { r.Call("start_npc", n); r.Frames(2); }

        static int Status(GameRun r, int n) => (int)r.At("npc", n, "status");
        static int Gold(GameRun r) => (int)r.Of("party", "gold");
        /// <summary>
        /// Get returns a boxed copy of the party struct; without the Set the new gold would be
        /// lost.
        /// </summary>
        static void SetGold(GameRun r, int g) { var p = r.Get("party"); p.GetType().GetField("gold").SetValue(p, g); r.Set("party", p); }

        /// <summary>
        /// Sums num over every slot holding the id, so split stacks add up.
        /// </summary>
        static int Held(GameRun r, int itemId) => ((Array)r.Of("party", "inv")).Cast<object>()
            .Where(i => (int)i.GetType().GetField("item_id").GetValue(i) == itemId).Sum(i => (int)i.GetType().GetField("num").GetValue(i));

        /// <summary>The text of every open window: pages, prompts and button labels.</summary>
        static string Texts(GameRun r)
        {
            string s = "";
            // Reads only windows 1 through 18; window 0 is never included.
            foreach (var w in ((Array)r.Get("window")).Cast<object>().Skip(1).Take(18))
            {
                var t = w.GetType();
                if (!(bool)t.GetField("active").GetValue(w)) continue;
                // Pieces are joined without separators, which is why a label and its value run
                // together as "Gold350".
                foreach (var seg in (Array)t.GetField("seg").GetValue(w)) s += seg.GetType().GetField("sval").GetValue(seg);
                s += t.GetField("prompt").GetValue(w);
                // Negative entries in button_list are empty and skipped.
                foreach (int b in (int[])t.GetField("button_list").GetValue(w))
                    if (b >= 0) { var bt = ((Array)r.Get("button")).GetValue(b); s += bt.GetType().GetField("text").GetValue(bt); }
            }
            return s;
        }

        [Fact]
        public void NewGameOpensWithAuntRoseAndTheQuestLogsFirstStage()
        {
            var r = NewGame();
            Assert.Equal(0, (int)r.Of("party", "zone"));
            Assert.Contains("bag of wheat from the cellar", Texts(r));
            Assert.Equal(1, Status(r, 39));
            Ok(r);
            r.Press(117);
            Assert.Contains("Your Aunt Rose is preparing for the morning rush", Texts(r));
        }

        [Fact]
        public void EveryLoadResetsTheWholeTable()
        {
            var r = new GameRun();
            // These statuses differ from the ones a fresh load sets, so the asserts after New Game
            // show the reload put them back.
            r.SetAt("npc", 30, "status", 4);
            r.SetAt("npc", 39, "status", 0);
            r.SetAt("npc", 163, "status", 2);
            r.Press(12);   // New Game runs load_custom again
            Assert.Equal(2, Status(r, 30));
            Assert.Equal(1, Status(r, 39));
            Assert.Equal(0, Status(r, 163));
            Assert.False((bool)r.At("npc", 163, "active"));
            Assert.True((bool)r.At("npc", (int)r.Get("NPC_VEHICLE_BOAT"), "active"));
        }

        [Fact]
        public void TalkerDoorKeyContainerSwitchAndBreakable()
        {
            var r = NewGame();
            Ok(r);
            Talk(r, 45);
            Assert.Contains("Fine weather", Texts(r));
            Ok(r);
            // After its one line the talker's status becomes 2.
            Assert.Equal(2, Status(r, 45));

            Talk(r, 46);
            Assert.Contains("It appears to be locked...", Texts(r));
            Ok(r);
            Assert.Equal(1, Status(r, 46));

            Talk(r, 30);
            Assert.Contains("Rusted Key", Texts(r));
            // The container hands over the key, item id 2; a second search gives nothing more.
            Assert.Equal(1, Held(r, 2));
            Ok(r);
            Talk(r, 30);
            Assert.Contains("There's nothing left to take...", Texts(r));
            Ok(r);
            Assert.Equal(1, Held(r, 2));

            Talk(r, 46);
            Assert.Contains("The rusted key turns", Texts(r));
            Ok(r);
            // Opening with the key sets status 4, makes the door walkable (solid 0) and uses up
            // the key.
            Assert.Equal(4, Status(r, 46));
            Assert.Equal(0, (int)r.At("npc", 46, "solid"));
            Assert.Equal(0, Held(r, 2));

            Talk(r, 48);
            Ok(r);
            // Using the switch at 48 turns npc 49 off and sets the switch itself to 4.
            Assert.Equal(0, Status(r, 49));
            Assert.Equal(4, Status(r, 48));

            Talk(r, 51);
            Assert.Equal(0, Status(r, 51));
            // The breakable's gold is the party's only gold, since a new game starts with none
            // (see the store test).
            Assert.Equal(5, Gold(r));
        }

        [Fact]
        public void ThePortalTakesThePartyToTheCellar()
        {
            var r = NewGame();
            Ok(r);
            Talk(r, 188);
            r.Until(() => (int)r.Of("party", "zone") == 3 && (float)r.Of("mode", "hold") <= 0, "the cellar");
            // The cellar is zone 3, and the leader arrives at x = 16 tiles * 32 = 512 pixels.
            Assert.Equal(16 * 32f, ((Microsoft.Xna.Framework.Vector2)r.At("pc", 0, "loc")).X);
        }

        [Fact]
        public void TheStoreSellsOnlyForEnoughGold()
        {
            var r = NewGame();
            Ok(r);
            Talk(r, 43);
            Ok(r);
            r.Press(67);      // Buy
            r.Press(71, 0);   // the Tent
            r.Press(60);      // Buy 1 with no gold
            Assert.Contains("you don't have enough gold", Texts(r));
            Assert.Equal(0, Held(r, 12));
            SetGold(r, 1000);
            r.Press(60);
            // The Tent costs 650: 1000 - 650 = 350 is left.
            Assert.Equal(350, Gold(r));
            Assert.Equal(1, Held(r, 12));
            Assert.Contains("Gold350", Texts(r));   // the label, then the new amount below it
        }

        [Fact]
        public void TheActionButtonUsesTheNpcBelowAndRightOfTheLeaderAtAHighFrameRate()
        {
            var r = NewGame();
            Ok(r);
            // The inn keeper is at tile (38, 24); from above the leader faces 0 and from the left
            // it faces 2, so both cases must find the same NPC.
            foreach (var (x, y, face) in new[] { (38, 23, 0), (37, 24, 2) })   // above and left of the inn keeper
            {
                r.SetAt("pc", 0, "loc", new Microsoft.Xna.Framework.Vector2(x * 32, y * 32));
                r.SetAt("pc", 0, "face", face);
                // The action button is set after get_input has read the touch screen, so the touch
                // read cannot clear it; a 1/200 s frame tests a high frame rate.
                r.FrameWith(() => ((int[])r.Get("input_button"))[1] = 1, 1 / 200f);   // the D-pad's action button
                r.Frames(2);
                Assert.Contains("Welcome to the inn.", Texts(r));
                CloseAll(r);
            }
        }

        [Fact]
        public void TheInnRestsForItsCostAndOpensSaveAndManage()
        {
            var r = NewGame();
            Ok(r);
            var hp = (float[])r.At("pc", 0, "stat");
            var max = (float[])r.At("pc", 0, "stat_max");
            // stat is an array, so these writes change pc 0's stats directly without writing the
            // struct back.
            hp[8] = 1; hp[9] = 0;
            SetGold(r, 5);
            Talk(r, 42);
            Ok(r);
            r.Press(69);   // Rest (10 gold)
            r.Press(75);   // Rest now
            // Five gold is less than the 10 the rest costs, so nothing is spent.
            Assert.Contains("you don't have enough gold", Texts(r));
            Assert.Equal(5, Gold(r));
            SetGold(r, 25);
            r.Press(75);
            r.Until(() => r.Mode == 4 && (float)r.Of("mode", "hold") <= 0 && r.Int("resting") == 0, "rested", 900);
            // 25 - 10 = 15 after the paid rest.
            Assert.Equal(15, Gold(r));
            hp = (float[])r.At("pc", 0, "stat");
            Assert.Equal(max[8], hp[8]);
            Assert.Equal(max[9], hp[9]);
            Assert.Equal(2, Status(r, 42));
            Assert.Contains("fully rested", Texts(r));

            r.Press(70);   // the inn opens again after the night: Save Game   // Save Game
            Assert.True(r.FindButton(73) >= 0, "save slots");
            r.Press(110);  // Manage Party
            Assert.True(r.FindButton(113) >= 0, "party members");
        }

        [Fact]
        public void TheTinkerUpgradesWithMaterialsAndGold()
        {
            var r = NewGame();
            Ok(r);
            Talk(r, 44);
            Ok(r);
            r.Press(106);   // Upgrade, with no materials
            Assert.Contains("don't have enough raw materials", Texts(r));
            CloseAll(r);
            // Ten each of items 7, 8 and 9, 30 in all, so a successful upgrade leaves fewer than
            // 30 and less than 1000 gold.
            foreach (int id in new[] { 7, 8, 9 }) r.Call("add_item", ((Array)r.Get("item")).GetValue(id), 10, true);
            SetGold(r, 1000);
            Talk(r, 44);
            Ok(r);
            r.Press(106);
            r.Press(107);   // the first piece of gear
            r.Press(109);   // Upgrade
            Assert.Contains("has been increased", Texts(r));
            Assert.True(Gold(r) < 1000);
            Assert.True(Held(r, 7) + Held(r, 8) + Held(r, 9) < 30);
        }

        [Fact]
        public void AFightNpcStartsItsFight()
        {
            var r = NewGame();
            Ok(r);
            Talk(r, 32);
            Assert.Contains("A goblin scout!", Texts(r));
            Ok(r);
            r.Until(() => r.Mode == 5, "the fight");
            // The fight records npc 32 as its source, and its list starts with 24.
            Assert.Equal(32, (int)r.Of("fight", "npc_use"));
            Assert.Equal(24, ((int[])r.Of("fight", "list"))[0]);
        }
    }
}
