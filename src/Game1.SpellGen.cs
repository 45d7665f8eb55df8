/*
 * Builds spell effect records, writes their player-facing descriptions and sets up random
 * encounters, all by writing into shared Game1 state rather than returning objects. gen_spell
 * fills one slot of the effect array from a level, element and effect type. effect_desc later
 * reads such a slot back and assembles the text in global_text. choose_spell draws random
 * parameters and asks spell(...) for an effect index until one marked learned comes back.
 * gen_fight fills the shared fight record (mob list, background, boss tier, ambush) for a map
 * position and returns the level that should govern the encounter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TalraRio
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Output goes to global_text, not a return value. Pass 0 covers the instant values (index
        /// 0 of cure, hp and mp). Pass 1 covers the per-turn values (index 1) plus attack damage,
        /// damage shield, stats and resist. Because pass 1 only runs when dur &gt; 0, buffs on an
        /// effect with no duration are never described.
        /// </summary>
        void effect_desc (int i, float mod) {
            float val, dv, val1;
            int n = 0;
            int v, v1;
            int k;
            string disp = "";

            // A mod of -1 means the caller did not choose a scale. Dynamic effects are then scaled
            // by usable_mod at the effect's level, and all others use 1.
            if (mod == -1) {
                if (effect[i].dynamic == 1)
                    mod = usable_mod(effect[i].level);
                else
                    mod = 1;
            }

            // global_text is cleared first, so any earlier description is discarded. A description
            // string index of 0 means none, and no prefix line is added.
            global_text = "";
            if (effect[i].description_str > 0)
                global_text = strpack[effect[i].description_str].text + "\n";

            // Pass 1 is skipped for effects whose dur is 0 or less. Pass 0 always runs.
            for (n = 0; n < 2; n++) {
                if ((n == 1 && effect[i].dur > 0) || n == 0) {

                    val = effect[i].level;
                    dv = (gs_dpl * gs_stat_base_average) * val / gs_double;
                    string msg = "", msg1 = "";

                    msg = "";
                    msg1 = "";
                    if (n == 0) {
                        // A negative zone index means the effect does not teleport.
                        if (effect[i].port.zone >= 0)
                            msg += "Teleports your party to " + zone[effect[i].port.zone].name + ".\n";
                        if (effect[i].rez > 0)
                            msg += "Revives the dead.\n";
                        if (effect[i].sleep > 0) {
                            msg += "Puts enemies to sleep Lv. " + effect[i].sleep + " and lower. ";
                            msg += "Sleeping targets are defenseless, taking more damage. ";
                            msg += "This spell may break randomly or if attacked. ";
                            msg += "Casting power reduces chance to break.\n";
                        }
                        if (effect[i].confuse > 0) {
                            msg += "Confuses enemies Lv. " + effect[i].confuse + " and lower. ";
                            msg += "While confused the victim may attack friend or foe. ";
                            msg += "This spell may break randomly or if attacked. ";
                            msg += "Casting power reduces chance to break.\n";
                        }
                    }
                    // Attack and shield damage are scaled by mod and then truncated. Any positive
                    // amount is shown as at least 1, so atk_dmg 0.6 with mod 1 gives (int)0.6 = 0,
                    // which is raised to 1.
                    if (effect[i].atk_dmg > 0 && n == 1) {
                        v = (int)(effect[i].atk_dmg * mod);
                        if (v < 1)
                            v = 1;
                        msg1 = Math.Abs(v).ToString();
                        msg += elem[effect[i].elem].name + " damage added to attacks: " + msg1 + "\n";
                    }
                    if (effect[i].ds_dmg > 0 && n == 1) {
                        v = (int)(effect[i].ds_dmg * mod);
                        if (v < 1)
                            v = 1;
                        msg1 = Math.Abs(v).ToString();
                        msg += elem[effect[i].elem].name + " damage shield: " + msg1 + "\n";
                    }
                    // Unlike hp and mp below, cure is not multiplied by mod. The shown range is
                    // val1 ± val1 × spread. Only a positive lower bound produces the "Removes"
                    // wording, but the closing suffix is appended whenever cure is non-zero.
                    if (effect[i].cure[n] != 0) {
                        val1 = effect[i].cure[n];
                        dv = val1 * effect[i].spread;
                        v = (int)(val1 - dv);
                        v1 = (int)(val1 + dv);
                        // These clamps keep a tiny non-zero value from showing as 0. Positive
                        // amounts never drop below 1, and negative ones never rise above -1.
                        if (v < 1 && val1 > 0)
                            v = 1;
                        if (v1 < 1 && val1 > 0)
                            v1 = 1;
                        if (v > -1 && val1 < 0)
                            v = -1;
                        if (v1 > -1 && val1 < 0)
                            v1 = -1;

                        // A range is shown only when truncation leaves different ends. For
                        // example, hp -20 with spread 0.25 gives dv -5, v = -15 and v1 = -25,
                        // which reads "15 to 25". With spread 0, both ends match and a single
                        // number is shown.
                        if (v != v1)
                            msg1 = Math.Abs(v).ToString() + " to " + Math.Abs(v1).ToString();
                        else msg1 = Math.Abs(v).ToString();

                        if (v > 0)
                            msg += "Removes " + msg1 + " harmful effects";
                        if (n == 1)
                            msg += " per turn.\n";
                        else msg += ".\n";
                    }

                    if (effect[i].hp[n] != 0) {
                        // Here mod does scale the amount, so a dynamic effect's healing or damage
                        // text follows the caster's modifier.
                        val1 = effect[i].hp[n] * mod;
                        dv = val1 * effect[i].spread;
                        v = (int)(val1 - dv);
                        v1 = (int)(val1 + dv);
                        if (v < 1 && val1 > 0)
                            v = 1;
                        if (v1 < 1 && val1 > 0)
                            v1 = 1;
                        if (v > -1 && val1 < 0)
                            v = -1;
                        if (v1 > -1 && val1 < 0)
                            v1 = -1;

                        if (v != v1)
                            msg1 = Math.Abs(v).ToString() + " to " + Math.Abs(v1).ToString();
                        else msg1 = Math.Abs(v).ToString();

                        // Drain is tested before sign, so a drain effect always reads "Steals"
                        // whatever the sign of the amount. Otherwise a positive lower bound means
                        // healing, and anything else is damage named after the effect's element.
                        if (effect[i].drain)
                            msg += "Steals " + msg1 + " HP";
                        else if (v > 0)
                            msg += "Restores " + msg1 + " HP";
                        else msg += "Cause " + msg1 + " " + elem[effect[i].elem].name + " damage";

                        if (n == 1)
                            msg += " per turn.\n";
                        else msg += ".\n";
                    }

                    if (effect[i].mp[n] != 0) {
                        val1 = effect[i].mp[n] * mod;
                        dv = val1 * effect[i].spread;
                        v = (int)(val1 - dv);
                        v1 = (int)(val1 + dv);
                        if (v < 1 && val1 > 0)
                            v = 1;
                        if (v1 < 1 && val1 > 0)
                            v1 = 1;
                        if (v > -1 && val1 < 0)
                            v = -1;
                        if (v1 > -1 && val1 < 0)
                            v1 = -1;

                        if (v != v1)
                            msg1 = Math.Abs(v).ToString() + " to " + Math.Abs(v1).ToString();
                        else msg1 = Math.Abs(v).ToString();

                        // Mana uses the same ordering as HP: drain first, then the sign of the
                        // lower bound chooses between recovery and reduction.
                        if (effect[i].drain)
                            msg += "Steals " + msg1 + " Mana";
                        else if (v > 0)
                            msg += "Recovers " + msg1 + " Mana";
                        else msg += "lowers Mana by " + msg1;

                        if (n == 1)
                            msg += " per turn.\n";
                        else msg += ".\n";
                    }

                    // Twelve stat slots are checked. Slot 1 is labelled "Armor" only in the
                    // increase wording; the decrease wording always uses the stat_info name.
                    for (k = 0; k < 12; k++) {
                        if (effect[i].stat[k] != 0 && n == 1) {

                            val1 = effect[i].stat[k] * mod;
                            v = (int)val1;
                            if (v < 1 && val1 > 0)
                                v = 1;
                            if (v > -1 && val1 < 0)
                                v = -1;

                            if (k == 1)
                                disp = "Armor";
                            else disp = stat_info[k].name;

                            // Once global_text holds anything (a description or earlier lines),
                            // each stat line is preceded by an extra line break.
                            if (global_text.Length > 1)
                                msg += "\n";

                            if (effect[i].stat[k] > 0)
                                msg += "Increase " + disp + " by " + v + ".\n";
                            else msg += "Lower " + stat_info[k].name + " by " + (-v) + ".\n";
                        }
                    }

                    // Resist text needs a non-zero element index. Element 0 never shows resist
                    // even when resist_dmg is set.
                    if (effect[i].elem != 0 && n == 1 && effect[i].resist_dmg != 0) {

                        val1 = effect[i].resist_dmg * mod;
                        v = (int)val1;
                        if (v < 1 && val1 > 0)
                            v = 1;
                        if (v > -1 && val1 < 0)
                            v = -1;

                        if (val1 > 0)
                            msg += "Increase " + elem[effect[i].elem].name + " resist by " + v + ".\n";
                        else msg += "Lower " + elem[effect[i].elem].name + " resist by " + (-v) + ".\n";
                    }

                    // The separator space is added on each pass that produced text, not only the
                    // first.
                    if (effect[i].description_str > 0 && msg.Length > 1)
                        global_text += " ";

                    // Pass 0 text is appended before pass 1 text, so instant effects always read
                    // ahead of per-turn effects and buffs.
                    if (msg.Length > 1 && n == 0)
                        global_text += msg;

                    if (msg.Length > 1 && n == 1)
                        global_text += msg;
                }
            }
        }

        /// <summary>
        /// Fills effect[i] in place. t is a tile, where 0 means pick the type's default tile. mod
        /// scales the damage base, and ae selects the area variant. The area variant multiplies
        /// cost by 2.25, usually multiplies the amount by 0.66, switches target to the group code,
        /// and shifts the default tile by halve. An unrecognised eff_type keeps only the common
        /// defaults set below.
        /// </summary>
        void gen_spell (int i, int lv, int t, int element, int eff_type, string name, string name_pre, string name_post, float mod, bool ae = false) {
            float val, dv, dur;
            int n = 0;
            int halve, halve2;
            float cost_mod_ae = 2.25f, dmg_mod_ae = 0.66f;
            // p is the base mana cost for this level. Most branches derive cost from it rather
            // than from damage.
            float p = gval_base(lv, gs_med) * vit_mod(lv) / (gs_survive * 1);

            // The requested element may be replaced depending on the effect type. Every later
            // element lookup uses the returned value.
            element = use_elem(eff_type, element);

            // The three names are stored as string-pack indices, not as text.
            effect[i].name_str = add_strpack(name);
            effect[i].name_pre_str = add_strpack(name_pre);
            effect[i].name_post_str = add_strpack(name_post);

            // These defaults apply to every type. Fields not assigned here, such as hp, mp, stat,
            // powered and learned, keep whatever effect[i] already held unless a branch writes
            // them.
            effect[i].tile = t;
            effect[i].elem = element;
            effect[i].particle = elem[element].particle;
            effect[i].level = lv;
            effect[i].creation = 4;
            effect[i].bad = false;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].cost = 1;
            effect[i].animation = 1;
            effect[i].animation_val = 1;
            effect[i].spread = 0;
            effect[i].cost = (int)p;
            effect[i].base_eff = eff_type;

            // halve is the tile offset for the area variant: 1 in most branches and 2 for drain.
            halve = 0;

            float mobile_dmg;

            // The damage base is the level damage plus half its extra percentage, divided by a
            // level power, times mod. For example, dmg 100, extra 0.2, denominator 10 and mod 1
            // give (100 + 10) / 10 = 11. With the same numbers, defensive is 100 × 0.2 / 10 = 2.
            mobile_dmg = (get_dmg_lv(lv) + get_dmg_lv(lv) * (gval_extra_pct(lv) / 2)) / (float)Math.Pow(gval_base(lv, gs_high), gval_spell_pow) * mod;
            float defensive = (get_dmg_lv(lv) * gval_extra_pct(lv)) / (float)Math.Pow(gval_base(lv, gs_high), gval_spell_pow) * mod;
            float spread;
            spread = get_dmg_lv(lv);

            // Revive sets hp and mp to the full damage base as instant restoration. Cost is p, or
            // p × 2.25 for the area variant.
            if (eff_type == 8) {
                effect[i].rez = 1;
                val = mobile_dmg;
                dv = p;
                effect[i].target = 1;
                effect[i].when = 0;
                effect[i].powered[5] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                effect[i].hp[0] = val;
                effect[i].mp[0] = val;
                effect[i].cost = (int)dv;
                if (t == 0)
                    effect[i].tile = EFF_TILES + 16 + halve;
            } else if (eff_type == 0) { // ATTACK!!
                effect[i].animation = 4;
                if (ae)
                    effect[i].animation = 3;
                effect[i].learned = true;
                val = mobile_dmg;
                dv = p;
                effect[i].target = 3;
                effect[i].bad = true;
                effect[i].when = 2;
                effect[i].powered[6] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 4;
                    halve = 1;
                }
                effect[i].hp[0] = -val;
                effect[i].cost = (int)dv;
                effect[i].spread = 0.25f;
                if (t == 0)
                    effect[i].tile = elem[element].effect_tile + 2 + halve;
            } else if (eff_type == 5 || eff_type == 6) { // DRAIN!!
                effect[i].animation = 1;
                effect[i].learned = true;
                val = mobile_dmg * 0.66f;
                dv = p;
                effect[i].target = 3;
                effect[i].bad = true;
                effect[i].when = 2;
                effect[i].powered[6] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 4;
                    halve = 2;
                }
                effect[i].drain = true;
                if (eff_type == 6)
                    effect[i].mp[0] = -val;
                else
                    effect[i].hp[0] = -val;

                effect[i].cost = (int)dv;
                effect[i].spread = 0.15f;
                if (t == 0)
                    effect[i].tile = EFF_TILES + 32 + halve;
            } else if (eff_type == 2) { // DUR ATTACK!!
                effect[i].learned = true;
                dur = 3;
                val = (mobile_dmg * 2f) / dur;
                dv = p;
                effect[i].target = 3;

                effect[i].bad = true;
                effect[i].when = 2;
                effect[i].powered[6] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 4;
                    halve = 1;
                }

                effect[i].hp[1] = -val;
                effect[i].hp[0] = -val;
                effect[i].cost = (int)dv;
                effect[i].dur = dur;
                effect[i].spread = 0.15f;
                if (t == 0)
                    effect[i].tile = elem[element].effect_tile + 6 + halve;
            } else if (eff_type == 13) { // heal
                effect[i].learned = true;
                dv = p * 0.75f;
                val = (mobile_dmg * 1.5f) * 0.75f;
                effect[i].target = 1;
                effect[i].when = 0;
                effect[i].powered[5] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                halve2 = lv / 5;
                if (halve2 < 1)
                    halve2 = 1;
                effect[i].cure[0] = halve2;
                effect[i].hp[0] = val;
                effect[i].cost = (int)dv;
                effect[i].tile = EFF_TILES + 36 + halve;
            }

            else if (eff_type == 11 || eff_type == 9) { // dur heal

                effect[i].learned = true;
                dur = 8;
                val = (mobile_dmg * 1.5f * 2) / dur;
                if (eff_type == 9)
                    val *= 0.66f;
                dv = p;
                effect[i].target = 1;
                effect[i].when = 0;
                if (eff_type == 11)
                    effect[i].powered[5] = 1;
                else
                    effect[i].powered[6] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                if (eff_type == 11)
                    effect[i].hp[1] = val;
                else
                    effect[i].mp[1] = val;

                effect[i].cost = (int)dv;
                effect[i].dur = dur;
                if (eff_type == 11 && t == 0)
                    effect[i].tile = EFF_TILES + 26;
                else if (eff_type == 9 && t == 0)
                    effect[i].tile = EFF_TILES + 27;
                else if (t == 0)
                    effect[i].tile = EFF_TILES + 28;
            }

            else if (eff_type == 7 || eff_type == 10 || eff_type == 12) { //instant heal hp, mp

                if (eff_type == 7)
                    effect[i].learned = true;
                val = mobile_dmg * 1.5f;
                dv = p;
                effect[i].target = 1;
                effect[i].when = 0;
                effect[i].powered[5] = 1;
                if (ae) {
                    dv *= cost_mod_ae;
                    val *= dmg_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                if (eff_type == 7 || eff_type == 12)
                    effect[i].hp[0] = val;
                if (eff_type == 10 || eff_type == 12)
                    effect[i].mp[0] = val;
                effect[i].cost = (int)dv;

                if (eff_type == 7 && t == 0)
                    effect[i].tile = EFF_TILES + 22 + halve;
                else if (eff_type == 12 && t == 0)
                    effect[i].tile = EFF_TILES + 28;
                else if (t == 0)
                    effect[i].tile = EFF_TILES + 24 + halve;
            }

            else if (eff_type == 1) { // res up, ward
                effect[i].learned = true;
                dur = 12;
                if (admin > 0)
                    dur = 2;
                dv = gval_extra_pct(lv) / 2;
                dv *= mobile_dmg;
                val = p * 0.75f;
                effect[i].spread = 0;
                effect[i].target = 1;
                effect[i].when = 0;
                effect[i].powered[5] = 1;
                if (ae) {
                    val *= cost_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                effect[i].resist_dmg = gval_extra_pct(lv) * mobile_dmg;
                effect[i].stat[1] = defensive;
                effect[i].ds_dmg = dv;
                effect[i].cost = (int)val;
                effect[i].dur = dur;
                if (t == 0)
                    effect[i].tile = elem[element].effect_tile + 4 + halve;
            } else if (eff_type == 3) { // def up

                effect[i].learned = true;
                dur = 12;
                dv = gval_base(lv, gs_low) * 0.1f;
                if (dv < lv)
                    dv = lv;
                val = p * 0.75f;
                effect[i].spread = 0;
                effect[i].target = 1;
                effect[i].when = 0;
                effect[i].powered[5] = 1;
                if (ae) {
                    val *= cost_mod_ae;
                    effect[i].target = 2;
                    halve = 1;
                }
                effect[i].atk_dmg = gval_extra_pct(lv) / 2 * mobile_dmg;
                float o = 0;
                // The buff total of mobile_dmg * 0.2 is split evenly across the
                // stats that the element boosts. If the element boosts no stats, o stays 0 but the
                // division is never reached.
                for (n = 0; n < 12; n++) {
                    if (elem[element].stat[n] > 0) {
                        o++;
                    }
                }
                for (n = 0; n < 12; n++) {
                    if (elem[element].stat[n] > 0) {
                        effect[i].stat[n] = (mobile_dmg * 0.2f) / (float)o;
                    }
                }
                effect[i].cost = (int)val;
                effect[i].dur = dur;
                if (t == 0)
                    effect[i].tile = elem[element].effect_tile + 8 + halve;
            } else if (eff_type == 4) { // def down
                effect[i].learned = true;
                dur = 4;
                dv = gval_base(lv, gs_low) * 0.1f;
                if (dv < lv)
                    dv = lv;
                val = p * 0.75f;
                effect[i].spread = 0;
                effect[i].hp[1] = effect[i].hp[0] = 0;
                effect[i].target = 3;
                effect[i].when = 2;
                effect[i].bad = true;
                effect[i].powered[6] = 1;
                if (ae) {
                    val *= cost_mod_ae;
                    effect[i].target = 4;
                    halve = 1;
                }
                float o = 0;
                for (n = 0; n < 12; n++) {
                    if (elem[element].stat[n] > 0) {
                        o++;
                    }
                }
                for (n = 0; n < 12; n++) {
                    if (elem[element].stat[n] > 0) {
                        effect[i].stat[n] = -(mobile_dmg * 0.2f) / (float)o;
                    }
                }
                effect[i].resist_dmg = -(gval_extra_pct(lv) * 2) * mobile_dmg;
                effect[i].cost = (int)val;
                effect[i].dur = dur;
                if (t == 0)
                    effect[i].tile = elem[element].effect_tile + 10 + halve;
            } else if (eff_type == 14 || eff_type == 15 || eff_type == 16) { // sleep or confuse

                effect[i].learned = true;
                effect[i].dur = 4.0f;
                val = p * 1.15f;
                dv = lv + 2;
                if (eff_type == 16) {
                    dv = 50;
                    effect[i].dur = 2;
                    effect[i].learned = false;
                }
                if (lv >= 8)
                    dv += 1;

                effect[i].target = 3;
                effect[i].bad = true;
                effect[i].when = 2;
                if (eff_type == 14)
                    effect[i].powered[5] = 1;
                else if (eff_type == 16)
                    effect[i].powered[5] = 1;
                else
                    effect[i].powered[6] = 1;
                if (ae) {
                    dv -= 1;
                    val *= cost_mod_ae;
                    effect[i].target = 4;
                    halve = 1;
                }

                if (eff_type == 14)
                    effect[i].sleep = dv;
                else if (eff_type == 16)
                    effect[i].paralyze = dv;
                else
                    effect[i].confuse = dv;

                effect[i].cost = (int)val;
                if (eff_type == 14)
                    effect[i].tile = EFF_TILES + 49 + halve;
                else if (eff_type == 16)
                    effect[i].tile = EFF_TILES + 55 + halve;
                else
                    effect[i].tile = EFF_TILES + 53 + halve;
            } else if (eff_type == -1) {
                effect[i].creation = 0;
            }

            // Cost is floored at 1 so that a low level or a small p never yields a free spell.
            if (effect[i].cost < 1)
                effect[i].cost = 1;
        }

        /// <summary>
        /// Draws up to 10,000 random combinations: i from 1 to 9, eff_type from 0 to 16 and type 0
        /// or 1. It returns the first positive index whose effect is learned, and falls back to
        /// effect 10 if none is found.
        /// </summary>
        int choose_spell (int lv, float rarity) {
            int i, t;
            int qq = 0;
            int eff_type;
            int type;

            do {
                i = (random.Next() % 9) + 1;
                eff_type = random.Next() % 17;
                type = random.Next() % 2;
                // When rarity is 1, 75% of draws are forced to type 1 and the rest keep their coin
                // flip. Type 1 therefore comes up 0.75 + 0.25 × 0.5 = 87.5% of the time.
                if (rarity == 1 && random.Next() % 100 + 1 <= 75) {
                    type = 1;
                }
                t = spell(i, lv, eff_type, type);
                if (t > 0 && effect[t].learned) {
                    return t;
                }
                qq++;
            } while (qq < 10000);
            return 10;
        }

        /// <summary>
        /// Returns 0 when no mob group covers (x, y) and val is not positive, and no fight should
        /// start. Otherwise it fills fight and returns the governing level.
        /// </summary>
        int gen_fight (int x, int y, int z, float val = 0) {
            int n, p, i, j, l, k, m;
            float incr;
            string bg = "";
            k = 0;
            i = 0;

            fight.mobs = 0;
            fight.npc_use = -1;

            fight.mobs = 1;
            fight.test = 0;

            j = -1;
            // All 250 groups are scanned, so when several rectangles cover the position, the
            // highest index wins.
            for (n = 0; n < 250; n++) {
                if (mob_group[n].level > 0 && mob_group[n].zone == z && x >= mob_group[n].x1 && x <= mob_group[n].x2 &&
                    y >= mob_group[n].y1 && y <= mob_group[n].y2)
                    j = n;
            }

            if (j >= 0) {
                incr = gval_extra_pct(mob_group[j].level);
                // fight.mobs is first used as a rating budget. Groups 0 and 2 override it with 1
                // and with 1 to 4 respectively.
                fight.mobs = get_spread_result(gs_mobs_per_fight, 0.5f);
                if (j == 0)
                    fight.mobs = 1;
                if (j == 2)
                    fight.mobs = (random.Next() % 4) + 1;

                p = 0;
                n = p;
                l = p;
                float n2 = p;
                do {
                    // Each roll picks the first listed mob whose chance threshold is at or below
                    // the roll. Mob 20 is the default when none qualifies.
                    p = (random.Next() % 100) + 1;
                    fight.list[n] = 0;
                    for (m = 0; m < 15; m++) {
                        if (mob_group[j].list[m] >= 0 && mob_group[j].chance[m] <= p) {
                            fight.list[n] = mob_group[j].list[m];
                            break;
                        }
                    }
                    if (fight.list[n] == 0)
                        fight.list[n] = 20;
                    // A mob is only kept if its rating still fits in the budget. A rejected roll
                    // is simply retried, so the loop is bounded by 1000 attempts.
                    if ((n2 + mob[fight.list[n]].rating) <= fight.mobs) {
                        n2 += mob[fight.list[n]].rating;
                        i = n;
                        n++;
                    }

                    l++;
                } while (l < 1000 && n2 < fight.mobs);

                // fight.mobs becomes the count of accepted mobs. For example, budget 3 with
                // ratings 1 and then 2 accepts both and gives 2. If nothing fit, the count stays 1
                // and list[0] holds the last rejected roll.
                fight.mobs = i + 1;
            }
            else if (val > 0) {
                
                // Without a group, a positive val forces a single fight. Mob 118 is used under
                // admin or game_type 1. Otherwise it is the last active mob at the lead
                // character's level that is not class 8, class 1 or boss tier 2, defaulting to mob
                // 20.
                fight.mobs = 1;
                for (n = 0; n < fight.mobs; n++) {
                    fight.list[n] = 20;
                    if (admin > 0 || game_type == 1) {
                        fight.list[n] = 118;
                    }
                    else
                    for (m = 0; m < 200; m++) {
                        if (mob[m].active == 1 && mob[m].cls != 8 && mob[m].cls != 1 && mob[m].battle.boss != 2 &&
                             mob[m].level == pc[0].level) {
                            fight.list[n] = m;
                        }
                    }
                }
            }
            else
                return 0;

            // The fight is named after the first mob unless a boss mob below replaces it.
            fight.name = mob[fight.list[0]].name;

            // The zone background wins when set. Otherwise terrain layer 1 overrides layer 0, and
            // "scene_grass" is the final fallback.
            bg = zone[party.zone].fight_bg;
            if (bg.Length < 2) {
                if (grid[x, y].base_tile[0] > 0)
                    bg = base_tile[grid[x, y].base_tile[0]].fight_tile;
                if (grid[x, y].base_tile[1] > 0)
                    bg = base_tile[grid[x, y].base_tile[1]].fight_tile;
            }
            if (bg.Length < 2)
                bg = "scene_grass";

            fight.bg = bg;
            fight.boss = 0;
            // k collects the highest mob level, and fight.boss keeps the highest boss tier among
            // active mobs.
            for (n = 0; n < fight.mobs; n++) {
                if (fight.list[n] >= 0) {
                    if (mob[fight.list[n]].level > k)
                        k = mob[fight.list[n]].level;
                    if (mob[fight.list[n]].active == 1 && mob[fight.list[n]].battle.boss > 0 && fight.boss < mob[fight.list[n]].battle.boss) {
                        fight.boss = mob[fight.list[n]].battle.boss;
                        fight.name = mob[fight.list[n]].name;
                    }
                }
            }

            // Boss tier 2 or higher makes the returned level the level cap, whatever the mobs' own
            // levels.
            if (fight.boss >= 2) {
                k = level_cap;
            }

            // Ambushes are rolled only in non-boss fights. A roll of 1 to 3 always sets type 1.
            // Rolls up to chance set type 2, where chance is 6 plus 3 for each of the four party
            // slots with class 6 and stat 8 above 0. Two such members give chance 12, so rolls 4
            // to 12 (9%) give type 2.
            fight.can_run = true;
            fight.ambush = 0;
            if (fight.boss < 1) {
                fight.ambush = 0;
                int chance = 6;
                for (n = 0; n < 4; n++) {
                    if (pc[n].stat[8] > 0 && pc[n].cls == 6)
                        chance += 3;
                }
                int ambush_roll;
                ambush_roll = (random.Next() % 100) + 1;
                if (ambush_roll <= 3) {
                    fight.ambush = 1;
                }
                else if (ambush_roll <= chance) {
                    fight.ambush = 2;
                }
            }
            // The returned value is the highest mob level, or the level cap for boss tier 2 or
            // higher.
            return k;
        }
    }
}
