/*
 * Plays whole fights through the game's own input handling. Each test starts a new game, usually
 * takes a new party to the map with OnMap, and then enters a fight either by forcing a zone change
 * into zone 1 and walking or by calling start_npc. Buttons are pressed by type through GameRun,
 * which reaches Game1's private fields by reflection. Turn and PlayOut poll frame by frame,
 * clearing OKs until a member's turn or the fight's end. Random is reseeded where a result must
 * repeat, and bounded retry loops cover events that happen by chance, such as loot or escape.
 */
using System;
using System.Linq;
using Xunit;

namespace TalraRio.Tests
{
    public class FightTests
    {
        /// <summary>New Game, Begin, the story's pages through to the map in zone 0.</summary>
        internal static GameRun OnMap()
        {
            var run = new GameRun();
            // Until fails the test if button 55 has not appeared within its default of 600 frames.
            run.Press(12);
            run.Until(() => run.FindButton(55) >= 0, "Create Your Party");
            run.Press(55);
            run.Until(() => run.Mode == 6, "story");
            // Mode 6 is the story. At most six pages are turned, and the loop stops early once the
            // mode leaves the story.
            for (int k = 0; k < 6 && run.Mode == 6; k++)
            {
                // The wait also succeeds on leaving mode 6, because the last page may end the
                // story before another OK appears.
                run.Until(() => run.FindButton(3) >= 0 || run.Mode != 6, "story page");
                if (run.Mode == 6) run.Press(3);
            }
            // The map (mode 4) counts as reached only once the mode's hold has run down to zero or
            // below.
            run.Until(() => run.Mode == 4 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "map");
            Ok(run);   // Aunt Rose's opening talk
            // An engaged_npc of 0 confirms that the opening talk is over.
            Assert.Equal(0, Convert.ToInt32(run.Of("party", "engaged_npc")));
            return run;
        }

        /// <summary>Taps the open window's OK once its text is out, and lets the window close.</summary>
        static void Ok(GameRun run)
        {
            // Both button 3 and button 1 are taken as the OK. Up to 1500 frames are allowed for
            // the text to finish.
            run.Until(() => run.FindButton(3) >= 0 || run.FindButton(1) >= 0, "OK", 1500);
            run.Press(run.FindButton(3) >= 0 ? 3 : 1);
            // Fifteen frames give the window time to close before the caller goes on.
            run.Frames(15);
        }

        internal static void SetOf(GameRun run, string structField, string field, object value)
        {
            // Get returns a boxed copy of the struct, so the field is set on that box and the box
            // is written back with Set. ChangeType lets a caller pass 1f or an int whatever the
            // field's numeric type.
            var s = run.Get(structField);
            var f = s.GetType().GetField(field);
            f.SetValue(s, Convert.ChangeType(value, f.FieldType));
            run.Set(structField, s);
        }

        internal static object F(object o, string field) => o.GetType().GetField(field).GetValue(o);

        /// <summary>
        /// Counts occupied slots, not items: a slot holding three items counts once.
        /// </summary>
        internal static int Bag(GameRun run) => ((Array)run.Of("party", "inv")).Cast<object>().Count(x => Convert.ToInt32(F(x, "num")) > 0);

        /// <summary>
        /// The array is a reference inside the struct, so writing an element changes the live
        /// member. The tests rely on this for indexes 8 and 11.
        /// </summary>
        internal static float[] Stat(GameRun run, int p, string which = "stat") => (float[])run.At("pc", p, which);

        /// <summary>The prompts of the open notices.</summary>
        internal static string Notice(GameRun run)
        {
            // Joins the prompts of the active windows with "|". With nothing open the result is
            // empty, so Turn treats any letter in it as an open notice.
            var w = (Array)run.Get("window");
            return string.Join("|", w.Cast<object>()
                .Where(x => (bool)x.GetType().GetField("active").GetValue(x)).Select(x => (string)x.GetType().GetField("prompt").GetValue(x)));
        }

