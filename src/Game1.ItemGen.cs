/*
 * Builds and manages item records and loads the game's startup tables. set_item fills an
 * item_struct from a type, material level, element and effect, then derives its tile, display
 * name, stats and sale value from the item_type, material, effect and elem tables. gen_item picks
 * or rolls an item for a treasure category, always writes the result into item[6] and returns 6,
 * then adds random core-stat bonuses and a name suffix. item_match, count_item and copy_item
 * compare, count and duplicate items, and kochava_event logs an event and sends it through the
 * Kochava tracker. load_custom must run before generation, because it sets the gs_/gval_ balance
 * constants and the stat, class and fish tables that the other methods read.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Kochava;

namespace TalraRio
{
	public partial class Game1 : Game
    {
		/// <summary>
		/// mat is the material level, used both to index material[] and name_lv[] and as the item
		/// level for pricing. For non-gear items with mat &lt;= 1 and an effect, mat is replaced by
		/// that effect's level, so scrolls and potions take their level from their spell.
		/// </summary>
		private void set_item(ref item_struct dest, int itype, int num, int mat, int element, int post_eff, int use_type = 0, int premade_id = 0)
		{
			float lv = mat;
			if (mat <= 1 && !item_type[itype].gear && post_eff > 0)
            { // auto level
				mat = effect[post_eff].level;
			}
			dest.material = mat;
			dest.item_type = itype;
			dest.num = num;
			dest.effect = post_eff;
			dest.elem = element;
			// Element strength grows with level through gval_extra_pct and is floored at 0.025.
			// The floor is applied before the slot divisors below, so a floored item with no slot
			// of 1 ends at 0.025 / 5 = 0.005.
			dest.elem_power = gval_extra_pct(mat);
			if (dest.elem_power < 0.025f)
				dest.elem_power = 0.025f;
			// An item type whose three slots are all other than 1 gets a fifth of the power. A
			// type 2 item with slot[1] == 1 gets half. For example, a power of 0.2 becomes 0.04 or
			// 0.1.
			if (item_type[itype].slot[0] != 1 && item_type[itype].slot[1] != 1 && item_type[itype].slot[2] != 1)
				dest.elem_power /= 5f;
			else
			if (item_type[itype].slot[1] == 1 && item_type[itype].type == 2)
				dest.elem_power /= 2f;
			dest.use_type = use_type;
			// gen_item passes 6 as premade_id, and 6 maps to item_id 0. Generated items therefore
			// carry no id, and item_match and count_item treat them by their fields rather than by
			// an id.
			dest.item_id = premade_id;
			if (premade_id == 6)
				dest.item_id = 0;
			// lv is taken again from mat after the auto-level step, so the price uses the effect's
			// level, clamped to at least 1.
			lv = mat;
			if (lv < 1f)
				lv = 1f;
			// val is the pricing weight. It starts at the type's base value and gains 1 per
			// nonzero template stat; on gear it also gains 1 for an element and 2 for an effect.
			float val = item_type[itype].value;
			dest.tile = item_type[itype].tile;
			// Gear sprites are laid out per material. Levels 1 to 20 offset from the base tile by
			// mat - 1, while level 21 and up offset from tile_21, so mat 23 gives tile_21 + 2. A
			// mat of 0 keeps the base tile.
			if (mat > 0 && !item_type[itype].no_material && item_type[itype].gear)
				if (mat >= 21)
					dest.tile = item_type[itype].tile_21 + (mat - 21);
				else
					dest.tile = dest.tile + (mat - 1);
			// A fresh array is allocated on every call, so dest never shares its stats with the
			// item_type template or with an earlier item in the same slot.
			dest.stat = new float[12];
			for (int index = 0; index < 12; ++index)
			{
				if (item_type[itype].stat[index] != 0f)
				{
					dest.stat[index] = item_type[itype].stat[index];
					++val;
				}
				else
					dest.stat[index] = 0.0f;
			}
			if (item_type[itype].gear)
			{
				if (dest.elem > 0)
					++val;
				if (dest.effect > 0)
				val += 2f;
			}
			dest.unused1 = dest.unused2 = dest.unused3 = dest.unused4 = 0;
			dest.name = "";
			dest.description = "";
			// The name is assembled in order: element prefix, material word, base or level name,
			// then the effect suffix. Each part adds its own trailing space.
			if (element > 0)
				dest.name = elem[element].pre_name + " ";
			if (!item_type[itype].no_material)
				if (itype == ITEM_RING)
				{
					dest.name += material[mat].name + " ";
				}
				else
				if (itype == ITEM_CLOTH_ARMOR || item_type[itype].type == 2 && item_type[itype].weight != -1f && item_type[itype].weight <= gs_weight_max * 0f)
				{
					dest.name += material[mat].name_cloth + " ";
				}
				else
				{
					dest.name += material[mat].name + " ";
				}
			string base_name = item_type[itype].name;
            // name_lv is indexed by mat, so it needs an entry for every material level in use. A
            // per-level name replaces the base name only when it is longer than one character.
            if (mat >= 1 && item_type[itype].name_lv[mat].name.Length > 1)
                base_name = item_type[itype].name_lv[mat].name;
            dest.name += base_name;
			// Books, and items with use_type 5, read "Name: Spell"; everything else reads "Name of
			// Spell".
			if (post_eff > 0)
				if (use_type == 5 || itype == ITEM_BOOK)
				{
					dest.name = dest.name + ": " + strpack[effect[post_eff].name_str].text;
				}
				else
				{
					dest.name = dest.name + " of " + strpack[effect[post_eff].name_str].text;
				}
			// For potions with one of these base effects, the name and tile are replaced outright,
			// dropping any element, material or effect wording, and the price weight is scaled.
			// Base effect 7 keeps val unchanged.
			if (dest.effect > 0 && itype == ITEM_POTION)
			{
				if (effect[dest.effect].base_eff == 7)
				{
					dest.tile = 1515;
					dest.name = "Heal Potion";
				}
				else
				if (effect[dest.effect].base_eff == 10)
				{
					val *= 2f;
					dest.tile = 1514;
					dest.name = "Mana Potion";
				}
				else
				if (effect[dest.effect].base_eff == 12)
				{
					val *= 3.25f;
					dest.tile = 1516;
					dest.name = "Elixir";
				}
				else
				if (effect[dest.effect].base_eff == 8)
				{
					val *= 5f;
					dest.tile = 153;
					dest.name = "Lifestone";
				}
				else
				if (effect[dest.effect].base_eff == 13)
				{
					val *= 0.9f;
					dest.tile = 1509;
					dest.name = "Antidote";
				}
			}
			// Gear and books scale price by fights_per_level(lv). Other items use the base rate,
			// so the ratio below is exactly 1 for them.
			float fights = fights_per_level(lv);
			if (!item_type[itype].gear && itype != ITEM_BOOK)
				fights = gval_fights_per_lv_base;
			// Worked example for a non-gear item with lv 2 and val 3: Pow(3,2) = 9, integer-halved
			// to 4, times gs_mobs_per_fight 4 = 16, times 3 * 1 = 48. The integer division drops
			// the half on odd squares.
			dest.value = (int)((int)System.Math.Pow(lv + 1f, 2.0) / 2 * gs_mobs_per_fight * (val * (fights / gval_fights_per_lv_base)));
			// Large prices are truncated to round figures: 12345 becomes 12300 and 745 becomes
			// 740. Values of 700 or less are kept as they are.
			if (dest.value > 10000)
			{
				dest.value = (int)(dest.value / 100.0);
				dest.value *= 100;
			}
			else
			if (dest.value > 700)
			{
				dest.value = (int)(dest.value / 10.0);
				dest.value *= 10;
			}
		}

		/// <summary>
		/// Negative treasure_type values select a category, while any other value is used directly
		/// as an item_type index. Every path writes item[6] and returns 6, so a caller must copy
		/// the item out before the next call overwrites it.
		/// </summary>
		private int gen_item(int treasure_type, int level, int el, int e)
		{
			int bonus_index = 0;
			int use_type = 0;
			int first_stat = -1;
			int second_stat = -1;
			string joiner = "";
			// -6 becomes one of -1 to -5 at random, since Next() % 5 + 1 lies in 1..5.
			if (treasure_type == -6)
				treasure_type = -(random.Next() % 5 + 1);
			float lv = level;
			int itype = treasure_type;
			// Each category samples type indices 0 to 99 until one fits the filter and has lv_min
			// <= lv. The loop ends only if at least one such type exists in that range.
			if (treasure_type == -1)
			{
				do
				{
					itype = random.Next() % 100;
				}
				while (item_type[itype].type != 1 || item_type[itype].stat[0] == 0f || lv < item_type[itype].lv_min);
			}
			else
			if (treasure_type == -2)
			{
				do
				{
					itype = random.Next() % 100;
				}
				while (item_type[itype].type != 2 || item_type[itype].stat[1] == 0f || lv < item_type[itype].lv_min);
			}
			else
			if (treasure_type == -5)
			{
				do
				{
					itype = random.Next() % 100;
				}
				while (itype != ITEM_RING || lv < item_type[itype].lv_min);
			}
			else
			if (treasure_type == -3)
			{
				while (true)
				{
					itype = random.Next() % 100;
					if (item_type[itype].gear && (item_type[itype].stat[1] != 0f || item_type[itype].stat[0] != 0f))
						if (lv >= item_type[itype].lv_min)
							break;
				}
			}
			else
			{
				if (treasure_type == -4)
				{
					// The book's spell is drawn by choose_spell at the item level. use_type 5
					// gives it the "Book: Spell" name form.
					set_item(ref item[6], ITEM_BOOK, 1, 1, 0, choose_spell((int)lv, 1f), 5, 0);
					return 6;
				}
				if (treasure_type == -7)
				{
					// Roll 0 to 18 picks the consumable: 0 to 4 heal (5 in 19), 5 to 8 mana, 9
					// elixir, 10 lifestone, 11 to 13 scroll, 14 to 16 a copy of item[7..9], and 17
					// to 18 antidote. The tile is re-set after set_item because set_item only
					// picks potion tiles for matching base effects.
					int roll = random.Next() % 19;
					if (roll <= 4)
					{
						int spell_id = spell(4, level, 7, 0);
						int tile = 1515;
						set_item(ref item[6], ITEM_POTION, 1, level, 0, spell_id, 3, 0);
						item[6].tile = tile;
					}
					else
					if (roll <= 8)
					{
						int spell_id = spell(8, level, 10, 0);
						int tile = 1514;
						set_item(ref item[6], ITEM_POTION, 1, level, 0, spell_id, 3, 0);
						item[6].tile = tile;
					}
					else
					if (roll == 9)
					{
						int spell_id = spell(6, level, 12, 0);
						int tile = 1516;
						set_item(ref item[6], ITEM_POTION, 1, level, 0, spell_id, 3, 0);
						item[6].tile = tile;
					}
					else
					if (roll == 10)
					{
						int spell_id = spell(7, level, 8, 0);
						int tile = 153;
						set_item(ref item[6], ITEM_POTION, 1, level, 0, spell_id, 3, 0);
						item[6].tile = tile;
					}
					else
					if (roll <= 13)
					{
						int spell_id;
						do
						{
							// Redraws until the spell is not one of the base effects that set_item
							// turns into heal, mana or elixir potions, so a scroll never takes a
							// potion's name.
							spell_id = choose_spell(level, 1f);
						}
						while (effect[spell_id].base_eff == 7 || effect[spell_id].base_eff == 12 || effect[spell_id].base_eff == 10);
						set_item(ref item[6], ITEM_SCROLL, 1, level, 0, spell_id, 3, 0);
					}
					else
					if (roll <= 16)
					{
						// Copies one of item[7], item[8] or item[9] into item[6]; what those slots
						// hold is set elsewhere.
						int source = 7 + random.Next() % 3;
						copy_item(ref item[source], ref item[6]);
					}
					else
					if (roll <= 18)
					{
						int spell_id = spell(6, level, 13, 0);
						int tile = 1509;
						set_item(ref item[6], ITEM_POTION, 1, level, 0, spell_id, 3, 0);
						item[6].tile = tile;
					}
					return 6;
				}
			}
			// The condition reduces to type != 1, so every non-type-1 item has a 25% chance of a
			// random element from 1 to 9 when none was given.
			if (el == 0)
				if (item_type[itype].type == 2 || item_type[itype].type != 1)
				{
					int chance = random.Next() % 100;
					if (chance < 25)
						el = random.Next() % 9 + 1;
				}
			// An effect is rolled only when none was supplied, lv > 1, the type has a slot equal
			// to 1 and is type 1 or 2. It also needs a 3% roll, e == -1 to force it, or game_type
			// 1.
			if (e <= 0 && lv > 1f && (item_type[itype].slot[0] == 1 || item_type[itype].slot[1] == 1 || item_type[itype].slot[2] == 1) && (item_type[itype].type == 2 || item_type[itype].type == 1) && (random.Next() % 100 + 1 <= 3 || e == -1 || game_type == 1))
			{
				// The spell level is 3 to 5 below the item level, floored at 1. Level 4 gives 1 in
				// every case.
				int spell_lv = (int)(lv - (random.Next() % 3 + 3));
				if (spell_lv < 1)
					spell_lv = 1;
				do
				{
					// Redraws until the spell's base effect is 0, 2, 4 or 7.
					e = choose_spell(spell_lv, 0f);
				}
				while (effect[e].base_eff != 0 && effect[e].base_eff != 2 && effect[e].base_eff != 4 && effect[e].base_eff != 7);
				use_type = random.Next() % 100 + 1 > 10 ? 1 : 4;
				use_type = 1;
			}
			set_item(ref item[6], itype, 1, level, el, e, use_type, 6);
			// Each item gets one bonus, or two on a 10% roll.
			int bonus_count = 1;
			if (random.Next() % 100 + 1 <= 10)
				bonus_count = 2;
			int stat = -1;
			for (; bonus_index < bonus_count; ++bonus_index)
			{
				do
				{
					// Only stats 2 to 7 are accepted, and type rules knock out some of them. A
					// battleaxe can roll only 2 or 4, a dagger only 3 or 4, a staff only 5 to 7,
					// and cloth armor only 4 to 7.
					stat = random.Next() % 12;
					if (itype == ITEM_STAFF && (stat == 2 || stat == 3 || stat == 4))
						stat = -1;
					if (itype == ITEM_CLOTH_ARMOR && (stat == 2 || stat == 3))
						stat = -1;
					if (item_type[itype].weight == gs_med && item_type[itype].type == 2 && (stat == 7 || stat == 6 || stat == 5))
						stat = -1;
					if (itype == ITEM_BATTLEAXE && (stat == 7 || stat == 6 || stat == 5 || stat == 3))
						stat = -1;
					if (itype == ITEM_DAGGER && (stat == 7 || stat == 6 || stat == 5 || stat == 2))
						stat = -1;
					if (itype == ITEM_SHORTSWORD && (stat == 7 || stat == 6 || stat == 5))
						stat = -1;
				}
				while (stat == -1 || stat != 2 && stat != 3 && stat != 4 && stat != 7 && stat != 5 && stat != 6);
				// random total bonus from low to high
				float bonus = random.Next() % 100;
				// Maps the 0..99 roll linearly into gs_low..gs_high. With 0.5 and 1.5, a roll of
				// 50 gives 1.0 and a roll of 99 gives 1.49.
				bonus = gs_low + (gs_high - gs_low) * (bonus / 100f);
				// With admin set, the roll is fixed at gs_med, and the spread and jitter steps
				// below are skipped.
				if (admin > 0)
					bonus = gs_med;
				// multiplier given item and player level
				bonus = gs_med * gval_base(level, bonus) * gval_extra_pct(level);
				// randomize total bonus range
				if (admin < 1)
					bonus = get_spread_result(bonus, 0.15f); // +/- 15%
				// Type 1 items whose weight equals gs_high get the bonus doubled.
				if (item_type[itype].weight == gs_high && item_type[itype].type == 1)
					bonus *= 2f;
				int amount = (int)bonus;
				// This works out to amount + Next() % 3, so 5 becomes 5, 6 or 7.
				if (admin < 1)
					amount = amount - 1 + random.Next() % 3 + 1;
				// Types with no slot of 1 get a fifth, and the second bonus gets a third. Both are
				// integer divisions, floored at 1, so 7 becomes 2 for a second bonus.
				if (item_type[itype].slot[0] != 1 && item_type[itype].slot[1] != 1 && item_type[itype].slot[2] != 1)
					amount /= 5;
				if (bonus_index == 1)
					amount /= 3;
				if (amount < 1)
					amount = 1;
				// += lets both bonuses land on the same stat and stack there.
				item[6].stat[stat] += amount;
				if (bonus_index == 0)
					first_stat = stat;
				if (bonus_index == 1)
					second_stat = stat;
			}
			// The stat suffix is added only when the item has no effect, since effect items
			// already carry " of Spell" from set_item.
			if (first_stat != -1 && e < 1)
			{
				if (e > 0)
					joiner = "and";
				else
					joiner = "of";
				if (second_stat != -1)
				{
					// After the loop, stat holds the last pick, which is second_stat. Two
					// different picks read "of Strength and Vitality"; the same stat twice reads
					// "of Enhanced Strength".
					if (first_stat != stat)
						item[6].name = item[6].name + " " + joiner + " " + stat_info[first_stat].name + " and " + stat_info[second_stat].name;
					else
						item[6].name = item[6].name + " " + joiner + " Enhanced " + stat_info[first_stat].name;
				}
				else
				{
					item[6].name = item[6].name + " " + joiner + " " + stat_info[first_stat].name;
				}
			}
			return 6;
		}

		/// <summary>
		/// Returns an element id from 1 to 9, the same range gen_item rolls.
		/// </summary>
		private int any_elem()
		{
			return random.Next() % 9 + 1;
		}

        // return 1 if items are the same
		private int item_match(ref item_struct item, ref item_struct item2)
		{
			// A positive id on the first item matches any item with the same id. A differing id
			// still falls through to the field comparison.
			if (item.item_id > 0)
			{
				if (item2.item_id == item.item_id)
					return 1;
			}
			// The fields must be exactly equal, including the float elem_power, the name and the
			// value. Both stat arrays must be non-null and hold at least 12 entries.
			if (item.effect == item2.effect && item.item_type == item2.item_type && item.material == item2.material && item.elem == item2.elem && item.elem_power == item2.elem_power && item.name == item2.name && item.tile == item2.tile && item.use_type == item2.use_type && item.item_type == item2.item_type && item.value == item2.value)
			{
				for (int index = 0; index < 12; ++index)
				{
					if (item.stat[index] != item2.stat[index])
						return 0;
				}
				return 1;
			} else return 0;
		}

		// how much of item is in inventory?
		private int count_item(int item_id)
		{
			int index = 0;
			int num = 0;
			// Scans the 90 inventory slots and sums num for every occupied slot with the id. An id
			// of 0 counts every generated item, since gen_item stores 0.
			for (; index < 90; ++index)
			{
				if (party.inv[index].num > 0 && party.inv[index].item_id == item_id)
					num += party.inv[index].num;
			}
			return num;
		}

		private void copy_item(ref item_struct source, ref item_struct dest)
		{
			dest.name = source.name;
			dest.description = source.description;
			dest.item_type = source.item_type;
			dest.material = source.material;
			dest.elem = source.elem;
			dest.elem_power = source.elem_power;
			dest.effect = source.effect;
			dest.use_type = source.use_type;
			dest.num = source.num;
			dest.item_id = source.item_id;
			dest.tile = source.tile;
			dest.value = source.value;
			// The new array keeps dest from aliasing source's stats, so later bonuses on one copy
			// don't change the other. A null source array yields all zeros.
			dest.stat = new float[12];
			for (int index = 0; index < 12; ++index)
			{
				if (source.stat != null)
					dest.stat[index] = source.stat[index];
				else
					dest.stat[index] = 0.0f;
			}
			dest.unused1 = dest.unused2 = dest.unused3 = dest.unused4 = 0;
		}

		public void kochava_event(string name, string data = "") {
			// The event is written to the log before it is sent, so each event appears locally
			// with its data string.
			Log("KOCHAVA EVENT: " + name + " :: " + data);
            Kochava.Tracker.Client.SendEventString(name, data);
			return;
		}

		private void load_custom()
		{
			debug = "";
			resting = 0;
			last_member = 0;
			flash_dur = flash_tile = 0.0f;
			// Touch-control size is half the game height, or a fixed 280 on large screens. With
			// 280, the d-pad centre sits at x = 140 + 10 + padding, and the action button mirrors
			// it from the right edge at the same height.
			c_size = !large_screen ? GAME_H / 2f : 280f;
			c_size_action = (int)(c_size * 0.5f);
			c_dpad_x = (int)(c_size / 2f + 10f + GAME_W_PADDING);
			c_dpad_y = (int)(GAME_H - 60f - 30f - c_size / 2f + GAME_H_PADDING);
			c_action_x = (int)(GAME_W - 10f - c_size / 2f - GAME_W_PADDING);
			c_action_y = c_dpad_y;
			gs_high = 1.5f;
			gs_med = 1f;
			gs_low = 0.5f;
			gs_min = 0.1f;
			gs_dodge_naked = 0.25f;
			gs_dodge_low = 0.15f;
			gs_dodge_med = 0.1f;
			gs_dodge_high = 0.05f;
			gs_dpl = 6f;
			gs_stat_base_average = gs_dpl / gs_dpl; // 1
			// With gs_dpl = 6, gs_double and gs_mat_mod_start both come to 12.
			gs_double = 2f * gs_dpl;
			gs_wpn_dmg_start = 0.25f;
			gs_mat_mod_start = 2f * gs_dpl;
			gs_extra_increase = 0.025f;
			gval_spell_pow = 0.75f;
			gval_fights_per_lv_base = 25f;
			gval_fights_per_lv_inc = 10f;
			gs_weight_max = 4f;
			gs_weight_decay = 0.9f;
			start_stat_mod = gs_dpl;
			stat_per_level = gs_dpl;
			start_stat_minimum = 1f;
			tiles_per_fight = 34;
			gs_spell_dmg = 1f;
			gs_spell_cost = 3f;
			gs_survive = 6f;
			// With gs_survive = 6, these give a mob modifier of 1/6, a mob HP modifier of 1/3 and
			// 24 fights per death. Turns per fight come to 4 * (6 * 1/6) = 4, and rounds per fight
			// to 1.
			gs_mob_mod = 1f / gs_survive;
			gs_mob_mod_dmg = 1f;
			gs_mob_mod_hp = 1f / (gs_survive / 2f);
			gs_fights_per_death = gs_survive * 4f;
			gs_def_per_dmg = 0.45f;
			gs_fights_per_rest = gs_fights_per_death;
			gs_mobs_per_fight = 4f; // does not account for treasure
			gs_mobs_per_fight_spread = 0.25f;
			gs_chance_ds = 0.025f;
			gs_turns_per_fight = gs_mobs_per_fight * (gs_survive * gs_mob_mod);
			gs_rounds_per_fight = gs_turns_per_fight / 4f;

			int i, j;

			// Every stat is first reset to non-core with an empty prefix and given its bar tile.
			// The blocks below then mark stats 2 to 7 as core, the same set gen_item draws bonuses
			// from.
			for (j = 0; j < 12; j++)
			{
				stat_info[j].core = false;
				if (j == 2)
					stat_info[j].bar_tile = 220;
				else if (j == 3)
					stat_info[j].bar_tile = 211;
				else if (j == 11)
					stat_info[j].bar_tile = 220;
				else if (j == 5)
					stat_info[j].bar_tile = 221;
				else if (j == 9 || j == 7)
					stat_info[j].bar_tile = 213;
				else if (j == 4 || j == 8)
					stat_info[j].bar_tile = 210;
				else if (j == 6)
					stat_info[j].bar_tile = 222;
				else stat_info[j].bar_tile = 13;
				stat_info[j].pre_name = "";
			}

			j = 5;
			stat_info[j].name = "Spirit";
			stat_info[j].pre_name = "Spiritual";
			stat_info[j].abb = "SPI";
			stat_info[j].core = true;
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases the power of many healing and defensive spells. It is most beneficial to Bishops, Mystics, and Crusaders.";
			j = 2;
			stat_info[j].name = "Strength";
			stat_info[j].pre_name = "Strong";
			stat_info[j].core = true;
			stat_info[j].abb = "STR";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases your effectiveness when wielding heavier weapons (such as battle axes) and helps to block incoming damage. It is most beneficial to Barbarians and Wardens.";

			j = 3;
			stat_info[j].name = "Agility";
			stat_info[j].pre_name = "Quickened";
			stat_info[j].core = true;
			stat_info[j].abb = "AGL";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases your effectiveness when wielding lighter weapons (such as daggers) and helps to dodge incoming damage. Agility also increases your chances of performing actions first in battle. It is most beneficial to Shadowblades and Wardens.";

			j = 6;
			stat_info[j].name = "Focus";
			stat_info[j].pre_name = "Focused";
			stat_info[j].core = true;
			stat_info[j].abb = "FOC";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases the power of many destructive and offensive spells. It is most beneficial to Wizards, Mystics, and Blackguards.";

			j = 4;
			stat_info[j].name = "Vitality";
			stat_info[j].pre_name = "Enduring";
			stat_info[j].core = true;
			stat_info[j].abb = "VIT";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases your maximum health, allowing you to survive longer.";

			j = 7;
			stat_info[j].name = "Wisdom";
			stat_info[j].pre_name = "Wise";
			stat_info[j].core = true;
			stat_info[j].abb = "WIS";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") increases your maximum mana, allowing you to cast more spells.";

			j = 8;
			stat_info[j].name = "Hit Points";
			stat_info[j].abb = "HP";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") are a measure of your overall health and represents how much damage you can take from your enemies. Vitality (VIT) helps to increase your maximum HP.";

			j = 9;
			stat_info[j].name = "Mana Points";
			stat_info[j].abb = "Mana";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") represent how many spells you can cast. Wisdom (WIS) helps to increase your maximum mana.";

			j = 11;
			stat_info[j].name = "Experience";
			stat_info[j].abb = "EXP";
			stat_info[j].description = stat_info[j].name + " (" + stat_info[j].abb + ") indicates how close you are to leveling up and growing stronger. Battling enemies will increase your experience.";

			j = 10;
			stat_info[j].name = "Level";
			stat_info[j].abb = "LV";
 
			j = 0;
			stat_info[j].name = "Damage";
			stat_info[j].abb = "DMG";

			j = 1;
			stat_info[j].name = "Defense";
			stat_info[j].abb = "DEF";

			// These loaders run after the balance constants and stat names are set and before the
			// class table is filled.
			load_zone_data();
			load_effects();
			load_items();
			i = 0;
			// Each of the 10 classes needs its stat_base array allocated before the per-class
			// assignments index it.
			while (i < 10)
			{
				cls[i].stat_base = new float[12];
				++i;
			}
			i = 0;
			cls[i].name = "Adventurer";
			cls[i].description = "This is an average, non-playable melee class with no special abilities.";
			// Class sprites step by 12 from 3801 at class 1, so class 0 gets 3789 and class 9 gets
			// 3897.
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_med;
			cls[i].stat_base[2] = gs_med;
			cls[i].stat_base[3] = gs_med;
			cls[i].stat_base[4] = gs_med;
			cls[i].stat_base[6] = gs_med;
			cls[i].stat_base[5] = gs_med;
			cls[i].stat_base[7] = gs_med;
			cls[i].start_hp = 10;
			cls[i].start_mp = 5;
			cls[i].playable = false;
			cls[i].ideal_weapon = ITEM_BATTLEAXE;
			cls[i].ideal_armor = ITEM_SCALE_ARMOR;
			// Classes are filled out of index order (3 before 2, 8 before 7), but each index from
			// 0 to 9 is set once.
			i = 1;
			cls[i].name = "Knight";
			cls[i].description = "Knights are a defensive class, proficent with heavy armor. While their melee ability is average, they can withstand blows that would fell others. Knights will often protect other party members from attacks.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_high;
			cls[i].stat_base[2] = gs_med;
			cls[i].stat_base[3] = gs_med;
			cls[i].stat_base[4] = gs_high;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_min;
			cls[i].playable = true;
			cls[i].start_hp = 0;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_LONGSWORD;
			cls[i].ideal_armor = ITEM_PLATE_ARMOR;
			cls[i].ideal_secondary = ITEM_SHIELD;
			i = 3;
			cls[i].name = "Crusader";
			cls[i].description = "Crusaders are a defensive class similar to Knights, proficent with heavy armor. However, they lack some physical prowess as they have also focused on learning supportive magic. Crusaders will sometimes protect others from attacks as well.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_high;
			cls[i].stat_base[2] = gs_med;
			cls[i].stat_base[3] = gs_low;
			cls[i].stat_base[4] = gs_high;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_low;
			cls[i].stat_base[7] = gs_low;
			cls[i].playable = true;
			cls[i].start_hp = 0;
			cls[i].start_mp = 3;
			cls[i].ideal_weapon = ITEM_LONGSWORD;
			cls[i].ideal_armor = ITEM_PLATE_ARMOR;
			cls[i].ideal_secondary = ITEM_SHIELD;
			i = 2;
			cls[i].name = "Blackguard";
			cls[i].description = "Blackguards are a defensive class similar to Knights. However, they lack some physical prowess as they have also focused on learning destructive magic. Blackguards will sometimes protect others from attacks as well.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_high;
			cls[i].stat_base[2] = gs_med;
			cls[i].stat_base[3] = gs_low;
			cls[i].stat_base[4] = gs_high;
			cls[i].stat_base[6] = gs_low;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_low;
			cls[i].playable = true;
			cls[i].start_hp = 0;
			cls[i].start_mp = 3;
			cls[i].ideal_weapon = ITEM_LONGSWORD;
			cls[i].ideal_armor = ITEM_PLATE_ARMOR;
			cls[i].ideal_secondary = ITEM_SHIELD;
			i = 4;
			cls[i].name = "Shadowblade";
			cls[i].description = "Shadowblades are experts in dealing melee damage and specialize in using light weapons such as daggers. Shadowblades wear medium armor and will often perform a sneak attack on their enemies before battle has even begun.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = gs_low;
			cls[i].armor_weight = gs_med;
			cls[i].stat_base[2] = gs_low;
			cls[i].stat_base[3] = gs_high;
			cls[i].stat_base[4] = gs_med;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_min;
			cls[i].playable = true;
			cls[i].start_hp = 2;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_DAGGER;
			cls[i].ideal_armor = ITEM_LEATHER_ARMOR;
			cls[i].ideal_secondary = ITEM_SHORTSWORD;
			i = 5;
			cls[i].name = "Barbarian";
			cls[i].description = "Barbarians are brutish warriors who specialize in using heavy, two-handed weapons. Barbarians will often become enraged, swinging their weapons wildly and dealing damage to all enemies nearby.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = gs_high;
			cls[i].armor_weight = gs_med;
			cls[i].stat_base[2] = gs_high;
			cls[i].stat_base[3] = gs_low;
			cls[i].stat_base[4] = gs_med;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_min;
			cls[i].playable = true;
			cls[i].start_hp = 4;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_BATTLEAXE;
			cls[i].ideal_armor = ITEM_LEATHER_ARMOR;
			cls[i].ideal_secondary = 0;
			i = 6;
			cls[i].name = "Warden";
			cls[i].description = "Wardens strike a balance between strength and speed. They are experts at dealing melee damage with medium weapons, such as longswords and spears. Wardens are excellent trackers and will increase the chance of ambushing your enemies.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = gs_med;
			cls[i].armor_weight = gs_med;
			cls[i].stat_base[2] = gs_med;
			cls[i].stat_base[3] = gs_med;
			cls[i].stat_base[4] = gs_med;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_min;
			cls[i].playable = true;
			cls[i].start_hp = 3;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_LONGSWORD;
			cls[i].ideal_armor = ITEM_CHAIN_ARMOR;
			cls[i].ideal_secondary = ITEM_LONGSWORD;
			i = 8;
			cls[i].name = "Wizard";
			cls[i].description = "Wizards are experts in destructive magic, calling on the elements of fire, ice, wind and earth to destroy their opponents. Because of their magical nature, they are very resistant to magical damage.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_low;
			cls[i].stat_base[2] = gs_low;
			cls[i].stat_base[3] = gs_low;
			cls[i].stat_base[4] = gs_low;
			cls[i].stat_base[6] = gs_high;
			cls[i].stat_base[5] = gs_min;
			cls[i].stat_base[7] = gs_high;
			cls[i].playable = true;
			cls[i].start_hp = 5;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_STAFF;
			cls[i].ideal_armor = ITEM_CLOTH_ARMOR;
			cls[i].ideal_secondary = ITEM_STAFF;
			cls[i].ideal_secondary = 0;
			i = 7;
			cls[i].name = "Bishop";
			cls[i].description = "Bishops specialize in supportive and healing magic. With their powers they can heal the injured and boost the defenses of your party. Because of their magical nature, they are very resistant to magical damage.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_low;
			cls[i].stat_base[2] = gs_low;
			cls[i].stat_base[3] = gs_low;
			// Bishop vitality sits midway between low and medium, 0.5 + 0.25 = 0.75, and wisdom
			// sits 0.25 under high at 1.25.
			cls[i].stat_base[4] = gs_low + (gs_med - gs_low) / 2f;
			cls[i].stat_base[6] = gs_min;
			cls[i].stat_base[5] = gs_high;
			cls[i].stat_base[7] = gs_high - (gs_med - gs_low) / 2f;
			cls[i].playable = true;
			cls[i].start_hp = 5;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_STAFF;
			cls[i].ideal_armor = ITEM_CLOTH_ARMOR;
			cls[i].ideal_secondary = 0;
			i = 9;
			cls[i].name = "Mystic";
			cls[i].description = "Mystics are adept in all kinds of magic. Although not as powerful as Wizards or Bishops alone, they can often fill either role. They are somewhat resistant to magical "+
				"damage as well.";
			cls[i].tile = 3801 + (i - 1) * 12;
			cls[i].weapon_weight = 0f;
			cls[i].armor_weight = gs_low;
			cls[i].stat_base[2] = gs_low;
			cls[i].stat_base[3] = gs_low;
			cls[i].stat_base[4] = gs_low;
			// Mystic focus and spirit are both 0.75, midway between gs_low and gs_med.
			cls[i].stat_base[6] = gs_low + (gs_med - gs_low) / 2f;
			cls[i].stat_base[5] = gs_low + (gs_med - gs_low) / 2f;
			cls[i].stat_base[7] = gs_high;
			cls[i].playable = true;
			cls[i].start_hp = 5;
			cls[i].start_mp = 0;
			cls[i].ideal_weapon = ITEM_STAFF;
			cls[i].ideal_armor = ITEM_CLOTH_ARMOR;
			cls[i].ideal_secondary = 0;
			i = 0;
			// All 10 fish slots start inactive, and only 0 to 6 are configured below, so slots 7
			// to 9 stay inactive.
			while (i < 10)
			{
				fish_type[i].active = 0;
				++i;
			}
			i = 0;
			fish_type[i].name = "Rainbow Trout";
			fish_type[i].active = 1;
			fish_type[i].tile = 1309;
			fish_type[i].avg_weight = 1f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1350;
			i = 1;
			fish_type[i].name = "Brook Trout";
			fish_type[i].active = 1;
			fish_type[i].tile = 1310;
			fish_type[i].avg_weight = 0.5f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1350;
			i = 2;
			fish_type[i].name = "Lake Trout";
			fish_type[i].active = 1;
			fish_type[i].tile = 1311;
			fish_type[i].avg_weight = 5f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1350;
			i = 3;
			fish_type[i].name = "Smallmouth Bass";
			fish_type[i].active = 1;
			fish_type[i].tile = 1312;
			fish_type[i].avg_weight = 1.5f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1354;
			i = 4;
			fish_type[i].name = "Largemouth Bass";
			fish_type[i].active = 1;
			fish_type[i].tile = 1313;
			fish_type[i].avg_weight = 4.5f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1354;
			i = 5;
			fish_type[i].name = "Sockeye Salmon";
			fish_type[i].active = 1;
			fish_type[i].tile = 1314;
			fish_type[i].avg_weight = 3f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1350;
			i = 6;
			fish_type[i].name = "Walleye";
			fish_type[i].active = 1;
			fish_type[i].tile = 1315;
			fish_type[i].avg_weight = 6f;
			fish_type[i].rarity = 50;
			fish_type[i].outline = 1354;
			// The party reset and the remaining loaders run last, after the class and fish tables
			// are in place.
			reset_party();
			load_npcs();
			load_mobs();
			load_mob_groups();
			load_base_tiles();
		}
    }
}
