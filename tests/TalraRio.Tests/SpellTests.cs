/*
 * Tests learning, casting, removing and forgetting spells on the map, and the refusals for each,
 * with helpers imported from FightTests and InventoryTests. Spells and effects are chosen from the
 * game's own effect table by their fields rather than by fixed numbers, so the tests follow
 * whatever the data holds. Each test adds a spell book to the inventory, learns it through the
 * inventory screen, then drives the character sheet and reads pc, buff and effect fields by
 * reflection.
 */
using System;
using System.Linq;
using Xunit;
using static TalraRio.Tests.FightTests;
using static TalraRio.Tests.InventoryTests;

namespace TalraRio.Tests
{
    public class SpellTests
    {
        static int[] Spells(GameRun run, int p) => ((Array)run.At("pc", p, "spell")).Cast<object>().Select(Convert.ToInt32).ToArray();
        /// <summary>
        /// A "when" of 2 marks a battle-only effect, which Caster and SpellRefusals rely on.
        /// </summary>
        static int When(GameRun run, int eff) => Convert.ToInt32(F(((Array)run.Get("effect")).GetValue(eff), "when"));
        /// <summary>The member whose first spell is (not) battle-only.</summary>
        static int Caster(GameRun run, bool battleOnly) => Enumerable.Range(0, 4).First(p => Spells(run, p)[0] > 0 && (When(run, Spells(run, p)[0]) == 2) == battleOnly);
        /// <summary>The first level-1 effect of the game's table after Well Rested (1) that fits.</summary>
        static int Effect(GameRun run, Func<object, bool> fits)
        {
            var e = (Array)run.Get("effect");
            // Starts at index 2 to pass over index 0 and Well Rested at 1, covering 2 up to
            // Length-1; First throws if no effect fits.
            return Enumerable.Range(2, e.Length - 2).First(i => (bool)F(e.GetValue(i), "active") && (int)F(e.GetValue(i), "level") == 1
                && (int)F(e.GetValue(i), "rest") == 0 && (int)F(e.GetValue(i), "save") == 0 && fits(e.GetValue(i)));
        }
        static object Buff(GameRun run, int p, int slot) => ((Array)run.At("pc", p, "buff")).GetValue(slot);
        /// <summary>
        /// A spell book is item type 14 carrying the effect, which Learn and the checks below look
        /// for.
        /// </summary>
        static int Book(GameRun run, int eff) => AddItem(run, 14, 1, eff, 5);

        /// <summary>
        /// Opens the inventory, selects the slot holding the book for this effect, presses Learn,
        /// then picks member p.
        /// </summary>
        static void Learn(GameRun run, int eff, int p)
        {
            run.Press(77);
            run.Press(57, Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 14 && Convert.ToInt32(F(x, "effect")) == eff));
            run.Press(64);   // Learn
            run.Press(66, p);
        }

        [Fact]
        public void ASpellIsLearnedCastOnTheMapAndForgottenAndABuffRemoved()
        {
            var run = OnMap();
            int h = Caster(run, false), heal = Spells(run, h)[0];
            int shield = Effect(run, x => !(bool)F(x, "bad") && (float)F(x, "dur") > 0 && (int)F(x, "when") != 2 && (int)F(x, "target") == 1
                && ((float[])F(x, "powered"))[5] > 0.5f == ((float[])F(((Array)run.Get("effect")).GetValue(heal), "powered"))[5] > 0.5f);   // powered as the healer's heal
            Book(run, shield);
            Learn(run, shield, h);
            Assert.Contains(shield, Spells(run, h));
            Assert.Equal(-1, Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 14));   // the book is used up
            Assert.True(run.FindButton(80, h) >= 0, "the sheet shows the spell");

            // Member 0's stat 8 is set to 1 so the heal must raise it; stat 9 is the caster's
            // mana, which casting must lower.
            Stat(run, 0)[8] = 1;
            float mana = Stat(run, h)[9];
            Tap(run, 80, h, Array.IndexOf(Spells(run, h), heal));
            run.Press(92);   // Cast
            run.Press(66, 0);
            Assert.True(Stat(run, 0)[8] > 1);
            Assert.True(Stat(run, h)[9] < mana);
            CloseNotices(run);

            run.Press(76, h);
            Tap(run, 80, h, Array.IndexOf(Spells(run, h), shield));
            run.Press(92);
            run.Press(66, 0);
            CloseNotices(run);
            // The shield may land on member 0 or on the caster, so the first of 10 buff slots with
            // a positive duration on either is taken, then the member holding it.
            int b = Enumerable.Range(0, 10).First(i => Convert.ToSingle(F(Buff(run, 0, i), "dur")) > 0 || Convert.ToSingle(F(Buff(run, h, i), "dur")) > 0);
            int on = Convert.ToSingle(F(Buff(run, 0, b), "dur")) > 0 ? 0 : h;
            Assert.Equal(shield, Convert.ToInt32(F(Buff(run, on, b), "effect")));
            run.Press(76, on);
            Tap(run, 78, on, b);   // the buff
            run.Press(93);   // Remove
            Assert.Equal(0f, Convert.ToSingle(F(Buff(run, on, b), "dur")));

            run.Press(76, h);
            Tap(run, 80, h, Array.IndexOf(Spells(run, h), shield));
            run.Press(94);   // Forget
            Assert.DoesNotContain(shield, Spells(run, h));
            Assert.Contains("returned to your inventory", Notice(run));
            Assert.True(Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 14) >= 0);
        }

        [Fact]
        public void SpellRefusals()
        {
            var run = OnMap();
            int h = Caster(run, false), heal = Spells(run, h)[0];
            Book(run, heal);
            Learn(run, heal, h);
            Assert.Contains("already known", Notice(run));
            CloseNotices(run);

            var known = (Array)run.At("pc", 0, "spell");
            // Fills every slot of member 0's spell array with results of the game's spell call,
            // converted to the array's element type, so learning finds no free slot.
            for (int i = 0; i < known.Length; i++) known.SetValue(Convert.ChangeType(run.Call("spell", 1 + i % 6, 1 + i / 6, 1, 0), known.GetType().GetElementType()), i);
            Learn(run, heal, 0);
            Assert.Contains("no free spell slots", Notice(run));
            CloseNotices(run);

            int m = Caster(run, true);   // the wizard's bolt is for battle only
            run.Press(76, m);
            Tap(run, 80, m, 0);
            Assert.True(Disabled(run, 92, 1, 0), "a battle-only spell cannot be cast on the map");

            Stat(run, h)[9] = 0;
            run.Press(76, h);
            Tap(run, 80, h, 0);
            Assert.True(Disabled(run, 92, 1, 0), "not enough mana");

            // With the bag full, forgetting is refused because the book cannot go back to the
            // inventory, and the spell stays known.
            FillBag(run);
            run.Press(94);   // Forget
            Assert.Contains("not enough room in your inventory for this spell book", Notice(run));
            Assert.Contains(heal, Spells(run, h));
            CloseNotices(run);

            int weaken = Effect(run, x => (bool)F(x, "bad") && (float)F(x, "dur") > 0);
            // Casts the harmful effect directly so it shows among member 0's buffs, where Remove
            // must then be disabled.
            run.Call("cast", weaken, -1, 0, 1f, false);
            int b = Enumerable.Range(0, 10).First(i => Convert.ToSingle(F(Buff(run, 0, i), "dur")) > 0);
            run.Press(76, 0);
            Tap(run, 78, 0, b);
            Assert.True(Disabled(run, 93, 0, b), "a harmful effect cannot be removed");
        }
    }
}