        internal static bool Enabled(GameRun run, int type, int? val1 = null)
        {
            // A missing button counts as not enabled, so callers need no separate FindButton
            // check.
            int i = run.FindButton(type, val1);
            if (i < 0) return false;
            var b = ((Array)run.Get("button")).GetValue(i);
            return !(bool)b.GetType().GetField("disabled").GetValue(b);
        }

        /// <summary>Takes zone 0's exit into zone 1 (unsafe) and walks there until an encounter starts a fight.</summary>
        static GameRun Encounter(GameRun run)
        {
            // Setting the hold's target, then the mode's hold, hold_id and fade_out, stands in for
            // stepping on the exit. The wait below expects zone 1 once the hold has run down.
            run.Set("hold_zone", 1); run.Set("hold_x", 261); run.Set("hold_y", 321);   // zone 0's exit into zone 1
            SetOf(run, "mode", "hold", 1f); SetOf(run, "mode", "hold_id", 4); SetOf(run, "mode", "fade_out", true);
            run.Until(() => Convert.ToInt32(run.Of("party", "zone")) == 1 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "zone 1");
            return Walk(run);
        }

        /// <summary>Walks the D-pad right and left until an encounter starts a fight.</summary>
        static GameRun Walk(GameRun run)
        {
            // Walking calls get_input and game_loop directly instead of Frame, so the D-pad can be
            // written after the touch screen is read. The direction flips every 100 frames: frames
            // 0 to 99 use index 5, and 100 to 199 use index 4. After 3000 frames the mode assert
            // fails.
            for (int i = 0; i < 3000 && run.Mode == 4; i++)
            {
                Microsoft.Xna.Framework.FrameworkDispatcher.Update();
                run.Call("get_input");
                ((int[])run.Get("input_button"))[i / 100 % 2 == 0 ? 5 : 4] = 1;   // D-pad right, then left
                // The first argument is fixed at 1f here, whereas FrameWith passes the running
                // total.
                run.Call("game_loop", 1f, 1 / 30f);
            }
            Assert.Equal(5, run.Mode);
            // Mode 5 is the fight. An encounter raises createFightBG, and the single Frame below
            // is expected to clear it.
            Assert.True((bool)run.Get("createFightBG"));
            run.Frame();   // Draw builds the backdrop
            Assert.False((bool)run.Get("createFightBG"));
            return run;
        }

        /// <summary>Waits for a member's turn, closing the first battle's help and an ambush's OK.</summary>
        static void Turn(GameRun run)
        {
            run.Until(() =>
            {
                // Each polled frame first clears an OK or button 82. The turn counts as reached
                // when fight_mode is 20, button 4 is up and no notice is open. Leaving the fight
                // also ends the wait, so callers check the mode themselves.
                if (run.FindButton(3) >= 0) run.Press(3);
                if (run.FindButton(82) >= 0) run.Press(82);
                return run.Int("fight_mode") == 20 && run.FindButton(4) >= 0 && !Notice(run).Any(char.IsLetter) || run.Mode != 5;
            }, "a member's turn");
        }

        /// <summary>Plays on by Auto, OK and Take All until the fight is over.</summary>
        static void PlayOut(GameRun run, bool takeAll = true)
        {
            run.Until(() =>
            {
                // Only one action is taken per frame, in this order of priority: OK, Take All on
                // loot (val1 -1), button 97, then Auto on a turn. The limit of 6000 frames is ten
                // times Until's default.
                if (run.FindButton(3) >= 0) run.Press(3);
                else if (takeAll && Enabled(run, 102, -1)) run.Press(102, -1);
                else if (Enabled(run, 97)) run.Press(97);
                else if (run.Int("fight_mode") == 20 && run.FindButton(96) >= 0) run.Press(96);
                return run.Mode != 5;
            }, "the fight's end", 6000);
        }

