/*
 * Serializes the current party into one save slot. The data is written as a binary stream of
 * fixed-width values, built in memory, Base64-encoded, written to disk under a slot key and
 * mirrored into that slot's in-memory summary. The stream holds, in order: a header, the class
 * list, the description text, party fields, the inventory, and each active member's stats, buffs,
 * spells and equipment. After those come NPC statuses, owned maps and the save identifier. Each
 * variable-length section is a count followed by that many records, so each counting loop must use
 * the same filter as its writing loop. A short pipe-joined text is also Base64-encoded into
 * backupDesc64, and for type 0 slots backup_now is raised.
 */
using System;
using System.IO;
using System.Collections.Generic;

using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


using System.Net.Http;

using Android.Content;

using Plugin.StoreReview;
using Xamarin.Essentials;

namespace TalraRio {
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Game {

    #region - SAVE STORAGE -

        /// <summary>
        /// Every value goes through BitConverter.GetBytes, so an int takes four bytes and a double
        /// eight, in the device's byte order. A string is a four-byte length followed by one
        /// four-byte code per UTF-16 unit, so a 3-character name costs 4 + 3 × 4 = 16 bytes.
        /// Whatever reads this data must consume fields in exactly this order. Adding, removing or
        /// reordering any write shifts every field after it.
        /// </summary>
        private void save_game(int slot) {
            // The time is captured once, so the description carries a single timestamp taken at
            // the start of the save.
            DateTime NOW = DateTime.Now;
            string description = "";
            // These are scratch variables shared by every section. i holds both the value being
            // written and the running counts, so each section sets them again before use.
            int i, c, n, b;
            byte[] bytes;
            // Collects the first active member's name, level, battles and playtime, then version,
            // platform and a short identifier fragment. These are joined with "|" into
            // backupDesc64 near the end.
            List<string> backupDescArray = new List<string>(); //Backup description

            // file_val is a class field, and every later index into savegame and the slot key use
            // it. It keeps this value after the method returns.
            file_val = slot;
            // Both are cleared before the try block. If an exception ends the save early,
            // backup_now stays 0, and backup64 stays empty unless encoding already ran.
            backup_now      = 0;
            backup64        = ""; //Zero out backup

            try {
                //Save game file: ///////////////////////////////////
                using (MemoryStream ms = new MemoryStream()) {
                    //Save metadata: ////////////////////////////////
                    i = save_game_version;
                    // The header is three ints: save_game_version, the slot's type and a fixed
                    // literal that is written no matter what state the game is in.
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);

                    i = savegame[file_val].type;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);

                    //Version
                    i = 20130222;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);

                    //Now the making up the description        
                
                    //Array Length                
                    i = 7;                        
                    // The class list is a count of 7 followed by seven ints, one per pc slot,
                    // whether or not that slot is active. The same loop fills the slot summary's
                    // cls array.
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                    for (c = 0; c < 7; c++) {
                        if (pc[c].active == 1) {
                            i = pc[c].cls;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            savegame[file_val].cls[c] = pc[c].cls;
                        } else {
                            i = -1;
                            // The summary marks an inactive slot with -1, while the stream at this
                            // position receives that member's cls value.
                            savegame[file_val].cls[c] = -1;
                        
                            i = pc[c].cls;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        }
                    }
                
                    // Three lines: the timestamp, level and name of pc[0], and the current zone's
                    // name. DateTime.ToString uses the current culture, so the first line's text
                    // varies with device locale. party.zone must be a valid index into zone.
                    description = NOW.ToString() + "\n" + "Lv. " + pc[0].level.ToString() + ", " + pc[0].name + "\n" + zone[party.zone].name;
                
                    i = description.Length;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    // Each character is widened to a four-byte int. For example, "Lv. 5" would be
                    // written as a length of 5 followed by 5 × 4 = 20 bytes.
                    for (c = 0; c < i; c++) {
                        n = description[c];
                        bytes = BitConverter.GetBytes(n);
                        ms.Write(bytes, 0, bytes.Length);
                    }
                    // The in-memory summary is updated before the disk write, so the slot list
                    // shows the new description even if a later step throws.
                    savegame[file_val].description = description;
                    savegame[file_val].status = 3; //Hard-coded
                
                    //Party: ////////////////////////////////////////
                
                    //Gold
                    i = party.gold;
                    // The party block is ten consecutive ints: gold, then boat x/y/z, airship
                    // x/y/z, leader, vehicle and zone. A reader must take them in exactly this
                    // order.
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Boat x
                    i = party.boat_x;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Boat y
                    i = party.boat_y;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Boat z
                    i = party.boat_z;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Airship x
                    i = party.air_x;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Airship y
                    i = party.air_y;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Airship z
                    i = party.air_z;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Leader
                    i = party.leader;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Vehicle
                    i = party.vehicle;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Zone
                    i = party.zone;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                
                    //Leader X
                    i = (int)((float)pc[0].loc.X / Game1.FISH_TS); //32 = fish_ts
                    // The pixel location becomes a tile index by dividing and truncating toward
                    // zero. For example, with a tile size of 32, an X of 100 gives 3.125, which is
                    // stored as 3. Negative positions truncate toward zero rather than down.
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    //Leader Y
                    i = (int)((float)pc[0].loc.Y / Game1.FISH_TS); //32 = fish_ts
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                                
                    //Battle Stats
                    i = party.history.battles;
                    // These are three int counters followed by playtime, which is widened to an
                    // eight-byte double.
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    i = party.history.battles_win;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    i = party.history.battles_flee;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);

