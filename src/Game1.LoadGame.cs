using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Plugin.StoreReview;
using Xamarin.Essentials;

namespace TalraRio {
    public partial class Game1 : Microsoft.Xna.Framework.Game {

        #region LoadGame

        /// <summary>
        /// Reads the base64 text stored under "slot_" plus slot + 1, decodes it to bytes and parses
        /// them in a fixed order. The header (format version, game version, check constant, class
        /// list, description) always updates savegame[slot], so save menus can show the slot. Only
        /// when preview is not 1 and the header passes are party, pc, npc and save_guid
        /// overwritten. Returns true only when the header passes and no exception is thrown. A
        /// valid slot previewed with preview == 1 also returns true.
        /// </summary>
        public Boolean load_game(int slot,int preview) {
            String str;
            Boolean fail = true;
            int n;
            int y, x;
            int i, j;
            int value;
            int pcs;
            int magic_num;                  // unique value that can be used to determine if the file is the correct format or not
            int file_ver;
            int status;
            double dbl;
            // Scratch buffers reused for every field: 4 bytes for each Int32, 8 for each double
            // and 1 for each bool, decoded with BitConverter in the machine's byte order.
            byte[] b_int = new byte[4];
            byte[] b_long = new byte[8];
            byte[] b_bool = new byte[1];
            Int32 game_version;
            DateTime start_time;

            start_time = DateTime.Now;

            // file_val is shared state that later code reads; slots are zero-based while disk keys
            // are one-based, so slot 0 reads "slot_1".
            file_val = slot;
            // Any preview value other than 1 means a full load into the live game state.
            slot_load = true;
            if (preview == 1) { slot_load = false; }        // slot is being loaded for a preview

            #region From64

            try {
                string savedata;
                string str64;
                byte[] bytes;

                // read the whole file from disk
                savedata = ReadStringFromDisk("slot_" + (file_val + 1).ToString(), "");
                // A missing slot comes back as the empty default, so the method returns false
                // without touching savegame[file_val].
                if (savedata == "") { return false; }

                str64 = savedata;
                // Malformed base64 throws FormatException, which the catch below turns into a
                // false result.
                bytes = System.Convert.FromBase64String(str64);
                n = bytes.Length;

                Log("load_game() preview=" + preview.ToString() + " slot_" + (file_val + 1).ToString() + ": " + n.ToString() + " bytes / " + str64.Length.ToString() + " str64");

                // The bytes are copied into a stream and rewound, so the first Read starts at
                // offset 0.
                MemoryStream ms = new MemoryStream();
                ms.Write(bytes, 0, bytes.Length);
                ms.Seek(0, SeekOrigin.Begin);

                if (ms != null) {
                    // An empty decoded buffer skips all parsing, leaving fail true and the slot
                    // entry unchanged.
                    if (ms.Length > 0) {
                        file_ver = 0;
                        // Each field follows the same pattern: Read returns 0 at end of stream, so
                        // the default set just before stays in place. A short file therefore
                        // yields defaults rather than an exception.
                        if (ms.Read(b_int, 0, 4) > 0) { file_ver = System.BitConverter.ToInt32(b_int, 0); }

                        game_version = -1;
                        if (ms.Read(b_int, 0, 4) > 0) { game_version = System.BitConverter.ToInt32(b_int, 0); }

                        magic_num = 0;
                        if (ms.Read(b_int, 0, 4) > 0) { magic_num = System.BitConverter.ToInt32(b_int, 0); }

                        n = 0;
                        // n is both the number of class entries copied into savegame[file_val].cls
                        // and part of the validity test below, which needs n > 0. Entries whose
                        // bytes are missing stay -1.
                        if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }
                        for (x = 0; x < n; x++) {
                            savegame[file_val].cls[x] = -1;
                            if (ms.Read(b_int, 0, 4) > 0) { savegame[file_val].cls[x] = System.BitConverter.ToInt32(b_int, 0); }
                        }

                        value = 0;
                        if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                        // Strings are stored as an Int32 length followed by one Int32 per
                        // character, cast to char. A 2-character description takes 4 + 2 * 4 = 12
                        // bytes.
                        str = "";
                        for (x = 0; x < value; x++) {
                            if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                        }
                        // All five checks must pass. The version may be equal to or newer than
                        // save_game_version. game_version must be non-negative, so a missing field
                        // left at -1 fails. The check constant must match exactly, the description
                        // needs at least 3 characters, and there must be at least one class entry.
                        // For example, a description "Ab" marks the slot unused even if everything
                        // else matches.
                        if (file_ver >= save_game_version && game_version >= 0 && magic_num == 20130222 && str.Length > 2 && n > 0) {
                            // correct file version and save structure
                            fail = false;
                            savegame[file_val].description = str;
                            savegame[file_val].status = 3;      // used

                        } else {
                            // incorrect file version
                            fail = true;
                            // A failed header also resets the slot's menu entry, even during a
                            // preview, so an unreadable slot is listed as empty.
                            savegame[file_val].description = "(empty)";
                            savegame[file_val].status = 2;      // unused
                        }

                        // From here on the read order must match the writer field for field. There
                        // are no tags or offsets, so adding, dropping or reordering one read
                        // shifts every later value.
                        if (slot_load && !fail) {
                            // load entire game state to memory
                            if (ms.Read(b_int, 0, 4) > 0) { party.gold = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.boat_x = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.boat_y = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.boat_z = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.air_x = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.air_y = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.air_z = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.leader = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.vehicle = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.zone = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { pc[0].loc.X = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { pc[0].loc.Y = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.history.battles = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.history.battles_win = System.BitConverter.ToInt32(b_int, 0); }
                            if (ms.Read(b_int, 0, 4) > 0) { party.history.battles_flee = System.BitConverter.ToInt32(b_int, 0); }
                            // Play time is written as an 8-byte double and narrowed to float here.
                            // Precision beyond about 7 significant digits is lost.
                            if (ms.Read(b_long, 0, 8) > 0) { party.history.seconds_played = (float)System.BitConverter.ToDouble(b_long, 0); }

                            n = 0;
                            // n is the inventory count, and record y fills party.inv[y]. Slots at
                            // or above n are not cleared by this method and keep whatever they
                            // held before.
                            if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }
                            for (y = 0; y < n; y++) {
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                str = "";
                                for (x = 0; x < value; x++) {
                                    if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                                }
                                party.inv[y].name = str;

                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                str = "";
                                for (x = 0; x < value; x++) {
                                    if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                                }
                                party.inv[y].description = str;

                                value = 0;
                                // The stat count comes first, then one 8-byte double per stat.
                                // Each stat is zeroed before its read, so a truncated stream
                                // leaves 0.
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                for (x = 0; x < value; x++) {
                                    party.inv[y].stat[x] = 0;
                                    if (ms.Read(b_long, 0, 8) > 0) { party.inv[y].stat[x] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                }

                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].effect = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].elem = value;
                                party.inv[y].elem_power = 0;
                                if (ms.Read(b_long, 0, 8) > 0) { party.inv[y].elem_power = (float)System.BitConverter.ToDouble(b_long, 0); }
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].item_id = value;
                                // Inventory item ids above 100 are reset to 0, so 101 becomes 0
                                // while 100 is kept.
                                if (party.inv[y].item_id > 100) party.inv[y].item_id = 0;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].item_type = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].material = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].num = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].tile = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                // unused1 through unused4 are still read and stored, because
                                // skipping them would misalign every following field.
                                party.inv[y].unused1 = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].unused2 = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].unused3 = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].unused4 = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].use_type = value;
                                value = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                party.inv[y].value = value;
                            }

                            // Each character read here is marked active. Characters with an index
                            // at or beyond pcs are marked inactive.
                            pcs = 0;
                            // With pcs = 3 and pc.Length = 6, entries 3 to 5 are marked inactive
                            // first, then entries 0 to 2 are filled and marked active.
                            if (ms.Read(b_int, 0, 4) > 0) { pcs = System.BitConverter.ToInt32(b_int, 0); }
                            for (i = pcs; i < pc.Length; i++) { pc[i].active = 0; }
                            for (i = 0; i < pcs; i++) {       // total pcs
                                pc[i].active = 1;

                                n = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }
                                str = "";
                                for (x = 0; x < n; x++) {
                                    if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                                }
                                pc[i].name = str;

                                // Class and level follow the name. Then come three doubles for
                                // stat slots 8, 9 and 11, in that order. No other pc[i].stat index
                                // is written here.
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].cls = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].level = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_long, 0, 8) > 0) { pc[i].stat[8] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                if (ms.Read(b_long, 0, 8) > 0) { pc[i].stat[9] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                if (ms.Read(b_long, 0, 8) > 0) { pc[i].stat[11] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].history.battles = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].history.best_round_damage = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].history.best_round_heal = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].history.total_damage = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { pc[i].history.total_heal = System.BitConverter.ToInt32(b_int, 0); }
                                // dbl starts at 0, so a missing play-time field gives 0 seconds
                                // instead of a leftover value.
                                dbl = 0;
                                if (ms.Read(b_long, 0, 8) > 0) { dbl = System.BitConverter.ToDouble(b_long, 0); }
                                pc[i].history.seconds_played = (float)dbl;

                                value = 0;
                                // Base and extra stats are interleaved per index: base[0],
                                // extra[0], base[1], ... so each index takes 16 bytes.
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                for (x = 0; x < value; x++) {
                                    if (ms.Read(b_long, 0, 8) > 0) { pc[i].stat_base[x] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                    if (ms.Read(b_long, 0, 8) > 0) { pc[i].stat_extra[x] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                }

                                value = 0;
                                // Each buff record is 29 bytes: a 1-byte bool (any nonzero byte
                                // reads as true), four Int32 fields, a double narrowed to float,
                                // then a final Int32 tile.
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                for (x = 0; x < value; x++) {
                                    if (ms.Read(b_bool, 0, 1) > 0) { pc[i].buff[x].bad = System.BitConverter.ToBoolean(b_bool, 0); }
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].buff[x].caster = System.BitConverter.ToInt32(b_int, 0); }
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].buff[x].counters = System.BitConverter.ToInt32(b_int, 0); }
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].buff[x].dur = System.BitConverter.ToInt32(b_int, 0); }
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].buff[x].effect = System.BitConverter.ToInt32(b_int, 0); }
                                    if (ms.Read(b_long, 0, 8) > 0) { pc[i].buff[x].mod = (float)System.BitConverter.ToDouble(b_long, 0); }
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].buff[x].tile = System.BitConverter.ToInt32(b_int, 0); }
                                }

                                value = 0;
                                // Spell list: a count, then one Int32 per spell slot.
                                if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                for (x = 0; x < value; x++) {
                                    if (ms.Read(b_int, 0, 4) > 0) { pc[i].spell[x] = System.BitConverter.ToInt32(b_int, 0); }
                                }

                                j = 0;
                                // j is the equipment count. The inner string and stat loops use y
                                // because x holds the equipment index. Each equipment record has
                                // the same layout as an inventory record above.
                                if (ms.Read(b_int, 0, 4) > 0) { j = System.BitConverter.ToInt32(b_int, 0); }
                                for (x = 0; x < j; x++) {
                                    n = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }
                                    str = "";
                                    for (y = 0; y < n; y++) {
                                        if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                                    }
                                    pc[i].equip[x].name = str;

                                    n = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }
                                    str = "";
                                    for (y = 0; y < n; y++) {
                                        if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }
                                    }
                                    pc[i].equip[x].description = str;

                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    for (y = 0; y < value; y++) {
                                        if (ms.Read(b_long, 0, 8) > 0) { pc[i].equip[x].stat[y] = (float)System.BitConverter.ToDouble(b_long, 0); }
                                    }

                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].effect = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].elem = value;
                                    pc[i].equip[x].elem_power = 0;
                                    if (ms.Read(b_long, 0, 8) > 0) { pc[i].equip[x].elem_power = (float)System.BitConverter.ToDouble(b_long, 0); }
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    // Equipment item ids are stored as read, without the above-100
                                    // reset applied to inventory.
                                    pc[i].equip[x].item_id = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].item_type = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].material = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].num = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].tile = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].unused1 = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].unused2 = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].unused3 = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].unused4 = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].use_type = value;
                                    value = 0;
                                    if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                                    pc[i].equip[x].value = value;
                                }
                            }

                            value = 0;
                            if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                            // NPC entries are (index, status) pairs, so only the listed npcs
                            // change. If the stream ends, both reads fail and no status is
                            // assigned.
                            for (i = 0; i < value; i++) {       // total npcs
                                x = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { x = System.BitConverter.ToInt32(b_int, 0); }
                                if (ms.Read(b_int, 0, 4) > 0) { npc[x].status = System.BitConverter.ToInt32(b_int, 0); }
                            }

                            value = 0;
                            if (ms.Read(b_int, 0, 4) > 0) { value = System.BitConverter.ToInt32(b_int, 0); }
                            // Map entries are (zone index, value) pairs written into
                            // party.has_map. If the stream ends here, x and y stay 0 and
                            // has_map[0] is set to 0.
                            for (i = 0; i < value; i++) {       // total zones that have been mapped before
                                x = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { x = System.BitConverter.ToInt32(b_int, 0); }
                                y = 0;
                                if (ms.Read(b_int, 0, 4) > 0) { y = System.BitConverter.ToInt32(b_int, 0); }
                                party.has_map[x] = y;
                            }

                            status = 1;
                            n = 0;
                            if (ms.Read(b_int, 0, 4) > 0) { n = System.BitConverter.ToInt32(b_int, 0); }        // length of string
                            str = "";
                            for (x = 0; x < n; x++) {
                                if (ms.Read(b_int, 0, 4) > 0) { str += ((char)System.BitConverter.ToInt32(b_int, 0)).ToString(); }      // value of string
                            }
                            // save_guid is replaced only by an exactly 10-character string that
                            // equals its own upper-case form; digits and symbols pass this test.
                            // "ABC123DEF4" is accepted, "abc123def4" is rejected, and a rejected
                            // value keeps the previous save_guid.
                            if (str.Length == 10 && str.ToUpper() == str) { save_guid = str; }

                            Log("load_game() complete save_guid = " + save_guid);

                            // Reports a "Load Game" event, only after a full, non-preview load has
                            // read every section.
                            kochava_event("Load Game", "");

                        }

                    }
                }

            } catch (Exception err) {
                // Any exception, such as bad base64 or a count that runs past an array, makes the
                // method return false. Fields already copied into party or pc before the failure
                // are not rolled back.
                fail = true;
                Log("load_game() Error slot_" + (file_val + 1).ToString() + ": " + err.Message);
                // The message is cut to at most 64 characters. Math.Min keeps Substring from
                // throwing on shorter messages: a 20-character message is sent whole.
                kochava_event("Load Game Error", err.Message.Substring(0, Math.Min(64, err.Message.Length)));
            }

            #endregion


            return (!fail);
        }

        #endregion

        /// <summary>
        /// Overwrites the text of slot cloudsave with the given base64 string, then runs a full
        /// (non-preview) load of it. With cloudsave = 2 the key is "slot_3". The written text stays
        /// on disk even if the load then fails.
        /// </summary>
        public Boolean import_save64(string str64) {
            WriteStringToDisk("slot_" + (cloudsave + 1).ToString(), str64);
            return load_game(cloudsave, 0);
        }

        #region SaveSettings

        /// <summary>
        /// Writes one ';'-joined line: the format marker "1", game_key, last_cloud_guid, then
        /// setting values 0 to 11, giving 15 fields. load_settings reads them back by position, so
        /// both methods must keep this order. A write failure is logged and not rethrown.
        /// </summary>
        private void save_settings() {
            try {
                String str = "1";

                str = str + ";" + game_key;
                str = str + ";" + last_cloud_guid;

                // Exactly 12 values are written, matching the n - 3 < 12 bound in load_settings.
                for (int i = 0; i < 12; i++) { str = str + ";" + setting[i].val; }
                
                WriteStringToDisk("settings", str);
                Log("save_settings() Settings written to disk");

            } catch (Exception err) {
                Log("save_settings() Unable to save settings: " + err.Message);
            }

            Log("save_settings() done");
        }

        #endregion

        #region LoadSettings

        /// <summary>
        /// Parses the line written by save_settings by field position and applies each field as it
        /// is read, so fields before a bad one stay applied. Afterwards, on non-mobile platforms,
        /// it applies the fullscreen setting and marks settings as loaded, whether or not the file
        /// existed or parsed.
        /// </summary>
        private void load_settings() {
            int n;
            String str;
            String[] arr;

            try {
                str = ReadStringFromDisk("settings", "");
                Log("load_settings() " + str.Length.ToString() + " chars");
                // The text must contain at least one ';', so a file holding only the marker is
                // ignored.
                if (str.Length > 0 && str.Contains(";")) {
                    arr = SplitString(str, ";");

                    if (arr.Length < 1) { return; }

                    n = 0;
                    foreach (String v in arr) {
                        if (n == 0) {
                            // A marker other than "1" stops the loop before any field is applied,
                            // leaving all settings at their current values.
                            if (v != "1") { break; }          // file version

                        } else if (n == 1) {
                            game_key = v;
                            // restore_key is the first 10 characters of game_key in upper case, so
                            // "abcdefghijkl" gives "ABCDEFGHIJ". A key shorter than 10 characters
                            // throws here, and the catch skips every later field.
                            restore_key = game_key.Substring(0, 10).ToUpper();

                        } else if (n == 2) {
                            last_cloud_guid = v;

                        } else if (n >= 3 && n - 3 < 12) {
                            setting[n - 3].val = System.Convert.ToInt32(v);
                            Log("Read setting[" + (n - 3).ToString() + "] val = " + setting[n - 3].val.ToString());

                        }
                        n++;
                    }



                }
            } catch (Exception err) {
                Log("load_settings() Unable to parse settings: " + err.Message);
            }

            Log("load_settings() done");

            // ToggleFullScreen flips the mode, so it is called only when the current mode differs
            // from setting[11]. A value of 1 asks for fullscreen and 0 for windowed; any other
            // value leaves the mode as it is.
            if (!IsMobile()) {
                if (setting[11].val == 1 && !graphics.IsFullScreen) {
                    Log("Switching to fullscreen");
                    graphics.ToggleFullScreen();

                } else if (setting[11].val == 0 && graphics.IsFullScreen) {
                    Log("Switching to windowed");
                    graphics.ToggleFullScreen();

                }
            }

            // Set even when no settings file exists or parsing failed, so callers see that the
            // load step has run, not that it succeeded.
            settings_loaded = true;

        }
        #endregion


        /// <summary>
        /// Hands each save of the older version to parse_legacy_uwp_save, which writes it to save
        /// slot n - 1. The old text of slot number n is kept under "legacy_slot_n" and is deleted
        /// before parsing, so the same save is never migrated twice.
        /// </summary>
        public void migrate_legacy_saves() {
            // Keys legacy_slot_0 through legacy_slot_5 are checked, six in all.
            for (var n = 0; n <= 5; n++) {
                if (DiskHasString("legacy_slot_" + n)) {
                    var text = ReadStringFromDisk("legacy_slot_" + n);
                    DeleteFromDisk("legacy_slot_" + n);
                    parse_legacy_uwp_save(n, text);
                }
            }
        }

    }
}