        [Fact]
        public void EncounterFightOffersEachActionAndIsWonWithExpAndALevel()
        {
            var run = OnMap();
            // Reseeding after OnMap makes the encounter and its rolls repeat from run to run.
            run.Set("random", new Random(5));
            Stat(run, 0)[11] = Stat(run, 0, "stat_base")[11] - 1;   // a point short of level 2
            Encounter(run);
            Turn(run);
            // The active log lines are counted now, so the end can show that the fight added to
            // the log.
            int logged = ((Array)run.Get("fight_text")).Cast<object>().Count(t => (bool)t.GetType().GetField("active").GetValue(t));
            Assert.Equal(0, run.Int("fight_pc"));
            foreach (int t in new[] { 84, 86, 76, 88, 85, 96 }) Assert.True(run.FindButton(t) >= 0, "button " + t);
            // The val1 of the first enemy button found is kept, so it can be checked later as the
            // first member's target.
            int enemy = Convert.ToInt32(F(run.At("button", run.FindButton(90), "val"), "val1"));
            run.Press(90, enemy);   // tap on an enemy
            Turn(run);
            Assert.Equal(1, run.Int("fight_pc"));
            // The tap both sets the first member's action_target and passes the turn to the second
            // member.
            Assert.Equal(enemy, Convert.ToInt32(F(run.At("pc", 0, "battle"), "action_target")));
            run.Press(83);   // Back to the first member
            Turn(run);
            Assert.Equal(0, run.Int("fight_pc"));
            run.Press(84);   // Attack
            Turn(run);
            run.Press(88);   // Defend
            Turn(run);
            Assert.Equal(2, run.Int("fight_pc"));
            Assert.True(Enabled(run, 123));
            run.Press(123);   // the spell bar
            Turn(run);
            // The notice that follows shows that this spell waits for a target.
            run.Press(92);
            Assert.Contains("Choose a target for", Notice(run));
            run.Press(66, 0);   // heal the first member
            Turn(run);
            Assert.Equal(3, run.Int("fight_pc"));
            run.Press(96);   // Auto for the rest
            PlayOut(run);
            Assert.True(((Array)run.Get("fight_text")).Cast<object>().Count(t => (bool)t.GetType().GetField("active").GetValue(t)) > logged);
            run.Until(() => run.Mode == 4 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "back on the map");
            // Only the first member, set one point short, reaches level 2; the second stays at 1.
            Assert.Equal(2, Convert.ToInt32(run.At("pc", 0, "level")));
            Assert.Equal(1, Convert.ToInt32(run.At("pc", 1, "level")));
            Assert.True(Stat(run, 1)[11] >= 1);   // the same share of exp for each member
            // With a share s and a base b, the first member holds b-1+s before the level-up. This
            // assert expects s-1 afterwards, so the excess is kept. For example, with b=10 and
            // s=5, 14 becomes 4.
            Assert.Equal(Stat(run, 1)[11] - 1, Stat(run, 0)[11]);   // what was left over the line, once
            Assert.True(Convert.ToInt32(run.Of("party", "gold")) > 0);
            Assert.Equal(1, Convert.ToInt32(F(run.Of("party", "history"), "battles_win")));
        }

        [Fact]
        public void AnEncounterHoldsOnlyTheMobsThatFitItsRatingBudget()
        {
            // No party is needed: gen_fight is called directly on the start-up game.
            var run = new GameRun();
            for (int seed = 1; seed <= 10; seed++)
            {
                run.Set("random", new Random(seed));
                int budget = (int)run.Call("get_spread_result", run.Get("gs_mobs_per_fight"), 0.5f);
                // Reseeding again hands gen_fight the same stream, which the test takes to draw
                // the same budget first.
                run.Set("random", new Random(seed));
                run.Call("gen_fight", 30, 200, 1, 0f);   // zone 1's group of rating-2 mobs only
                var list = (int[])run.Of("fight", "list");
                float rating = 0;
                for (int n = 0; n < Convert.ToInt32(run.Of("fight", "mobs")); n++) rating += Convert.ToSingle(run.At("mob", list[n], "rating"));
                // The summed rating may fall one short of the budget but never exceeds it. For
                // example, a budget of 5 filled with rating-2 mobs gives 4.
                Assert.InRange(rating, budget - 1, budget);
            }
        }
    

