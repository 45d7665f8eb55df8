/*
 * Sets up and resolves turn-based battles between a four-member party and up to twenty enemies,
 * all held in one shared pc array. start_fight seeds the enemies into pc slots 7 to 26, lays them
 * out in centred rows inside fight_colum_3, parks the party in fight_colum_1 and fight_colum_2,
 * and picks the scene texture. attack_damage, check_ds and resist_damage are the number side of a
 * hit: raw damage from weapon material or level, a capped percentage roll, then reductions by
 * class, element, gear and buffs. auto_ai fills in a party member's battle.action, action_val,
 * action_target and action_name, reading the actions already queued by lower-indexed members.
 */
namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        void start_fight()
        {
            int hh;
            int ii;
            int jj;
            int kk;
            int rest;
            int zz;
            int xx;
            float dif;
            float mm;
            int ll;
            float cur_y;
            float cur_x;
            float my_size;
            float column_width;
            float accum_y;
            float ww;
            float ss;
            float what_tall;
            float max_length;
            float zzz;
            float end_pos;
            float pos;
            float yyy;
            // Holds one horizontal centring offset per enemy row, filled during the packing pass
            // and read when enemies are shifted into fight_colum_3.
            float[] total_length = new float[20];
            createFightBG = true;
            if (party.history.battles == 0)
            {
                kochava_event("New Game First Battle", "");
            }
            kochava_event("Battle Start", "");
            // Any active buff with effect 2893 on a party member is ended before the fight begins;
            // the other nine buff slots are left running.
            for (ii = 0; ii < 4; ii++)
            {
                for (jj = 0; jj < 10; jj++)
                {
                    if (pc[ii].buff[jj].dur > 0)
                    {
                        if (pc[ii].buff[jj].effect == 2893)
                        {
                            pc[ii].buff[jj].dur = 0;
                        }
                    }
                }
            }
            // With chat open, window 12 is closed and the chat box is reset to its collapsed
            // rectangle before the battle scene draws.
            if (show_chat == 1)
            {
                chat_expand = 0;
                zz = find_window(12);
                if (zz >= 0)
                {
                    begin_closing_window(zz);
                }
                chat_box = new Microsoft.Xna.Framework.Rectangle(chat_x, chat_y, chat_w, chat_h);
                render_chat();
            }
            fight.zoom = 2.0F;
            rest = -1;
            // Outside zone 4 and in non-boss fights, a roll of 1 to 100 at or under 2 (a 2%
            // chance) turns the fight into a single empowered enemy; rest marks this for the enemy
            // loop.
            if (party.zone != 4 && (random.Next() % 100 + 1 <= 2 && fight.boss == 0))
            {
                rest = 1;
                fight.mobs = 1;
            }
            // Returns before any slot, layout or mode state is touched, so a zero-enemy fight
            // leaves the previous screen as it was.
            if (fight.mobs < 1)
            {
                return;
            }
            bool can_start = true;
            // Clears every enemy slot first so that only the fight.mobs slots filled below count
            // as active.
            for (ii = (4 + 3); ii <= (26); ii++)
            {
                pc[ii].active = 0;
            }
            for (ii = 0; ii <= (3); ii++)
            {
                if (party.history.battles == 0)
                {
                    pc[ii].battle.action = pc[ii].battle.action_target = pc[ii].battle.action_target = 0;
                }
                pc[ii].battle.action_ready = 0;
                if (ii > 0)
                {
                    pc[ii].face = 2;
                }
                // A party member with stat[8] under 1 enters with status -1; everyone else starts
                // at 0.
                if (pc[ii].stat[8] < 1)
                {
                    pc[ii].battle.status = -1;
                }
                else
                {
                    pc[ii].battle.status = 0;
                }
                kk = cls[pc[ii].cls].tile;
                // Each member gets a quarter of column 1's height and is centred in it; the tile
                // height is doubled because sprites are drawn at 2x. Example: Height 400 gives
                // slot 100, so member 2 with a 20 px tall tile sits at Y + 200 + 50 - 20 = Y +
                // 230.
                int slot_height = (fight_colum_1.Height / 4);
                pos = fight_colum_1.Y + ((slot_height * ii) + ((slot_height / 2)) - ((tile[kk].rect.Height * 2) / 2));
                pc[ii].battle.anchor.Y = pc[ii].battle.target.Y = pos;
                pc[ii].battle.anchor.X = pc[ii].battle.target.X = fight_colum_2.X + 24;
                // Members start off-screen left at mid-height with busy set, so they travel in to
                // their anchor rather than appearing there.
                pc[ii].battle.current.X = -300;
                pc[ii].battle.current.Y = GAME_H / 2;
                pc[ii].battle.busy = true;
                pc[ii].battle.rise = 0;
                pc[ii].tile = kk;
            }
            cur_x = (GAME_W / 2) + (48 * camera.zoom);
            accum_y = 0;
            Microsoft.Xna.Framework.Rectangle r;
            for (jj = 0; jj < fight.mobs; jj++)
            {
                // Enemy jj takes pc slot 7 + jj; fight.list maps it to a mob template.
                ll = fight.list[jj];
                ii = 4 + 3 + jj;
                hh = mob[ll].level;
                // Mob 118 is levelled to the party leader and mob 150 to level_cap; every other
                // mob uses its template level.
                if (ll == 118)
                {
                    hh = pc[0].level;
                }
                if (ll == 150)
                {
                    hh = level_cap;
                }
                // The fields written after reset_pc override whatever it set for the slot.
                reset_pc(ii, hh, mob[ll].cls, ll);
                pc[ii].battle.action_ready = 0;
                pc[ii].active = 1;
                pc[ii].battle.status = 0;
                pc[ii].battle.boss = mob[ll].battle.boss;
                pc[ii].battle.busy = true;
                pc[ii].battle.rise = mob[ll].battle.rise;
                // The rare empowered enemy gets a random element (admin forces element 7), a
                // multiplied stat_base[4], and boss status.
                if (rest == 1)
                {
                    kk = any_elem();
                    if (admin > 0)
                    {
                        kk = 7;
                    }
                    pc[ii].stat_base[4] *= 5 + (5 * gval_extra_pct(pc[ii].level));
                    // A mob that already has an element keeps it and gains the new one as extra
                    // damage with an "of" suffix; an elementless mob takes the new element as its
                    // own, gets a prefix, and has mod_dmg doubled.
                    if (pc[ii].elem > 0)
                    {
                        pc[ii].name = pc[ii].name + " of " + elem[kk].name;
                        pc[ii].extra_dmg = 1;
                        pc[ii].extra_elem = kk;
                    }
                    else
                    {
                        pc[ii].name = elem[kk].pre_name + " " + pc[ii].name;
                        pc[ii].elem = kk;
                        pc[ii].mod_dmg *= 2;
                    }
                    pc[ii].battle.boss = 1;
                }
                // Spawns a temporary display sprite at screen centre for each enemy, thrown
                // outward under gravity with spin and fading, expiring after 1.5 s; it is separate
                // from the enemy's own battle position.
                kk = mob[ll].tile;
                r = new Microsoft.Xna.Framework.Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), tile[kk].rect.Width, tile[kk].rect.Height);
                hh = add_disp(ref r, kk, "", 3, camera.zoom, camera.zoom);
                disp[hh].loc.floor = r.Y;
                disp[hh].loc.speed_pps = 400 * camera.zoom;
                // Alternates left and right with a growing spread: jj 0, 1, 2, 3 give angles -4,
                // 9, -12, 17.
                disp[hh].loc.move_angle = -(4 * (jj + 1)) + (jj % 2) * (((4 * (jj + 1)) * 2) + 1);
                disp[hh].loc.acc.y = 700 * camera.zoom;
                disp[hh].loc.showing_rot = true;
                disp[hh].loc.show_rot = -15 + random.Next() % 31;
                disp[hh].loc.spin_ps = -30 + ((61 * random.Next() % 2));
                disp[hh].loc.fade_in = true;
                disp[hh].loc.fade_in_dur = 0.15F;
                disp[hh].loc.fade = true;
                disp[hh].loc.fade_dur = 0.5F;
                disp[hh].loc.alpha_mod = 0;
                // hold staggers the sprites by 0.5/mobs each, wrapping to 0 once past 1, so they
                // do not all launch together.
                disp[hh].loc.hold = accum_y;
                disp[hh].loc.expires = 1.5F;
                cur_x += tile[kk].rect.Width * camera.zoom;
                accum_y += 0.5F / fight.mobs;
                if (accum_y > 1)
                {
                    accum_y = 0;
                }
            }
            what_tall = 8;
            my_size = fight_colum_3.Width;
            zzz = fight.zoom;
            end_pos = 0;
            max_length = 0;
            pos = 0;
            ii = (4 + 3);
            yyy = 0;
            // Row packing: each pass of this loop builds one row of enemies in a width of
            // fight_colum_3.Width at zoom 2, with at most 20 rows.
            for (; yyy < 20; yyy++)
            {
                mm = 0;
                ww = 0;
                cur_x = 0;
                // column_width is borrowed to remember the row's first enemy index, so the second
                // pass can restart from the same slot.
                column_width = ii;
                ss = 0;
                // Pass zz 0 decides how many enemies fit and measures the row; pass zz 1 places
                // those same ss enemies.
                for (zz = 0; zz < 2; zz++)
                {
                    ii = (int)column_width;
                    for (xx = 0; xx < 20; xx++)
                    {
                        if (zz == 0)
                        {
                            dif = 0;
                            if (ii < (4 + 3 + fight.mobs))
                            {
                                if (xx > 0)
                                {
                                    // Enemies after the first in a row add a 16 px gap. Example:
                                    // width 300 and 40 px tiles at zoom 2 take 80, then 96, then
                                    // 96 (272 total); a fourth would reach 368, so the row holds
                                    // three and its offset is (300 - 272) / 2 = 14.
                                    dif = (tile[pc[ii].tile].rect.Width * zzz) + 16;
                                }
                                else
                                {
                                    dif = tile[pc[ii].tile].rect.Width * zzz;
                                }
                            }
                            if (ww + dif <= my_size && ii < (4 + 3 + fight.mobs))
                            {
                                ww += dif;
                                total_length[(int)yyy] = (my_size - ww) / 2;
                                // mm tracks the tallest enemy in the row, counting its rise, so
                                // shorter enemies can be bottom-aligned to it.
                                if (((float)(tile[pc[ii].tile].rect.Height + pc[ii].battle.rise) * zzz) > mm)
                                {
                                    mm = (float)(tile[pc[ii].tile].rect.Height + pc[ii].battle.rise) * zzz;
                                }
                                pc[ii].battle.row = (int)yyy;
                                ii++;
                                ss++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            if (xx >= ss)
                            {
                                break;
                            }
                            // Enemies start beyond the right screen edge at a random X within 1800
                            // px and a random Y from 134 to 634, then move in to their anchors.
                            pc[ii].battle.current.X = GAME_W + 1 + (random.Next() % 1800);
                            pc[ii].battle.current.Y = 134 + (random.Next() % 501);
                            if (xx > 0)
                            {
                                cur_x += 16;
                            }
                            pc[ii].battle.anchor.X = pc[ii].battle.target.X = cur_x;
                            cur_x += tile[pc[ii].tile].rect.Width * zzz;
                            // Y is relative to the block top: the row's top plus the gap that
                            // lines this enemy's bottom up with the tallest one.
                            pc[ii].battle.anchor.Y = pc[ii].battle.target.Y = pos + (float)(mm - ((tile[pc[ii].tile].rect.Height + pc[ii].battle.rise) * zzz));
                            ii++;
                        }
                    }
                    if (zz == 0)
                    {
                        // end_pos adds each row height plus what_tall for every row after the
                        // first; it is the height used below to centre the block vertically in
                        // column 3.
                        end_pos += mm;
                        if (yyy > 0)
                        {
                            end_pos += what_tall;
                        }
                    }
                    if (ww > max_length)
                    {
                        max_length = ww;
                    }
                }
                // The next row starts below this one by the row height plus 23 px.
                pos += mm + (what_tall + 15);
                if (ii >= (4 + 3 + fight.mobs))
                {
                    break;
                }
            }
            cur_x = fight_colum_3.X;
            cur_y = fight_colum_3.Y + ((fight_colum_3.Height / 2) - (end_pos / 2));
            // Turns the row-relative positions into screen positions by adding column 3's origin,
            // the row's centring offset, and the vertical centring offset.
            for (ii = (4 + 3); ii <= (4 + 3 + fight.mobs - 1); ii++)
            {
                pc[ii].battle.anchor.X = pc[ii].battle.target.X = pc[ii].battle.anchor.X + (cur_x + total_length[pc[ii].battle.row]);
                pc[ii].battle.anchor.Y = pc[ii].battle.target.Y = pc[ii].battle.anchor.Y + cur_y;
            }
            // Clears every floating combat text slot so text from a previous battle is not carried
            // over.
            for (ii = 0; ii < MAX_FIGHT_TEXT; ii++)
            {
                fight_text[ii].active = false;
                fight_text[ii].text = "";
            }
            if (can_start)
            {
                // A bg name shorter than two characters falls back to grass; any unmatched name
                // also uses the grass texture.
                if (fight.bg.Length < 2)
                {
                    fight.bg = "scene_grass";
                }
                if (fight.bg == "scene_uw")
                {
                    fight_texture = TEXTURE_SCENE_UW;
                }
                else if (fight.bg == "scene_desert")
                {
                    fight_texture = TEXTURE_SCENE_DESERT;
                }
                else if (fight.bg == "scene_snow")
                {
                    fight_texture = TEXTURE_SCENE_SNOW;
                }
                else if (fight.bg == "scene_trees")
                {
                    fight_texture = TEXTURE_SCENE_TREES;
                }
                else if (fight.bg == "scene_hall")
                {
                    fight_texture = TEXTURE_SCENE_HALL;
                }
                else if (fight.bg == "scene_cave")
                {
                    fight_texture = TEXTURE_SCENE_CAVE;
                }
                else
                {
                    fight_texture = TEXTURE_SCENE_GRASS;
                }
                // Tile 950 is given the chosen scene texture.
                tile[950].texture = fight_texture;
                outfit_enemies();
                que_sound(9);
                update_stats();
                fight_transitioning = 0;
                mode.hold = 2;
                mode.hold_id = 5;
                mode.fade_out = false;
                // Enemy slots 7 to 26, inactive ones included, have stat[8] set to stat_max[8]
                // after outfit_enemies and update_stats have run.
                for (ii = 0; ii <= (26); ii++)
                {
                    if (ii >= (4 + 3))
                    {
                        pc[ii].stat[8] = pc[ii].stat_max[8];
                    }
                }
            }
        }
        /// <summary>
        /// Returns the damage of one basic attack from slot, before resistances. Enemies (index 7
        /// and up) scale mat_mod of their level by mod_dmg. Party members use the equipped
        /// material's mod, or 1 when the slot is empty, further scaled by DW_1 or DW_2 when
        /// dw_check passes.
        /// </summary>
        int attack_damage(int who, int slot)
        {
            int rtn;
            float dmg;
            float mul;
            float mod;
            float pp;
            pp = 0;
            if (who >= (4 + 3))
            {
                pp = 1;
                dmg = mat_mod(pc[who].level) * pc[who].mod_dmg;
            }
            else
            {
                if (pc[who].equip[slot].num == 0)
                {
                    pp = 1;
                    dmg = 1;
                }
                else
                {
                    pp = 1;
                    dmg = material[pc[who].equip[slot].material].mod;
                }
                if (dw_check(who))
                {
                    if (slot == 0)
                    {
                        dmg *= DW_1;
                    }
                    else
                    {
                        dmg *= DW_2;
                    }
                }
            }
            // The base value is truncated to a whole number before stat[2] scales it. Example: a
            // material mod of 2.7 becomes 2 here.
            mul = (int)((pp * dmg));
            mod = 1 + (pc[who].stat[2] / gs_double);
            mul *= mod;
            // Under 1, the attack can miss entirely: a roll from 0 to 99 above mul*100 returns 0.
            // Example: mul 0.4 gives 40, so rolls 41 to 99 (59 of 100) deal nothing, and the rest
            // are raised to 1.
            if (mul < 1)
            {
                if ((random.Next() % 100) > (int)((mul * 100)))
                {
                    return 0;
                }
                else
                {
                    mul = 1;
                }
            }
            // Small values get a coarse swing instead of the spread: a roll of 1 to 25 subtracts
            // 1, 75 to 100 adds 1. Example: mul 3.0 yields 2, 3 or 4.
            if (mul < 4)
            {
                int rand;
                rand = random.Next() % 100 + 1;
                if (rand <= 25)
                {
                    mul -= 1;
                }
                if (rand >= 75)
                {
                    mul += 1;
                }
                rtn = (int)mul;
            }
            else
            {
                rtn = get_spread_result(mul, 0);
            }
            // Any hit that got past the miss roll deals at least 1, so 0 comes only from that
            // roll.
            if (rtn < 1)
            {
                rtn = 1;
            }
            return rtn;
        }
        /// <summary>
        /// Rolls a percentage check for ds_type 5, 3 or 1; any other type is false. Starting from
        /// gs_chance_ds, types 5 and 3 grow the chance with the defender's lead in stat[3] or
        /// stat[2], while type 1 grows it with the attacker's lead in their sum. The result is
        /// truncated to a whole percent and capped at 20. Example: a chance of 0.1 gives 10, so a
        /// roll of 1 to 100 succeeds on 1 to 10; a negative chance never succeeds.
        /// </summary>
        bool check_ds(int ds_type, int attacker, int defender)
        {
            int rtn;
            float att;
            float def;
            float chance = gs_chance_ds;
            if (ds_type == 5)
            {
                att = pc[attacker].stat[3];
                def = pc[defender].stat[3];
                chance += chance * ((def - att) / gs_double);
            }
            else if (ds_type == 3)
            {
                att = pc[attacker].stat[2];
                def = pc[defender].stat[2];
                chance += chance * ((def - att) / gs_double);
            }
            else if (ds_type == 1)
            {
                att = pc[attacker].stat[2] + pc[attacker].stat[3];
                def = pc[defender].stat[2] + pc[defender].stat[3];
                chance += chance * ((att - def) / gs_double);
            }
            else
            {
                return false;
            }
            rtn = (int)(chance * 100);
            if (rtn > 20)
            {
                rtn = 20;
            }
            if ((random.Next() % 100 + 1) <= rtn)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reduces incoming elemental damage for pc[who] and returns it rounded to the nearest
        /// whole number, or 0. Non-positive damage returns 0, and element 0 returns the damage
        /// truncated with no reductions. Otherwise steps apply in order: a class multiplier, a
        /// same-element reduction, an opposite-element boost, equipment element power, equipped
        /// resist effects, then buff resist effects. spell_fraction scales the flat steps and the
        /// opposite-element boost.
        /// </summary>
        int resist_damage(float dmg, int element, int who, float spell_fraction)
        {
            int rtn;
            float zz = 0;
            int gg;
            int ii;
            if (dmg <= 0)
            {
                return 0;
            }
            if (element == 0)
            {
                return (int)dmg;
            }
            // Classes 8, 7, 9, 2 and 3 take a fixed multiplier; since a unit has one cls, at most
            // one applies.
            if (pc[who].cls == 8)
            {
                dmg *= 0.5F;
            }
            if (pc[who].cls == 7)
            {
                dmg *= 0.55F;
            }
            if (pc[who].cls == 9)
            {
                dmg *= 0.65f;
            }
            if (pc[who].cls == 2)
            {
                dmg *= 0.85F;
            }
            if (pc[who].cls == 3)
            {
                dmg *= 0.9F;
            }
            // Matching the unit's own element subtracts half of get_dmg_lv for its level, and
            // anything left below 1 becomes 0 at once.
            if (pc[who].elem == element)
            {
                dmg -= get_dmg_lv(pc[who].level) / 2F * spell_fraction;
                if (dmg < 1)
                {
                    return 0;
                }
            }
            if (element == elem[pc[who].elem].opposite)
            {
                dmg *= 1.5F * spell_fraction;
            }
            // Each summed reduction is taken from the same damage value, not compounded. Example:
            // dmg 10 and two matching items with elem_power 0.4 give 2 + 2 = 4, leaving 6. Items
            // whose item_type has type 1 are skipped.
            for (ii = 0; ii <= (7); ii++)
            {
                if (pc[who].equip[ii].num > 0)
                {
                    if (pc[who].equip[ii].elem == element && item_type[pc[who].equip[ii].item_type].type != 1)
                    {
                        zz += dmg * ((pc[who].equip[ii].elem_power * 0.5F));
                    }
                }
            }
            dmg -= zz;
            // Only equipment with use_type 2 contributes flat resist from its effect, and only for
            // the incoming element.
            for (ii = 0; ii <= (7); ii++)
            {
                if (pc[who].equip[ii].num > 0)
                {
                    gg = pc[who].equip[ii].effect;
                    if (gg > 0)
                    {
                        if (pc[who].equip[ii].use_type == 2)
                        {
                            if (effect[gg].resist_dmg > 0 && effect[gg].elem == element)
                            {
                                dmg -= effect[gg].resist_dmg * spell_fraction;
                            }
                        }
                    }
                }
            }
            // Active buffs subtract their effect's resist scaled by the buff's mod, so stacked
            // buffs can drive damage negative.
            for (ii = 0; ii <= (9); ii++)
            {
                if (pc[who].buff[ii].dur > 0)
                {
                    gg = pc[who].buff[ii].effect;
                    if (effect[gg].resist_dmg > 0 && effect[gg].elem == element)
                    {
                        dmg -= effect[gg].resist_dmg * pc[who].buff[ii].mod * spell_fraction;
                    }
                }
            }
            // Adding 0.5 before truncation rounds to nearest; results under 1, negatives included,
            // become 0.
            rtn = (int)(dmg + 0.5F);
            if (rtn < 1)
            {
                rtn = 0;
            }
            return rtn;
        }
        /// <summary>
        /// Chooses an action for party member p. Classes 7, 9 and 3 first try healing, class 7 and
        /// 9 then defend below 75% of stat_max[8], and classes 8 and 9 try an enemy-targeted spell.
        /// Any member still undecided falls to the defend-or-attack rule at the end. Because p's
        /// own choice depends on choices already made by members 0 to p-1, the party is decided in
        /// index order.
        /// </summary>
        void auto_ai(int p)
        {
            int hh;
            int ii;
            int pc_target;
            int spell_a;
            int spell_b;
            int num_to_rez;
            int ii_to_rez;
            int mm;
            int nn;
            if (pc[p].cls == 7 || pc[p].cls == 9 || pc[p].cls == 3)
            {
                ii_to_rez = 0;
                mm = -1;
                ii = 0;
                num_to_rez = 0;
                for (; ii < 4; ii++)
                {
                    // A member is a healing candidate when alive and below 65% of stat_max[8],
                    // unless a lower-indexed living member has already queued action 3 at it with
                    // a spell whose hp[0] is positive.
                    if (pc[ii].stat[8] > 0 && ((pc[ii].stat[8] / pc[ii].stat_max[8]) < 0.65))
                    {
                        hh = 0;
                        for (pc_target = 0; pc_target < p; pc_target++)
                        {
                            if (pc[pc_target].battle.action == 3 && pc[pc_target].battle.action_ready == 1 && pc[pc_target].battle.action_target == ii && pc[pc_target].stat[8] > 0 && (effect[pc[pc_target].spell[pc[pc_target].battle.action_val]].hp[0] > 0))
                            {
                                hh = 1;
                            }
                        }
                        if (hh == 0)
                        {
                            num_to_rez += 1;
                            // ii_to_rez ends as the candidate with the lowest stat[8]; ties keep
                            // the earlier index.
                            if (pc[ii].stat[8] < mm || mm == -1)
                            {
                                mm = (int)pc[ii].stat[8];
                                ii_to_rez = ii;
                            }
                        }
                    }
                }
                if (num_to_rez > 0)
                {
                    spell_a = -1;
                    // Among p's eight spells, picks the affordable (cost within stat[9]) target-1,
                    // base_eff-7 spell with the largest hp[0]; spell_b keeps it when the loop for
                    // target-2 spells reuses spell_a.
                    for (ii = 0; ii < 8; ii++)
                    {
                        if (effect[pc[p].spell[ii]].target == 1 && effect[pc[p].spell[ii]].base_eff == 7 && effect[pc[p].spell[ii]].cost <= pc[p].stat[9])
                        {
                            if (spell_a == -1)
                            {
                                spell_a = ii;
                            }
                            else
                            {
                                if (effect[pc[p].spell[ii]].hp[0] > effect[pc[p].spell[spell_a]].hp[0])
                                {
                                    spell_a = ii;
                                }
                            }
                        }
                    }
                    spell_b = spell_a;
                    spell_a = -1;
                    for (ii = 0; ii < 8; ii++)
                    {
                        if (effect[pc[p].spell[ii]].target == 2 && effect[pc[p].spell[ii]].base_eff == 7 && effect[pc[p].spell[ii]].cost <= pc[p].stat[9])
                        {
                            if (spell_a == -1)
                            {
                                spell_a = ii;
                            }
                            else
                            {
                                if (effect[pc[p].spell[ii]].hp[0] > effect[pc[p].spell[spell_a]].hp[0])
                                {
                                    spell_a = ii;
                                }
                            }
                        }
                    }
                    nn = spell_a;
                    // With two or more candidates and an affordable target-2 spell, casts that at
                    // action_target 4; otherwise a single-target spell goes to the weakest
                    // candidate. If neither exists, p continues to the checks below.
                    if (num_to_rez > 1 && nn >= 0)
                    {
                        pc[p].battle.action = 3;
                        pc[p].battle.action_val = nn;
                        pc[p].battle.action_name = strpack[effect[pc[p].spell[nn]].name_str].text + "\n";
                        pc[p].battle.action_target = 4;
                        return;
                    }
                    else
                    {
                        if (spell_b >= 0)
                        {
                            pc[p].battle.action = 3;
                            pc[p].battle.action_val = spell_b;
                            pc[p].battle.action_name = strpack[effect[pc[p].spell[spell_b]].name_str].text + "\n";
                            pc[p].battle.action_target = ii_to_rez;
                            return;
                        }
                    }
                }
                // Class 3 healers skip this early defend and can still reach the final attack.
                if (pc[p].cls != 3 && (pc[p].stat[8] / pc[p].stat_max[8]) < 0.75f)
                {
                    pc[p].battle.action = 6;
                    return;
                }
            }
            if (pc[p].cls == 8 || pc[p].cls == 9)
            {
                spell_a = -1;
                // Picks the affordable target-3, base_eff-0 spell with the smallest hp[0]; a
                // second loop does the same for target-4 spells.
                for (ii = 0; ii < 8; ii++)
                {
                    if (effect[pc[p].spell[ii]].target == 3 && effect[pc[p].spell[ii]].base_eff == 0 && effect[pc[p].spell[ii]].cost <= pc[p].stat[9])
                    {
                        if (spell_a == -1)
                        {
                            spell_a = ii;
                        }
                        else
                        {
                            if (effect[pc[p].spell[ii]].hp[0] < effect[pc[p].spell[spell_a]].hp[0])
                            {
                                spell_a = ii;
                            }
                        }
                    }
                }
                spell_b = spell_a;
                spell_a = -1;
                for (ii = 0; ii < 8; ii++)
                {
                    if (effect[pc[p].spell[ii]].target == 4 && effect[pc[p].spell[ii]].base_eff == 0 && effect[pc[p].spell[ii]].cost <= pc[p].stat[9])
                    {
                        if (spell_a == -1)
                        {
                            spell_a = ii;
                        }
                        else
                        {
                            if (effect[pc[p].spell[ii]].hp[0] < effect[pc[p].spell[spell_a]].hp[0])
                            {
                                spell_a = ii;
                            }
                        }
                    }
                }
                nn = spell_a;
                // The spell is cast only when some active, living enemy in slots 7 to 26 is at or
                // above p's level; the first such enemy is passed to get_valid_target, otherwise p
                // falls through.
                if (spell_b >= 0)
                {
                    for (ii = (4 + 3); ii <= (26); ii++)
                    {
                        if (pc[ii].level >= pc[p].level && pc[ii].stat[8] > 0 && pc[ii].active == 1)
                        {
                            pc[p].battle.action_target = get_valid_target(ii);
                            pc[p].battle.action = 3;
                            pc[p].battle.action_val = spell_b;
                            pc[p].battle.action_name = strpack[effect[pc[p].spell[spell_b]].name_str].text + "\n";
                            return;
                        }
                    }
                }
                if ((pc[p].stat[8] / pc[p].stat_max[8]) < 0.75f)
                {
                    pc[p].battle.action = 6;
                    return;
                }
            }
            // Any remaining party member defends below a third of its HP and otherwise
            // attacks, starting from the first enemy slot.
            if ((pc[p].stat[8] / pc[p].stat_max[8]) < 0.33f)
            {
                pc[p].battle.action = 6;
                pc[p].battle.action_name = "Defend\n";
                return;
            }
            // The basic attack starts its target search at slot 7, the first enemy slot.
            pc[p].battle.action = 1;
            pc[p].battle.action_target = get_valid_target((4 + 3));
            pc[p].battle.action_name = "Attack\n";
        }
    }
}
