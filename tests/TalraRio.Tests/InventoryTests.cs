using System;
using System.Linq;
using System.Reflection;
using Xunit;
using static TalraRio.Tests.FightTests;

namespace TalraRio.Tests
{
    public class InventoryTests
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>Makes item[6] with the game's set_item and puts n of it in the bag with add_item, as loot and shops do.</summary>
        internal static int AddItem(GameRun run, int itype, int mat, int eff = 0, int use = 0, int n = 1, int strength = 0)
        {
            var items = (Array)run.Get("item");
            var args = new object[] { items.GetValue(6), itype, n, mat, 0, eff, use, 0 };
            typeof(Game1).GetMethod("set_item", All).Invoke(run.G, args);
            ((float[])F(args[0], "stat"))[2] = strength;   // "of Strength", as gen_item names it
            return Add(run, args[0], n);
        }

        /// <summary>add_item of an item struct: 0 when it all fit.</summary>
        internal static int Add(GameRun run, object item, int n = 1) =>
            (int)typeof(Game1).GetMethod("add_item", All).Invoke(run.G, new object[] { item, n, true });

        /// <summary>Fills every free bag slot with plain copies of the map (value -1).</summary>
        internal static void FillBag(GameRun run)
        {
            var map = ((Array)run.Get("item")).GetValue(1);
            while (Add(run, map) == 0) { }
        }

        internal static int Slot(GameRun run, Func<object, bool> which)
        {
            var inv = (Array)run.Of("party", "inv");
            for (int i = 0; i < inv.Length; i++) if (Convert.ToInt32(F(inv.GetValue(i), "num")) > 0 && which(inv.GetValue(i))) return i;
            return -1;
        }

        /// <summary>Presses the active button of this type whose val fields match, as a tap does.</summary>
        internal static void Tap(GameRun run, int type, int val1, int val2, int? val3 = null)
        {
            var buttons = (Array)run.Get("button");
            int b = Enumerable.Range(0, buttons.Length).First(i =>
            {
                var x = buttons.GetValue(i); var v = F(x, "val");
                return (bool)F(x, "active") && (int)F(x, "type") == type && (int)F(v, "val1") == val1 && (int)F(v, "val2") == val2 && (val3 == null || (int)F(v, "val3") == val3);
            });
            var val = F(buttons.GetValue(b), "val");
            var windows = (Array)run.Get("window");
            int w = Enumerable.Range(0, windows.Length).First(i => (bool)F(windows.GetValue(i), "active") && ((int[])F(windows.GetValue(i), "button_list")).Contains(b));
            run.Call("do_button", type, val1, val2, F(val, "val3"), F(val, "sval"), w, b);
            run.Frame();
        }

        internal static bool Disabled(GameRun run, int type, int val1, int val2)
        {
            var buttons = (Array)run.Get("button");
            return buttons.Cast<object>().Any(x => (bool)F(x, "active") && (int)F(x, "type") == type
                && (int)F(F(x, "val"), "val1") == val1 && (int)F(F(x, "val"), "val2") == val2 && (bool)F(x, "disabled"));
        }

        internal static void CloseNotices(GameRun run)
        {
            for (int i = 0; i < 20 && Notice(run).Any(char.IsLetter); i++) { run.Press(1); run.Frames(10); }
        }

        [Fact]
        public void BagUseEquipUnequipDropAndSort()
        {
            var run = OnMap();
            AddItem(run, 6, 3, strength: 3);   // a Tin Longsword of Strength
            var potion = run.Call("spell", 4, 1, 7, 0);
            AddItem(run, 4, 1, (int)potion, 3, 2);   // two healing potions
            Add(run, ((Array)run.Get("item")).GetValue(1));   // the invasion plans, value -1
            Stat(run, 0)[8] = 1;

            run.Press(77);   // the bag from the map
            Assert.True(run.FindButton(57) >= 0);
            int p = Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 4);
            run.Press(57, p);   // item details
            Assert.True(run.FindButton(59) >= 0);
            run.Press(59);   // Use
            run.Press(66, 0);   // on the first member
            Assert.True(Stat(run, 0)[8] > 1);
            Assert.Equal(1, Convert.ToInt32(F(((Array)run.Of("party", "inv")).GetValue(p), "num")));