        [Fact]
        public void LootIsRefusedWithAFullBagAndTakenWithRoom()
        {
            var run = OnMap();
            InventoryTests.FillBag(run);
            run.SetAt("setting", 2, "val", 1);   // the options' fast battle animations
            Encounter(run);
            for (int fights = 1; ; fights++)   // an enemy drops loot by chance: fight on until one does
            {
                Turn(run);
                run.Press(96);
                run.Until(() =>
                {
                    if (run.FindButton(3) >= 0) run.Press(3);
                    else if (Enabled(run, 97)) run.Press(97);
                    else if (run.Int("fight_mode") == 20 && run.FindButton(96) >= 0) run.Press(96);
                    // Take All with val1 -1 being enabled marks loot as offered. The wait also
                    // ends if the fight is over without any loot.
                    return Enabled(run, 102, -1) || run.Mode != 5;
                }, "loot or the fight's end", 9000);
                if (Enabled(run, 102, -1)) break;
                Assert.True(fights < 30, "no loot in 30 fights");
                run.Until(() => run.Mode == 4 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "back on the map");
                // Restoring index 8 to stat_max between fights keeps a run of fights from ending
                // in a loss.
                for (int p = 0; p < 4; p++) Stat(run, p)[8] = Stat(run, p, "stat_max")[8];   // rested, as at an inn
                Walk(run);
            }
            run.Press(102, -1);   // Take All
            // With FillBag's full inventory, Take All leaves the loot in place and shows the
            // full-bag notice.
            Assert.Contains("Your inventory is full", Notice(run));
            var loot = (Array)run.Of("fight", "loot");
            Assert.Contains(loot.Cast<object>(), x => Convert.ToInt32(F(x, "num")) > 0);
            InventoryTests.CloseNotices(run);

            var inv = (Array)run.Of("party", "inv");
            // inv is the live array of the party struct, but each slot is a struct, so every slot
            // is changed on a boxed copy and stored back with SetValue.
            for (int i = 0; i < inv.Length; i++) { var x = inv.GetValue(i); x.GetType().GetField("num").SetValue(x, 0); inv.SetValue(x, i); }   // the bag emptied again
            run.Press(102, -1);
            // Now that the bag has room, the same press empties every loot slot.
            Assert.DoesNotContain(loot.Cast<object>(), x => Convert.ToInt32(F(x, "num")) > 0);
            Assert.True(Bag(run) > 0);
            PlayOut(run);
            Assert.True(Bag(run) > 0);
        }
    

        /// <summary>A fight NPC of the table talked to: its window's OK starts its premade fight.</summary>
        static GameRun NpcFight(int n)
        {
            var run = OnMap();
            // Talking to NPC n opens its window, and the OK in Ok starts the fight.
            run.Call("start_npc", n);
            Ok(run);
            run.Until(() => run.Mode == 5, "the fight");
            // npc_use records which NPC the fight came from.
            Assert.Equal(n, Convert.ToInt32(run.Of("fight", "npc_use")));
            return run;
        }

        [Fact]
        public void RunFleesToTheMapButNotFromAnNpcFight()
        {
            var run = OnMap();
            Encounter(run);
            // Run is pressed only when a turn comes while the fight is still on.
            for (int tries = 1; run.Mode == 5; tries++)   // each member's escape succeeds by a 40% chance: run again until one does
            {
                Assert.True(tries <= 10, "no escape in 10 rounds");
                Turn(run);
                if (run.Mode == 5) run.Press(85);   // Run
                // A round ends either when the fight is left or when the next member's turn comes.
                run.Until(() => run.Mode != 5 || run.Int("fight_mode") == 20 && run.FindButton(4) >= 0, "the round's end", 6000);
            }
            var log = ((Array)run.Get("fight_text")).Cast<object>().Where(t => (bool)F(t, "active")).Select(t => (string)F(t, "text")).ToList();
            // Index 0 is skipped because the newest entry has no newer outcome to check.
            foreach (int i in Enumerable.Range(1, log.Count - 1).Where(i => log[i].Contains("looks for an escape")))
                Assert.Matches("escape failed!$|leads the party to safety!$", log[i - 1]);   // once, then its outcome: the log is newest first
            run.Until(() => run.Mode == 4 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "back on the map");
            Assert.Equal(1, Convert.ToInt32(F(run.Of("party", "history"), "battles_flee")));
            // Fleeing leaves the party in zone 1, where the encounter happened.
            Assert.Equal(1, Convert.ToInt32(run.Of("party", "zone")));

            // A new game is started, so the flee count above does not carry over.
            run = NpcFight(32);   // the goblin scout
            Turn(run);
            run.Press(85);
            Turn(run);
            Assert.Equal(5, run.Mode);
            Assert.Contains(((Array)run.Get("fight_text")).Cast<object>(), t => (bool)F(t, "active") && ((string)F(t, "text")).Contains("escape is impossible"));
        }

