/*
 * Party-member records, spell tables and cloud saves for the Game1 class. It copies and
 * sanity-checks party members, builds the class-selection rows, and fills the effect table with
 * generated spells, which spell() then looks up by element, level, base effect and area flag. When
 * a beneficial buff fades, add_faded records it so try_rebuff can recast it. Cloud import and
 * cloud save are small state machines: repeated calls advance a counter, and a background HTTP
 * task hands its result back through cloud_result and cloud_complete under cloud_lock. Text is
 * filtered against the font and shortened with paired replacement tables.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Android.App;
using Android.OS;
using Android.Content;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System;


namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
		/// <summary>
		/// Copies one party member into another field by field. Elements are written into dest's
		/// existing stat, buff, equip and spell arrays, so dest must already have arrays at least
		/// as long as the loop bounds (12, 10, 8 and 8). Equipment goes through copy_item rather
		/// than a direct assignment.
		/// </summary>
		private void copy_pc(ref Game1.pc_struct source, ref Game1.pc_struct dest)
		{
			dest.active = source.active;
			dest.cls = source.cls;
			dest.elem = source.elem;
			dest.extra_dmg = source.extra_dmg;
			dest.extra_elem = source.extra_elem;
			dest.face = source.face;
			dest.history.battles = source.history.battles;
			dest.history.best_round_damage = source.history.best_round_damage;
			dest.history.best_round_heal = source.history.best_round_heal;
			dest.history.total_damage = source.history.total_damage;
			dest.history.total_heal = source.history.total_heal;
			dest.history.seconds_played = source.history.seconds_played;
			dest.level = source.level;
			dest.innate = source.innate;
			dest.innate_chance = source.innate_chance;
			dest.innate_mod = source.innate_mod;
			dest.mod_dmg = source.mod_dmg;
			dest.name = source.name;
			dest.tile = source.tile;
			for (int i = 0; i < 12; i++)
			{
				dest.stat_base[i] = source.stat_base[i];
				dest.stat_extra[i] = source.stat_extra[i];
				dest.stat_max[i] = source.stat_max[i];
				dest.stat[i] = source.stat[i];
			}
			for (int j = 0; j < 10; j++)
			{
				dest.buff[j].bad = source.buff[j].bad;
				dest.buff[j].caster = source.buff[j].caster;
				dest.buff[j].counters = source.buff[j].counters;
				dest.buff[j].dur = source.buff[j].dur;
				dest.buff[j].effect = source.buff[j].effect;
				dest.buff[j].mod = source.buff[j].mod;
				dest.buff[j].tile = source.buff[j].tile;
			}
			for (int k = 0; k < 8; k++)
			{
				// copy_item handles each equipment slot so item copying follows that method's own
				// rules.
				this.copy_item(ref source.equip[k], ref dest.equip[k]);
			}
			for (int l = 0; l < 8; l++)
			{
				dest.spell[l] = source.spell[l];
			}
		}

		/// <summary>
		/// Builds the controls for one party member's class row in window win. Those controls are a
		/// faded background panel, the class icon, the class name, a Rename button, the member's
		/// name, and a pair of arrow buttons. Modes 4 and 3 each add the class description in a
		/// different place. The return value is the window's selected_button after these buttons
		/// are added.
		/// </summary>
		private int pc_create_button(int p, int x, int y, int win)
		{
			// In mode 4 the description goes in a wide block 100 pixels below the row.
			if (this.mode.id == 4)
			{
				Rectangle desc_rect = new Rectangle(20, y + 100, 600, 200);
				int desc_btn = this.add_button(52, p, ref desc_rect, false, 0, this.cls[(int)this.pc[p].cls].description, 0, win);
				this.button[desc_btn].text_align = 0;
				this.button[desc_btn].text_valign = 0;
				this.button[desc_btn].text_size = 0;
			}
			Rectangle rect = new Rectangle(x, y + 14, 156, 84);
			int btn = this.add_button(0, p, ref rect, true, 12, "", 1, win);
			this.button[btn].clickable = false;
			this.button[btn].tile_alpha[0] = 0.25f;
			this.button[btn].tile_stretch[0] = true;
			this.button[btn].border_style = 3;
			int tile = this.cls[(int)this.pc[p].cls].tile;
			rect = new Rectangle(x, y, 32, 32);
			btn = this.add_button(50, p, ref rect, true, tile, "", 1, win);
			this.button[btn].clickable = false;
			rect = new Rectangle(x, y + 45, 200, 32);
			btn = this.add_button(56, p, ref rect, true, 0, this.cls[(int)this.pc[p].cls].name, 0, win);
			this.button[btn].text_align = 1;
			this.button[btn].text_valign = 0;
			this.button[btn].text_color = 0;
			// The rename button and name text are placed to the left of x, offset by the width of
			// tile 17, so they sit left of the icon.
			x -= 40;
			tile = 17;
			rect = new Rectangle(x - (this.tile[tile].rect.Width + 28), y - 4, this.tile[tile].rect.Width / 2 + 10, 36);
			btn = this.add_button(53, p, ref rect, true, 13, "Rename", 1, win);
			this.button[btn].border_style = 4;
			this.button[btn].tile_alpha[0] = 0.15f;
			this.button[btn].tile_stretch[0] = true;
			rect = new Rectangle(x - (this.tile[tile].rect.Width + 64), y - 20, 600, 96);
			btn = this.add_button(54, p, ref rect, false, 0, this.pc[p].name, 0, win);
			this.button[btn].text_align = 0;
			this.button[btn].text_color = 1;
			tile = 20;
			rect = new Rectangle(x - 10, y, 0, 0);
			btn = this.add_button(51, p, ref rect, true, tile, "", 1, win);
			this.button[btn].text_size = 0;
			// The two arrow buttons share id 51 and differ only by val2: -1 on the left arrow
			// (tile 20) and +1 on the right arrow (tile 21).
			this.button[btn].val.val2 = -1;
			x += 80;
			tile = 21;
			rect = new Rectangle(x + 10, y, 0, 0);
			btn = this.add_button(51, p, ref rect, true, tile, "", 1, win);
			this.button[btn].val.val2 = 1;
			int selected_button = this.window[win].selected_button;
			// In mode 3 the description fills the space to the right of the arrows, up to the
			// window's right edge plus 10.
			if (this.mode.id == 3)
			{
				x += this.tile[tile].rect.Width * 2 - 40;
				rect = new Rectangle(x, y - 16, this.window[win].wbase.Width - x + 10, Game1.TILE_SIZE);
				btn = this.add_button(52, p, ref rect, false, 0, this.cls[(int)this.pc[p].cls].description, 0, win);
				this.button[btn].text_align = 0;
				this.button[btn].text_size = 0;
				this.button[btn].text_color = 5;
			}
			return selected_button;
		}

		/// <summary>
		/// Records a buff that has just left slot bslot so try_rebuff can recast it later. The buff
		/// is recorded only when setting 6 is on, the effect is not bad, and both the target and
		/// its caster are party members (indices below 4).
		/// </summary>
		private void add_faded(int p, int bslot)
		{
			if (this.setting[6].val == 0)
			{
				return;
			}
			if (this.effect[(int)this.pc[p].buff[bslot].effect].bad || p >= 4 || this.pc[p].buff[bslot].caster >= 4)
			{
				return;
			}
			// faded is a 10-entry history with the newest entry at index 0. Each entry shifts down
			// one place, and the entry at index 9 is discarded. For example, entries A,B,...,J
			// become NEW,A,...,I.
			for (int i = 9; i > 0; i--)
			{
				this.pc[p].faded[i] = this.pc[p].faded[i - 1];
				this.pc[p].faded_caster[i] = this.pc[p].faded_caster[i - 1];
			}
			this.pc[p].faded[0] = this.pc[p].buff[bslot].effect;
			this.pc[p].faded_caster[0] = this.pc[p].buff[bslot].caster;
		}

		/// <summary>
		/// Tries to recast the effect stored in faded slot fs of member p, using the caster that
		/// originally cast it. A success charges the cost to the caster's stat[9] and clears the
		/// faded entry. When setting 6 is off, or no cast happens, the entry is left unchanged.
		/// </summary>
		private void try_rebuff(int p, int fs)
		{
			if (this.setting[6].val == 0)
			{
				return;
			}
			int eff = (int)this.pc[p].faded[fs];
			int ok;
			int target;
			float mod;
			// best_mod starts at 0, so a cast happens only when get_spell_mod returns a value
			// above zero.
			float best_mod = 0f;
			int best_caster = -1;
			int pay_cost = 1;
			int caster = (int)this.pc[p].faded_caster[fs];
			if (caster >= 0)
			{
				for (int i = 0; i < 8; i++)
				{
					// The caster qualifies only when the effect is in their spell list, they are
					// active, and their stat[9] covers the effect's cost. That cost is the figure
					// show_spell_info labels as MP.
					if (this.pc[caster].spell[i] == eff && this.pc[caster].active == 1 && this.pc[caster].stat[9] >= this.effect[eff].cost)
					{
						ok = 1;
						// Target-0 effects apply only to the caster, so they can be recast only
						// when the caster is p.
						if (this.effect[eff].target == 0 && caster != p)
						{
							ok = 0;
						}
						if (ok == 1)
						{
							mod = this.get_spell_mod(eff, caster);
							if (mod > best_mod)
							{
								best_mod = mod;
								best_caster = caster;
							}
						}
					}
				}
			}
			if (best_caster >= 0)
			{
				target = p;
				// A target-2 (party-wide) effect is cast with target 4.
				if (this.effect[eff].target == 2)
				{
					target = 4;
				}
				this.cast(eff, best_caster, target, best_mod, false);
				if (pay_cost == 1)
				{
					this.pc[best_caster].stat[9] -= this.effect[eff].cost;
				}
				this.pc[p].faded[fs] = 0;
				this.pc[p].faded_caster[fs] = -1;
				// A single party-wide cast covers everyone, so matching faded entries for the same
				// effect are cleared on all four members. This stops each member from triggering
				// another cast.
				if (target == 4)
				{
					for (int j = 0; j < 4; j++)
					{
						for (int k = 0; k < 10; k++)
						{
							if (this.pc[j].faded[k] == eff)
							{
								this.pc[j].faded[k] = 0;
								this.pc[j].faded_caster[k] = -1;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Base effects 0 to 5 keep their element. Every other base effect is forced to element 4.
		/// For example, a heal lookup with etype 7 and el 2 searches element 4, which is the only
		/// element create_generic_spells gives the heal, mana and cure family.
		/// </summary>
		private int use_elem(int etype, int el)
		{
			if (etype != 0 && etype != 1 && etype != 2 && etype != 3 && etype != 4 && etype != 5)
			{
				return 4;
			}
			return el;
		}

		/// <summary>
		/// Returns the index of the active effect that matches level lv, base effect etype, the
		/// element (after use_elem), and the area flag ae. It returns 0 when nothing matches, so
		/// callers get effect 0 instead of an error.
		/// </summary>
		private int spell(int el, int lv, int etype = 0, int ae = 0)
		{
			// Levels below 1 are raised to 1 before matching.
			if (lv < 1)
			{
				lv = 1;
			}
			el = this.use_elem(etype, el);
			// Base effects 14 and 15 exist only at certain levels, so lv is snapped to one of
			// them. For example, 9 becomes 8 and 14 becomes 16. Levels above 20 are left
			// unchanged.
			if (etype == 15 || etype == 14)
			{
				if (lv <= 3)
				{
					lv = 2;
				}
				else if (lv <= 6)
				{
					lv = 5;
				}
				else if (lv <= 10)
				{
					lv = 8;
				}
				else if (lv <= 13)
				{
					lv = 12;
				}
				else if (lv <= 17)
				{
					lv = 16;
				}
				else if (lv <= 20)
				{
					lv = 19;
				}
			}
			if (etype == 16)
			{
				lv = 1;
			}
			for (int i = 0; i < Game1.MAX_EFFECT; i++)
			{
				// With ae 1 only party-wide or all-enemy targets (2 and 4) match. With ae 0 only
				// caster, friend or single-enemy targets (0, 1 and 3) match.
				if (this.effect[i].active && (int)this.effect[i].level == lv && this.effect[i].base_eff == etype && this.effect[i].elem == el && ((((this.effect[i].target == 2 || this.effect[i].target == 4) && ae == 1) || ((this.effect[i].target == 0 || this.effect[i].target == 1 || this.effect[i].target == 3) && ae == 0))))
				{
					return i;
				}
			}
			return 0;
		}

        /// <summary>
        /// Writes generated spells into consecutive effect slots starting at start_i and returns
        /// the next free slot. Elements 1 to 9 each get 11 spells. Element 4 also gets 14
        /// restorative ones, for 9 × 11 + 14 = 113 slots in total. With start_i 200, the method
        /// returns 313.
        /// </summary>
        private int create_generic_spells(int start_i, int level)
		{
			int idx = start_i;
			string suffix = "";
			string prefix = "";
			int spell_level;
			int mat_level = spell_level = level;
			for (int i = 1; i < 10; i++)
			{
				suffix = "";
				prefix = "";
				// A material with a spell word puts it before the name. Otherwise the material's
				// rank, if any, goes after the name.
				if (this.material[mat_level].spell.Length > 0)
				{
					prefix = this.material[mat_level].spell + " ";
				}
				else if (this.material[mat_level].rank.Length > 0)
				{
					suffix += " ";
					suffix += this.material[mat_level].rank;
				}
				// Each base effect gets a pair of spells that differ only in name and the final
				// flag: false for the first spell, true for the "Explosion of", "Protection of"
				// and "Wave of" style spell. Drain is generated only in the false form.
				this.gen_spell(idx, spell_level, 0, i, 0, prefix + this.elem[i].pre_name + " Bolt" + suffix, "", "", 1f, false);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 0, prefix + "Explosion of " + this.elem[i].name + suffix, "", "", 1f, true);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 1, prefix + this.elem[i].pre_name + " Guard" + suffix, "", "", 1f, false);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 1, prefix + "Protection of " + this.elem[i].name + suffix, "", "", 1f, true);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 2, prefix + this.elem[i].pre_name + " Blood" + suffix, "", "", 1f, false);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 2, prefix + "Miasma of " + this.elem[i].name + suffix, "", "", 1f, true);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 3, prefix + this.elem[i].pre_name + " Boost" + suffix, "", "", 1f, false);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 3, prefix + "Infusion of " + this.elem[i].name + suffix, "", "", 1f, true);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 4, prefix + this.elem[i].pre_name + " Detriment" + suffix, "", "", 1f, false);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 4, prefix + "Crippling " + this.elem[i].name + suffix, "", "", 1f, true);
				idx++;
				this.gen_spell(idx, spell_level, 0, i, 5, prefix + this.elem[i].pre_name + " Drain" + suffix, "", "", 1f, false);
				idx++;
				if (i == 4)
				{
					this.gen_spell(idx, spell_level, EFF_TILES + 22, i, 7, prefix + "Heal" + suffix, "", "Recovery", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 23, i, 7, prefix + "Wave of Health" + suffix, "", "Restoration", 1f, true);
					idx++;
					this.gen_spell(idx, spell_level, 0, i, 8, prefix + "Resurrection" + suffix, "", "", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, 0, i, 8, prefix + "Wave of Revival" + suffix, "", "", 1f, true);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 21, i, 9, prefix + "Mana Flow" + suffix, "", "Magic", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 21, i, 9, prefix + "Flood of Mana" + suffix, "", "Tides", 1f, true);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 24, i, 10, prefix + "Restore Mana" + suffix, "", "", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 25, i, 10, prefix + "Wave of Mana" + suffix, "", "Energization", 1f, true);
					idx++;
					// Both rejuvenation spells pass 0.85 where every other spell passes 1.
					this.gen_spell(idx, spell_level, EFF_TILES + 28, i, 12, prefix + "Rejuvenation" + suffix, "", "", 0.85f, false);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 28, i, 12, prefix + "Wave of Rejuvenation" + suffix, "", "", 0.85f, true);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 20, i, 11, prefix + "Regeneration" + suffix, "", "", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, EFF_TILES + 20, i, 11, prefix + "Wave of Regeneration" + suffix, "", "", 1f, true);
					idx++;
					this.gen_spell(idx, spell_level, 0, i, 13, prefix + "Cure" + suffix, "", "", 1f, false);
					idx++;
					this.gen_spell(idx, spell_level, 0, i, 13, prefix + "Curing Wave" + suffix, "", "", 1f, true);
					idx++;
				}
			}
			return idx;
		}

		/// <summary>
		/// Adds non-clickable text buttons that describe effect e in window win. The text stacks
		/// downward from (xx, yy), moving 20 pixels per line: first the target, then the level and
		/// cost if the effect has a cost, then the duration and description.
		/// </summary>
		private void show_spell_info(int e, float xx, float yy, float ww, int win, int show_mana)
		{
			Rectangle rectangle;
			string str = "";
			int target_win = win;
			rectangle = new Rectangle((int)xx, (int)yy, (int)ww, 200);
			str = "";
			if (this.effect[e].target == 4)
			{
				str += "all Enemies";
			}
			else if (this.effect[e].target == 3)
			{
				str += "an Enemy";
			}
			else if (this.effect[e].target == 1)
			{
				str += "a Friend";
			}
			else if (this.effect[e].target == 0)
			{
				str += " the Caster";
			}
			else if (this.effect[e].target == 2)
			{
				str += "your Party";
			}
			// A target outside 0 to 4 leaves str empty, so the target line is skipped and the next
			// line starts at yy.
			if (str.Length > 1)
			{
				str = "Targets " + str;
				rectangle = new Rectangle((int)xx, (int)yy, (int)ww, 64);
				int btn = this.add_button(0, 0, ref rectangle, false, 0, str, 0, target_win);
				this.button[btn].clickable = false;
				this.button[btn].text_valign = 0;
				this.button[btn].text_align = 0;
				this.button[btn].text_color = 6;
				this.button[btn].text_size = 0;
				// Harmful effects show their target line in colour 2 instead of 6.
				if (this.effect[e].bad)
				{
					this.button[btn].text_color = 2;
				}
				yy += 20f;
			}
			if (this.effect[e].cost > 0)
			{
				str = "Level " + this.effect[e].level.ToString() + " Magic";
				rectangle = new Rectangle((int)xx, (int)yy, (int)ww, 64);
				int btn = this.add_button(0, 0, ref rectangle, false, 0, str, 0, target_win);
				this.button[btn].clickable = false;
				this.button[btn].text_valign = 0;
				this.button[btn].text_align = 0;
				this.button[btn].text_color = 0;
				this.button[btn].text_size = 0;
				yy += 20f;
				// The MP cost line appears only when show_mana is 1 and the cost is above 0.
				if (show_mana == 1)
				{
					str = "Cost: " + this.effect[e].cost.ToString() + " MP";
					rectangle = new Rectangle((int)xx, (int)yy, (int)ww, 64);
					btn = this.add_button(0, 0, ref rectangle, false, 0, str, 0, target_win);
					this.button[btn].clickable = false;
					this.button[btn].text_valign = 0;
					this.button[btn].text_align = 0;
					this.button[btn].text_color = 5;
					this.button[btn].text_size = 0;
					yy += 20f;
				}
			}
			str = "";
			if (this.effect[e].dur > 0f)
			{
				str = str + "Lasts " + this.effect[e].dur.ToString() + " round(s)\n\n";
			}
			// The description is whatever global_text holds at the moment of the call, so the
			// caller must set it beforehand.
			str += this.global_text;
			rectangle = new Rectangle((int)xx, (int)yy, (int)ww, 400);
			int text_btn = this.add_button(0, 0, ref rectangle, false, 0, str, 0, target_win);
			this.button[text_btn].clickable = false;
			this.button[text_btn].text_align = 0;
			this.button[text_btn].text_valign = 0;
			this.button[text_btn].text_size = 0;
		}

		/// <summary>
		/// Reverses pack_text by applying the replacement pairs in the opposite order. Each
		/// replacement pack_text made last is undone first.
		/// </summary>
		public string unpack_text(string text)
		{
			int i;
			string result = "";
			result = text;
			for (i = text_packs - 1; i >= 0; i--)
			{
				result = result.Replace(this.text_pack[i], this.text_unpack[i]);
			}
			return result;
		}

		/// <summary>
		/// Prepares text for storage. Every character that font[0] cannot measure is removed, then
		/// each text_unpack string is replaced with its text_pack counterpart, in table order. Null
		/// input gives an empty string.
		/// </summary>
		public string pack_text(string text)
		{
			int i;
			int removed_count;
			string result = "";
			string source = "";
			string filtered = "";
			string ch = "";
			if (text == null)
			{
				return "";
			}
			source = (filtered = text);
			removed_count = 0;
			for (i = 0; i < source.Length; i++)
			{
				ch = source.Substring(i, 1);
				int measurable = 1;
				try
				{
					// MeasureString throws for characters missing from the SpriteFont, so the
					// exception is used to test each character.
					this.font[0].MeasureString(ch);
				}
				catch
				{
					measurable = 0;
				}
				if (measurable != 1)
				{
					// Replace removes every copy of the character at once. Later copies are tested
					// again but cause no further change to filtered.
					filtered = filtered.Replace(ch, "");
					removed_count++;
				}
			}
			result = filtered;
			for (i = 0; i < text_packs; i++)
			{
				result = result.Replace(this.text_unpack[i], this.text_pack[i]);
			}
			return result;
		}

        /// <summary>
        /// Applies one "key=value" line from the server to the matching setting or ad slot. Unknown
        /// keys are ignored. A line with no '=' or a non-numeric value for an integer key throws
        /// inside the try and is silently dropped. Only the text between the first and second '='
        /// is used as the value.
        /// </summary>
        public void parse_init_data(string data)
        {
            try
            {
                string[] args = data.Split('=');
                if (args[0] == "cycle_ads")
                {
                    this.cycle_ads = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "message")
                {
                    this.server_message = args[1];
                }
                else if (args[0] == "message_id")
                {
                    this.server_message_id = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "interval")
                {
                    this.idle_interval = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "utimer_soon")
                {
                    this.utimer_soon = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "ad0")
                {
                    this.ad[0].ad_id = args[1];
                }
                else if (args[0] == "ad1")
                {
                    this.ad[1].ad_id = args[1];
                }
                else if (args[0] == "ad2")
                {
                    this.ad[2].ad_id = args[1];
                }
                else if (args[0] == "ad3")
                {
                    this.ad[3].ad_id = args[1];
                }
                else if (args[0] == "ad4")
                {
                    this.ad[4].ad_id = args[1];
                }
                else if (args[0] == "ad5")
                {
                    this.ad[5].ad_id = args[1];
                }
                else if (args[0] == "ad6")
                {
                    this.ad[6].ad_id = args[1];
                }
                else if (args[0] == "ad7")
                {
                    this.ad[7].ad_id = args[1];
                }
                else if (args[0] == "ad8")
                {
                    this.ad[8].ad_id = args[1];
                }
                else if (args[0] == "ad9")
                {
                    this.ad[9].ad_id = args[1];
                }
                else if (args[0] == "ad0name")
                {
                    this.ad[0].name = args[1];
                }
                else if (args[0] == "ad1name")
                {
                    this.ad[1].name = args[1];
                }
                else if (args[0] == "ad2name")
                {
                    this.ad[2].name = args[1];
                }
                else if (args[0] == "ad3name")
                {
                    this.ad[3].name = args[1];
                }
                else if (args[0] == "ad4name")
                {
                    this.ad[4].name = args[1];
                }
                else if (args[0] == "ad5name")
                {
                    this.ad[5].name = args[1];
                }
                else if (args[0] == "ad6name")
                {
                    this.ad[6].name = args[1];
                }
                else if (args[0] == "ad7name")
                {
                    this.ad[7].name = args[1];
                }
                else if (args[0] == "ad8name")
                {
                    this.ad[8].name = args[1];
                }
                else if (args[0] == "ad9name")
                {
                    this.ad[9].name = args[1];
                }
                else if (args[0] == "ad_refresh")
                {
                    this.ad_refresh = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "ad_restart")
                {
                    this.ad_restart = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "ad_refresh_new")
                {
                    this.ad_refresh_new = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "ad_none_restart")
                {
                    this.no_ad_restart = Convert.ToInt32(args[1]);
                }
                else if (args[0] == "ad_test_cats")
                {
                    this.test_cats = Convert.ToInt32(args[1]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens a centred 640×384 notice window with an OK button near the bottom-right corner and
        /// returns the window index. A btn_type of 0 becomes 1. A notice of one character or less
        /// opens nothing and returns -1, so callers must check for a non-negative result.
        /// </summary>
        public int show_notice(string notice_title, string notice, int btn_type)
		{
			if (btn_type == 0)
			{
				btn_type = 1;
			}
			if (notice.Length <= 1)
			{
				return -1;
			}
			int tile = 0;
			Rectangle rectangle = new Rectangle((int)((float)this.GAME_W / 2f), (int)((float)this.GAME_H / 2f), 640, 384);
			int notice_win = this.add_window(ref rectangle, true, true, -1, "", null);
			// The title is shown only when it is longer than one character.
			if (notice_title.Length > 1)
			{
				this.window[notice_win].title = notice_title;
				this.window[notice_win].show_title = true;
			}
			this.window[notice_win].prompt = notice;
			tile = 11;
			rectangle = new Rectangle(this.window[notice_win].wbase.Width - this.tile[tile].rect.Width - 10, this.window[notice_win].wbase.Height - this.tile[tile].rect.Height - 10, 0, 0);
			this.add_button(btn_type, 0, ref rectangle, false, tile, "OK", 1, notice_win);
			return notice_win;
		}

		/// <summary>
		/// Imports a cloud save through repeated calls. The call that brings import_now to 2 shows
		/// a wait message. The call that brings it to 3 starts a background POST of import_code.
		/// Later calls return until the task sets cloud_complete, then reset import_now to 0 and
		/// handle the result.
		/// </summary>
		public void backup_import()
		{
			this.import_now++;
			if (this.import_now == 2) 
            {
				this.backup_received = 0;
				this.file_status = "Importing cloud save, please wait...";
				return;
			}
			if (this.import_now == 3)
			{
				// The reported event is labelled by whether the code starts with "L".
				string code_kind = import_code.StartsWith("L") ? "L Prefix" : "Other";
                // cloud_result and cloud_complete are shared with the background task, so they are
                // reset under cloud_lock before the task starts.
                lock (this.cloud_lock)
				{
					this.cloud_complete = false;
					this.cloud_result = "";
				}
				Task.Run(async () =>
				{
					using (var client = new HttpClient())
					{
						// If the 15-second timeout expires, HttpClient throws
						// TaskCanceledException. That falls to the general catch below and
						// produces the "Something went wrong" message.
						client.Timeout = TimeSpan.FromSeconds(15);
						var content = new StringContent(this.import_code, System.Text.Encoding.UTF8, "application/json");
						try
						{
							var response = await client.PostAsync(server_address("https://cloud.example") + "/talrario/api.php?do=load_cloud", content);
							string result = null;
							if (response.IsSuccessStatusCode)
							{
								result = await response.Content.ReadAsStringAsync();
								kochava_event("Load Cloud", code_kind);
							}
							else
                            {
								result = "Unable to load from cloud. Something went wrong. Wait a while and try again.";
								kochava_event("Load Cloud Error", "Status Code");
							}
							lock (this.cloud_lock)
							{
								// A null body is stored as "", which later counts as a failure
								// because it is shorter than 300 characters.
								this.cloud_result = result ?? "";
								this.cloud_complete = true;
							}
						}
						catch (HttpRequestException ex)
						{
							Log("Cloud load connection error: " + ex.Message);
							lock (this.cloud_lock)
							{
								this.cloud_result = "Unable to load from cloud. Check your network connection before trying again.";
								this.cloud_complete = true;
							}
							kochava_event("Load Cloud Error", "Connection");
						}
						catch
						{
							Log("Cloud load unexpected failure");
							lock (this.cloud_lock)
							{
								this.cloud_result = "Unable to load from cloud. Something went wrong. Wait a while and try again.";
								this.cloud_complete = true;
							}
							kochava_event("Load Cloud Error", "Failure");
						}
					}
				});
				return;
			}
            lock (this.cloud_lock)
			{
				if (!this.cloud_complete)
				{
					return;
				}
				this.import_now = 0;
				// Any reply under 300 characters is taken to be an error message and shown as it
				// is. Longer replies are handed to import_save64.
				if (this.cloud_result.Length < 300)
				{
					this.show_notice("Cloud Import Failed", this.cloud_result, 0);
				}
				else if (this.import_save64(this.cloud_result))
				{
					// After a successful import, the party's zone, position and vehicle are stored
					// in the hold fields, and a fade-out to mode 4 begins.
					this.hold_zone = this.party.zone;
					this.hold_x = (int)this.pc[0].loc.X;
					this.hold_y = (int)this.pc[0].loc.Y;
					this.hold_npc = -1;
					this.hold_vehicle = this.party.vehicle;
					this.update_stats();
					this.mode.hold = 1f;
					this.mode.hold_id = 4;
					this.mode.fade_out = true;
					this.show_notice("Cloud Import Success", "Loading...", 0);
				}
				else
				{
					this.show_notice("Cloud Import Failed", "The imported data is corrupt. Try saving to the cloud again from the original device.", 0);
				}
			}
		}

		/// <summary>
		/// Saves to the cloud through repeated calls, using the same counter pattern and cloud_lock
		/// handoff as backup_import. When setting 10 is not 1, every call shows the "Game Saved!"
		/// notice with store links, resets backup_now, and uploads nothing.
		/// </summary>
		public void handle_backup_save()
		{
			this.backup_now++;
			if (this.setting[10].val != 1)
			{
				int notice_win = this.show_notice("Game Saved!", "If you wish to backup your saved game to the cloud, turn the option on from the Options Menu. By doing so, you can recover your saved game if your data is lost or import it to another device.", 0);
				if (notice_win >= 0)
				{
					this.inject_store_links(notice_win);
				}
				this.backup_now = 0;
				return;
			}
			if (this.backup_now == 2)
			{
				this.backup_received = 0;
				this.file_status = "Saving to cloud, please wait...";
				return;
			}
			if (this.backup_now == 3)
			{
                lock (this.cloud_lock)
				{
					this.cloud_complete = false;
					this.cloud_result = "";
				}
				Task.Run(async () =>
				{
					using (var client = new HttpClient())
					{
						client.Timeout = TimeSpan.FromSeconds(15);
						var content = new StringContent(this.backup64, System.Text.Encoding.UTF8, "application/json");
						try
						{
							// The body is backup64. The save code and the description travel in
							// the query string.
							var response = await client.PostAsync(server_address("https://cloud.example") + "/talrario/api.php?do=save_cloud&code=" + this.save_guid + "&d=" + this.backupDesc64, content);
							string result = null;
							if (response.IsSuccessStatusCode)
							{
								result = await response.Content.ReadAsStringAsync();
								kochava_event("Save Cloud", "");
							}
							else
                            {
								result = "Unable to save to cloud. Something went wrong. Wait a while and try again.";
								kochava_event("Save Cloud Error", "Status Code");
							}
							lock (this.cloud_lock)
							{
								this.cloud_result = result ?? "";
								this.cloud_complete = true;
							}
						}
						catch (HttpRequestException ex)
						{
							Log("Cloud save connection error: " + ex.Message);
							lock (this.cloud_lock)
							{
								this.cloud_result = "Unable to save to cloud. Check your network connection before trying again.";
								this.cloud_complete = true;
							}
							kochava_event("Save Cloud Error", "Connection");
						}
						catch
						{
							Log("Cloud save unexpected failure");
							lock (this.cloud_lock)
							{
								this.cloud_result = "Unable to save to cloud. Something went wrong. Wait a while and try again.";
								this.cloud_complete = true;
							}
							kochava_event("Save Cloud Error", "Failure");
						}
					}
				});
				return;
			}
            lock (this.cloud_lock)
			{
				if (!this.cloud_complete)
				{
					return;
				}
				// Unlike import, any reply is shown directly in the notice, with store links added
				// when the window opened.
				this.backup_now = 0;
				int result_win = this.show_notice("Cloud Save", this.cloud_result, 0);
				if (result_win >= 0)
				{
					this.inject_store_links(result_win);
				}
			}
		}

		/// <summary>
		/// Forces fixed statuses on npcs 1207, 349 and 380 each time it runs. npc 380 is always set
		/// to 2.
		/// </summary>
		public void force_fixes()
		{
			if (this.npc[1207].status == 4)
			{
				// npc 1207 moves from status 4 to 2 only when remove_item reports a positive count
				// for one item[27] and the air position and vehicle are all 0. If the item is
				// taken but those checks fail, the status stays 4.
				if (this.remove_item(ref this.item[27], 1, false) > 0)
				{
					if (this.party.air_x == 0 && this.party.air_y == 0 && this.party.vehicle == 0)
					{
						this.npc[1207].status = 2;
					}
				}
			}
			if (this.npc[349].status == 2)
			{
				this.npc[349].status = 1;
			}
			this.npc[380].status = 2;
		}

		/// <summary>
		/// Checks each active party member against the limits the game can produce and resets
		/// anything above them. The level is capped, base stats 2 to 7 are checked, strong buffs
		/// are cut off, and equipment is checked for material, element power, stat total, effect
		/// and damage or defense. Resets to base stats and flagged items set edited to 1.
		/// </summary>
		public void check_edit()
		{
			for (int i = 0; i < 4; i++)
			{
				if (this.pc[i].active > 0)
				{
					int slot;
					int s;
					int broken = 0;
					if (this.pc[i].level > this.level_cap)
					{
						this.pc[i].level = this.level_cap;
					}
					s = 2;
					while (s <= 7)
					{
						// Base stats more than 4 above the class value for this level are reset to
						// 1 and flagged. Extra stats more than 1 above that value are reset to 1
						// without setting edited.
						float base_stat = this.gval_base(this.pc[i].level, this.cls[(int)this.pc[i].cls].stat_base[s]);
						if (this.pc[i].stat_base[s] > base_stat + 4f)
						{
							this.pc[i].stat_base[s] = 1f;
							broken = 1;
							this.edited = 1;
						}
						if (this.pc[i].stat_extra[s] > base_stat + 1f)
						{
							this.pc[i].stat_extra[s] = 1f;
						}
						s++;
					}
					slot = 0;
					while (slot < 10)
					{
						// A buff whose modifier exceeds three times usable_mod at its effect's
						// level has its duration set to 0.
						if (this.pc[i].buff[slot].dur > 0f && (double)this.pc[i].buff[slot].mod > 
                            (double)(this.usable_mod((int)this.effect[(int)this.pc[i].buff[slot].effect].level)) * ((double) 3.0f))
						{
							this.pc[i].buff[slot].dur = 0f;
						}
						slot++;
					}
					slot = 0;
					while (slot < 8)
					{
						if (this.pc[i].equip[slot].num > 0)
						{
							// broken is reset for each item, so a flag raised by the base-stat
							// check does not rename equipment.
							broken = 0;
							if (this.pc[i].equip[slot].material > this.level_cap)
							{
								this.pc[i].equip[slot].material = this.level_cap;
								broken = 1;
							}
							if (this.pc[i].equip[slot].elem_power > 0.51f)
							{
								this.pc[i].equip[slot].elem_power = 0.5f;
							}
							float stat_sum = 0f;
							for (s = 2; s <= 7; s++)
							{
								stat_sum += this.pc[i].equip[slot].stat[s];
							}
							// amount is the budget for the item's summed stats 2 to 7. It is
							// scaled by 2.25 and doubled for type-1 items whose weight equals
							// gs_high. It is divided by 4.5 when none of slots 0 to 2 in the item
							// type is 1. It never falls below 5.
							float gs_mid = gs_low + (gs_high - gs_low);
							float amount = (float)gs_high * this.gval_base(this.pc[i].equip[slot].material, gs_mid) * this.gval_extra_pct(this.pc[i].equip[slot].material);
							amount *= 2.25f;
							if (this.item_type[(int)this.pc[i].equip[slot].item_type].weight == gs_high && this.item_type[(int)this.pc[i].equip[slot].item_type].type == 1)
							{
								amount *= 2f;
							}
							if (this.item_type[(int)this.pc[i].equip[slot].item_type].slot[0] != 1 && this.item_type[(int)this.pc[i].equip[slot].item_type].slot[1] != 1 && this.item_type[(int)this.pc[i].equip[slot].item_type].slot[2] != 1)
							{
								amount /= 4.5f;
							}
							if (amount < 5f)
							{
								amount = 5f;
							}
							// An item over budget is marked broken, its material is capped at 3,
							// and each nonzero stat becomes 1, which keeps which stats are
							// present.
							if (stat_sum > amount)
							{
								broken = 1;
								if (this.pc[i].equip[slot].material > 3)
								{
									this.pc[i].equip[slot].material = 3;
								}
								for (s = 2; s <= 7; s++)
								{
									if (this.pc[i].equip[slot].stat[s] != 0f)
									{
										this.pc[i].equip[slot].stat[s] = 1f;
									}
								}
							}
							// An equipment effect survives only when its base effect is 0, 2, 4 or
							// 7 and its level is at most material + 1. Any other effect is
							// removed.
							if (this.pc[i].equip[slot].effect > 0 && this.effect[(int)this.pc[i].equip[slot].effect].base_eff != 0 && this.effect[(int)this.pc[i].equip[slot].effect].base_eff != 2 && this.effect[(int)this.pc[i].equip[slot].effect].base_eff != 4 && this.effect[(int)this.pc[i].equip[slot].effect].base_eff != 7)
							{
								this.pc[i].equip[slot].effect = 0;
							}
							if (this.pc[i].equip[slot].effect > 0 && (int)this.effect[(int)this.pc[i].equip[slot].effect].level > this.pc[i].equip[slot].material + 1)
							{
								this.pc[i].equip[slot].effect = 0;
							}
							if (broken == 1)
							{
								this.pc[i].equip[slot].name = "Broken Item";
								this.edited = 1;
							}
							// stat[10] picks how far between this material's value and the next
							// one the damage or defense cap may sit: 0 means no gain, 1 means
							// 0.33 of the gap, and anything else is clamped to 2 with 0.67 of
							// the gap.
							if (this.pc[i].equip[slot].stat[10] > 2f)
							{
								this.pc[i].equip[slot].stat[10] = 2f;
							}
							float base_val = this.gval_base(this.pc[i].equip[slot].material, this.item_type[(int)this.pc[i].equip[slot].item_type].weight);
							float top_val = this.gval_base(this.pc[i].equip[slot].material + 1, this.item_type[(int)this.pc[i].equip[slot].item_type].weight);
							if (this.item_type[(int)this.pc[i].equip[slot].item_type].type == 1)
							{
								base_val *= this.item_type[(int)this.pc[i].equip[slot].item_type].stat[0];
								top_val *= this.item_type[(int)this.pc[i].equip[slot].item_type].stat[0];
							}
							else if (this.item_type[(int)this.pc[i].equip[slot].item_type].type == 2)
							{
								base_val *= this.item_type[(int)this.pc[i].equip[slot].item_type].stat[1];
								top_val *= this.item_type[(int)this.pc[i].equip[slot].item_type].stat[1];
							}
							if (this.pc[i].equip[slot].stat[10] == 0f)
							{
								top_val = base_val;
							}
							else if (this.pc[i].equip[slot].stat[10] == 1f)
							{
								top_val = base_val + (top_val - base_val) * 0.33f;
							}
							else
							{
								top_val = base_val + (top_val - base_val) * 0.67f;
								this.pc[i].equip[slot].stat[10] = 1f + 1f;
							}
							// Damage is lowered in steps of 0.01 on stat[0] until it is no higher
							// than top_val. For example, base 100, next-material value 130 and
							// stat[10] of 1 give a cap of 109.9.
							if (this.item_type[(int)this.pc[i].equip[slot].item_type].type == 1 && this.get_wpn_dmg(ref this.pc[i].equip[slot], -1) > top_val)
							{
								do
								{
									this.pc[i].equip[slot].stat[0] -= 0.01f;
									amount = this.get_wpn_dmg(ref this.pc[i].equip[slot], -1);
								}
								while (amount > top_val);
							}
							else if (this.item_type[(int)this.pc[i].equip[slot].item_type].type == 2 && (slot == 2 || slot == 1) && this.get_armor_def(ref this.pc[i].equip[slot], -1) > top_val)
							{
								do
								{
									this.pc[i].equip[slot].stat[1] -= 0.01f;
									amount = this.get_armor_def(ref this.pc[i].equip[slot], -1);
								}
								while (amount > top_val);
							}
						}
						slot++;
					}
				}
			}
		}
    }
}
