/*
 * Builds an older-format save string by hand and checks how start-up and parse_legacy_uwp_save
 * deal with it. The first two facts write it under legacy_slot_1 and start a game that keeps the
 * stored files; start-up moves the save into slot_1 and deletes the old key. The item record
 * copies item 2 from a running game, so its fields match the game's own table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace TalraRio.Tests
{
    public class LegacySaveTests
    {
        /// <summary>
        /// An older-version save, written by hand in the order parse_legacy_uwp_save reads it: a
        /// party of four in Larkwood with 123 gold and one Rusted Key, its leader named Aria.
        /// </summary>
        static string OldSave(GameRun run)
        {
            // Fields are joined with ';' at the end, so the list order is the order the parser
            // reads them in.
            var f = new List<object> { 10, 0, 20130222, 4, 1, 1, 1, 1, "END" };   // version, type, marker, slots, pc_active x4, delimiter
            // The leader's position is stored in pixels, 42 * 32 = 1344 and 29 * 32 = 928, the
            // values the first fact expects in pc 0's loc; the play time is a string so the
            // decimal point does not depend on the current culture.
            f.AddRange(new object[] { 123, 0, 0, 0, 0, 0, 0, 0, 0, 0, 42 * 32, 29 * 32, 7, 6, 1, "3600.5" });   // gold .. zone, leader x/y in pixels, battles, play time
            object Item(string field) => run.At("item", 2, field);
            var stats = (float[])Item("stat");
            f.Add(1);   // items
            // The stat count comes before the stat values themselves.
            f.AddRange(new[] { Item("name"), Item("description"), stats.Length });
            // InvariantCulture keeps a '.' decimal point whatever culture the tests run under.
            f.AddRange(stats.Select(s => (object)s.ToString(CultureInfo.InvariantCulture)));
            f.AddRange(new[] { Item("effect"), Item("elem"), "0", Item("item_id"), Item("item_type"), Item("material"), 1, Item("tile"), 0, 0, 0, 0, Item("use_type"), Item("value") });
            f.Add(4);   // pcs
            string[] names = { "Aria", "Bran", "Cole", "Dara" };
            int[] classes = { 1, 4, 7, 8 };
            for (int p = 0; p < 4; p++)
            {
                f.AddRange(new object[] { names[p], classes[p], 3, "30", "10", "250", 7, 12, 0, 80, 0, "3600.5", 12 });
                // Each of the 12 stats gets a base and an extra value; stats 8 and 9 have their
                // own bases, 30 and 10.
                for (int s = 0; s < 12; s++) f.AddRange(new object[] { s == 8 ? "30" : s == 9 ? "10" : "5", "0" });   // base and extra of each stat
                f.AddRange(new object[] { 0, 0, 0 });   // buffs, spells, equipment
            }
            f.AddRange(new object[] { 0, 0 });   // npc states, maps
            return string.Join(";", f);
        }

        [Fact]
        public void AnOldSaveIsMigratedAtStartAndLoadsIntoTheMap()
        {
            // This game only supplies item 2; creating it clears storage, which happens before the
            // write, so the next game, started with clearStorage false, finds the legacy key.
            var text = OldSave(new GameRun());
            Game1.WriteStringToDisk("legacy_slot_1", text);
            var run = new GameRun(clearStorage: false);
            // Start-up has already migrated the save, so the legacy key is gone.
            Assert.Null(GameRun.ReadStored("legacy_slot_1"));
            run.Press(10);   // Load Game
            run.Frame();
            int slot = run.FindButton(11, 0);
            Assert.True(slot >= 0 && !(bool)run.At("button", slot, "disabled"), "slot 1 can be loaded");
            Assert.Contains("Aria", (string)run.At("savegame", 0, "description"));
            run.Press(11, 0);
            run.Until(() => run.Mode == 4 && (float)run.Of("mode", "hold") <= 0, "the map");
            Assert.Equal("Aria", run.At("pc", 0, "name"));
            Assert.Equal(123, run.Of("party", "gold"));
            Assert.Equal(0, run.Of("party", "zone"));
            Assert.Equal(new Vector2(42 * 32, 29 * 32), run.At("pc", 0, "loc"));
            Assert.StartsWith("L", (string)run.Get("save_guid"));
        }

        [Fact]
        public void ASecondStartDoesNotMigrateAgain()
        {
            var text = OldSave(new GameRun());
            Game1.WriteStringToDisk("legacy_slot_1", text);
            new GameRun(clearStorage: false);
            var migrated = GameRun.ReadStored("slot_1");
            Assert.NotNull(migrated);
            // A second start must leave slot_1 exactly as the first migration wrote it.
            new GameRun(clearStorage: false);
            Assert.Equal(migrated, GameRun.ReadStored("slot_1"));
        }

        [Fact]
        public void ASlotNumberTheParserRefusesChangesNothing()
        {
            var run = new GameRun();
            run.Call("parse_legacy_uwp_save", 6, OldSave(run));
            Assert.Null(GameRun.ReadStored("slot_6"));
            // No savegame entry has status 3 after the refused parse.
            Assert.Equal(0, ((Array)run.Get("savegame")).Cast<object>().Count(s => (int)s.GetType().GetField("status").GetValue(s) == 3));
        }
    }
}