        [Fact]
        public void TheLastPotionChosenTwiceIsUsedOnceAndThenFoundGone()
        {
            var run = OnMap();
            InventoryTests.AddItem(run, 4, 1, (int)run.Call("spell", 4, 1, 7, 0), 3);   // one healing potion
            // The potion's slot index becomes the val1 of the bag button 57.
            int p = InventoryTests.Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 4);
            Encounter(run);
            Stat(run, 1)[8] = 1;   // the second member nearly down
            for (int m = 0; m < 2; m++)   // the first two members each choose it for the second member
            {
                Turn(run);
                run.Press(86);   // the bag
                run.Press(57, p);
                run.Press(59);   // Use
                run.Press(66, 1);
            }
            Turn(run); run.Press(88);   // the others defend
            Turn(run); run.Press(88);
            Turn(run);
            var log = ((Array)run.Get("fight_text")).Cast<object>().Where(t => (bool)F(t, "active")).ToList();
            // The second use finds the potion gone: that log line heals 0, and only one line in
            // the whole log heals anything.
            Assert.Equal(0, Convert.ToInt32(F(log.Single(t => (string)F(t, "text") == "...but there were none left."), "healed")));
            Assert.Equal(1, log.Count(t => Convert.ToInt32(F(t, "healed")) > 0));
        }

        [Fact]
        public void ALostFightWakesThePartyAtTheSafeSpotWithLessGold()
        {
            var run = NpcFight(162);   // the goblin captain
            SetOf(run, "party", "gold", 100);
            // Every member at 1 in index 8, and only defending, makes the loss likely.
            for (int p = 0; p < 4; p++) Stat(run, p)[8] = 1;
            Turn(run);
            run.Press(88);   // each member defends
            Turn(run); run.Press(88);
            Turn(run); run.Press(88);
            Turn(run); run.Press(88);
            PlayOut(run);
            // A loss goes through story pages again before returning to the map.
            run.Until(() => run.Mode == 6, "the story");
            for (int k = 0; k < 6 && run.Mode == 6; k++)
            {
                run.Until(() => run.FindButton(3) >= 0 || run.Mode != 6, "story page");
                if (run.Mode == 6) run.Press(3);
            }
            run.Until(() => run.Mode == 4 && Convert.ToSingle(run.Of("mode", "hold")) <= 0, "the map");
            Assert.Equal(0, Convert.ToInt32(run.Of("party", "zone")));
            // The party had 100 gold and is left with 85, so the loss cost 15.
            Assert.Equal(85, Convert.ToInt32(run.Of("party", "gold")));
            Assert.Equal(2f, Stat(run, 0)[8]);
        }

        [Fact]
        public void ActingOutOfTurnIsRefused()
        {
            var run = OnMap();
            run.Set("random", new Random(5));
            Encounter(run);
            Turn(run);
            Assert.Equal(0, run.Int("fight_pc"));
            run.Press(76, 0);   // the first member's sheet
            run.Press(76, 1);   // the second member's
            InventoryTests.Tap(run, 79, 0, 1);   // the second member's weapon
            // On the first member's turn, acting on the second member's gear is refused with this
            // notice.
            Assert.Contains("You can only do that on their turn.", Notice(run));
        }
    }
}
