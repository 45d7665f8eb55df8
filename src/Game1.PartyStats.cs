using System;
using System.Linq;
using System.Net.Http;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace TalraRio {
	public partial class Game1 : Microsoft.Xna.Framework.Game {
		/// <summary>
		/// Spawns 15 splash particles at (x, y) in screen space; m and mh are fixed at 1, so the
		/// rectangle is the raw position with a half-tile size.
		/// </summary>
		private void fish_splash(float x, float y) {
			int n;
			int j;
			int i;
			float amt;
			float m = 1; float mh = 1;
			for (i = 0; i < 15; i++) {
				// About half the particles use effect 1327 and the rest use 3000; the
				// 3000 ones are drawn at 0.45 alpha further down.
				if (random.Next() % 2 == 0) {
					n = 1327;
				} else {
					n = 3000;
				}
				Rectangle r = new Rectangle((int)(x * m), (int)(y * mh), (int)(FISH_TS / 2 * m), (int)(FISH_TS / 2 * mh));
				// Scale runs from 0.50 to 1.49 in steps of 0.01, e.g. 37 % 100 gives 0.37 + 0.5 =
				// 0.87, with half of that passed as the second amount.
				amt = (random.Next() % 100) / 100f + 0.5f;
				j = add_disp(ref r, n, "", 2, amt, amt / 2);
				disp[j].world = false;
				// Speed is 50..159 pixels per second, angle is -15..15 degrees and spin is -20..20
				// degrees per second, because % yields 0..(n-1) on the non-negative value from
				// Next().
				disp[j].loc.speed_pps = 50 + random.Next() % 110;
				disp[j].loc.move_angle = -15 + random.Next() % 31;
				disp[j].loc.spin_ps = -20 + random.Next() % 41;
				disp[j].loc.showing_rot = true;
				disp[j].trail = n;
				disp[j].loc.show_rot = 180;
				disp[j].loc.showing_rot = true;
				// Downward acceleration with the floor set to the start y makes the drops arc up
				// and come back to the water line.
				disp[j].loc.acc.y = 150;
				disp[j].loc.floor = y;
				disp[j].loc.alpha = 1;
				if (n == 3000) {
					disp[j].loc.alpha = 0.45f;
				}
				disp[j].loc.fade_in = false;
				disp[j].loc.fade_in_dur = 0.1f;
			}
		}
		/// <summary>
		/// Clears saves, inventory, gear and history for all 27 slots, then rebuilds the four
		/// starting heroes. Slots 0-6 are party slots and 7-26 are enemies.
		/// </summary>
		private void reset_party() {    // reset party, back to their native town
			int i, j, lv;
			int new_zone = 0;                   // start in Highkeep's tower entrance
			float start_x = 42, start_y = 29;

			hold_vehicle = 0;
			party.boat_x = party.boat_y = 0;
			party.air_x = party.air_y = 0;
			// In admin mode the start point and the glider position come from the admin_* values,
			// with the glider placed two tiles to the right of the start.
			if (admin > 0) {
				new_zone = admin_z;
				start_x = admin_x;
				start_y = admin_y;
				party.air_x = (int)start_x + 2;
				party.air_y = (int)start_y;
				party.air_z = new_zone;
			}
			save_key = game_key;
			// A new 10-character uppercase hex id, taken from a GUID with its braces and dashes
			// removed, so every reset gets a separate save identity.
			save_guid = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "").ToUpper().Substring(0, 10);
			next_save = 0;
			party.gold = 0;
			party.leader = 0;
			reset_history(ref party.history);
			party.speed_pps = 128;
			hold_zone = new_zone;
			hold_x = (int)start_x;
			hold_y = (int)start_y;
			hold_npc = -1;
			Log("reset_party() save_guid = " + save_guid);
			for (i = 0; i < 100; i++) {
				// city no found yet
				party.has_map[i] = 0;
			}
			for (i = 0; i < 90; i++) {
				set_item(ref party.inv[i], ITEM_OBJECT, 0, 1, 0, 0);
				party.inv[i].num = 0;
			}
			for (i = 0; i < 27; i++) {
				for (j = 0; j < 8; j++) {
					set_item(ref pc[i].equip[j], ITEM_OBJECT, 0, 1, 0, 0);
					pc[i].equip[j].num = 0;
				}
				// Enemy slots, 7 and up, are only emptied and switched off here; they are filled
				// later through reset_pc with a mob template.
				if (i >= 7) {
					pc[i].active = 0;
					continue;
				}
				lv = 1;
				if (admin > 0) {
					lv = admin_lv;
				}
				// j is reused here as the class index. Admin heroes get classes 2/5/5/5, normal
				// heroes get 1/4/7/8, and party slots 4-6 get class 4.
				if (admin > 0) {
					if (i == 0) {
						j = 2;
					} else if (i == 1) {
						j = 5;
					} else if (i == 2) {
						j = 5;
					} else if (i == 3) {
						j = 5;
					} else {
						j = 4;
					}
				} else {
					if (i == 0) {
						j = 1;
					} else if (i == 1) {
						j = 4;
					} else if (i == 2) {
						j = 7;
					} else if (i == 3) {
						j = 8;
					} else {
						j = 4;
					}
				}
				reset_pc(i, lv, j, 0);
				// Only the first four slots start active; slots 4-6 get stats but stay inactive
				// until they are filled.
				if (i < 4) {
					pc[i].active = 1;
				}
			}
			// the heroes get new weapons
			if (admin > 0) {
				outfit_party(admin_lv);
			} else {
				outfit_party(0);
			}
			// Stats must be recalculated after outfitting so that rest() fills HP and MP up to the
			// new maxima from gear.
			update_stats();
			rest(1);
			if (admin > 0) {
				party.gold = 10000;
			}
		}
		/// <summary>
		/// Only active enemy slots 7-26 get gear. equip[0..2] is weapon, off hand and armor, sized
		/// to each enemy's own level. item[6] is used as a scratch item.
		/// </summary>
		private void outfit_enemies() {
			// outfit the enemies using current level specs
			for (int i = 7; i < 27; i++) {
				for (int j = 0; j < 8; j++) {
					pc[i].equip[j].num = 0;
				}
				if (pc[i].active != 1) {
					continue;
				}
				// reset weapon
				set_item(ref item[6], cls[pc[i].cls].ideal_weapon, 1, pc[i].level, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[0]);
				// reset sweapon
				if (cls[pc[i].cls].ideal_secondary > 0) {
					set_item(ref item[6], cls[pc[i].cls].ideal_secondary, 1, pc[i].level, 0, 0);
					copy_item(ref item[6], ref pc[i].equip[1]);
				}
				// reset armor
				set_item(ref item[6], cls[pc[i].cls].ideal_armor, 1, pc[i].level, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[2]);
			}
		}
		/// <summary>
		/// lv of 0 or less means a normal start. adm keeps the original value because lv is raised
		/// to at least 1 for item levels.
		/// </summary>
		private void outfit_party(int lv) {
			int i, j;
			int adm = lv;
			if (lv < 1) {
				lv = 1;
			}
			for (i = 0; i < 90; i++) {
				party.inv[i].num = 0;
			}
			for (i = 0; i < 7; i++) {
				for (j = 0; j < 8; j++) {
					pc[i].equip[j].num = 0;
				}
				for (j = 0; j < 8; j++) {
					// forget all spells outside of arena, a bit of a fresh slate
					pc[i].spell[j] = 0;
				}
				// Admin heroes all dual-wield the class 6 ideal weapon in both hands, whatever
				// their own class.
				if(admin > 0) {
					set_item(ref item[6], cls[6].ideal_weapon, 1, lv, 0, 0);
					copy_item(ref item[6], ref pc[i].equip[0]);
					// duel wield
					copy_item(ref item[6], ref pc[i].equip[1]);
				} else {
					// single wield
					set_item(ref item[6], cls[pc[i].cls].ideal_weapon, 1, lv, 0, 0);
					copy_item(ref item[6], ref pc[i].equip[0]);
				}
				if (cls[pc[i].cls].ideal_secondary > 0) {
					// Outside admin mode no starting shield is given. Any other secondary item
					// still is, and it overwrites equip[1].
					if (adm <= 0 && cls[pc[i].cls].ideal_secondary == ITEM_SHIELD) {

					} else {
						set_item(ref item[6], cls[pc[i].cls].ideal_secondary, 1, lv, 0, 0);
						copy_item(ref item[6], ref pc[i].equip[1]);
					}
				}
				set_item(ref item[6], cls[pc[i].cls].ideal_armor, 1, lv, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[2]);
				// Classes 8, 9 and 2 get one random-element spell; class 9 is also in the next
				// group, so it learns from both lists.
				if (pc[i].cls == 8 || pc[i].cls == 9 || pc[i].cls == 2) {
					learn_spell(spell(any_elem(), lv, 0, 0), i);
					if (adm > 0) {
						
						learn_spell(spell(any_elem(), lv, 16, 1), i);        // aoe dmg
						learn_spell(spell(6, lv, 0, 1), i);            // dmg all
						// The extra lower-level copies are only added when lv - 1 or lv - 3 is
						// still at least 1.
						if (lv > 1) {
							learn_spell(spell(6, lv - 1, 0, 0), i);
						}
						if (lv > 3) {
							learn_spell(spell(6, lv - 3, 0, 0), i);
						}
						learn_spell(spell(6, 1, 0, 0), i);
						learn_spell(spell(any_elem(), lv, 2, 0), i);     // mana
						learn_spell(spell(any_elem(), lv, 9, 0), i);     // weaken
						learn_spell(spell(2, lv, 4, 0), i);            // blind/close
					}
				}
				if (pc[i].cls == 7 || pc[i].cls == 9 || pc[i].cls == 3) {
					learn_spell(spell(4, lv, 7, 0), i);
					if (adm > 0) {
						learn_spell(spell(any_elem(), lv, 14, 1), i);    // aoe dmg
						learn_spell(spell(any_elem(), lv, 13, 0), i);    // shield
						learn_spell(spell(any_elem(), lv, 7, 1), i);     // 2 target heal
						if (lv > 1) {
							learn_spell(spell(any_elem(), lv - 1, 7, 0), i);    // heal
						}
						if (lv > 3) {
							learn_spell(spell(any_elem(), lv - 3, 7, 0), i);    // heal
						}
						learn_spell(spell(any_elem(), lv, 11, 0), i);    // dispel spell
						learn_spell(spell(any_elem(), lv, 1, 0), i);     // dmg
						learn_spell(spell(2, lv, 3, 0), i);            // open/invis
					}
				}
			}
			if (adm > 0) {
				// testing
				party.gold = 10000;
				// Admin only: gear the party up and fill the inventory with generated items for
				// testing.
				if (admin > 0) {
					add_item(ref item[32], 3, true);
					add_item(ref item[33], 4, true);
					add_item(ref item[34], 5, true);
					add_item(ref item[35], 6, true);

					// invis potion
					set_item(ref item[6], ITEM_STACK, 1, 1, 0, 2893, 3, 0);
					item[6].value = 500;
					item[6].tile = 2499;
					item[6].name = "Potion of Invisibility";
					add_item(ref item[6], 10, true);

					for (i = 0; i < 50; i++) {
						gen_item(-6, lv, 7, 0);
						add_item(ref item[6]);
					}
					for (i = 0; i < 55; i++) {
						gen_item(-7, lv, 0, 0);
						add_item(ref item[6]);
					}
					for (i = 0; i < 10; i++) {
						gen_item(-4, lv, 0, 0);
						add_item(ref item[6]);
					}
				}
			}
		}
		private void reset_history(ref history_struct hist) {
			hist.battles = 0;
			hist.battles_flee = 0;
			hist.battles_lost = 0;
			hist.battles_win = 0;
			hist.best_round_damage = 0;
			hist.best_round_heal = 0;
			hist.total_damage = 0;
			hist.total_heal = 0;
		}
		/// <summary>
		/// Rebuilds slot i at level lv with class c. A mob_template above 0 turns the slot into
		/// that monster, overriding tile, name, mods, spells and element.
		/// </summary>
		private void reset_pc(int i, int lv, int c, int mob_template) {
			pc[i].active = 0;
			pc[i].cls = c;
			pc[i].mod_hp = 1;
			pc[i].mod_dmg = 1;
			pc[i].name = "Character " + (i + 1);
			pc[i].tile = cls[pc[i].cls].tile;
			pc[i].battle.action = 0;
			pc[i].elem = 0;
			pc[i].cast_chance = 0;
			pc[i].extra_dmg = 0;
			pc[i].extra_elem = 0;
			pc[i].rating = 1;
			pc[i].innate_mod = pc[i].innate = pc[i].innate_chance = 0;
			if (i == 0) {
				pc[i].name = "Nester";
			} else if (i == 1) {
				pc[i].name = "Solusek";
			} else if (i == 2) {
				pc[i].name = "Xegony";
			} else if (i == 3) {
				pc[i].name = "Regweld";
			}
			for (int j = 0; j < 8; j++) {
				pc[i].equip[j].num = 0;
			}
			for (int j = 0; j < 10; j++) {
				pc[i].buff[j].dur = 0;
				pc[i].faded[j] = 0;
			}
			for (int j = 0; j < 8; j++) {
				pc[i].spell[j] = 0;
			}
			// Heroes first get their class ideal gear, then armor and weapon are overwritten with
			// Plain Clothes and a staff. Only an ideal secondary item in equip[1] stays.
			if (i < 4) {
				// player's character
				set_item(ref item[6], cls[pc[i].cls].ideal_weapon, 1, lv, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[0]);
				if (cls[pc[i].cls].ideal_secondary > 0) {
					set_item(ref item[6], cls[pc[i].cls].ideal_secondary, 1, lv, 0, 0);
					copy_item(ref item[6], ref pc[i].equip[1]);
				}
				set_item(ref item[6], cls[pc[i].cls].ideal_armor, 1, lv, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[2]);
				set_item(ref item[6], ITEM_CLOTH_ARMOR, 1, 1, 0, 0);
				item[6].tile = 1518;
				item[6].name = "Plain Clothes";
				item[6].value = 5;
				copy_item(ref item[6], ref pc[i].equip[2]);
				set_item(ref item[6], ITEM_STAFF, 1, 1, 0, 0);
				copy_item(ref item[6], ref pc[i].equip[0]);
			}
			if (mob_template > 0) {
				pc[i].mod_hp = mob[mob_template].mod_hp;
				float hp_cap;
				// The HP growth factor scales linearly up to 2.25 at level 20 and stays there,
				// e.g. lv 10 gives 2.25 * 0.4 = 0.9.
				if (lv < 20) {
					hp_cap = 2.25f * ((float)lv / 25.0f);
				} else {
					hp_cap = 2.25f;
				}
				// Below level 4 monsters keep their template mods unchanged. From level 4 up,
				// extra HP is template * extra_pct * (1 + hp_cap).
				if (lv >= 4) {
					pc[i].mod_hp += mob[mob_template].mod_hp * (gval_extra_pct(lv) + (gval_extra_pct(lv) * hp_cap));
				}
				pc[i].mod_dmg = mob[mob_template].mod_dmg;
				if (lv >= 4) {
					pc[i].mod_dmg += mob[mob_template].mod_dmg * gval_extra_pct(lv);
				}
				pc[i].tile = mob[mob_template].tile;
				pc[i].name = mob[mob_template].name;
				if(mob_template == 118) {
					pc[i].name += " Lv. " + lv;
				}
				if(mob_template == 150) {
					pc[i].name += " Lv. " + lv;
				}
				pc[i].elem = mob[mob_template].elem;
				pc[i].rating = mob[mob_template].rating;
				pc[i].extra_dmg = mob[mob_template].extra_dmg;
				pc[i].extra_elem = mob[mob_template].extra_elem;
				for (int j = 0; j < 8; j++) {
					pc[i].spell[j] = mob[mob_template].spell[j];
				}
				pc[i].cast_chance = mob[mob_template].cast_chance;
				if (mob[mob_template].innate > 0) {
					pc[i].innate = mob[mob_template].innate;
					pc[i].innate_chance = mob[mob_template].innate_chance;
					pc[i].innate_mod = mob[mob_template].innate_mod;
				}
			}
			reset_history(ref pc[i].history);
			// mod_hp has to be set before leveling, because level_pc multiplies each level's stat
			// 4 gain by it.
			level_pc(i, lv);
			update_stats();
			if (i < 7) {
				pc[i].stat[8] = pc[i].stat_max[8];
				pc[i].stat[9] = pc[i].stat_max[9];
			}
		}
		/// <summary>
		/// Rebuilds base stats from zero by adding each level's gain from 1 to lv. Level k is worth
		/// stat_base * (k+1)^2 * gs_med, so the total equals the level-lv value, e.g. lv 3 gives
		/// base * 16 * gs_med.
		/// </summary>
		private void level_pc(int i, int lv) {
			pc[i].level = lv;
			int j, k, y;
			float x;
			for (k = 0; k <= lv; k++) {
				for (j = 0; j < 12; j++) {
					if (k == 0) {
						pc[i].stat_base[j] = 0;
						// Only party slots start with the class HP and MP; enemies start at 0 and
						// rely on the stat growth.
						if (i < 7) {
							pc[i].stat_base[8] = cls[pc[i].cls].start_hp;
							pc[i].stat_base[9] = cls[pc[i].cls].start_mp;
						}
						continue;
					}
					if (stat_info[j].core == false) {
						continue;
					}
					x = cls[pc[i].cls].stat_base[j] * gval_base(k, gs_med);
					float inc = x;
					if (k > 1) {
						inc = x - cls[pc[i].cls].stat_base[j] * gval_base(k - 1, gs_med);
					}
					if (j == 4) {
						inc *= pc[i].mod_hp;
					}
					pc[i].stat_base[j] += inc;
					if(k == lv) {
						y = (int)inc;
						// The per-stat gain is only shown as a fight message in mode 5 for party
						// members, and only for the final level's increase of at least 1.
						if (mode.id == 5 && i < 7 && y >= 1 && k == lv) {
							clear_fight_thread();
							ft_use.text = pc[i].name + " gains " + y + " " + stat_info[j].name + ".";
							ft_use.wait_time = 0;
							next_thread = insert_fight_thread(next_thread);
						}
					}
				}
			}
			update_stats();
			pc[i].stat[11] = 0;
			// stat_base[11] is used as the experience needed: (lv^2 + extra_pct(lv)) *
			// mobs_per_fight * fights for the level. stat[11] is reset to 0.
			x = (float)Math.Pow((double)lv, 2.0f) * gs_mobs_per_fight + gs_mobs_per_fight * gval_extra_pct(lv);      // extra per level based on expo growth
			pc[i].stat_base[11] = x * fights_per_level(lv);
			pc[i].stat[8] = pc[i].stat_max[8];
			pc[i].stat[9] = pc[i].stat_max[9];
		}
		private float fights_per_level(float lv) {
			float answer;
			// used to level the party exactly with the enemy, this is just
			// used once to get the pace, for reference 15 was about right, 20 about half way
			// .75 appears to be about the least a character can lv at
			if (lv <= 3) {
				answer = gval_fights_per_lv_base + lv;
			} else {
				// From level 4 on the fight count grows by (inc - 1) per level instead of 1 per
				// level.
				answer = gval_fights_per_lv_base + (lv * (gval_fights_per_lv_inc - 1));
			}
			if(lv == 1) {
				// accelerate levels 1 to 2
				answer *= 0.65f;
			}
			if(lv == 2) {
				answer *= 0.85f;
			}
			return answer;
		}
		/// <summary>
		/// e below 1 counts as already known. flash_spell == -2 records the first slot filled so
		/// the UI can highlight it.
		/// </summary>
		private int learn_spell(int e, int p) {
			// returns 0 on success, 1 on already knew, 2 on spell full
			if (e < 1) {
				return 1;
			}
			int i;
			for (i = 0; i < 8; i++) {
				if (pc[p].spell[i] == e) {
					return 1;
				}
			}
			for (i = 0; i < 8; i++) {
				if (pc[p].spell[i] < 1) {
					pc[p].spell[i] = e;
					if (flash_spell == -2) {
						flash_spell = i;
					}
					return 0;
				}
			}
			return 2;
		}
		/// <summary>
		/// A short rest (0) only removes buffs marked bad, a full rest (1) removes all of them.
		/// Both refill HP and MP after the stats are recalculated.
		/// </summary>
		private void rest(int r) {   // r==0 short rest, r==1 full rest party
			for (int i = 0; i < 7; i++) {
				for (int j = 0; j < 10; j++) {
					if (pc[i].buff[j].dur > 0) {
						if (r == 1 || pc[i].buff[j].bad == true) {
							pc[i].buff[j].dur = 0;
						}
					}
				}
			}
			update_stats();
			for (int i = 0; i < 7; i++) {
				pc[i].stat[8] = pc[i].stat_max[8];
				pc[i].stat[9] = pc[i].stat_max[9];
			}
		}
		/// <summary>
		/// Quadratic growth, e.g. lv 2 with val 0.1 gives 9 * 0.1 = 0.9.
		/// </summary>
		private float gval_base(float lv, float val) {
			// "val" is the base percent a character gets
			return 0 + ((lv + 1) * (lv + 1)) * val;
		}
		private float gval_str_mod(ref item_struct iitem, int p) {
			// return humble percent of weapon base based on weight
			// as well as how powerful the base weapon is
			if (iitem.num < 1) {
				return 0;
			}
			float pct;
			float lv = iitem.material;
			float answer;
			// pct is the weapon weight's position between gs_low and gs_high; heavier weapons
			// scale more with strength (stat 2).
			pct = ((float)item_type[iitem.item_type].weight - gs_low) / (gs_high - gs_low);
			// determine what is the minimum and maximum for the base weapon power for a given level
			float base_min = gval_base(lv, gs_low);
			float base_max = gval_base(lv, gs_high);
			// answer = ... just using the range from min to max for these calculations
			answer = base_min + ((base_max - base_min) * pct);
			// return part of the plug in for a strength of pc
			return pc[p].stat[2] / answer * pct;
		}
		private float gval_agl_mod(ref item_struct iitem, int p) {
			// return humble percent of weapon base based on weight
			// as well as how powerful the base weapon is
			if (iitem.num < 1) {
				return 0;
			}
			float pct;
			float lv = iitem.material;
			float answer;
			// The reverse weight share: lighter weapons scale more with agility (stat 3).
			pct = 1 - (((float)item_type[iitem.item_type].weight - gs_low) / (gs_high - gs_low));
			// determine what is the minimum and maximum for the base weapon power for a given level
			float base_min = gval_base(lv, gs_low);
			float base_max = gval_base(lv, gs_high);
			// answer = ... just using the range from min to max for these calculations
			answer = base_min + ((base_max - base_min) * pct);
			// return part of the plug in for a strength of pc
			return pc[p].stat[3] / answer * pct;
		}
		private float get_dmg_lv(float lv) {
			// return how much damage a typical heavy weapon does at a given level
			return gval_base(lv, gs_med) * 2;
		}
		private float get_dmg_taken(float lv) {
			// get how much damage a normal level monster does to a typical character at a given level
			float answer = gval_base(lv, gs_med);
			return (answer * 2 - answer / 2) * (1 - gs_dodge_med);
		}
		private float get_weight_pct(ref item_struct item) {
			if (item.num < 1) {
				return 0;
			}
			float pct = ((float)item_type[item.item_type].weight - gs_low) / (gs_high - gs_low);
			return pct;
		}
		private float get_wpn_dmg(ref item_struct iitem, int p) {
			// empty weapons do 0
			// values are +% above base
			if (iitem.stat == null) {
				return 0;
			}
			if (iitem.stat[0] == 0 || iitem.num < 1) {
				return 0;
			}
			float pct;
			float answer;
			pct = (float)item_type[iitem.item_type].weight;
			float lv;
			lv = material[iitem.material].level;
			answer = iitem.stat[0] * (gval_base(lv, pct));
			// A weapon that matches the class weight gets a flat gval_base(lv, gs_low) bonus. p <
			// 0 skips the class check.
			if (p >= 0 && cls[pc[p].cls].weapon_weight == pct) {
				answer += gval_base(lv, gs_low);
			}
			if (answer < 1) {
				answer = 1;
			}
			return answer;
		}
		private float get_armor_def(ref item_struct iitem, int p) {
			// values are +% above base
			if (iitem.stat == null) {
				return 0;
			}
			if (iitem.stat[1] == 0 || iitem.num < 1) {
				return 0;
			}
			float answer;
			float lv = material[iitem.material].level;
			float pct = item_type[iitem.item_type].weight;
			answer = iitem.stat[1] * (gval_base(lv, pct));
			// Armor heavier than the class allows gives only 1 defence.
			if (p >= 0 && cls[pc[p].cls].armor_weight < pct) {
				answer = 1;
			}
			if (answer < 1) {
				answer = 1;
			}
			return answer;
		}
		private bool dw_check(int p) {
			if (pc[p].equip[0].num > 0 && pc[p].equip[1].num > 0 && item_type[pc[p].equip[0].item_type].type == 1 && item_type[pc[p].equip[1].item_type].type == 1) {
				return true;
			}
			return false;
		}
		private float get_dw_mod(ref item_struct iitem) {
			// get adjust for off hand weapo
			float pct = get_weight_pct(ref iitem);
			// Off-hand factor: 1 up to 0.33 weight, two-thirds up to 0.66, and 0 for heavier
			// weapons.
			if (pct <= 0.33f) {
				return 1;			// lr/lr light 100
			}
			if (pct <= 0.66f) {
				return 0.66666666f;			// lr/hr light 66
			}
			return 0;
		}
		private float gval_atk_est(ref item_struct iitem, int p) {
			// consider part of the plug in for a strength and agl of pc for the currently equiped weapon in a given slot
			float pct, pct2;
			float lv;
			// do not consider + to stats with base value here, have the pc stat deal with those
			float a = gval_str_mod(ref iitem, p);
			float e = gval_agl_mod(ref iitem, p);
			pct2 = get_wpn_dmg(ref iitem, p);		// return more accurate damage done
			if (pct2 == 0) {
				return 0;
			}
			// accounts for strg and agi of a character
			lv = 0.5f + ((a + e) / 2);
			pct = pct2 * lv;
			if (dw_check(p)) {
				// if duel wield with this weapon count off hand adjust for this weapon
				pct *= get_dw_mod(ref iitem);		// check weight category
			}
			return pct;
		}
		private float get_hp(float lv) {
			return gs_survive * get_dmg_taken(lv);
		}
		private float vit_mod(float lv) {
			float hp = get_hp(lv);
			float dmg = get_dmg_taken(lv);
			// Both come from get_dmg_taken, so this is just gs_survive; lv has no effect on the
			// result.
			return hp / dmg;
		}
		private float get_def_total(int p) {
			// return how much dmg would typically been done for a given character
			float answer = 0;
			for (int i = 0; i < 8; i++) {
				if (pc[p].equip[i].num > 0) {
					answer += get_armor_def(ref pc[p].equip[i], p);
				}
			}
			for (int i = 0; i < 10; i++) {
				if (pc[p].buff[i].dur > 0) {
					answer += effect[pc[p].buff[i].effect].stat[1] * pc[p].buff[i].mod;
				}
			}
			return answer;
		}
		private int get_dodge_chance(int p) {
			// pct to dodge out of 100, modifies def_tot
			int answer;
			if (pc[p].equip[2].num > 0) {
				if (item_type[pc[p].equip[2].item_type].weight < 0.33f) {
					answer = 15;
				} else if (item_type[pc[p].equip[2].item_type].weight < 0.66f) {
					answer = 10;
				} else {
					answer = 5;
				}
			} else {
				answer = 25;
			}
			return answer;
		}
		private float get_spell_mod(int e, int p) {
			// return how much power a given pc's stats will cast a spell at
			// consider + spells for INT and WIS here, have that be part of the pc's stat range
			// overpower is fine here, because you need the mana for it
			// this function can be overkill and you will need mana
			float answer;
			float bucket;
			// Intelligence (6) and wisdom (5) above the spell's bucket grow only as diff^0.75. The
			// total is capped at three times usable_mod.
			bucket = gval_base(effect[e].level, gs_high); 
			bucket += bucket * (gval_extra_pct(effect[e].level) * 2);
			float ix = pc[p].stat[6];
			float diff = ix - bucket;
			if (diff > 0) {
				ix = bucket + (float)Math.Pow(diff, 0.75);
			}
			float iw = pc[p].stat[5];
			diff = iw - bucket;
			if (diff > 0) {
				iw = bucket + (float)Math.Pow(diff, 0.75);
			}
			answer = 0;
			if (effect[e].powered[6] > 0 && pc[p].stat[6] > 0) {
				answer += (float)Math.Pow(ix, gval_spell_pow) * effect[e].powered[6];
			}
			if (effect[e].powered[5] > 0 && pc[p].stat[5] > 0) {
				answer += (float)Math.Pow(iw, gval_spell_pow) * effect[e].powered[5];
			}
			// this should allow for me to coast a little with worse equipment with spell with lower value than a stat
			bucket = usable_mod(effect[e].level) * 3;
			if(answer > bucket) {
				answer = bucket;
			}
			return answer;
		}
		private int cast_chance(int e, int p) {
			// return the % chance to cast a spell based on mana and stats
			int bucket = (int)gval_base(effect[e].level, gs_low);    // original threshold
			int answer = 0;
			if (pc[p].stat[6] >= bucket && effect[e].powered[6] > 0.5f) {
				answer = 100;
			} else if (pc[p].stat[5] >= bucket && effect[e].powered[5] > 0.5f) {
				answer = 100;
			} else {
				if (effect[e].powered[6] > 0.5f) {
					answer = (int)(((float)pc[p].stat[6] / bucket) * 100f);
				} else if (effect[e].powered[5] > 0.5f) {
					answer = (int)(((float)pc[p].stat[5] / bucket) * 100f);
				} 
			}
			return answer;
		}
		private float gval_extra_pct(float lv) {
			// required pct of more gear for monsters to keep pace, should be linear
			return lv * gs_extra_increase;		// percent increase
		}
		private float get_max_mp(int p) {
			// for a given character, how much mp should they have at max
			float bucket, mp;
			float answer = 0;
			// how many spells should character be able to cast * how much they cast
			mp = gs_fights_per_rest * gs_spell_cost;
			// dps / 2, best for spell = 2ps
			float highest;
			if(pc[p].stat[6] > pc[p].stat[5]) {
				highest = pc[p].stat[6];
			}else {
				highest = pc[p].stat[5];
			}
			// Max MP scales with the higher of intelligence and wisdom and is never below 1.
			bucket = highest / gs_double;
			// mps* bucket/2
			answer = mp * bucket;
			if(answer < 1) {
				answer = 1;
			}
			return answer;
		}
		private float get_dpl(float lv) {
			// expected player DPS based on gs_dpl percentage model
			return gs_dpl * lv;
		}
		private float mat_mod(float lv) {
			// get a modifier based on a material level
			// Modification to the gs_mat_mod_start to allow for balancing. 06/30/23
			return lv * lv + gs_mat_mod_start;
		}
		private int extra_dmg(float lv) {
			// return damage more in line with allowing players to do a turn faster or buy better gear 06/01/2023
			return (int)(get_dmg_lv(lv) * gval_extra_pct(lv));
		}
		private int get_elem_amt(ref item_struct item) {
			float amt;
			if (item_type[item.item_type].type == 1) {
				// weapon
				amt = extra_dmg(item.material);
			} else {
				// armor 06/28/23 No armor element lv advantage.
				amt = extra_dmg(item.material);
			}
			// 06/18/2023 keep the damage a little higher on the lower levels
			if (amt < 1) {
				amt = 1;
			}
			return (int)amt;
		}
		private int get_atk_estimate(int p) {
			// a frame work for checking player damage 06/28/23
			float answer = 0;
			int i = 0;
			if (pc[p].equip[i].num > 0 && item_type[pc[p].equip[i].item_type].type == 1) {
				answer += get_wpn_dmg(ref pc[p].equip[i], p);     // main hand
			}
			i = 1;
			if (pc[p].equip[i].num > 0 && item_type[pc[p].equip[i].item_type].type == 1) {
				// When dual-wielding, the main hand is scaled by DW_1 and the off hand by DW_2;
				// otherwise the off hand counts in full.
				if (dw_check(p)) {
					answer *= Game1.DW_1;
					answer += get_wpn_dmg(ref pc[p].equip[i], p) * Game1.DW_2;          // off hand
				}else {
					answer += get_wpn_dmg(ref pc[p].equip[i], p);          // single sided weapon
				}
			}
			return (int)answer;
		}
		private void update_stats() {
			// update the numbers when items are change, effects
			int i, j, k, end;
			// Enemy slots are only recalculated in mode 5; outside it they hold no data, which
			// caused divisions by zero.
			if (mode.id == 5) {
				// !! to many division by 0's when enemies are not present, just do what is needed to fix that
				end = 27;
			} else {
				end = 7;
			}
			for (i = 0; i < end; i++) {
				for (j = 0; j < 12; j++) {
					pc[i].stat_max[j] = pc[i].stat_base[j] + pc[i].stat_extra[j];
					for (k = 0; k < 8; k++) {
						if (pc[i].equip[k].num > 0) {
							pc[i].stat_max[j] += pc[i].equip[k].stat[j];
						}
					}
					for (k = 0; k < 10; k++) {
						// A character at 0 HP loses all buffs before they are added in.
						if (pc[i].stat[8] < 1) {
							pc[i].buff[k].dur = 0;
						}
						if (pc[i].buff[k].dur > 0) {
							// order matters on percentages, always multiples after adds
							float raw = effect[pc[i].buff[k].effect].stat[j] * pc[i].buff[k].mod;
							// Any fractional positive buff counts as at least 1 so small buffs are
							// not lost.
							if (raw > 0 && raw < 1) {
								// min of 1, if not 0
								raw = 1;
							}
							pc[i].stat_max[j] += raw;
						}
					}
					if (j == 8) {
						// based on level only, gear changes hp, level changes vit, base does not ...
						pc[i].stat_max[8] += pc[i].stat_max[4] * vit_mod(pc[i].level);
						if (pc[i].stat_max[8] < 1) {
							pc[i].stat_max[8] = 1;
						}
					}
					if (j == 9) {
						// based on level only, gear changes mp, level changed wis and int, base does not ...
						pc[i].stat_max[9] += pc[i].stat_max[7] * vit_mod(pc[i].level);
						if (pc[i].stat_max[9] < 1) {
							pc[i].stat_max[9] = 1;
						}
					}
					// maintain hp and mp between maxes
					if (j != 8 && j != 9 && j != 11) {
						pc[i].stat[j] = pc[i].stat_max[j];
					}
					if (pc[i].stat[j] > pc[i].stat_max[j]) {
						pc[i].stat[j] = pc[i].stat_max[j];
					}
					if (pc[i].stat[j] < 1) {
						pc[i].stat[j] = 0;
					}
				}
				if (pc[i].stat[8] < 1) {
					// no mp if dead
					pc[i].stat[8] = pc[i].stat[9] = 0;
				}
			}
		}
		private void dismount() {
			// dismount the mount, prioritize away sqaures
			int x = (int)((pc[0].loc.X + 16) / FISH_TS);
			int y = (int)((pc[0].loc.Y + 16) / FISH_TS);
			int i = party.zone;
			// Starts from four neighbours and subtracts each solid one; with no open neighbour, or
			// on a solid or occupied tile, the party stays mounted.
			int s = 4;      // pass wall
			if (x > 0) {
				s -= grid[x - 1, y].solid;
			}
			if (x < (int)zone[party.zone].w - 1) {
				s -= grid[x + 1, y].solid;
			}
			if (y > 0) {
				s -= grid[x, y - 1].solid;
			}
			if (y < (int)zone[party.zone].h - 1) {
				s -= grid[x, y + 1].solid;
			}
			if (s <= 0 || grid[x, y].solid == 1) {
				return;
			}
			if (grid[x, y].npc > 0) {
				return;
			}
			hold_zone = party.zone;
			hold_x = x;
			hold_y = y;
			mode.hold = 1;
			mode.hold_id = 4;
			mode.fade_out = true;
			hold_vehicle = 0;
			// Vehicle 2 is the glider; its landing spot is saved so it can be found again.
			if (party.vehicle == 2) {
				// record where player left the glider
				party.air_x = x;
				party.air_y = y;
				party.air_z = i;
			}
		}
	}
}