            CloseNotices(run);
            run.Press(77);
            float str = Stat(run, 0)[2];
            int s = Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 6);
            run.Press(57, s);
            Tap(run, 103, 0, 0);   // Equip on the first member's main hand
            Assert.Equal(3, Convert.ToInt32(F(((Array)run.At("pc", 0, "equip")).GetValue(0), "material")));
            Assert.True(run.FindButton(79, 0) >= 0, "the character sheet");
            Assert.Equal(str + 3, Stat(run, 0)[2]);
            Assert.True(run.FindButton(0) >= 0 && ((Array)run.Get("button")).Cast<object>().Any(b => (bool)F(b, "active") && (string)F(b, "text") == (str + 3).ToString()), "the sheet shows the new strength");
            Assert.Equal(1, Convert.ToInt32(F(((Array)run.Of("party", "inv")).GetValue(s), "material")));   // the old sword went to the bag

            Tap(run, 79, 0, 0);   // the equipped sword's details
            run.Press(65);   // Un-Equip
            Assert.Equal(0, Convert.ToInt32(F(((Array)run.At("pc", 0, "equip")).GetValue(0), "num")));
            run.Press(76, 0);   // the first member's sheet
            Assert.Equal(str, Stat(run, 0)[2]);

            int plans = Slot(run, x => (int)F(x, "value") == -1);
            run.Press(77);
            run.Press(57, plans);
            Assert.True(Disabled(run, 58, plans, 0), "Drop is disabled for the plans");
            run.Press(57, s);
            run.Press(58, s);   // Drop
            Assert.Contains("Click Yes to drop", Notice(run));
            run.Press(63, 0);   // Yes
            Assert.Equal(0, Convert.ToInt32(F(((Array)run.Of("party", "inv")).GetValue(s), "num")));

            run.Press(105);   // Sort: potions first
            Assert.Equal(4, Convert.ToInt32(F(((Array)run.Of("party", "inv")).GetValue(0), "item_type")));
        }
    

        [Fact]
        public void AFullBagRefusesUnequipAndHandsThatMustEmpty()
        {
            var run = OnMap();
            AddItem(run, 16, 2);   // a staff, two-handed
            AddItem(run, 19, 2);   // a shortsword
            FillBag(run);
            int staff = Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 16);
            int sword = Slot(run, x => Convert.ToInt32(F(x, "item_type")) == 19);

            run.Press(77);
            run.Press(57, staff);
            Tap(run, 103, 1, 0);   // the rogue has a sword in the other hand
            Assert.Contains("not enough room in your inventory to remove the item from your other hand", Notice(run));
            Assert.Equal(15, Convert.ToInt32(F(((Array)run.At("pc", 1, "equip")).GetValue(0), "item_type")));   // still the dagger
            CloseNotices(run);

            run.Press(77);
            run.Press(57, sword);
            Tap(run, 57, sword, 0, 2);   // the off-hand slot
            Tap(run, 103, 2, 1);   // the mage holds a staff
            Assert.Contains("not enough room in your inventory to remove the heavy weapon", Notice(run));
            Assert.Equal(0, Convert.ToInt32(F(((Array)run.At("pc", 2, "equip")).GetValue(1), "num")));
            CloseNotices(run);

            run.Press(76, 0);
            Tap(run, 79, 0, 0);   // the warrior's sword
            run.Press(65);   // Un-Equip
            Assert.Contains("not enough room in your inventory to remove that", Notice(run));
            Assert.Equal(1, Convert.ToInt32(F(((Array)run.At("pc", 0, "equip")).GetValue(0), "num")));
        }
    }
}