                    //Playtime
                    bytes = BitConverter.GetBytes((double)party.history.seconds_played);
                    ms.Write(bytes, 0, bytes.Length);

                    //Inventory: ///////////////////////////////////
                    i = 0;
                    // Only slots with num above 0 among the 90 are counted and later written. No
                    // slot index is stored, so occupied items are packed in order and their
                    // original slot positions are not kept.
                    for (c = 0; c < 90; c++) {
                        if (party.inv[c].num > 0) { i++; }
                    }
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                
                    for (c = 0; c < 90; c++) {
                        if (party.inv[c].num > 0) {
                            if (party.inv[c].num < 1) {
                                set_item(ref party.inv[c], ITEM_OBJECT, 0, 1, 0, 0, 0, 0); party.inv[c].num = 0;
                            }
                            // A null name is replaced with an empty string in party.inv itself,
                            // not just for writing, so Length can be read. An empty name writes
                            // only its four-byte zero length.
                            if (party.inv[c].name        == null) {
                                party.inv[c].name        = ""; }
                            
                            description = party.inv[c].name;
                            i = description.Length;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            
                            for (n = 0; n < description.Length; n++) {
                                i = description[n];
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            }
                            if (party.inv[c].description == null) {
                                party.inv[c].description = ""; }
                            
                            description = party.inv[c].description;
                            i = description.Length;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            
                            for (n = 0; n < description.Length; n++) {
                                i = description[n];
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            }
                            
                            // The stat array is prefixed by its own count of 12, and each stat is
                            // widened to a double, giving 4 + 12 × 8 = 100 bytes per item.
                            i = 12;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            for (b = 0; b < 12; b++) {
                                bytes = BitConverter.GetBytes((double)party.inv[c].stat[b]);
                                ms.Write(bytes, 0, bytes.Length);
                            }
                        
                            // The rest of the record is effect and elem as ints, elem_power as a
                            // double, then ten ints from item_id through value. The equipment
                            // record below uses this same layout.
                            i = party.inv[c].effect;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].elem;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            bytes = BitConverter.GetBytes((double)party.inv[c].elem_power);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].item_id;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].item_type;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].material;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].num;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].tile;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].unused1;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].unused2;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].unused3;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].unused4;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].use_type;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = party.inv[c].value;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        }
                    }
                
                    //Members: /////////////////////////////////////
                    n = 0;
                    // Counts active members out of the seven. Inactive members get no record at
                    // all, and the records carry no slot index, so a member's place is known only
                    // by its order.
                    i = 0;
                    for (c = 0; c < 7; c++) {
                        if (pc[c].active == 1) { i += 1; }
                    }
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                    // first becomes true after the first active member, so only that member's data
                    // feeds backupDescArray, even when pc[0] is inactive.
                    bool first = false;
                    for (c = 0; c < 7; c++) {
                        if (pc[c].active == 1) {
                            //PC name
                            description = pc[c].name;
                            i = description.Length;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);

                            if (!first)
                            {
                                backupDescArray.Add(description);
                                // These numbers are stored as text via ToString. seconds_played is
                                // formatted by the current culture, so its decimal separator can
                                // vary.
                                backupDescArray.Add(pc[c].level.ToString());
                                backupDescArray.Add(pc[c].history.battles.ToString());
                                backupDescArray.Add(pc[c].history.seconds_played.ToString());
                            }
                            first = true;

                            for (n = 0; n < (description.Length); n++) {
                                i = description[n];
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            }

                            i = pc[c].cls;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].level;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            // Three named stats are written on their own as doubles, ahead of the
                            // full base and extra tables below.
                            bytes = BitConverter.GetBytes((double)pc[c].stat[(int)Stats.defense]);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            bytes = BitConverter.GetBytes((double)pc[c].stat[(int)Stats.magic_defense]);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            bytes = BitConverter.GetBytes((double)pc[c].stat[(int)Stats.magic_pwr]);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].history.battles;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].history.best_round_damage;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].history.best_round_heal;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].history.total_damage;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            i = pc[c].history.total_heal;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            //Playtime
                            bytes = BitConverter.GetBytes((double)pc[c].history.seconds_played);
                            ms.Write(bytes, 0, bytes.Length);

                            // The table count is 12, and the loop then writes stat_base[b] and
                            // stat_extra[b] as interleaved pairs (base0, extra0, base1, and so
                            // on). That makes 12 × 16 = 192 bytes, which a reader must take two at
                            // a time.
                            i = 12;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            for (b = 0; b < 12; b++) {
                                bytes = BitConverter.GetBytes((double)pc[c].stat_base[b]);
                                ms.Write(bytes, 0, bytes.Length);
                                bytes = BitConverter.GetBytes((double)pc[c].stat_extra[b]);
                                ms.Write(bytes, 0, bytes.Length);
                            }
                        
                            //Buffs: /////////////////////////////////////
                            b = 0;
                            // Counts how many of the ten buff slots have dur above 0. The writing
                            // loop below uses the same test, so the count matches the records that
                            // follow.
                            i = 0;
                            for (n = 0; n < 10; n++) {
                                if (pc[c].buff[n].dur > 0) {
                                    i += 1;
                                }
                            }
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        
                            for (n = 0; n < 10; n++) {
                                if (pc[c].buff[n].dur > 0) {
                                    // The width of this field follows the declared type of bad, so
                                    // changing that type changes the size of every buff record.
                                    bytes = BitConverter.GetBytes(pc[c].buff[n].bad);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    i = pc[c].buff[n].caster;
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    i = pc[c].buff[n].counters;
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    // The (int) cast drops any fraction of dur. If dur holds 0.5,
                                    // the buff passes the dur > 0 filter but is stored as 0.
                                    i = (int)pc[c].buff[n].dur;
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    i = pc[c].buff[n].effect;
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    bytes = BitConverter.GetBytes((double)pc[c].buff[n].mod);
                                    ms.Write(bytes, 0, bytes.Length);
                                
                                    i = pc[c].buff[n].tile;
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                }
                            }
                        
                            //Spells: /////////////////////////////////////
                            i = 8;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            for (n = 0; n < 8; n++) {
                                i = pc[c].spell[n];
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);//8
                            }
                        
                            //Equipment: /////////////////////////////////////
                            i = 8;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            for (n = 0; n < 8; n++) {
                                // A slot with num below 1 is passed through set_item with these
                                // fixed arguments, and then num is forced back to 0. It still
                                // writes a full record with a count of 0.
                                if (pc[c].equip[n].num < 1) {
                                    set_item(ref pc[c].equip[n], ITEM_OBJECT, 0, 1, 0, 0, 0, 0); pc[c].equip[n].num = 0;
                                }
                                description = pc[c].equip[n].name;
                                i = description.Length;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                                for (b = 0; b < description.Length; b++) {
                                    i = description[b];
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                }
                                description = pc[c].equip[n].description;
                                i = description.Length;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                                for (b = 0; b < description.Length; b++) {
                                    i = description[b];
                                    bytes = BitConverter.GetBytes(i);
                                    ms.Write(bytes, 0, bytes.Length);
                                }
                                i = 12;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                                for (b = 0; b < 12; b++) {
                                    bytes = BitConverter.GetBytes((double)pc[c].equip[n].stat[b]);
                                    ms.Write(bytes, 0, bytes.Length);
                                }
                            
                                i = pc[c].equip[n].effect;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].elem;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                bytes = BitConverter.GetBytes((double)pc[c].equip[n].elem_power);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].item_id;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].item_type;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].material;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].num;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].tile;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].unused1;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].unused2;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].unused3;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].unused4;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].use_type;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            
                                i = pc[c].equip[n].value;
                                bytes = BitConverter.GetBytes(i);
                                ms.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }
                
                    //NPC //////////////////////////////////////////
                    i = 0;
                    // Only active NPCs at index 20 or above are saved, as (index, status) int
                    // pairs. NPCs below index 20 are never written.
                    for (c = 0; c < MAX_NPC; c++) {
                        if (npc[c].active && c >= 20) { i += 1; }
                    }
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                    for (c = 0; c < MAX_NPC; c++) {
                        if (npc[c].active && c >= 20) {
                            i = c;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            i = npc[c].status;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        }
                    }
                
                    //Maps ////////////////////////////////////////
                    i = 0;
                    // Each of the 100 map entries with has_map at 1 or above is written as an
                    // (index, value) int pair, preceded by their count.
                    for (c = 0; c < 100; c++) {
                        if (party.has_map[c] >= 1) { i += 1; }
                    }
                
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                    for (c = 0; c < 100; c++) {
                        if (party.has_map[c] >= 1) {
                            i = c;
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                            i = party.has_map[c];
                            bytes = BitConverter.GetBytes(i);
                            ms.Write(bytes, 0, bytes.Length);
                        }
                    }

                    // The save identifier is the last string, stored with the same
                    // length-then-codes layout as the other strings.
                    description = save_guid;
                    i = description.Length;
                    bytes = BitConverter.GetBytes(i);
                    ms.Write(bytes, 0, bytes.Length);
                    for (n = 0; n < description.Length; n++) {
                        i = description[n];
                        bytes = BitConverter.GetBytes(i);
                        ms.Write(bytes, 0, bytes.Length);
                    }

                    // The finished stream is copied out once, and the same bytes feed both the
                    // Base64 text and the size log.
                    byte[] backup_bytes = ms.ToArray();
                    backup64 = Convert.ToBase64String(backup_bytes);
                    // The key is one-based, so slot 0 is stored as "slot_1". backup64 is already
                    // set before this write, so it holds the new data even if writing throws.
                    WriteStringToDisk(("slot_" + (file_val + 1).ToString()), backup64);
                    // The Base64 length is 4 × ceil(n / 3) of the raw byte count, so for example
                    // 300 bytes become 400 characters.
                    Log("save_game() slot_" + (file_val + 1).ToString() + ": " + backup_bytes.Length.ToString() + " bytes / " + backup64.Length.ToString() + " backup64 length");

                    //Backup extra stuff
                    backupDescArray.Add(version);
                    backupDescArray.Add(platform);
                    // Takes the characters at index 5 and 0 of save_guid plus mode.dur truncated
                    // to an int. save_guid must be at least six characters long, or Substring
                    // throws and the catch below ends the save.
                    backupDescArray.Add(save_guid.Substring(5,1) + save_guid.Substring(0,1) + ((int)mode.dur).ToString());
                    //Encode backup: ///////////////////////////////
                    
                    backupDesc64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(String.Join("|", backupDescArray)));
                    // Only type 0 slots set backup_now. Other slot types still write to disk and
                    // still build backupDesc64, but leave backup_now at 0.
                    if (savegame[file_val].type == 0) {
                        backup_now = 1;
                        // When setting[10] is 1, last_cloud_guid records this save's identifier
                        // and the settings are saved so the change persists.
                        if (setting[10].val == 1) {
                            last_cloud_guid = save_guid;
                            save_settings();
                        }                        
                    }
                }
                // This event is reached only if every step above completed, since any exception
                // jumps straight to the catch.
                kochava_event("Save Game", "Slot " + slot.ToString());

            } catch (Exception E) {
                // Any exception is caught here and not rethrown, so the caller cannot tell that
                // the save failed. Fields already set, such as file_val and the slot summary, keep
                // their new values. The message is cut to at most 64 characters, and Math.Min
                // keeps Substring valid for shorter messages.
                kochava_event("Save Game Error", E.Message.Substring(0, Math.Min(64, E.Message.Length)));
            }
        }
    #endregion -SAVE STORAGE-
    }
}
