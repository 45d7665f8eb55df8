/*
 * Runs the player's interaction with a map NPC as a small state machine driven by each NPC's
 * status value. start_npc reads the status, tries to open any lock, and shows the NPC's dialogue
 * window. When there is nothing to show, it calls finish_npc straight away. finish_npc applies the
 * effects of use and then hands out rewards, with each step moving the status to the next value.
 * npc_used, npc_special, prepare_npc_fight, npc_event and check_pushes hold story rules tied to
 * fixed NPC, zone and item indices. draw_elem draws a rotating ring of particles for an element
 * icon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Plugin.StoreReview;
using System;
using Xamarin.Essentials;

namespace TalraRio
{
	//NPC STATUS: 0 - finished, 1 - locked, 2 - has event after use, 3 - reward ready but not taken, 4 - used, ignore

	public partial class Game1 : Game
    {
        /// <summary>
        /// Entry point when the party engages NPC n. Each status block below reads npc[n].status
        /// after the previous block may have changed it, so one call can unlock an NPC and then go
        /// straight on into its event dialogue.
        /// </summary>
        void start_npc(int n)
        {
            
            // Kochava Custom Events
            if(n == 188)
            {
                // Custom events fire only for NPCs 188, 30, 32, 40 and 162, once per engagement,
                // whatever the NPC's status is.
                kochava_event("New Game Cellar", "");
            } else
            {
                if (n == 30)
                {
                    kochava_event("New Game Found Key", "");
                }
                else
                {
                    if (n == 32)
                    {
                        kochava_event("New Game Cellar Boss", "");
                    }
                    else
                    {
                        if (n == 40)
                        {
                            kochava_event("New Game Braxxis", "");
                        }
                        else
                        {
                            if (n == 162)
                            {
                                kochava_event("New Game Mines Boss", "");
                            }
                        }
                    }
                }
            }

            int w = 0, item_id = 0, inpack = 0;
			Rectangle rect;
			string text_str = "", unlocked_text_str = "";

			// Records the engaged NPC; the locked, unlocked-and-finished and finish paths reset it
			// to 0.
			party.engaged_npc = n;

			unlocked_text_str = "";
            inpack = 0;

            // A face of -1 keeps the NPC from turning. Otherwise it takes the direction opposite
            // to the lead character, with 1 and 2 swapped and 0 and 3 swapped.
            if (npc[n].face != -1)
			{
				if (pc[0].face == 1) npc[n].face = 2;
				else if (pc[0].face == 2) npc[n].face = 1;
				else if (pc[0].face == 0) npc[n].face = 3;
				else if (pc[0].face == 3) npc[n].face = 0;
			}

            // The dialogue rectangle is shared by every window opened in this call.
            rect = new Rectangle((int)GAME_W / 2, (int)(GAME_H * 0.8f), 800, 192);

            if (npc[n].status == 1) { //locked

				// Despite its name, a value of 1 means the lock stays shut; 0 means every
				// requirement was met.
				int unlock_success = 0;
				// First pass only checks the up to four lock slots. A slot id of 100 or more
				// always blocks, and a positive result from remove_item called with false also
				// blocks. Slots holding 0 are skipped.
				for (w = 0; w < 4; w++)
				{
					item_id = npc[n].locked[w];
					if (item_id > 0)
					{
						if (item_id >= 100)
						{
							unlock_success = 1;
							break;
						}
						if (remove_item(ref item[item_id], npc[n].locked_num[w], false) > 0)
						{
							unlock_success = 1;
							break;
						}
					}
				}
				// Second pass: the same items are now taken with the flag set to true. An NPC
				// whose slots are all 0 unlocks here without taking anything.
				if (unlock_success == 0)
				{
					for (w = 0; w < 4; w++)
					{

						item_id = npc[n].locked[w];
						if (item_id > 0)
						{

							remove_item(ref item[item_id], npc[n].locked_num[w], true);
							if (show_chat == 1)
								add_http_req("GS|unlock|" + n.ToString());

                        }
					}
					if (npc[n].unlock_text_str > 0) { unlocked_text_str = strpack[npc[n].unlock_text_str].text; }
					else
						unlocked_text_str = "";

					// After unlocking, the new status decides what follows. A status of 2, 3 or 4
					// falls into the matching block below in this same call.
					npc[n].status = npc[n].status_after_unlock;

					if (npc[n].status == 0)
					{

						// Text must be longer than one character to be shown. This threshold is
						// repeated throughout, so a one-character string counts as empty.
						if (unlocked_text_str.Length > 1)
						{
							String npc_name_str = null;
							if (npc[n].name_str > 0)
								npc_name_str = strpack[npc[n].name_str].text;
							w = add_window(ref rect, true, true, -1, unlocked_text_str, npc_name_str);
						}
						party.engaged_npc = 0;
						twinkle_npc(n);
					}

					// inpack carries the unlock event id into the status-2 window as val2.
					if (npc[n].event_unlock > 0) inpack = npc[n].event_unlock;
				}
				else
				{ //not unlocked success

					if (npc[n].locked_text_str > 0) { text_str = strpack[npc[n].locked_text_str].text; }
					else
					{
						text_str = "";
					}
					// Any locked NPC without its own text gets this default message.
					if (text_str.Length < 1)
						text_str = "It appears to be locked...";
					if (text_str.Length > 1)
					{
						String npc_name_str = null;
						if (npc[n].name_str > 0)
							npc_name_str = strpack[npc[n].name_str].text;
						if (npc[n].notice) npc_name_str = "Information";
						w = add_window(ref rect, true, true, -1, text_str, npc_name_str);
						if ((npc[n].notice)) window[w].fill_bg = 5;
                        // A locked NPC with a premade fight turns its message into a window that
                        // cannot be cancelled (type 60), and the fight is set up at once.
                        if (npc[n].fight_premade > 0)
                        {
                            window[w].type = 60;
                            window[w].can_cancel = false;
                            prepare_npc_fight(n);
                        }
                        party.engaged_npc = 0;
					}
				}
			}
			if (npc[n].status == 2)
			{ //has event
                // When an unlock just happened, its text is joined in front of the event text with
                // "|".
                if (npc[n].text_str > 0 && unlocked_text_str.Length > 1) text_str = unlocked_text_str + "|" + strpack[npc[n].text_str].text;
                else if (unlocked_text_str.Length > 1) text_str = unlocked_text_str;
                else if (npc[n].text_str > 0) text_str = strpack[npc[n].text_str].text;
                else text_str = "";
                if(npc[n].used_sound >= 0) { que_sound(npc[n].used_sound); }

                if (text_str.Length > 1)
				{
					String npc_name_str = null;
					if (npc[n].name_str > 0)
						npc_name_str = strpack[npc[n].name_str].text;
					if (npc[n].notice) npc_name_str = "Information";
					w = add_window(ref rect, true, true, -1, text_str, npc_name_str);
					if ((npc[n].notice)) window[w].fill_bg = 5;
					// The window keeps the NPC index and the unlock event so that the interaction
					// can continue when it closes. With no text, finish_npc runs immediately
					// instead.
					window[w].type = 50; window[w].val.val1 = n; window[w].val.val2 = inpack;
				}
				else
					finish_npc(n);
			}
			else if (npc[n].status == 3)
			{ //reward time
				if (npc[n].text_reward_str > 0)
				{
					String npc_name_str = null;
					if (npc[n].name_str > 0)
						npc_name_str = strpack[npc[n].name_str].text;
					if (npc[n].notice) npc_name_str = "Information";
					// Reward text comes only from text_reward_str. Without it the reward is handed
					// out at once via finish_npc.
					w = add_window(ref rect, true, true, -1, strpack[npc[n].text_reward_str].text, npc_name_str);
					if ((npc[n].notice)) window[w].fill_bg = 5;
					window[w].type = 50; window[w].val.val1 = n;
				}
				else
					finish_npc(n);
			}
			else if (npc[n].status == 4)
			{
                //used but finished with multiple parts
                if (npc[n].text_used_str > 0 && unlocked_text_str.Length > 1) text_str = unlocked_text_str + "|" + strpack[npc[n].text_used_str].text;
                else if (unlocked_text_str.Length > 1) text_str = unlocked_text_str;
                else if (npc[n].text_used_str > 0) text_str = strpack[npc[n].text_used_str].text;
                else text_str = "";
				// If nothing was written, r is -1, and the NPC had an item or gold reward, a
				// default "nothing left" line is shown.
				if (text_str.Length < 1 && npc[n].r == -1)
				{
					if (npc[n].reward[0].num > 0 || npc[n].reward_gold > 0)
						text_str = "There's nothing left to take...";
				}

				if (text_str.Length > 1)
				{
					String npc_name_str = null;
					if (npc[n].name_str > 0)
						npc_name_str = strpack[npc[n].name_str].text;
					if (npc[n].notice) npc_name_str = "Information";
					w = add_window(ref rect, true, true, -1, text_str, npc_name_str);
					if ((npc[n].notice)) window[w].fill_bg = 5;
					window[w].type = 50; window[w].val.val1 = n;
				}
				else
					finish_npc(n);
			}
		}

        /// <summary>
        /// Applies what happens when NPC n is used. Like start_npc, its status blocks run in
        /// sequence on the current value, so an event (2) can move to reward (3), then used (4) or
        /// finished (0), all in one call.
        /// </summary>
        void finish_npc(int n)
        {

            int w = 0, rewards = 0, unpacked = 0, i;
			Rectangle rect, r2;
			string reward_str = "";
			int the_disp = 0, itile = 0;
			float add_time = 0;
			bool zero_ignore;

			party.engaged_npc = 0;

			zero_ignore = false;

			// Status 2 moves to status_after_use first, so every later check sees the new value.
			if (npc[n].status == 2)
			{
				npc[n].status = npc[n].status_after_use;
				if (npc[n].solid_after_use >= 0)
				{
					// An NPC that was solid, becomes non-solid, and is now status 4 is marked
					// ignore. The order matters, because solid is overwritten on the next line.
					if (npc[n].solid > 0 && npc[n].solid_after_use == 0 && npc[n].status == 4) npc[n].ignore = 1;
					npc[n].solid = npc[n].solid_after_use;
				}
				if (npc[n].cast > 0)
				{
					// Spell power comes from the zone's minimum level, passed through gval_base
					// and raised to gval_spell_pow. A sparkle is then drawn on each of the four
					// party members.
					cast(npc[n].cast, -1, 4, (float)Math.Pow(gval_base(zone[party.zone].level_min, gs_med), gval_spell_pow), false);
					que_sound(17);
					twinkle_npc(n);
					for (i = 0; i < 4; i++)
						sparkle(pc[i].game_view_rect.X + 16, pc[i].game_view_rect.Y + 16, FISH_TS, PARTICLE_BLUE, false);
				}
				if (npc[n].port.zone >= 0)
				{
					hold_zone = npc[n].port.zone;
					hold_npc = npc[n].port.npc;
					// A port coordinate of 0 on either axis means "use the zone's entry point for
					// the lead character's facing" instead of fixed coordinates.
					if (npc[n].port.x == 0 || npc[n].port.y == 0)
					{
						hold_x = (int)zone[hold_zone].enter_face[pc[0].face].X;
						hold_y = (int)zone[hold_zone].enter_face[pc[0].face].Y;
					}
					else
					{
						hold_x = npc[n].port.x; hold_y = npc[n].port.y;
					}
					// Hold id 4 with fade out queues a zone load at hold_zone, hold_x and hold_y.
					mode.hold = 1; mode.hold_id = 4; mode.fade_out = true; //load zone at hold (old the_zone)
				}
				if (npc[n].shop > 0)
				{
					open_shop(npc[n].shop, n);
				}
				if (npc[n].breakable > 0)
				{
					// Twelve debris pieces are used, or 24 when the NPC explodes.
					int piecesj = 12;
					if (npc[n].explode > 0)
					{
						piecesj = 24;
						que_sound(6);
						for (i = 0; i < 7; i++)
							pc[i].stat[8] -= npc[n].explode;
						int[] x = new int[10];
						for (i = 0; i < 10; i++) x[i] = 0;
						x[0] = npc[n].explode;
						bounce_text(pc[0].loc.X + FISH_TS / 2, pc[0].loc.Y + FISH_TS / 2, 0f, NUMBER_RED, 0, x);
						update_stats();
						flash_tile = 23f; flash_dur = 0.75f;
						camera.loc.Y -= FISH_TS * 0.75f;
						camera.zoom *= 0.85f;
					}

					for (i = 0; i < piecesj; i++)
					{
						rect = new Rectangle((int)npc[n].loc.X + 8 + random.Next() % 24, (int)(npc[n].loc.Y + FISH_TS / 2), (int)(FISH_TS), (int)(FISH_TS));
						// When exploding, the first 12 pieces are fireballs spread at angles 305 +
						// i*10, so i = 0..11 gives 305 to 415. The rest alternate between the
						// breakable tile and the one after it (i % 2).
						if (npc[n].explode > 0 && i < 12)
							itile = 2;
						else
							itile = i % 2;
						the_disp = npc[n].breakable + itile;
						if (itile == 2)
						{
							the_disp = PARTICLE_FIREBALL;
							w = add_disp(ref rect, the_disp, "", 0.5f, 1f, 1f);
							disp[w].loc.rect.X = (int)npc[n].loc.X + (int)FISH_TS / 2;
							disp[w].loc.speed_pps = 170 + random.Next() % 100;
							disp[w].loc.speed_increase = -50f;
							disp[w].loc.move_angle = 305 + i * 10;
							disp[w].trail = PARTICLE_SMOKE;
							disp[w].trail_alpha = 1f;
							disp[w].loc.fade_in = false;
						}
						else
						{
							w = add_disp(ref rect, the_disp, "", 1.5f, 1f, 1f);
							disp[w].loc.speed_pps = 100 + random.Next() % 100;
							if (npc[n].explode > 0)
								disp[w].loc.speed_pps += 60f;
							disp[w].loc.move_angle = 340 + random.Next() % 41;
							disp[w].loc.acc.y = 300f;
							disp[w].loc.spin_ps = -800 + (random.Next() % 1600);
							disp[w].loc.showing_rot = true;
						}
						disp[w].world = true;
						disp[w].loc.fade_in = false;
					}
				}
				if (npc[n].push)
				{
					// A push starts only when the NPC is not already moving, in the lead
					// character's facing direction.
					if (npc[n].dur_moving <= 0) npc[n].pushing = pc[0].face;
				}
				// Up to three linked NPCs get new statuses. If a linked NPC leaves status 0,
				// twinkle_npc is called on n, and the linked NPC's grid entry is refreshed.
				for (i = 0; i < 3; i++)
				{
					if (npc[n].on_use_npc[i] > 0)
					{
						w = npc[n].on_use_npc[i];
						int temp = npc[w].status;
						npc[w].status = npc[n].on_use_npc_status[i];
						if (temp == 0 && npc[w].status != 0) twinkle_npc(n);
						update_npc_grid(w);
					}
				}
				// Using the boat or airship NPC while not already in that vehicle reloads the
				// current zone at the NPC's cell with hold_vehicle set to 1 or 2. The vehicle's
				// position is stored in the party.
				if ((n == NPC_VEHICLE_BOAT && party.vehicle != 1) ||
										(n == NPC_VEHICLE_AIR && party.vehicle != 2))
				{
					hold_zone = party.zone;
					hold_x = npc[n].grid_x;
					hold_y = npc[n].grid_y;
					mode.hold = 1; mode.hold_id = 4; mode.fade_out = true; //load zone at hold (old the_zone)
					if (n == NPC_VEHICLE_BOAT) hold_vehicle = 1;
					else if (n == NPC_VEHICLE_AIR) hold_vehicle = 2;

					if (n == NPC_VEHICLE_BOAT)
					{
						party.boat_x = npc[n].grid_x;
						party.boat_y = npc[n].grid_y;
						party.boat_z = npc[n].zone;
					}
					else if (n == NPC_VEHICLE_AIR)
					{
						party.air_x = npc[n].grid_x;
						party.air_y = npc[n].grid_y;
						party.air_z = npc[n].zone;
					}
				}
				// In vehicle 1, using an NPC whose first tile is 526 reloads the zone on foot
				// (hold_vehicle 0). The boat is parked one row below that NPC.
				if (party.vehicle == 1 && npc[n].tile[0] == 526)
				{
					hold_zone = party.zone;
					hold_x = npc[n].grid_x;
					hold_y = npc[n].grid_y;
					mode.hold = 1; mode.hold_id = 4; mode.fade_out = true; //load zone at hold (old the_zone)
					hold_vehicle = 0; party.boat_x = npc[n].grid_x; party.boat_y = npc[n].grid_y + 1; party.boat_z = npc[n].zone;
				}
			}
			if (npc[n].status == 3)
			{ //reward time
				reward_str = "";
				rewards = 0;
				unpacked = 0;
				// zero_ignore stays true only when the NPC has no gold and no reward slot with num
				// above 0. In that case no window is shown and the status simply advances.
				zero_ignore = true;
				if (npc[n].reward_gold > 0) zero_ignore = false;

				// First pass builds a list of items for a possible "no room" message and tests
				// each one with add_item called with false. A positive result sets unpacked to 1.
				for (w = 0; w < 4; w++)
				{
					if (npc[n].reward[w].num > 0)
					{
						zero_ignore = false;
						if (w > 0) reward_str += ",";
						if (npc[n].reward[w].num > 1)
						{
							reward_str += " " + npc[n].reward[w].num.ToString() + " x";
						}
						reward_str += " " + npc[n].reward[w].name;
						if (add_item(ref npc[n].reward[w], npc[n].reward[w].num, false) > 0)
							unpacked = 1;
					}
				}

				// unpacked == 0 means everything fits, so the items are granted for real.
				// Otherwise the status stays 3, and the player can retry after freeing space.
				if (unpacked == 0)
				{
					reward_str = "";
					add_time = 0f;
					if (npc[n].tile[0] == 198)
					{ //battle item
						reward_str += "Loot from battle: ";
					}
					else
						reward_str += "You receive";
					for (w = 0; w < 4; w++)
					{
						if (npc[n].reward[w].num > 0)
						{
							//potions + scrolls - need to show message addition since popped from item button
							if (npc[n].reward[w].item_id < 1 && (npc[n].reward[w].item_type == ITEM_POTION || npc[n].reward[w].item_type == ITEM_SCROLL || (npc[n].breakable > 0)))
							{
									if (npc[n].reward[w].num == 1)
										pop_text(false, GAME_W / 2, (GAME_H / 3), 1, add_time, npc[n].reward[w].name);
									else
										pop_text(false, GAME_W / 2, GAME_H / 2 - 100, 1, add_time, npc[n].reward[w].name + " (" + npc[n].reward[w].num.ToString() + ")");
							} else
							{							
									rewards++;								
							}
							add_item(ref npc[n].reward[w], npc[n].reward[w].num, true);
							if (w > 0) reward_str += ",";
							reward_str += " " + npc[n].reward[w].name;
							if (npc[n].reward[w].num > 1)
							{
								reward_str += " (" + npc[n].reward[w].num.ToString() + ")";
							}
							rect = new Rectangle((int)(npc[n].loc.X + FISH_TS / 2), (int)(npc[n].loc.Y + FISH_TS / 2), (int)(FISH_TS), (int)(FISH_TS));
							itile = npc[n].reward[w].tile;
							the_disp = add_disp(ref rect, itile, "", 3f, 1f, 1f);
							disp[the_disp].world = true;
							disp[the_disp].loc.speed_pps = 135f;
							disp[the_disp].loc.move_angle = 0;
							disp[the_disp].loc.acc.y = FISH_TS * 5 - 20;
							disp[the_disp].loc.hold = add_time;
							disp[the_disp].sound = 3;
							disp[the_disp].loc.showing_rot = true;
							disp[the_disp].loc.spin_ps = 500f;
							// Each item sprite waits 0.5 s longer than the one before, so three
							// items start at 0, 0.5 and 1.0 s; the gold sprite then starts after
							// the last item.
							add_time += 0.5f;
						}
					}
					if (npc[n].reward_gold > 0)
					{
						if (rewards > 0) reward_str += " and";
						reward_str += " " + npc[n].reward_gold.ToString() + " gold";
						party.gold += npc[n].reward_gold;
						// The gold sprite is skipped for breakable NPCs unless icon rewards are
						// also shown.
						if (npc[n].breakable == 0 || rewards > 0)
						{
							rect = new Rectangle((int)(npc[n].loc.X + FISH_TS / 2), (int)(npc[n].loc.Y + FISH_TS / 2), (int)(FISH_TS), (int)(FISH_TS));
							itile = 204;
							the_disp = add_disp(ref rect, itile, "", 3f, 0.5f, 0.5f);
							disp[the_disp].world = true;
							disp[the_disp].loc.speed_pps = 30 * 3 + random.Next() % 21;
							disp[the_disp].loc.move_angle = 0;
							disp[the_disp].loc.acc.y = FISH_TS * 5 - 20;
							disp[the_disp].loc.showing_rot = true;
							disp[the_disp].loc.spin_ps = random.Next() % 400;
							disp[the_disp].loc.hold = add_time;
							disp[the_disp].sound = 4;
						}
					}

					reward_str += "!";
					// With gold and no counted items, the gold is shown as bounce text and the
					// reward text is cleared, so no window opens.
					if (rewards == 0 && npc[n].reward_gold > 0)
					{ //only gold, pop text
						que_sound(4);
						reward_str = "";
						int[] sq = new int[10];
						for (i = 0; i < 10; i++) sq[i] = 0;
						sq[0] = npc[n].reward_gold;
						bounce_text(npc[n].loc.X + FISH_TS / 2, npc[n].loc.Y + 4 + random.Next()%(int)(FISH_TS-4), 0f, 186, 204, sq);
					}

					// The status advances only after a successful grant. The blocks below then see
					// status_after_reward.
					npc[n].status = npc[n].status_after_reward;

					// With no counted items there are no icons, so any text is dropped and no
					// window is shown.
					if (rewards == 0)
						reward_str = "";
					

				}
				else
				{
					reward_str = "Not enough room in your inventory for: " + reward_str + ".\n\nFree up some inventory space and try again.";
				}
				// The reward window shows a "You receive" line above the icons, or the "no room"
				// message. It is opened only when there is text and something to hand out.
				if (reward_str.Length > 1 && zero_ignore == false)
				{
					rect = new Rectangle((int)GAME_W / 2, (int)(GAME_H * 0.63f), 600, 240);
					// Leading blank lines push the text down, leaving the top row free for the
					// item icons.
					if (rewards > 0) reward_str = " \n\n\n" + reward_str;
					String npc_name_str = null;
					if (npc[n].name_str > 0)
						npc_name_str = strpack[npc[n].name_str].text;
					if (npc[n].notice) npc_name_str = "Information";
					w = add_window(ref rect, true, true, -1, "", npc_name_str);
					if ((npc[n].notice)) window[w].fill_bg = 5;
					window[w].prompt = reward_str;

					if (rewards > 0)
					{
						for (i = 0; i < 4; i++)
						{
							if (npc[n].reward[i].num > 0)
							{
								// Icons are centred on the window by the count of counted rewards,
								// but placed by slot index i. For example, two rewards in slots 0
								// and 1 start one tile left of centre and sit side by side.
								r2 = new Rectangle(window[w].wbase.Width / 2 - ((rewards) * TILE_SIZE / 2) + i * TILE_SIZE, 8, TILE_SIZE, TILE_SIZE);
								button[item_button(ref npc[n].reward[i], 0, 0, w, 0, r2, 0)].clickable = false;
							}
						}
					}
					// The OK button goes in the bottom-right corner, 20 pixels in from each edge,
					// and is sized by tile 11.
					rect = new Rectangle(window[w].wbase.Width - tile[11].rect.Width - 20, window[w].wbase.Height - tile[11].rect.Height - 20, 0, 0);
					add_button(1, 0, ref rect, false, 11, "OK", 1, w);
				}
				if (zero_ignore)
				{ //skip window
					npc[n].status = npc[n].status_after_reward;
				}
			}
			// Status 4 runs the story checks for used NPCs; status 0 plays the finished sound and
			// runs the special endings.
			if (npc[n].status == 4)
			{ //finished with multiple interactions
				npc_used(n);
			}

			if (npc[n].status == 0)
			{
				if (npc[n].finished_sound >= 0) que_sound(npc[n].finished_sound);
                npc_special(n);
			}
		}

        /// <summary>
        /// Story checks for an NPC that has just reached status 4.
        /// </summary>
        void npc_used(int n)
        {

            int w = 0;
			Rectangle rect;

			string text_str;

			text_str = "";

            //addition checks for story...////////////////////////////////////////////////
            if (n >= 804 && n <= 807)
            { //gems

                // When gem slots 804 to 807 are all at status 4, NPC 802 is set to status 2. The
                // message appears only the first time, because afterwards 802 is already 2.
                if (npc[804].status == 4 && npc[805].status == 4 && npc[806].status == 4 && npc[807].status == 4)
                {
                    if (npc[802].status != 2)
                        text_str = "With the last gem in place, you feel magic begin to fill the room and suddenly a portal appears!";
                    npc[802].status = 2;
                }
            }
            //END addition checks for story...////////////////////////////////////////////////

			if (text_str.Length > 1)
			{
				rect = new Rectangle((int)GAME_W / 2, (int)(GAME_H * 0.64f), 520, 216);
				String npc_name_str = null;
				if (npc[n].notice) npc_name_str = "Information";
				w = add_window(ref rect, true, true, -1, text_str, npc_name_str);
				if ((npc[n].notice)) window[w].fill_bg = 5;
			}

		}

		
        /// <summary>
        /// Endings for an NPC that has just reached status 0. These show its ended text and run the
        /// story actions keyed to NPC indices 162, 576, 954 and 1856.
        /// </summary>
        void npc_special(int n)
        {

            int w = 0, ch;
			Rectangle rect;

			string text_str;

			text_str = "";

			ch = 0;

			if (npc[n].text_ended_str > 0)
			{
				text_str = strpack[npc[n].text_ended_str].text;
				if (n == 162)
					remove_item(ref item[3], 1, true);
			}
			//Mirgis crypt
			if (n == 576)
			{
				// ch = 1 queues story_dialogue, whose pages are split by "|", through hold mode 6
				// with a fade out.
				ch = 1;
				story_dialogue = "Mirgis takes the stone and closes his eyes. He begins to chant something you cannot understand...";
				story_dialogue += "|A strange feeling overcomes you as the room itself begins to shift in and out of focus, and suddendly everything is dark...";
				story_dialogue += "|A moment later you feel weightless, surrounded by the darkness but unafraid. You can feel your body standing in the very same room but your mind is traveling... A small light seems to be getting larger in the distance...";
				story_dialogue += "|Another moment passes and you are over the top of the light, descending down upon it. As you get closer, the light begins to expand and the image of a cloaked figure shifts into focus. The figure is facing away from you, motionless...";
				story_dialogue += "|As you drift closer, the figure suddenly turns toward you. Draped in shadow, you cannot make out the face that seems to be looking directly at you...";
				story_dialogue += "|The figure seems to step closer, tilting its head as if studying you... But how is that possible? This is only a vision...";
				story_dialogue += "|Without warning, a coldness grasps your body and you feel paralyzed, unable to move. Then, the figure pauses and begins to quiver, almost with rage...";
				story_dialogue += "|You sense intense anger building as the cold grows stronger. Your mind begins to cloud and you hear a terrible screech, \"mir...MIRGIS!\"";
				story_dialogue += "|In that moment the darkness evaporates and you are back in the room with Mirgis, confused and chilled, but recovering...";
				story_dialogue += "|You hear Mirgis talking to himself, cleary shaken, \"Zagul? How can this be? I.. we.. killed you...\"";
				// After the vision, NPC 593 is set to status 2, and the hold values point at it
				// and at cell (32, 35).
				hold_npc = 593; hold_x = 32; hold_y = 35;
				npc[593].status = 2;
			}
			//Chaos stone
			if (n == 954)
			{
				ch = 1;
				story_dialogue = "Mirgis once again takes the stone and closes his eyes. The shard lifts into the air in front of him as he begins to chant something you cannot understand...|";
				story_dialogue += "|Mirgis begins to shift out of focus slightly as he continues to chant... Then, there is only silence. No wind, no birds outside, only silence...";
				story_dialogue += "|......";
				story_dialogue += "|Suddenly, a shockwave followed by a bright flash of light eminates from the shard and Mirgis falls to the ground...";
				story_dialogue += "|'Ugh... My head...', Mirgis says as he slowly gets back up...";
				hold_npc = 954; hold_x = 32; hold_y = 35;
				npc[954].status = 4;
			}

			//stone of warp explode
			if (n == 1856)
			{
				// Removes item 27, moves the airship and the party to fixed cells in zone 1 on
				// foot, and queues the zone load.
				npc[1856].status = 0;
				remove_item(ref item[27], 1, true);

                party.air_x = 426; party.air_y = 345; party.air_z = 1;
				hold_x = 424;
				hold_y = 345;
				hold_zone = 1;
                hold_vehicle = 0;
				mode.hold = 1; mode.hold_id = 4; mode.fade_out = true; //load zone at hold (old the_zone)

            }

            if (ch == 1)
			{
				mode.hold = 1; mode.hold_id = 6; mode.fade_out = true;
			}

			if (text_str.Length > 1)
			{
				rect = new Rectangle((int)GAME_W / 2, (int)(GAME_H * 0.63f), 520, 216);
				String npc_name_str = null;
				if (npc[n].notice) npc_name_str = "Information";
				w = add_window(ref rect, true, true, -1, text_str, npc_name_str);
				if ((npc[n].notice)) window[w].fill_bg = 5;
			}
		}
		
        /// <summary>
        /// Fills the shared fight settings for the premade encounter of NPC n: a boss fight that
        /// cannot be run from and uses the zone's fight background.
        /// </summary>
        void prepare_npc_fight(int n)
        {
            int m = npc[n].fight_premade;

            // A fight_premade of 0 or less changes nothing. A value above 19 sets only the common
            // fields, leaving mobs and list as they were.
            if(m > 0 )
            {
                fight.ambush = 0; fight.boss = 2; fight.can_run = false; fight.bg = zone[party.zone].fight_bg; fight.test = 0; fight.npc_use = n;
                
                if (m == 1)
                { //one goblin vs quest
                    // fight.list holds mob indices in slot order. fight.name is taken from one
                    // chosen mob, usually the middle slot.
                    fight.mobs = 1; fight.list[0] = 24; fight.name = mob[fight.list[0]].name;
                }
                //purge quest fight
                else if (m == 2)
                {
                    fight.mobs = 5; fight.list[0] = 29; fight.list[1] = 29; fight.list[2] = 31; fight.list[3] = 30; fight.list[4] = 30;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 3)
                {
                    fight.mobs = 5; fight.list[0] = 40; fight.list[1] = 41; fight.list[2] = 42; fight.list[3] = 41; fight.list[4] = 40;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 4)
                {
                    fight.mobs = 5; fight.list[0] = 47; fight.list[1] = 48; fight.list[2] = 49; fight.list[3] = 48; fight.list[4] = 47;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 5)
                {
                    fight.mobs = 5; fight.list[0] = 55; fight.list[1] = 55; fight.list[2] = 63; fight.list[3] = 55; fight.list[4] = 55;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 6)
                {
                    fight.mobs = 5; fight.list[0] = 56; fight.list[1] = 56; fight.list[2] = 64; fight.list[3] = 56; fight.list[4] = 56;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 7)
                {
                    fight.mobs = 5; fight.list[0] =58; fight.list[1] = 58; fight.list[2] = 65; fight.list[3] = 58; fight.list[4] = 58;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 8)
                {
                    fight.mobs = 5; fight.list[0] = 57; fight.list[1] = 57; fight.list[2] = 66; fight.list[3] = 57; fight.list[4] = 57;
                    fight.name = mob[fight.list[2]].name;
                }
                //merchant fight
                else if (m == 9)
                {
                    fight.mobs = 5; fight.list[0] = 62; fight.list[1] = 62; fight.list[2] = 67; fight.list[3] = 62; fight.list[4] = 62;
                    fight.name = mob[fight.list[2]].name;
                }
                //die fight
                else if (m == 10)
                {
                    fight.mobs = 3; fight.list[0] = 75; fight.list[1] = 68; fight.list[2] = 75;
                    fight.name = mob[fight.list[1]].name;
                }
                //learn song
                else if (m == 11)
                {
                    fight.mobs = 5; fight.list[0] = 85; fight.list[1] = 85; fight.list[2] = 69; fight.list[3] = 85; fight.list[4] = 85;
                    fight.name = mob[fight.list[2]].name;
                }
                //eat fish fight
                else if (m == 12)
                {
                    fight.mobs = 1; fight.list[0] = 86;
                    fight.name = mob[fight.list[0]].name;
                }
                //throw fish fight
                else if (m == 13)
                {
                    fight.mobs = 1; fight.list[0] = 87;
                    fight.name = mob[fight.list[0]].name;
                }
                //lote thigra fight
                else if (m == 14)
                {
                    fight.mobs = 5; fight.list[0] = 123; fight.list[1] = 122; fight.list[2] = 123; fight.list[3] = 122; fight.list[4] = 144;
                    fight.name = mob[fight.list[4]].name;
                }
                //tourn
                else if (m == 15)
                {
                    fight.mobs = 5; fight.list[0] = 128; fight.list[1] = 127; fight.list[2] = 145; fight.list[3] = 127; fight.list[4] = 128;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 16)
                {
                    fight.mobs = 5; fight.list[0] = 133; fight.list[1] = 131; fight.list[2] = 146; fight.list[3] = 131; fight.list[4] = 133;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 17)
                {
                    fight.mobs = 5; fight.list[0] = 138; fight.list[1] = 135; fight.list[2] = 147; fight.list[3] = 135; fight.list[4] = 138;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 18)
                {
                    fight.mobs = 5; fight.list[0] = 143; fight.list[1] = 140; fight.list[2] = 148; fight.list[3] = 140; fight.list[4] = 143;
                    fight.name = mob[fight.list[2]].name;
                }
                else if (m == 19)
                {
                    fight.mobs = 5; fight.list[0] = 141; fight.list[1] = 142; fight.list[2] = 149; fight.list[3] = 142; fight.list[4] = 141;
                    fight.name = mob[fight.list[2]].name;
                }
            }
        }
		
        /// <summary>
        /// Only trigger 1 does anything. It warps the party to the cell one to the right of NPC 40
        /// and marks that NPC as the hold target.
        /// </summary>
        void npc_event(int n, int trigger)
        {
            if (trigger == 1)
            { //auto warp
                hold_zone = npc[40].zone;
                hold_x = npc[40].x + 1;
                hold_y = npc[40].y;
                mode.hold = 1; mode.hold_id = 4; mode.fade_out = true; //load zone at hold (old the_zone)
                hold_npc = 40;
            }
        }

        /// <summary>
        /// In zone 26, once all four grid cells (82,86), (88,86), (82,92) and (88,92) hold an NPC,
        /// NPC 1243 is set to 0. The sound plays only on the change.
        /// </summary>
        void check_pushes()
        {
            if (party.zone == 26)
            {//zone 26 cloth, story
                if (grid[82, 86].npc > 0 && grid[88, 86].npc > 0 && grid[82, 92].npc > 0 && grid[88, 92].npc > 0)
                {
                    if (npc[1243].status != 0) { que_sound(27); }
                    npc[1243].status = 0;
                }
            }
        }

        /// <summary>
        /// Draws nine copies of element e's particle tile that spiral outward from (x, y) and fade.
        /// The motion is driven by mode.dur, and only style 0 draws anything.
        /// </summary>
        public void draw_elem(int e, float x, float y, float w, float h, float alpha, int style = 0)
		{
			int the_tile = 0, n_tiles_per = 9;
			float gap = 40f;
			float d, f, fl, rot = 0, size, each_size, radius;
			float divisions = 4f;
			size = w;
			if (w > h) size = h;
			// The ring fits the smaller side. For example, w = h = 64 gives tiles of 16 and a
			// radius of 64/2 - 8 = 24.
			each_size = size / divisions;
			radius = size / 2f - each_size / 2f;
			the_tile = elem[e].particle;

			for (float i = 0; i < n_tiles_per; i++)
			{
				if (style == 0)
				{
					// The phase is a fraction in [0, 1). It advances 0.25 per unit of mode.dur,
					// and each tile is offset by i/9 so the nine are spread evenly.
					float compl = (mode.dur * 0.25f + i / n_tiles_per + size / FISH_TS);
					d = compl - (int)compl;
					rot = d * 360f + size;
					f = i * gap;
					// Alpha fades out linearly and is also ramped in over the first quarter of the
					// phase. At d = 0.1 this gives alpha*0.9*0.4 = 0.36*alpha; at d = 0.5 it gives
					// 0.5*alpha.
					fl = alpha * (1f - d);
					if (d < 0.25f) fl *= d / 0.25f;
					// Each tile takes the angle i*40 and a distance that grows with d up to the
					// radius, and is drawn rotated by d*360 plus size.
					vector2 lxy = get_location(x, y, f, d * radius);
					draw_tile(the_tile, lxy.x, lxy.y, each_size, each_size, fl, 1, rot, 1f);
				}
			}
		}
	}
}
