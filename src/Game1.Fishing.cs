/*
 * Loads a semicolon-separated legacy save string into the party, character and NPC state, writes
 * it to a save slot and resets the party. The rest runs a fishing minigame. populate_fish builds a
 * 26 by 15 tile water grid, scatters one to six fish, and sets fishing.action to -1. After that,
 * fish_loop is called every frame: it advances the cast-and-reel state machine in fishing.action
 * and then moves every active fish. choose_fish_loc and fish_blocked place fish and test their
 * collisions against water.grid. The input flag fishing.do_action is read by fish_loop and cleared
 * at the end of each call, so one press acts on only one frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Android.Content;
using Android.OS;
using Xamarin.Essentials;

namespace TalraRio
{
	/// <summary>
	/// This is the main type for your game.
	/// </summary>
	public partial class Game1 : Game
	{

        /// <summary>
        /// Reads the fields strictly in order, with k as a cursor into the split string, so any
        /// field added or removed shifts everything after it. Convert.ToInt32 and double.Parse
        /// throw on text that is not a number, and indexing past the end of param throws too, so a
        /// short or malformed string leaves this method by exception rather than by the
        /// corrupt-save return.
        /// </summary>
        public void parse_legacy_uwp_save(int sslot, string import_data)
        {
            int i, j;
            int g, k, l, m, n;

            string str;

            string[] param;
            char[] delimiterChars = { ';' };

            // Slot numbers outside 0 to 5 are ignored without logging or tracking anything.
            if (sslot < 0 || sslot > 5)
            {
                return;
            }

            int max_level = 0;

            // The split keeps empty entries, so two semicolons in a row still take up one position
            // each.
            param = import_data.Split(delimiterChars);

            k = 0;

            // The header holds a save version, a value that must not be negative, a value that
            // must equal the constant checked below, and a count n of pc_active entries. Those
            // entries are skipped without being read.
            g = Convert.ToInt32(param[k]); k++; // save version
            l = Convert.ToInt32(param[k]); k++;
            m = Convert.ToInt32(param[k]); k++;
            n = Convert.ToInt32(param[k]); k++;
            for (i = 0; i < n; i++) k++; // pc_active

            // The entry right after the pc_active list must be longer than two characters, or the
            // save is treated as corrupt.
            str = param[k]; k++; // delimeter

            // Nothing in party or pc has been written yet when this check fails, so a rejected
            // save leaves the game state untouched.
            if (g < save_game_version || l < 0 || m != 20130222 || str.Length <= 2 || n <= 0)
            {
                Log("Migration failed (CORRUPT) for save slot " + sslot.ToString());
                kochava_event("Migration Corrupt", "");
                return;
            }

            party.gold = Convert.ToInt32(param[k]); k++;
            party.boat_x = Convert.ToInt32(param[k]); k++;
            party.boat_y = Convert.ToInt32(param[k]); k++;
            party.boat_z = Convert.ToInt32(param[k]); k++;
            party.air_x = Convert.ToInt32(param[k]); k++;
            party.air_y = Convert.ToInt32(param[k]); k++;
            party.air_z = Convert.ToInt32(param[k]); k++;
            party.leader = Convert.ToInt32(param[k]); k++;
            party.vehicle = Convert.ToInt32(param[k]); k++;
            party.zone = Convert.ToInt32(param[k]); k++;
            pc[0].loc.X = Convert.ToInt32(param[k]); k++;
            pc[0].loc.Y = Convert.ToInt32(param[k]); k++;

            party.history.battles = Convert.ToInt32(param[k]); k++;
            party.history.battles_win = Convert.ToInt32(param[k]); k++;
            party.history.battles_flee = Convert.ToInt32(param[k]); k++;
            // Play time and every other float field are parsed with the invariant culture, so a
            // dot is the decimal separator whatever the device locale is.
            party.history.seconds_played = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;

            // The item count comes from the save itself, and each item fills party.inv[i] in order
            // from slot 0.
            n = Convert.ToInt32(param[k]); k++; // item
            for (i = 0; i < n; i++)
            {
                party.inv[i].name = param[k]; k++;
                party.inv[i].description = param[k]; k++;

                // Each item carries its own stat count, so the number of stat entries read can
                // differ from item to item.
                m = Convert.ToInt32(param[k]); k++; // ITEM_STATS

                for (j = 0; j < m; j++)
                {
                    party.inv[i].stat[j] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                }

                party.inv[i].effect = Convert.ToInt32(param[k]); k++;
                party.inv[i].elem = Convert.ToInt32(param[k]); k++;
                party.inv[i].elem_power = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                party.inv[i].item_id = Convert.ToInt32(param[k]); k++;                

                // Only inventory items have item_id values above 100 reset to 0. Equipped items
                // further down keep the id exactly as read.
                if (party.inv[i].item_id > 100)
                {
                    party.inv[i].item_id = 0;
                }
                
                party.inv[i].item_type = Convert.ToInt32(param[k]); k++;
                party.inv[i].material = Convert.ToInt32(param[k]); k++;
                party.inv[i].num = Convert.ToInt32(param[k]); k++;
                party.inv[i].tile = Convert.ToInt32(param[k]); k++;
                party.inv[i].unused1 = Convert.ToInt32(param[k]); k++;
                party.inv[i].unused2 = Convert.ToInt32(param[k]); k++;
                party.inv[i].unused3 = Convert.ToInt32(param[k]); k++;
                party.inv[i].unused4 = Convert.ToInt32(param[k]); k++;
                party.inv[i].use_type = Convert.ToInt32(param[k]); k++;
                party.inv[i].value = Convert.ToInt32(param[k]); k++;
            }

            m = Convert.ToInt32(param[k]); k++; // pc
            // Character slots from index m up are marked inactive before the loop, so characters
            // left over from earlier play do not survive into the migrated party.
            for (i = m; i < pc.Length; i++) { pc[i].active = 0; }
            for (i = 0; i < m; i++)
            {
                pc[i].active = 1;
                // The name goes through unpack_text first, and any remaining "{32}" sequence is
                // then turned into a space.
                pc[i].name = unpack_text(param[k]); k++;
                pc[i].name = pc[i].name.Replace("{32}", " ");

                pc[i].cls = Convert.ToInt32(param[k]); k++;
                pc[i].level = Convert.ToInt32(param[k]); k++;

                // max_level keeps the highest level across all loaded characters and is only used
                // for the level bucket sent at the end.
                if (max_level < pc[i].level)
                    max_level = pc[i].level;

                // Only stats 8, 9 and 11 are read directly here. The full arrays follow as base
                // and extra pairs.
                pc[i].stat[8] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                pc[i].stat[9] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                pc[i].stat[11] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;

                pc[i].history.battles = Convert.ToInt32(param[k]); k++;
                pc[i].history.best_round_damage = Convert.ToInt32(param[k]); k++;
                pc[i].history.best_round_heal = Convert.ToInt32(param[k]); k++;
                pc[i].history.total_damage = Convert.ToInt32(param[k]); k++;
                pc[i].history.total_heal = Convert.ToInt32(param[k]); k++;
                pc[i].history.seconds_played = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;

                n = Convert.ToInt32(param[k]); k++; // stat

                for (j = 0; j < n; j++)
                {
                    // Base and extra values are interleaved: base 0, extra 0, base 1, extra 1, and
                    // so on for n pairs.
                    pc[i].stat_base[j] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                    pc[i].stat_extra[j] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                }

                n = Convert.ToInt32(param[k]); k++; // buff

                for (j = 0; j < n; j++)
                {
                    // Only the exact text "False" clears the flag. Any other value, including
                    // "false" or an empty string, sets bad to true.
                    if (param[k] == "False")
                        pc[i].buff[j].bad = false;
                    else
                        pc[i].buff[j].bad = true;
                    k++;

                    pc[i].buff[j].caster = Convert.ToInt32(param[k]); k++;
                    pc[i].buff[j].counters = Convert.ToInt32(param[k]); k++;
                    pc[i].buff[j].dur = Convert.ToInt32(param[k]); k++;
                    pc[i].buff[j].effect = Convert.ToInt32(param[k]); k++;
                    pc[i].buff[j].mod = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                    pc[i].buff[j].tile = Convert.ToInt32(param[k]); k++;
                }

                n = Convert.ToInt32(param[k]); k++; // spell

                for (j = 0; j < n; j++)
                {
                    pc[i].spell[j] = Convert.ToInt32(param[k]); k++;
                }

                // g and l are reused here as the equipment count and the inner stat index. The
                // header values they held earlier are no longer needed at this point.
                g = Convert.ToInt32(param[k]); k++; // ITEM
                for (j = 0; j < g; j++)
                {
                    pc[i].equip[j].name = param[k]; k++;
                    pc[i].equip[j].description = param[k]; k++;

                    n = Convert.ToInt32(param[k]); k++; // ITEM_STATS

                    for (l = 0; l < n; l++)
                    {
                        pc[i].equip[j].stat[l] = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                    }

                    pc[i].equip[j].effect = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].elem = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].elem_power = (float)double.Parse(param[k], System.Globalization.CultureInfo.InvariantCulture); k++;
                    pc[i].equip[j].item_id = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].item_type = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].material = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].num = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].tile = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].unused1 = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].unused2 = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].unused3 = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].unused4 = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].use_type = Convert.ToInt32(param[k]); k++;
                    pc[i].equip[j].value = Convert.ToInt32(param[k]); k++;
                }
            }

            // Encounter entries are pairs of an npc index and the status to store for that NPC.
            m = Convert.ToInt32(param[k]); k++; // enc
            for (i = 0; i < m; i++)
            {
                j = Convert.ToInt32(param[k]); k++;

                npc[j].status = Convert.ToInt32(param[k]); k++;            
            }

            // Map entries are pairs of a has_map index and the value to store there.
            m = Convert.ToInt32(param[k]); k++; // has_map
            for (i = 0; i < m; i++)
            {
                j = Convert.ToInt32(param[k]); k++; // has_map
                n = Convert.ToInt32(param[k]); k++; // has_map

                party.has_map[j] = n;
            }

            // The new id is "L" followed by the first nine hex digits of a fresh GUID in upper
            // case, with the hyphens removed, for ten characters in all.
            save_guid = "L" + Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "").ToUpper().Substring(0, 9);

            Log("Migration succeeded for save slot " + sslot.ToString());

            // The save is written before reset_party runs, while the parsed state is still in
            // memory, and it goes to slot sslot minus one.
            save_game(sslot - 1);
            reset_party();

            string lv_range = "?";
            // The level is rounded down to its group of ten. For example, max_level 27 gives
            // min_level 20 and the text "Lv 20-29". With no character at level 1 or higher, the
            // text stays "?".
            if (max_level >= 1)
            {
                int min_level = (max_level / 10) * 10;
                lv_range = "Lv " + min_level.ToString() + "-" + (min_level + 9).ToString();
            }

            kochava_event("Migrated UWP Save", lv_range);
        }

        /// <summary>
        /// Branches exist only for fishing.action values -1 through 3: setup, idle, charging, line
        /// in flight and line in water. For the end states 5 to 8, set by a catch, an escape, a
        /// broken line or a snag, only the fish movement loop below runs.
        /// </summary>
        private void fish_loop(float timeTotal, float timeDelta)
        {
            // safety net
            if (timeDelta > 0.5f)
            {
                // Without this cap, one long frame could move the bobber or a fish far enough to
                // skip over grid cells in a single step.
                timeDelta = 0.5f;
            }

            int k, f;
            int g;
            float angle;
            float power;
            float x_amt, y_amt;
            float last_x, last_y;
            vector2 loc;
            Rectangle rect;
            int dx;
            int dy;            

            // These scale factors for the bubble rectangles are fixed at 1, so bubbles are placed
            // in plain screen pixels.
            float wx = 1;
            float wy = 1;

            // State -1 is the state populate_fish leaves behind. It clears any hooked fish, moves
            // to idle and rebuilds the layout once.
            if (fishing.action == -1)
            {
                fishing.fish = -1;
                fishing.action = 0;

                create_layout();
            }
            else if (fishing.action == 0)
            {
                // While idle, the bobber is held at the rod tip and the line limit is reset to
                // 350, so the next cast starts from the same values.
                fishing.bobber.x = FISH_X;
                fishing.bobber.y = FISH_Y;
                fishing.powering = 0;
                fishing.fish = -1;
                fishing.weight_max = 350;

                if (fishing.do_action == 1)
                {
                    fishing.action = 1;

                    f = find_button(BTN_FISH_ACTION, 0, 0, 0);

                    if (f >= 0)
                    {
                        button[f].text = "Cast Now";
                    }
                }
            }
            else if (fishing.action == 1)
            {
                // While charging, fishing.powering grows by the frame time and wraps to 0 once it
                // passes 2 seconds. The power meter therefore cycles until the player presses
                // again.
                fishing.reel_rot = 0;

                if (fishing.do_action == 1)
                {
                    fishing.action = 2;

                    f = find_button(BTN_FISH_ACTION, 0, 0, 0);

                    if (f >= 0)
                    {
                        button[f].text = "Stop Line";
                    }

                    // The charge is halved and clamped to the range 0.01 to 1, then turned into
                    // the starting vertical speed. For example, powering 1.6 gives power 0.8 and
                    // gravity -200, so the bobber flies upward. Power 0.01 gives gravity 155.5, so
                    // the bobber drops at once.
                    fishing.cast_power = fishing.powering / 2;

                    if (fishing.cast_power > 1)
                        fishing.cast_power = 1;

                    if (fishing.cast_power < 0.01f)
                        fishing.cast_power = 0.01f;

                    fishing.gravity = -290f + 450f * (1f- fishing.cast_power);

                    // After the arc is set, cast_power is reused as a horizontal speed factor. The
                    // bobber drifts 250 pixels per second sideways until the player stops the
                    // line.
                    fishing.cast_power = 1;

                    fishing.bobber.x = FISH_X;
                    fishing.bobber.y = FISH_Y;

                    fishing.last_snag = 0;
                    fishing.snagged = 0;
                }
                else
                {
                    fishing.powering += timeDelta;

                    if (fishing.powering > 2)
                    {
                        fishing.powering = 0;
                    }
                }
            }
            else if (fishing.action == 2)
            {
                // During flight, gravity rises by 200 each second, so the negative upward speed
                // turns into a fall that ends at the shore line.
                fishing.reel_rot += timeDelta * 720;

                fishing.reel_pow = 0;

                fishing.bobber.x += timeDelta * 250 * fishing.cast_power;
                fishing.bobber.y += timeDelta * fishing.gravity;

                fishing.gravity += timeDelta * 200;

                if (fishing.do_action == 1)
                {
                    // A press during flight sets horizontal speed to zero, so the bobber then
                    // falls straight down.
                    fishing.cast_power = 0;
                }

                // Once the bobber reaches the water surface, it is clamped there, it splashes, and
                // reeling, tension and gravity all start again from zero.
                if (fishing.bobber.y >= FISH_SHORE * FISH_TS)
                {
                    fishing.bobber.y = FISH_SHORE * FISH_TS;
                    fishing.action = 3;

                    f = find_button(BTN_FISH_ACTION, 0, 0, 0);

                    if (f >= 0)
                    {
                        button[f].text = "Reel";
                    }

                    fish_splash(fishing.bobber.x, fishing.bobber.y);

                    fishing.gravity = 0;
                    fishing.reeling = 0;
                    fishing.breaking = 0;
                }
            }
            else if (fishing.action == 3)
            {
                // last_snag is a cooldown in seconds that keeps the snag roll below from happening
                // on every frame spent touching the bottom.
                if (fishing.last_snag > 0)
                {
                    fishing.last_snag -= timeDelta;
                }

                if (fishing.do_action == 1)
                {
                    // Each press adds 65 to the reel speed, up to 200. For example, three quick
                    // presses give 195.
                    fishing.reeling += 65;

                    if (fishing.reeling > 200)
                    {
                        fishing.reeling = 200;
                    }

                    f = find_button(BTN_FISH_ACTION, 0, 0, 0);

                    if (f >= 0)
                    {
                        if (button[f].click_dur > 0.1f)
                        {
                            button[f].click_dur = 0.1f;
                        }

                        button[f].click_dur = 0;
                    }

                    // reel_pow only drives how fast the reel graphic spins. It decays by a tenth
                    // of the frame time each frame after a press.
                    fishing.reel_pow = timeDelta;
                }

                fishing.reel_rot += fishing.reel_pow * 360;

                if (fishing.reel_pow > 0)
                {
                    fishing.reel_pow -= timeDelta / 10;
                }

                last_x = fishing.bobber.x;
                last_y = fishing.bobber.y;

                if (fishing.reeling > 0)
                {
                    // The bobber is pulled toward the rod tip at reeling pixels per second, and
                    // that speed then falls by 100 per second. A reel speed of 195 therefore dies
                    // out in about two seconds.
                    power = fishing.reeling;
                    fishing.reeling -= 100 * timeDelta;

                    angle = get_angle(fishing.bobber.x, fishing.bobber.y, FISH_X, FISH_Y);
                    loc = get_location(fishing.bobber.x, fishing.bobber.y, angle, power * timeDelta);

                    fishing.bobber.x = loc.x;
                    fishing.bobber.y = loc.y;

                    // Reeling can never lift the bobber above the water surface.
                    if (fishing.bobber.y <= FISH_SHORE * FISH_TS)
                    {
                        fishing.bobber.y = FISH_SHORE * FISH_TS;
                    }

                    // The line counts as landed once the bobber is within two tiles of the rod's x
                    // position at the surface. Landing with a fish opens the catch window, and
                    // landing without one returns to idle.
                    if (fishing.bobber.x <= FISH_X + FISH_TS * 2 && fishing.bobber.y <= FISH_SHORE * FISH_TS)
                    {
                        fish_splash(fishing.bobber.x, fishing.bobber.y);

                        if (fishing.fish >= 0)
                        {
                            fishing.action = 5;
                            fish[fishing.fish].active = 0;

                            // Item slot 6 is reused to hold the catch while the Keep or Release
                            // window is open.
                            f = 6;

                            set_item(ref item[f], ITEM_FISH, 1, 0, 0, 0, 0, 0);

                            item[f].elem = fish[fishing.fish].type;
                            item[f].elem_power = fish[fishing.fish].weight;
                            // The fish is worth ten times its weight, truncated to a whole number.
                            // For example, 3.47 pounds gives a value of 34.
                            item[f].value = (int)(10 * item[f].elem_power);
                            item[f].tile = fish_type[fish[fishing.fish].type].tile;
                            item[f].name = fish_type[fish[fishing.fish].type].name;
                            item[f].description = "This fish must be good for something...";
                            item[f].effect = 2894;
                            item[f].use_type = 3;

                            rect = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 640, 384);

                            f = add_window(ref rect, true, true, -1, "", null);

                            window[f].can_cancel = false;
                            window[f].title = "Great Catch!";
                            window[f].show_title = true;

                            window[f].prompt = "You've landed a " + fish[fishing.fish].weight.ToString() + " pound " + fish_type[fish[fishing.fish].type].name + "!";

                            if (show_chat == 0)
                            {
                                window[f].prompt += "\n(play online to rank your fish worldwide)";
                            }

                            window[f].prompt += "\n\nDo you want to keep it?";

                            g = fish_type[fish[fishing.fish].type].tile;

                            // The fish picture is a square with the tile's width scaled by the
                            // fish's size factor, placed below the middle of the window.
                            rect = new Rectangle(window[f].wbase.Width / 2, window[f].wbase.Height / 2 + 64, (int)(tile[g].rect.Width * fish[fishing.fish].mod_size), (int)(tile[g].rect.Width * fish[fishing.fish].mod_size));

                            add_button(0, 0, ref rect, true, g, "", 1, f);

                            g = 15;

                            rect = new Rectangle(20, (window[f].wbase.Height - tile[g].rect.Height - 20), 0, 0);

                            // Release and Keep share the BTN_FISH_OK id and differ only in the
                            // value argument, 0 or 1, which the button handler can use to tell
                            // them apart.
                            add_button(BTN_FISH_OK, 0, ref rect, false, g, "Release", 1, f);

                            g = 16;

                            rect = new Rectangle((window[f].wbase.Width - tile[g].rect.Width - 20), (window[f].wbase.Height - tile[g].rect.Height - 20), 0, 0);

                            add_button(BTN_FISH_OK, 1, ref rect, false, g, "Keep", 1, f);

                            // The catch is only reported through add_http_req when show_chat is 1.
                            // When show_chat is 0, the prompt gets the extra hint instead.
                            if (show_chat == 1)
                            {
                                add_http_req("GS|fish|" + fish[fishing.fish].weight.ToString() + ";" + fish_type[fish[fishing.fish].type].name);
                            }
                        }
                        else
                        {
                            // Reeling in an empty line just ends the attempt and rebuilds the idle
                            // layout.
                            fishing.action = 0;

                            create_layout();
                        }
                    }
                }
                else if (fishing.fish < 0)
                {
                    // Gravity is set to 0 on landing, so while nothing is reeling or hooked, the
                    // bobber sinks at 45 pixels per second.
                    fishing.bobber.y += timeDelta * 45 - fishing.gravity * timeDelta;
                }

                if (fishing.fish >= 0)
                {
                    // A hooked fish drags the bobber toward a point two tiles past the right edge
                    // of the screen at the water surface, at its current pulling speed.
                    power = fish[fishing.fish].pulling;

                    angle = get_angle(fishing.bobber.x, fishing.bobber.y, GAME_W + FISH_TS * 2, FISH_SHORE * FISH_TS);
                    loc = get_location(fishing.bobber.x, fishing.bobber.y, angle, power * timeDelta);

                    fishing.bobber.x = loc.x;
                    fishing.bobber.y = loc.y;

                    // If the bobber is dragged past the screen width, the fish escapes and the
                    // state moves to 6.
                    if (fishing.bobber.x > GAME_W)
                    {
                        fishing.action = 6;

                        show_notice("It Got Away!", "The clever fish managed to break free of your hook!", BTN_FISH_OK);

                        fish[fishing.fish].active = 0;
                    }

                    // Tension builds while reeling plus pulling reaches weight_max. For example, a
                    // reel speed of 200 against a pull of 160 gives 360, which is at least 350.
                    // After 3.5 seconds of that, the line breaks and the state moves to 7.
                    if (fishing.reeling + fish[fishing.fish].pulling >= fishing.weight_max)
                    {
                        fishing.breaking += timeDelta;

                        if (fishing.breaking >= 3.5f)
                        {
                            fishing.action = 7;

                            show_notice("Your Line Broke!", "You put too much stress on your line and it broke! Try not to reel so hard against the fish when it pulls next time.", BTN_FISH_OK);

                            fish[fishing.fish].active = 0;
                        }
                    }
                    else
                    {
                        // Tension eases at the same rate it builds, and never drops below zero.
                        fishing.breaking -= timeDelta;

                        if (fishing.breaking <= 0)
                        {
                            fishing.breaking = 0;
                        }
                    }                    
                }

                // The bobber is tested against the 26 by 15 tile grid. Positions outside the grid
                // skip the test.
                dx = (int)(fishing.bobber.x / (int)FISH_TS);
                dy = (int)(fishing.bobber.y / (int)FISH_TS);

                if (dx >= 0 && dx < 26 && dy >= 0 && dy < 15)
                {
                    // A grid value of 1 is ground. The bobber keeps its old x, but its old y is
                    // restored only if that y was not lower on screen, so it can still rise off
                    // the bottom.
                    if (water.grid[dx, dy] == 1)
                    {
                        fishing.bobber.x = last_x;

                        if (last_y <= fishing.bobber.y)
                        {
                            fishing.bobber.y = last_y;
                        }

                        // Each contact after the cooldown adds 3 seconds of cooldown and has a 33
                        // in 100 chance of snagging the hook. A snag ends the attempt with state
                        // 8.
                        if (fishing.last_snag <= 0)
                        {
                            fishing.last_snag += 3;

                            if ((random.Next() % 100) + 1 <= 33)
                            {
                                fishing.bobber.y = last_y;

                                fishing.action = 8;

                                show_notice("Snag!", "Uh oh... Your hook has snagged the bottom and won't come loose! You'll have to break the line and lose your bait...", BTN_FISH_OK);
                            }
                        }

                        // snagged reports bottom contact on this frame only, and is cleared as
                        // soon as the bobber is off the ground.
                        fishing.snagged = 1;
                    }
                    else
                    {
                        fishing.snagged = 0;
                    }
                }
            }

            // Cleared after every state has read it, so a single press is never handled on two
            // frames.
            fishing.do_action = 0;

            // The fish array always has 20 entries, and only those marked active are updated.
            for (k = 0; k < 20; k++)
            {
                if (fish[k].active == 1)
                {
                    // Fish only check the bait while the line is in the water, nothing is hooked
                    // yet, and their own check cooldown has run out.
                    if (fishing.action == 3 && fish[k].bait_check <= 0 && fishing.fish < 0)
                    {
                        // The next check is scheduled 1 to 3 seconds later. 6 / 2 is integer
                        // division and equals 3.
                        fish[k].bait_check = (random.Next() % (6 / 2)) + 1;

                        power = get_distance(fish[k].cur.x, fish[k].cur.y, fishing.bobber.x, fishing.bobber.y);

                        // Only fish within six tiles of the bobber roll for a bite.
                        if (power <= FISH_TS * 6)
                        {
                            int use_percent;

                            // Fish larger than size
                            // 1.75 bite at 16 percent, those larger than 1.33 at 33 percent, and
                            // the rest at 66 percent. admin above 0 makes every check succeed.
                            if (fish[k].mod_size > 1.75f)
                            {
                                use_percent = 66 - 50;
                            }
                            else if (fish[k].mod_size > 1.33f)
                            {
                                use_percent = 66 - 33;
                            }
                            else
                            {
                                use_percent = 66;
                            }

                            if ((random.Next() % 100) + 1 <= use_percent || admin > 0)
                            {
                                // A passing roll always sends the fish toward the bait. It is
                                // hooked only if it is already within two tiles of the bobber, and
                                // then the reel speed resets to zero.
                                if (power < FISH_TS * 2)
                                {
                                    fishing.fish = k;
                                    fishing.reeling = 0;
                                }

                                // The fish swims to the side of the bobber it is coming from,
                                // offset by half a tile times its size factor, so its mouth rather
                                // than its center meets the hook.
                                if (fish[k].cur.x < fishing.bobber.x)
                                {
                                    fish[k].dest.x = fishing.bobber.x - FISH_TS / 2 * fish[k].mod_size;
                                }
                                else
                                {
                                    fish[k].dest.x = fishing.bobber.x + FISH_TS / 2 * fish[k].mod_size;
                                }

                                fish[k].dest.y = fishing.bobber.y;

                                fish[k].holding = 0;
                            }
                        }
                    }

                    if (fish[k].bait_check > 0)
                    {
                        fish[k].bait_check -= timeDelta;
                    }

                    // While hooked, the fish is never left holding still, and it keeps
                    // re-targeting a point beside the bobber on every frame.
                    if (fishing.fish == k && fishing.action == 3)
                    {
                        fish[k].dir = 0;
                        fish[k].holding = 0;

                        if (fish[k].last_pull > 0)
                        {
                            fish[k].last_pull -= timeDelta;
                        }
                        else
                        {
                            // A new pull strength is rolled every 1 to 3 seconds, as 50 to 149
                            // plus a bonus that grows with size. For example, size 2 makes the
                            // modulus 150, so the pull is 50 to 298. Size 1 gives 50 to 198.
                            fish[k].pulling = (random.Next() % 100) + 50 + (random.Next() % ((int)((fish[k].mod_size - 0.5f) * 100)));

                            // The fish splashes only when it pulls near the surface, within one
                            // tile below the shore line.
                            if (fish[k].cur.y <= FISH_TS * (FISH_SHORE + 1))
                            {
                                fish_splash(fish[k].cur.x, fish[k].cur.y);
                            }

                            fish[k].last_pull = (random.Next() % 3) + 1;
                        }

                        // When the reel is stronger than the pull, the fish's target is on the
                        // positive x side of the bobber, otherwise on the negative side.
                        if (fish[k].pulling < fishing.reeling)
                        {
                            fish[k].dest.x = fishing.bobber.x + FISH_TS / 2 * fish[k].mod_size;
                        }
                        else
                        {
                            fish[k].dest.x = fishing.bobber.x - FISH_TS / 2 * fish[k].mod_size;
                        }

                        fish[k].dest.y = fishing.bobber.y;
                    }

                    // While holding is positive, the fish rests where it is and only counts the
                    // time down.
                    if (fish[k].holding > 0)
                    {
                        fish[k].holding -= timeDelta;
                    }
                    else
                    {
                        int choose;

                        fish[k].holding = 0;
                        choose = 0;

                        // The fish is moving whenever its position differs from its target in
                        // either axis.
                        if (fish[k].cur.x != fish[k].dest.x || fish[k].cur.y != fish[k].dest.y)
                        {
                            // Moving fish give off bubble sprites from in front of the mouth every
                            // 0.2 seconds. The bubble size scales with the
                            // fish's size.
                            int fish_balloon_tile = 1327;

                            fish[k].moving += timeDelta;

                            // A new bubble is spawned once the 0.2 second timer runs out, one tile
                            // times the size factor beyond the mouth on the side the fish faces.
                            if (fish[k].next_bubble <= 0)
                            {
                                int s;

                                if (fish[k].dir == 0)
                                {
                                    rect = new Rectangle((int)((fish[k].mouth.x + FISH_TS * fish[k].mod_size) * wx), (int)(fish[k].cur.y * wy), (int)(FISH_TS / 2 * wx), (int)(FISH_TS / 2 * wy));
                                }
                                else
                                {
                                    rect = new Rectangle((int)((fish[k].mouth.x - FISH_TS * fish[k].mod_size) * wx), (int)(fish[k].cur.y * wy), (int)(FISH_TS / 2 * wx), (int)(FISH_TS / 2 * wy));
                                }

                                // The bubble scale is 0.15 to 1.11 times the fish's size factor.
                                // The integer remainder out of 25 is divided by 25f to give 0 to
                                // 0.96 before 0.15 is added.
                                power = (random.Next() % 25 / 25f + 0.15f) * fish[k].mod_size;

                                s = add_disp(ref rect, fish_balloon_tile, "", FISH_TS / 2 / 8, power, power / 2);

                                disp[s].world = false;
                                // Each bubble drifts at 25 to 44 pixels per second with a spin of
                                // -20 to 20. It is drawn in screen space and fades in at half
                                // opacity.
                                disp[s].loc.speed_pps = 25 + random.Next() % 20;
                                disp[s].loc.move_angle = 0;
                                disp[s].loc.spin_ps = -20 + random.Next() % 41;
                                disp[s].loc.showing_rot = true;
                                disp[s].loc.alpha = 0.5f;
                                disp[s].loc.fade_in = true;
                                disp[s].loc.fade_in_dur = TRANSITION_TIME_WINDOW;

                                fish[k].next_bubble = 0.2f;
                            }
                            else
                            {
                                fish[k].next_bubble -= timeDelta;
                            }

                            last_x = fish[k].cur.x;
                            last_y = fish[k].cur.y;

                            // dir 0 means the fish faces toward lower x, and dir 1 means toward
                            // higher x.
                            if (fish[k].cur.x > fish[k].dest.x)
                            {
                                fish[k].dir = 0;
                            }
                            else
                            {
                                fish[k].dir = 1;
                            }

                            angle = get_angle(fish[k].cur.x, fish[k].cur.y, fish[k].dest.x, fish[k].dest.y);

                            // The signs of the remaining distance are stored before the step, so
                            // the overshoot test below can tell when a step has carried the fish
                            // past its target.
                            x_amt = fish[k].dest.x - fish[k].cur.x;
                            y_amt = fish[k].dest.y - fish[k].cur.y;

                            power = fish[k].speed_pps;

                            // A free fish slows down near its target and just after it starts
                            // moving. Speed is halved within two tiles and quartered within one
                            // tile. It is halved again under one second of movement and quartered
                            // under half a second, so the slowest case is one sixteenth. For
                            // example, 64 becomes 4.
                            if (fishing.fish != k)
                            {
                                float dist = get_distance(fish[k].cur.x, fish[k].cur.y, fish[k].dest.x, fish[k].dest.y);

                                if (dist < FISH_TS * 2)
                                {
                                    power /= 2;

                                    if (dist < FISH_TS)
                                    {
                                        power /= 2;
                                    }
                                }

                                if (fish[k].moving < 1)
                                {
                                    power /= 2;

                                    if (fish[k].moving < 0.5f)
                                    {
                                        power /= 2;
                                    }
                                }
                            }
                            else
                            {
                                // For the hooked fish, the step uses the speed read before this
                                // line, and speed_pps then doubles on each frame the fish is
                                // moving while hooked.
                                fish[k].speed_pps *= 2;

                                if (fish[k].pulling <= 0)
                                {

                                    if (fish[k].pulling < fishing.reeling)
                                    {
                                        fish[k].dir = 0;
                                    }
                                    else
                                    {
                                        fish[k].dir = 1;
                                    }
                                }
                            }


                            loc = get_location(fish[k].cur.x, fish[k].cur.y, angle, power * timeDelta);

                            fish[k].cur.x = loc.x;
                            fish[k].cur.y = loc.y;

                            // Only free fish are tested against the terrain, and the test ignores
                            // other fish. A blocked fish goes back to its last position and stops
                            // there. A fish that has moved for under a second has an even chance
                            // of choosing again without resting (choose 2).
                            if (fishing.fish != k && fish_blocked(k, fish[k].cur.x, fish[k].cur.y, 0) == 1)
                            {
                                fish[k].dest.x = fish[k].cur.x = last_x;
                                fish[k].dest.y = fish[k].cur.y = last_y;

                                if (fish[k].moving < 1 && random.Next() % 2 == 0)
                                {
                                    choose = 2;
                                }
                                else
                                {
                                    choose = 1;
                                }
                            }
                            else if ((x_amt >= 0 && fish[k].cur.x >= fish[k].dest.x || x_amt < 0 && fish[k].cur.x < fish[k].dest.x) ||
                                     (y_amt >= 0 && fish[k].cur.y >= fish[k].dest.y || y_amt < 0 && fish[k].cur.y < fish[k].dest.y))
                            {
                                // A step that reached or overshot the target in either axis snaps
                                // the fish onto the target.
                                fish[k].cur.x = fish[k].dest.x;
                                fish[k].cur.y = fish[k].dest.y;

                                choose = 1;
                            }
                        }
                        else
                        {
                            choose = 1;
                        }

                        // choose 1 has an even chance of a rest lasting get_spread_result(10,
                        // 0.5f) seconds. choose 2 never rests. Both pick a new speed around 65 and
                        // a new target.
                        if (choose >= 1)
                        {
                            fish[k].moving = 0;

                            if (choose == 1 && random.Next() % 2 == 0)
                            {
                                fish[k].holding = get_spread_result(10, 0.5f);
                            }
                            else
                            {
                                fish[k].holding = 0;
                            }

                            fish[k].speed_pps = get_spread_result(65, 0.5f);

                            // choose_fish_loc writes the target only when it succeeds. After 100
                            // failed tries, the old target, often the current spot, stays in
                            // place.
                            choose_fish_loc(k, ref fish[k].dest, 1);
                        }

                        // The mouth point is half a tile times the size factor in front of the
                        // center, on the side the fish faces. Bubbles and bait distances use this
                        // point.
                        fish[k].mouth.y = fish[k].cur.y;

                        if (fish[k].dir == 0)
                        {
                            fish[k].mouth.x = fish[k].cur.x - FISH_TS / 2 * fish[k].mod_size;
                        }
                        else
                        {
                            fish[k].mouth.x = fish[k].cur.x + FISH_TS / 2 * fish[k].mod_size;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Must run before fish_loop starts: it sets fishing.action to -1 so that the first frame
        /// builds the layout.
        /// </summary>
        private void populate_fish()
        {
            int i, j, k, m;

            // The water surface is tile row 5, and the rod tip is at x 64, two tiles above that
            // row.
            FISH_SHORE = 5;
            FISH_X = 64;
            FISH_Y = (FISH_SHORE - 2) * FISH_TS;

            fishing.action = -1;

            fishing.fish = -1;
            fishing.reel_rot = fishing.reel_pow = 0f;

            int end_steep_from_bottom = 0;

            // The first pass marks rows above the shore as 0 (air). Columns 0 and 1 below the
            // shore and the bottom row 14 are marked 1 (ground), and everything else is marked 2
            // (water).
            for (j = 0; j < 15; j++)
            {
                for (i = 0; i < 26; i++)
                {
                    water.grid[i, j] = 0;

                    if ((i <= 1 && j >= FISH_SHORE) || (j >= 14 - end_steep_from_bottom))
                    {
                        water.grid[i, j] = 1;
                    }
                    else if (j >= FISH_SHORE)
                    {
                        water.grid[i, j] = 2;
                    }
                }
            }

            int l;

            // Each column from 2 to 25 gets a floor height based on the previous column, starting
            // two rows below the surface, so the lake bed forms a connected slope.
            l = FISH_SHORE + 2;

            int ld = 7;

            for (i = 2; i < 26; i++)
            {
                if (ld < 3)
                {
                    ld = 3;
                }

                // The floor top moves by at most one row up, or by up to ld minus 2 rows down,
                // from the previous column. It is never allowed above row 7. For example, with ld
                // 7 and l 9, k falls in rows 8 to 14.
                k = l - 1 + (random.Next() % ld);

                if (k < FISH_SHORE + 2)
                {
                    k = FISH_SHORE + 2;
                }

                // Ground fills from the floor top down to row 13. A floor top of 14 or more adds
                // nothing to row 14, which is already ground.
                for (j = k; j < 14; j++)
                {
                    water.grid[i, j] = 1;
                }

                l = k;

                // ld shrinks by one at columns 4, 8 and so on, down to a minimum of 3, so the bed
                // varies less further from shore.
                if (i % 4 == 0)
                {
                    ld--;
                }
          
            }

            // Between 1 and 6 of the 20 fish slots are used. The rest are marked inactive.
            m = (random.Next() % 6) + 1;

            for (i = 0; i < 20; i++)
            {
                fish[i].active = 0;

                if (i < m)
                {
                    fish[i].active = 1;

                    fish[i].speed_pps = 0;
                    fish[i].moving = 0;
                    fish[i].mod_size = 1;
                    fish[i].holding = 0;
                    fish[i].dir = random.Next() % 2;
                    fish[i].next_bubble = 1;
                    fish[i].pulling = 0;
                    fish[i].bait_check = 0;

                    // Types 0 to 9 are drawn until an active type comes up. The whole draw,
                    // including weight and size, repeats whenever no position can be found for the
                    // fish.
                    while (true)
                    {
                        fish[i].type = random.Next() % 10;

                        if (fish_type[fish[i].type].active == 1)
                        {
                            float prc_weight;
                            int wh;

                            prc_weight = fish_type[fish[i].type].avg_weight * 100;

                            // Weight is spread around the type's average in hundredths, then
                            // turned back into pounds.
                            fish[i].weight = get_spread_result(prc_weight, 0.5f) / 100f;

                            wh = random.Next() % 3;

                            if (wh == 0)
                            {
                                fish[i].mod_size = 1.0f;
                            }
                            else if (wh == 1)
                            {
                                fish[i].mod_size = 1.5f;
                            }
                            else if (wh == 2)
                            {
                                fish[i].mod_size = 2;
                            }

                            // Size 1, 1.5 or 2 scales the weight by 0.5, 1 or 1.5. For example, 4
                            // pounds at size 2 becomes 6.
                            fish[i].weight *= fish[i].mod_size - .5f;

                            fish[i].tile = fish_type[fish[i].type].outline;

                            k = choose_fish_loc(i, ref fish[i].cur, 1);

                            if (k != 1)
                            {
                                break;
                            }
                        }
                    }

                    // A new fish starts with no target: its target and mouth both sit at its spawn
                    // point, so the first update picks a new spot.
                    fish[i].dest.x = fish[i].mouth.x = fish[i].cur.x;
                    fish[i].dest.y = fish[i].mouth.y = fish[i].cur.y;
                }
            }
        }

        /// <summary>
        /// Returns 0 after writing a free point into vect, or 1 with vect unchanged. Candidates lie
        /// in x from FISH_TS to FISH_TS plus 799 and y from 256 to 479.
        /// </summary>
        private int choose_fish_loc(int i, ref vector2 vect, int check_dest)
        {
            int k;
            float x, y;
            int removed;

            removed = 0;

            do
            {
                int t;

                t = 0;
                x = y = 0;

                if (t == 0)
                {
                    x = FISH_TS + random.Next() % 800;
                    y = 256 + random.Next() % 224;
                }

                k = fish_blocked(i, x, y, check_dest);

                // Large fish are kept deep. Size above 1.75 is rejected above three quarters of
                // the screen height, and size above 1.33 above half the screen height.
                if (fish[i].mod_size > 1.75f && y < GAME_H * 0.75f)
                {
                    k = 1;
                }
                else if (fish[i].mod_size > 1.33f && y < GAME_H / 2)
                {
                    k = 1;
                }

                // The counter is checked before the loop test. The 101st try therefore returns 1
                // even if its point was free, and only the first 100 tries can succeed.
                removed++;

                if (removed > 100)
                {
                    return 1;
                }
            }
            while (k == 1);

            vect.x = x;
            vect.y = y;

            return 0;
        }

        /// <summary>
        /// Returns 1 when the fish would touch anything other than water or leave the tested area.
        /// With check_dest 1, it also returns 1 when the fish would crowd another active fish.
        /// Otherwise it returns 0.
        /// </summary>
        private int fish_blocked(int i, float x, float y, int check_dest)
        {
            int ix, iy, j;
            float px, py;
            float fx, fy;
            float fb;

            float testing = 0.5f;

            // The tested box has a half width of half a tile times the size factor and a half
            // height of 10.666667 times the size factor. For example, size 2 gives one full tile
            // across and about 21.3 pixels up and down.
            fx = (FISH_TS / 2 * fish[i].mod_size);
            fy = (10.666667f * fish[i].mod_size);

            // A 5 by 5 set of points at -1, -0.5, 0, 0.5 and 1 of the half sizes is sampled. The
            // step of 0.5 is exact in floating point, so the end value of 1 is always reached.
            for (py = -1; py <= 1; py += testing)
            {
                for (px = -1; px <= 1; px += testing)
                {
                    ix = (int)((x + fx * px) / FISH_TS);
                    iy = (int)((y + fy * py) / FISH_TS);

                    // Sample points outside columns 0 to 24 or rows 0 to 14 count as blocked.
                    if (ix >= 0 && iy >= 0 && ix < 25 && iy < 15)
                    {
                        if (water.grid[ix, iy] != 2)
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            // For spacing, the distance to each other active fish's target and to its current spot
            // must be at least the sum of both fishes' half widths.
            if (check_dest == 1)
            {
                for (j = 0; j < 20; j++)
                {
                    if (fish[j].active == 1 && j != i)
                    {
                        float d;

                        d = get_distance(x, y, fish[j].dest.x, fish[j].dest.y);

                        fb = (FISH_TS / 2 * fish[j].mod_size);

                        if (d < fx + fb)
                        {
                            return 1;
                        }

                        d = get_distance(x, y, fish[j].cur.x, fish[j].cur.y);

                        fb = (FISH_TS / 2 * fish[j].mod_size);

                        if (d < fx + fb)
                        {
                            return 1;
                        }
                    }
                }
            }

            return 0;
        }
    }
}
