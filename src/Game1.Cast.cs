/*
 * Applies spell and item effects to the pc slots, switches the game between its screens, and
 * builds the battle backdrop and the per-turn battle buttons. cast walks each of the pc slots and
 * decides which ones the target value selects. It then fills buff slots, removes harmful buffs and
 * changes HP and mana, either directly or, in a fight, by writing into the current fight thread
 * and queuing a follow-up thread for drains. change_mode resets shared window, timer, music and
 * fade state before running the setup for the new mode; entering the map handles party wipes,
 * autosaves, pending NPCs, resting (which calls cast on the party) and rebuffing after a fight.
 * create_fight_bg renders layered, scaled copies of the base render target into renderFightBG and
 * passes the result once through the grayscale shader, while create_fight_turn_ui lays out the
 * action or spell row for the party member in fight_pc.
 */
using System;
using System.Net.Http;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Android.OS;
using Android.App;

namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Applies effect eff from caster (-1 for none) to the slots chosen by target and returns
        /// how many slots it succeeded on, plus one each for a teleport, an allowed rest or save,
        /// or special 1. Target values: negative selects none, 0-3 selects that slot, 4 selects
        /// every active slot 0-3, 27 selects every slot from 7 up, and 7 or more selects that slot.
        /// mod scales only dynamic effects. dur_only skips buff placement, name popups and fight
        /// sleep handling, and reads the second entry of cure, hp and mp.
        /// </summary>
        private int cast(int eff, int caster, int target, float mod, bool dur_only = false)
        {
            int i, j, k, l, m, n, p, q, r, text_type;
            float caste, d, dm, pop_ypos;
            // cast_fail is true while the current slot qualifies and the effect may still apply,
            // and it is cleared to stop work on that slot, so true means go ahead; cast_success
            // marks a slot that counts toward the return value.
            bool cast_fail, cast_success, add_thread, on_map;
            Rectangle r1;
            string spell_name = "";
            cast_fail = false;
            m = 0;
            q = 0;
            text_type = 0;
            // Saved at entry so target 4 can restart pop_y from it for each party member; a value
            // of -1 here turns off every map popup for the whole call.
            pop_ypos = pop_y;
            cast_success = false;

            if (mode.id == gs_map)
                on_map = true;
            else
                on_map = false;

            // q, r, d and both flags are reset on each pass, so once the loop ends q is eff again
            // and the teleport, rest, save and special checks below read the main effect, not the
            // caster effect.
            for (i = -1; i < 27; i++)
            {
                cast_fail = false;
                cast_success = false;
                q = eff;
                r = i;
                d = mod;

                // A non-dynamic effect ignores mod: with mod 2.5 an hp entry of -40 still goes to
                // get_spread_result as -40.
                if (effect[q].dynamic == 0)
                    d = 1;

                // Indexing from -1 indicates casting on a caster effect from a spell, if applicable
                if (i == -1)
                {
                    // Slot -1 does nothing unless there is a caster and the effect names a caster
                    // effect.
                    if (caster >= 0 && effect[eff].caster_effect > 0)
                    {
                        q = effect[eff].caster_effect;
                        r = caster;
                        d = 1;
                        cast_fail = true;
                        // In a fight the caster effect is handed to cast_battle on its own thread
                        // and display pair, and cast_fail is then cleared so nothing below runs
                        // for it; outside a fight cast_fail stays true and the caster effect is
                        // applied below at full strength (d is 1), with no active check.
                        if (mode.id == gs_fight)
                        {
                            clear_fight_thread();
                            ft_use.target = ft_use.source = r; ft_use.wait_time = 0;
                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            ft_use.text = strpack[effect[q].name_str].text + " is triggered on " + pc[r].name + "!";
                            next_thread = insert_fight_thread(next_thread);
                            // dm and caste are reused as the x and y where the battle effect is
                            // shown: the caster's battle target point moved by one tile width and
                            // height.
                            dm = pc[ft_use.source].battle.target.X + tile[pc[ft_use.source].tile].rect.Width;
                            caste = pc[ft_use.source].battle.target.Y + tile[pc[ft_use.source].tile].rect.Height;
                            cast_battle(q, d, next_disp_pair, r, dm, caste, 1);
                            next_disp_pair++;
                            cast_fail = false;
                        }
                    }
                }
                else
                {
                    // Target 4 also zeroes pop_delay and restores pop_y for each party member, so
                    // each member's popups start again from the saved height with no delay.
                    if (target < 0) cast_fail = false;
                    else if (target < 4 && i == target) cast_fail = true;
                    else if (target == 4 && i < 4) { cast_fail = true; pop_delay = 0; pop_y = pop_ypos; }
                    else if (target == 27 && i >= 7) cast_fail = true;
                    else if (target >= 7 && i == target) cast_fail = true;
                    if (cast_fail)
                    {
                        // Inactive slots never qualify, whatever the target.
                        if (pc[r].active == 0) cast_fail = false;
                    }
                }
                if (cast_fail)
                {        // This person is qualified to be cast upon!
                    add_thread = false;
                    // ft_use becomes a scratch thread aimed at the caster; it is only queued,
                    // after this slot, when a drain sets add_thread.
                    clear_fight_thread();
                    ft_use.source = ft_use.target = caster;
                    // A revive only works on a slot with HP 0 or less: it sets HP to 1 and MP to 0
                    // and, in a fight, writes the same values and the rez level into the current
                    // thread. A living target is dropped here, so no other part of a revive effect
                    // reaches it.
                    if (effect[q].rez > 0)
                    {
                        if (pc[r].stat[8] > 0) cast_fail = false; // Don't rez a living person...
                        else
                        {
                            cast_success = true;
                            n = 1; // Won't be nutha word, if there's a rez, we'll have at least 1 hp
                            p = 0;
                            if (mode.id == gs_fight)
                            {
                                fight_thread[cur_thread].heal = n;
                                fight_thread[cur_thread].mana = p;
                                fight_thread[cur_thread].rez = effect[q].rez;
                            }
                            pc[r].stat[8] = n;
                            pc[r].stat[9] = p;
                        }
                    }
                    // Runs after the revive, so a target just raised to 1 HP goes on to get any
                    // buff, cure, HP or MP parts of the same effect.
                    if ((pc[r].stat[8] > 0) && cast_fail)
                    {         // Can't be healed/buffed if dead
                        // The 10 buff slots are searched in five passes in order of preference,
                        // and the first pass that finds a slot wins, lowest slot first. If slot 2
                        // holds this same effect and slot 0 is empty, pass 0 picks slot 2, so the
                        // buff is refreshed rather than stacked.
                        if (effect[q].dur > 0 && !dur_only) // Affects duration?
                        {
                            k = -1;
                            // caste doubles as a marker: it becomes 0 only when pass 2 picks an
                            // empty slot, which is the only case that earns the HP bonus below.
                            caste = -1;
                            for (j = 0; j < 5; j++)
                            {
                                for (l = 0; l < 10; l++)
                                {
                                    if (j == 0)
                                    {    // Overwrite same buff?
                                        if (pc[r].buff[l].dur > 0 && pc[r].buff[l].effect == q) k = l;
                                    }
                                    else if (j == 1)
                                    { // Overwrite same elemental buff?
                                        // Effects that share a nonzero base_eff replace each
                                        // other; for base_eff 2 they must also share an element,
                                        // so two base_eff 2 buffs of different elements can sit
                                        // side by side.
                                        if (pc[r].buff[l].dur > 0 && effect[pc[r].buff[l].effect].base_eff > 0 &&
                                            effect[q].base_eff == effect[pc[r].buff[l].effect].base_eff)
                                        {
                                            if (effect[q].elem == effect[pc[r].buff[l].effect].elem || effect[q].base_eff != 2) k = l;
                                        }
                                    }
                                    else if (j == 2)
                                    { // Overwrite empty slot?
                                        if (pc[r].buff[l].dur < 1)
                                        {
                                            k = l;
                                            caste = 0;
                                        }
                                    }
                                    else if (j == 3)
                                    { // Overwrite good with bad buffs?
                                        // Passes 3 and 4 only let harmful effects push out live
                                        // buffs; a helpful effect with no match and no empty slot
                                        // finds no slot, and the whole effect is then skipped for
                                        // this target.
                                        if (pc[r].buff[l].dur > 0 && effect[q].bad && !effect[pc[r].buff[l].effect].bad) k = l;
                                    }
                                    else if (j == 4)
                                    { // Overwrite low level buffs with high level ones?
                                        // This pass also lets a harmful effect replace a harmful
                                        // buff of equal or lower level.
                                        if (pc[r].buff[l].dur > 0 && effect[q].bad && effect[q].level >= effect[pc[r].buff[l].effect].level) k = l;
                                    }
                                    if (k != -1) break;
                                }
                                if (k != -1) break;
                            }
                            if (k != -1)
                            {    // Found a buff to stick it in!
                                cast_success = true;
                                // A boss takes these statuses only when a paralyze effect passes
                                // its 25% roll, and resists otherwise. Other targets resist sleep
                                // or confusion when their level is above the effect's value: sleep
                                // 10 fails on level 11 but holds on level 10. cast_success is
                                // already set, so a resisted target still counts in the return
                                // value.
                                if (effect[q].sleep > 0 || effect[q].confuse > 0 || effect[q].paralyze > 0)
                                {
                                    if (pc[r].battle.boss > 0 && effect[q].paralyze > 0 && random.Next() % 100 < 25)
                                    {
                                        // 25% chance for paralysis to take hold when target is a boss
                                    }
                                    else if (pc[r].battle.boss > 0 || (pc[r].level > effect[q].sleep && effect[q].sleep > 0) ||
                                        (pc[r].level > effect[q].confuse && effect[q].confuse > 0))
                                    {
                                        // Not applying this status for this player
                                        k = -1;
                                        cast_fail = false;
                                        if (mode.id == gs_fight)
                                            add_fight_text(3, 0, pc[r].name + " was not affected!");
                                    }
                                }
                                if (k != -1)
                                {
                                    // The chosen slot is fully overwritten with this effect's
                                    // duration, caster, scale d, counters and tile; nothing of the
                                    // old buff is kept.
                                    pc[r].buff[k].bad = effect[q].bad;
                                    pc[r].buff[k].caster = caster;
                                    pc[r].buff[k].counters = effect[q].counters;
                                    pc[r].buff[k].dur = effect[q].dur;
                                    pc[r].buff[k].effect = q;
                                    pc[r].buff[k].mod = d;
                                    pc[r].buff[k].tile = effect[q].tile;
                                    if (caste == 0)
                                    {
                                        // Only a buff placed in an empty slot adds vit_mod(level)
                                        // × stat[4] × d to current HP when positive. If vit_mod
                                        // gave 3, stat[4] were 4 and d were 1.5, HP would rise by
                                        // 18.
                                        caste = vit_mod(pc[r].level) * (effect[q].stat[4] * d);
                                        if (caste > 0)
                                        {
                                            pc[r].stat[8] += caste;
                                        }
                                    }
                                }
                            }
                            else
                            {   // No buff slot 
                                // With no slot the effect stops for this target, including its
                                // cure, HP and MP parts.
                                cast_fail = false;
                            }
                        }
                        // Reached by effects without duration, by dur_only calls, and by duration
                        // effects that found a slot and were not resisted.
                        if (cast_fail)
                        {        // It has a second look...
                            cast_success = true;
                            // j now selects the entry of cure, hp and mp to use: 1 for dur_only
                            // calls, 0 otherwise; it is reused here after the search loops above.
                            if (dur_only) j = 1;
                            else j = 0;
                            // Only slots 0 to 4 get map popups; harmful effects use text_type 3
                            // and helpful ones 6 for the cure, HP and MP popups below.
                            if (r <= 4)
                            {
                                if (on_map)
                                {
                                    if (effect[q].bad)
                                        text_type = 3;
                                    else
                                        text_type = 6;
                                    // The spell name pops up only for a direct cast, not for
                                    // dur_only calls, and not when pop_y was -1 on entry.
                                    if (j == 0 && pop_ypos != -1)
                                    {
                                        spell_name = strpack[effect[q].name_str].text;
                                        pop_pc_text(r, 1, spell_name);
                                    }
                                }
                            }
                            if (mode.id == gs_fight && j == 0)
                            {
                                // Sleep or confusion cancels the target's queued turn: its action
                                // becomes 7, and each active thread among the 500 that the target
                                // is the source of becomes a no-op that shows a sleeping or
                                // confused message.
                                if (effect[q].sleep > 0 || effect[q].confuse > 0)
                                {
                                    pc[r].battle.action_ready = 0; pc[r].battle.action = 7;
                                    for (k = 0; k < 500; k++)
                                    {
                                        if (fight_thread[k].action >= 0 && fight_thread[k].source == r && fight_thread[k].active)
                                        {
                                            fight_thread[k].action = -1; // Nullify action
                                            if (effect[q].sleep > 0)
                                                fight_thread[k].text = pc[r].name + " is sleeping!";
                                            else
                                                fight_thread[k].text = pc[r].name + " is confused!";
                                        }
                                    }
                                }
                            }
                            if (effect[q].cure[j] != 0)
                            {
                                // After spread, the cure value is the count of harmful buffs to
                                // remove, taken in slot order from 0; helpful buffs are left
                                // alone. A result of 2 removes the first two harmful buffs even if
                                // more remain, and 0 or less removes none.
                                n = get_spread_result(effect[q].cure[j], effect[q].spread);
                                for (k = 0; k < 10; k++)
                                {
                                    if (n < 1) break;
                                    if (pc[r].buff[k].dur > 0 && pc[r].buff[k].bad)
                                    {
                                        pc[r].buff[k].dur = 0;
                                        if (mode.id == gs_fight)
                                        {
                                            // Removing a sleep or confusion buff in a fight also
                                            // resets the target's action to 7, as applying one
                                            // does.
                                            if (effect[pc[r].buff[k].effect].sleep > 0 || effect[pc[r].buff[k].effect].confuse > 0)
                                            {
                                                pc[r].battle.action_ready = 0; pc[r].battle.action = 7;
                                            }
                                        }
                                        if (mode.id != gs_fight && r <= 4)
                                        {
                                            if (on_map && pop_ypos != -1)
                                            {
                                                spell_name = "Removed: " + strpack[effect[pc[r].buff[k].effect].name_str].text;
                                                pop_pc_text(r, text_type, spell_name);
                                            }
                                        }
                                        n--;
                                    }
                                }
                            }
                            if (effect[q].hp[j] != 0)
                            {
                                n = get_spread_result(effect[q].hp[j] * d, effect[q].spread);
                                if (mode.id == gs_fight)
                                {
                                    // In a fight the HP change is not applied here but added to
                                    // the current thread. 10% of the time it is doubled and
                                    // flagged: -25 becomes -50 with damage_special 6, and a heal
                                    // gets heal_special 1. Damage is stored under the effect's
                                    // element.
                                    if (random.Next() % 100 < 10)
                                    {
                                        if (n < 0) fight_thread[cur_thread].damage_special = 6;
                                        else fight_thread[cur_thread].heal_special = 1;
                                        n *= 2;
                                    }
                                    if (n > 0) fight_thread[cur_thread].heal += n;
                                    else if (n < 0) fight_thread[cur_thread].damage[effect[q].elem] += -n;
                                }
                                else
                                {
                                    // Outside a fight HP changes at once, with no doubling roll.
                                    pc[r].stat[8] += n;
                                    if (r <= 4)
                                    {
                                        if (on_map && pop_ypos != -1)
                                        {
                                            if (n > 0)
                                                spell_name = "+" + n.ToString() + " HP";
                                            else
                                                spell_name = "-" + (-n).ToString() + " HP";
                                            pop_pc_text(r, text_type, spell_name);
                                        }
                                    }
                                }

                                // Drain mirrors the change, after any doubling, onto the caster
                                // unless the caster is the target. 30 damage to the target (n =
                                // -30) heals the caster by 30, and a heal on the target damages
                                // the caster. In a fight the mirrored amount goes into ft_use,
                                // which is queued after this slot; outside a fight the caster's HP
                                // changes at once.
                                if (effect[q].drain && caster >= 0 && r != caster)
                                {
                                    if (mode.id == gs_fight)
                                    {
                                        add_thread = true;
                                        if (n > 0) // Healing was turned into damage:
                                            ft_use.damage[effect[q].elem] = n;
                                        else if (n < 0) // Damage was turned into healing:
                                        {
                                            ft_use.heal = -n;
                                            // The green particle starts beside the target and
                                            // flies to the caster to show the drained health.
                                            r1 = new Rectangle((int)(pc[r].battle.current.X + tile[pc[r].tile].rect.Width * 2),
                                                (int)(pc[r].battle.current.Y + tile[pc[r].tile].rect.Height), 32, 32);
                                            l = add_disp(ref r1, PARTICLE_GREEN, "", 1f, 1, 1f);
                                            disp[l].loc.move_angle = 270;
                                            disp[l].loc.speed_pps = 1000;
                                            disp[l].loc.targeted = true;
                                            disp[l].loc.target.x = pc[caster].battle.current.X + tile[pc[caster].tile].rect.Width;
                                            disp[l].loc.target.y = pc[caster].battle.current.Y + tile[pc[caster].tile].rect.Height;
                                            disp[l].world = true;
                                        }
                                    }
                                    else
                                    {
                                        pc[caster].stat[8] -= n;
                                    }
                                }
                            }
                            if (effect[q].mp[j] != 0)
                            {
                                // Mana works like HP but has no doubling roll; in a fight gains go
                                // to the thread's mana and losses to mana_loss.
                                n = get_spread_result(effect[q].mp[j] * d, effect[q].spread);
                                if (mode.id == gs_fight)
                                {
                                    if (n > 0) fight_thread[cur_thread].mana += n;
                                    else if (n < 0) fight_thread[cur_thread].mana_loss += -n;
                                }
                                else
                                {
                                    pc[r].stat[9] += n;
                                    if (r <= 4)
                                    {
                                        if (on_map && pop_ypos != -1)
                                        {
                                            if (n > 0)
                                                spell_name = "+" + n.ToString() + " Mana";
                                            else
                                                spell_name = "-" + (-n).ToString() + " Mana";
                                            pop_pc_text(r, text_type, spell_name);
                                        }
                                    }
                                }
                                // Mana drain mirrors onto the caster in the same way as HP drain,
                                // with a blue particle.
                                if (effect[q].drain && caster >= 0 && r != caster)
                                {
                                    if (mode.id == gs_fight)
                                    {
                                        add_thread = true;
                                        if (n > 0) // Mana was turned into mana loss:
                                            ft_use.mana_loss += n;
                                        else if (n < 0)  // Mana Loss was turned into mana:
                                        {
                                            ft_use.mana = -n;
                                            r1 = new Rectangle((int)(pc[r].battle.current.X + tile[pc[r].tile].rect.Width * 2),
                                                (int)(pc[r].battle.current.Y + tile[pc[r].tile].rect.Height), 32, 32);
                                            l = add_disp(ref r1, PARTICLE_BLUE, "", 1f, 1, 1f);
                                            disp[l].loc.move_angle = 270;
                                            disp[l].loc.speed_pps = 1000;
                                            disp[l].loc.targeted = true;
                                            disp[l].loc.target.x = pc[caster].battle.current.X;
                                            disp[l].loc.target.y = pc[caster].battle.current.Y;
                                            disp[l].world = true;
                                        }
                                    }
                                    else
                                    {
                                        pc[caster].stat[9] -= n;
                                    }
                                }
                            }
                        } // second look
                    } // alive and can cast or dur_only
                    // The drain thread is inserted right after the current thread so the caster's
                    // share plays next, and next_thread is advanced by one to allow for it.
                    if (add_thread && mode.id == gs_fight)
                    {
                        ft_use.wait_time = 0;
                        insert_fight_thread(cur_thread + 1);
                        next_thread++;
                    }
                } // target
                // Each slot counts at most once, however many parts of the effect landed on it.
                if (cast_success) m++;
            } // for loop

            // A teleport stores its zone and position in the hold values and starts a fade-out
            // toward the map; the map branch of change_mode loads hold_zone at hold_x, hold_y.
            if (effect[q].port.zone >= 0)
            {
                m++;
                hold_zone = effect[q].port.zone;
                hold_x = effect[q].port.x;
                hold_y = effect[q].port.y;
                mode.hold = 1;
                mode.hold_id = gs_map;
                mode.fade_out = true;
            }
            // Rest and save only add to the count here: 2 allows them anywhere and 1 only in zones
            // 1 and 39. Neither one is carried out in this method.
            if (effect[q].rest >= 1)
            {
                if (effect[q].rest == 2 || (effect[q].rest == 1 && (party.zone == 1 || party.zone == 39)))
                    m++;
            }
            if (effect[q].save >= 1)
            {
                if (effect[q].save == 2 || (effect[q].save == 1 && (party.zone == 1 || party.zone == 39)))
                    m++;
            }
            if (effect[q].special == 1)
                m++;

            // Refresh stats if needed
            update_stats();
            // A result of 0 means no slot was affected and no extra applied.
            return m;
        }
        /// <summary>
        /// Sets mode.id to m and runs that mode's setup. It first resets state used by every mode:
        /// the pending save, pause, selected fight member, vehicle, displays, queued sound, the
        /// first 20 windows, layout, chat scroll, online players and update timers. For any mode
        /// but the map it also stops music; the map branch sets music from the zone instead.
        /// </summary>
        private void change_mode(int m)
        {
            log_press = 0; // fix for login re-enter bug
            int itemId, found, j;
            Rectangle r1;
            // m_old keeps the mode being left; the login cancel, review prompt, reload choice and
            // post-fight rebuff depend on it.
            int m_old = mode.id;
            mode.id = m;
            que_save = -1;
            fight_paused = false;
            ad_on = false;
            fight_pc = -1;
            // Vehicle is cleared for every mode; the map branch passes hold_vehicle to load_zone
            // and afterwards copies party.vehicle back into hold_vehicle.
            party.vehicle = 0;
            clear_disp();
            que_sound(-1);
            if (m != gs_map)
            {
                start_music = -2;
                cur_music = -1;
            }
            mode.dur = 0;
            mode.hold_id = 0;
            // Every mode starts with mode.hold 1, hold_id 0 and both fades off, and most branches
            // below then turn fade_in on.
            mode.hold = 1;
            mode.fade_out = mode.fade_in = false;
            for (itemId = 0; itemId < 20; ++itemId)
            {
                reposition_window(itemId);
            }

            // Recreate layout if needed
            create_layout();

            if (show_chat == 1)
            {
                chat_yscroll = 0;
                render_chat();
            }

            // Clears the four update timers and all 50 online player slots.
            utimer_damage = utimer_location = utimer_party = utimer_status = -1;
            for (itemId = 0; itemId < 50; itemId++)
                online_pc[itemId].active = 0;

            // Leaving the credits while load_complete is -1 also cancels the wait for login.
            if (m_old == gs_credits && load_complete == -1)
            {
                waiting_for_login = -1; // cancel login screen
            }

            // Review prompt
            if (m_old == gs_fight && pc[0].level == 2) // First level-up battle
                RequestReview();

            if (m == gs_leaderboard)
            {
                total_ms = 0;
                mode.fade_in = true;
                populate_fish();
            }
            else if (m == gs_credits)
            {
                mode.fade_in = true;
            }
            else if (m == gs_fight)
            {
                update_stats();
                fight_mode = -1;
                itemId = 3; // Fight music
                // Boss levels 2 and above switch from track 3 to track 9.
                if (fight.boss >= 2) itemId = 9;  // Boss battle music
                cur_music = itemId;
            }
            else if (m == gs_login)
            {
                // With chat open, send_login(0) runs before chat is hidden.
                if (show_chat == 1) send_login(0);
                waiting_for_login = -1;
                show_chat = 0;
                total_ms = 0;
                next_save = 0;
                mode.fade_in = true;
                cur_music = -2;
                load_custom();
            }
            else if (m == gs_map)
            {
                if (hold_npc == 39) kochava_event("New Game Aunt Rose", "");
                mode.fade_in = true;

                force_fixes();
                check_edit();
                // Only party slots 0 to 3 are checked; found ends as the number of living members,
                // and anyone asleep is woken on entering the map.
                for (found = itemId = 0; itemId < 4; ++itemId)
                {
                    if (pc[itemId].stat[8] > 0) found++; // Make sure someone is alive!
                    if (sleeping(itemId) > 0) wakeup(itemId, 1); // OK to awaken!
                }
                if (found == 0)
                {            // Your party respawns!
                    for (itemId = 0; itemId < 4; itemId++)
                    {
                        pc[itemId].stat[8] = 2f;
                        pc[itemId].stat[9] = 1f;
                    }
                    // A wipe costs 15% of gold, at least 1, never going below 0: 100 gold drops to
                    // 85, 5 gold loses 1 (0.75 rounds down to 0, then raised to 1), and 0 gold
                    // stays 0.
                    itemId = (int)(party.gold * 0.15f);
                    if (itemId < 1) itemId = 1;
                    party.gold -= itemId;
                    if (party.gold < 1) party.gold = 0;
                    // The message names hold_zone, the zone about to load, and appears in the
                    // zone_in_dialogue window further down; zeroing next_save also stops the free
                    // save at the end from triggering after a wipe.
                    zone_in_dialogue = "You open your eyes and realize you have awakened in " + zone[hold_zone].name + ". Your mortal wounds have healed but you remain weakened... Some of your gold was lost in battle as well.";
                    next_save = 0; // Force a save reminder
                }

                // A map-to-map zone change autosaves when heading into zone 4, or from an unsafe
                // zone into a safe one. party.zone is still the old zone here, because load_zone
                // runs later.
                if(m_old == gs_map && hold_zone != party.zone)
                {
                    zoned_in_dur = 0;
                    if (hold_zone == 4 || (zone[party.zone].safe == 0 && zone[hold_zone].safe == 1))
                    {
                        if (found != 0 && hold_npc < 1)
                        { // Party still alive and not at the grave
                            que_save = 1;
                            file_slot = autosave;
                        }
                    }
                }

                path_done = false;

                // Returning from a fight to the same zone calls load_zone with its last flag
                // false; any other entry passes true and also clears the four clouds.
                if (m_old == gs_fight && party.zone == hold_zone)
                {
                    load_zone(hold_zone, hold_x, hold_y, hold_vehicle, false);
                }
                else
                {
                    load_zone(hold_zone, hold_x, hold_y, hold_vehicle, true);
                    for (itemId = 0; itemId < 4; itemId++)
                        cloud[itemId].active = 0;
                }
                // Zone music, replaced by track 8 in vehicle 1 or 2.
                cur_music = zone[party.zone].music;
                if (party.vehicle == 2) cur_music = 8;
                if (party.vehicle == 1) cur_music = 8;

                if (hold_npc > 0)
                {
                    // Turns pc 0 toward the pending NPC from hold_x, hold_y, checking x before y:
                    // a lower NPC x gives face 1, a higher x 2, a lower y 3 and a higher y 0.
                    if (npc[hold_npc].x < hold_x) pc[0].face = 1;
                    else if (npc[hold_npc].x > hold_x) pc[0].face = 2;
                    else if (npc[hold_npc].y < hold_y) pc[0].face = 3;
                    else if (npc[hold_npc].y > hold_y) pc[0].face = 0;
                    start_npc(hold_npc);
                }
                // Resting finishes the NPC held in resting, sets zoom 6 and calls rest(1). It then
                // casts effect 1 on every active party member with no caster, scaled by the zone's
                // minimum level through gval_base raised to gval_spell_pow.
                if (resting > 0)
                {
                    finish_npc(resting);
                    resting = 0;
                    camera.zoom = 6f;
                    rest(1);
                    cast(1, -1, 4, (float)Math.Pow(gval_base(zone[party.zone].level_min, gs_med), gval_spell_pow), false); // Cast with a caster mod
                }
                if (zone_in_dialogue != null && zone_in_dialogue.Length > 1)
                {
                    r1 = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), (int)(GAME_W * 0.75f), (int)(GAME_H / 2));
                    itemId = add_window(ref r1, true, true, -1, zone_in_dialogue, null);
                    zone_in_dialogue = "";
                }
                hold_npc = -1;
                hold_vehicle = party.vehicle;
                // que_save is only set to 1 above, by an autosave, so this popup appears only when
                // that matches autosave.
                if (que_save == autosave)
                {
                    next_save = 0;
                    pop_text(false, GAME_W / 2, GAME_H / 2 - 100, 1, 2.0f, "Game Saved");
                }

                // Repeat the effects of any faded buffs
                if (m_old == gs_fight)
                {
                    // cast treats a pop_y of -1 on entry as no map popups.
                    pop_y = -1;
                    for (itemId = 0; itemId < 4; itemId++)
                    {
                        for (j = 0; j < 10; j++)
                        {
                            // Each of the 4 party members has 10 faded entries, and each one above
                            // 0 is passed to try_rebuff.
                            if (pc[itemId].faded[j] > 0) try_rebuff(itemId, j);
                        }
                    }
                }
                // Check for a server message everytime you Continue
                if (server_message_id != setting[8].val && server_message_id > 0)
                {
                    // Shown only when the server id is above 0 and differs from setting[8];
                    // storing the id there and saving settings means each notice appears once.
                    r1 = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), (int)(GAME_W), (int)(GAME_H));
                    itemId = add_window(ref r1, true, true, -1, "", null);
                    window[itemId].title = "Update Notice";
                    window[itemId].show_title = true;
                    window[itemId].prompt = server_message;
                    found = 11;
                    // found is reused as tile 11 for the OK button, which sits 20 pixels in from
                    // the window's bottom-right corner, allowing for that tile's size.
                    r1 = new Rectangle(window[itemId].wbase.Width - tile[found].rect.Width - 20, window[itemId].wbase.Height - tile[found].rect.Height - 20, 0, 0);
                    j = add_button(1, 0, ref r1, false, found, "OK", 1, itemId);

                    setting[8].val = server_message_id;
                    save_settings();
                }
                // Free save when you've gone long enough without saving
                if (next_save >= 30)
                {
                    // Once next_save reaches 30, it is reset and save window 55 opens with a
                    // notice.
                    next_save = 0;
                    open_window(55, 0);
                    show_notice("Free Save Earned", "Because you've fought many battles without resting or returning to safety you've earned the opportunity to save your game here!", 1);
                }
            }
            else if (m == gs_default_selection_menu)
            {
                mode.fade_in = true;
                // The story window fills three quarters of the screen, cannot be cancelled, and
                // consumes story_dialogue.
                r1 = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), (int)(GAME_W * 0.75f), (int)(GAME_H * 0.75f));
                itemId = add_window(ref r1, true, true, -1, story_dialogue, null);
                window[itemId].type = 6; // Just dialogue
                window[itemId].can_cancel = false;
                window[itemId].show_border = false;
                window[itemId].blackout = true;
                story_dialogue = "";
            }
            else if (m == gs_chatty)
            {
                mode.fade_in = true;
                cur_music = 0;
            }

            // The loading flag and text are cleared for every mode.
            busy_loading = 0;
            busy_loading_text = "";
        }

        /// <summary>
        /// Builds the fight backdrop in renderFightBG from baseRenderTarget2D. It draws centered,
        /// scaled copies layer upon layer, then sends the result once through shaderGrayscale by
        /// way of renderScratch, and leaves renderFightBG bound as the render target.
        /// </summary>
        public void create_fight_bg()
        {
            float growth_speed = 40, m;
            float i = 1;
            graphics.GraphicsDevice.SetRenderTarget(renderFightBG);
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.AnisotropicWrap, null, null, null);
            // i falls from 1 by 0.04 while it stays 0 or more, giving about 25 layers, each drawn
            // over the last. Second layer: i 0.96 and growth 30 give m 28.8, so 29.8 times the
            // target size at alpha 0.96. By the tenth, growth is about 3 and i 0.64, so about 2.9
            // times at alpha 0.64.
            while (i >= 0)
            {
                m = i * growth_speed;

                //Drawing background layer
                Log("fightBG m = " + m.ToString());
                // The first layer is 41 times the normal size (growth 40). Growth shrinks by
                // 0.75 each step and alpha follows i, so only the last layers stay near
                // full size and strength.
                float width = renderFightBG.Width * (1 + m);
                float height = renderFightBG.Height * (1 + m);
                float alph = (i);

                // The whole source is stretched into the scaled destination, so each layer
                // magnifies the base image around the screen center.
                spriteBatch.Draw(
                    baseRenderTarget2D,
                    new Rectangle(renderFightBG.Width / 2 - ((int)width / 2), renderFightBG.Height / 2 - ((int)height / 2), (int)width, (int)height),
                    new Rectangle(0, 0, renderFightBG.Width, renderFightBG.Height),
                    Color.White * alph
                    );

                i -= 0.04f; // Smooth levels of background scaling
                growth_speed *= 0.75f;
            }
            spriteBatch.End();

            shaderGrayscale.Parameters["brightness"].SetValue(1f); //reset params for each draw call because they're globals
            shaderGrayscale.Parameters["saturation"].SetValue(1f);
            shaderGrayscale.Parameters["darkstart"].SetValue(1f);
            // With Deferred sorting the draw happens at End, so binding renderScratch after Begin
            // still receives it. The shaded image goes to renderScratch and is copied back,
            // because renderFightBG cannot be sampled while it is the bound target.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, null, null, shaderGrayscale);
            graphics.GraphicsDevice.SetRenderTarget(renderScratch);
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Draw(renderFightBG,
                new Rectangle(0, 0, renderFightBG.Width, renderFightBG.Height),
                new Rectangle(0, 0, renderFightBG.Width, renderFightBG.Height),
                Color.White);
            spriteBatch.End();

            // Copies the shaded image back unchanged into renderFightBG.
            graphics.GraphicsDevice.SetRenderTarget(renderFightBG);
            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, null, null, null);
            spriteBatch.Draw(renderScratch,
                new Rectangle(0, 0, renderFightBG.Width, renderFightBG.Height),
                new Rectangle(0, 0, renderFightBG.Width, renderFightBG.Height),
                Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Adds the bottom row of battle buttons to fight_win for party member fight_pc: a frame, a
        /// 64 pixel corner button on each side, then either seven action buttons (fight_opt 1) or
        /// one button per learned spell plus a reset (fight_opt 2). fight_opt 3 shows a log button
        /// in place of the frame. min_pc decides whether this member gets Back or Run.
        /// </summary>
        public void create_fight_turn_ui(int min_pc)
        {          
            int found = fight_win, j = -1, drawn = 0;
            string s = "";
            int k, m, n;
            Rectangle r1;
            int mini_button = 241;
            int w = 64, padding = 8;
            m = 0;
            // m counts the filled slots among the 8 spell slots; when it is zero the cast button
            // is disabled.
            for (k = 0; k < 8; k++)
            {
                n = pc[fight_pc].spell[k];
                if (n > 0) m++;
            }
            int used_spell_slots = 7; // row width
            if (fight_opt == 2) used_spell_slots = m + 1;
            int sw = 6;
            // Frame width for n slots is 2·sw + n·(w + sw) − sw: seven slots give 12 + 490 − 6 =
            // 496 pixels, and three spells plus reset give 12 + 280 − 6 = 286; the height is
            // always 76.
            int sg = (sw * 2) + (used_spell_slots * (w + sw)) - sw;
            int sh = w + (sw * 2);
            // Centered horizontally, with its bottom padding + 5 pixels above the screen's bottom
            // edge.
            Rectangle window_rect = new Rectangle((int)(GAME_W / 2) - (sg / 2), (int)(GAME_H) - sh - padding - 5, sg, sh);
            if (fight_opt == 3) // Write out battle log button
                create_fight_log_button(4, found);
            else
            {
                // Selector frame
                k = add_button(0, 0, ref window_rect, false, 24, "", 1, found);
                button[k].tile_alpha[0] = 0.5f;
                button[k].tile_stretch[0] = true;
                button[k].border_style = 5; // double
                button[k].border_label_height_boost = 8;
                button[k].border_label = pc[fight_pc].name + ((fight_opt == 2) ? " - Spells" : "");
                button[k].clickable = false;
            }
            // Both corner buttons sit 10 pixels in from the padded screen edges; the right one
            // opens the fight log, or resets the member when fight_opt is 3.
            r1 = new Rectangle(10 + (int)GAME_W_PADDING, (int)GAME_H - 10 - 64 - (int)GAME_H_PADDING, 64, 64);
            
            // Party member next
            n = add_button(4, fight_pc, ref r1, false, 905, "", 2, fight_win);
            button[n].tile_size[0] = 0.5f;
            
            r1 = new Rectangle((int)GAME_W - 10 - 64 - (int)GAME_W_PADDING, (int)GAME_H - 10 - 64 - (int)GAME_H_PADDING, 64, 64);
            n = add_button((fight_opt != 3) ? BTN_FIGHT_LOG : BTN_FIGHT_MEMBER_RESET, fight_pc, ref r1, false, 906, "", 2, fight_win);
            button[n].tile_size[0] = 0.5f;
            // r1 starts at the rightmost slot inside the frame and each button moves it one slot
            // left, so buttons fill from right to left.
            r1 = new Rectangle(window_rect.X + window_rect.Width - w - sw, window_rect.Y + sw, w, w);

            if (fight_opt == 1) // Battle options
            {
                k = add_button(BTN_FIGHT_ATTACK, 0, ref r1, false, mini_button, "", 2, found);
                
                button[k].tile[1] = 908;
                button[k].tile_size[1] = 0.75f;
                // When the member's chosen action matches this button, j keeps the window's
                // selected_button value, and that value is written back after all buttons are
                // added.
                if (pc[fight_pc].battle.action == 1 || pc[fight_pc].battle.action == 0)
                    j = window[found].selected_button;
                r1.X -= (w + sw);
                
                k = add_button(BTN_FIGHT_CAST, 0, ref r1, false, mini_button, "", 2, found);
                button[k].tile[1] = 909;
                button[k].tile_size[1] = 0.75f;
                if (pc[fight_pc].battle.action == 3)
                    j = window[found].selected_button;
                if (m == 0) button[k].disabled = true;
                r1.X -= (w + sw);
                
                k = add_button(BTN_FIGHT_USE, 0, ref r1, false, mini_button, "", 2, found);
                button[k].tile[1] = 910;
                button[k].tile_size[1] = 0.75f;
                if (pc[fight_pc].battle.action == 2 || pc[fight_pc].battle.action == 5)
                    j = window[found].selected_button;
                r1.X -= (w + sw);

                // Status Page
                n = add_button(BTN_STATUS, fight_pc, ref r1, false, mini_button, "", 2, fight_win);
                button[n].tile[1] = cls[pc[fight_pc].cls].tile;
                button[n].tile_size[1] = 0.5f;
                r1.X -= (w + sw);

                k = add_button(BTN_FIGHT_DEFEND, 0, ref r1, false, mini_button, "", 2, found);
                button[k].tile[1] = 911;
                button[k].tile_size[1] = 0.75f;
                if (pc[fight_pc].battle.action == 6) j = window[found].selected_button;
                r1.X -= (w + sw);
                
                // Rotate to the next eligible party member
                if (fight_pc > min_pc)
                {
                    // Members after min_pc get Back here; the first eligible member, min_pc, gets
                    // Run instead.
                    k = add_button(BTN_FIGHT_BACK, 0, ref r1, false, mini_button, "", 2, found);
                    button[k].tile[1] = 237;
                    button[k].tile_size[1] = 0.5f;
                    if (fight_pc <= min_pc) button[k].disabled = true;
                }
                else
                {
                    k = add_button(BTN_FIGHT_RUN, 0, ref r1, false, mini_button, "", 2, found);
                    button[k].tile[1] = 912;
                    button[k].tile_size[1] = 0.75f;
                }
                r1.X -= (w + sw);

                k = add_button(BTN_FIGHT_AUTO, 0, ref r1, false, mini_button, "", 2, found);
                button[k].tile[1] = 913;
                button[k].tile_size[1] = 0.75f;
                r1.X -= (sw + 8 + sw);
            }
            else if (fight_opt == 2) // Spell options
            {
                k = 0; n = 0;
                // Each spell button carries its spell slot index, not the effect id, in val2 and
                // the member in val3. At most used_spell_slots − 1 are drawn, which in this mode
                // is every filled slot, leaving the last slot for the reset button.
                for (n = 0; n < 8; n++)
                {
                    m = pc[fight_pc].spell[n];
                    if (m > 0)
                    {
                        k = add_button(BTN_SPELL_CAST, 1, ref r1, false, 245, "", 3, found);
                        button[k].val.val2 = n; // index of button being pressed
                        button[k].val.val3 = fight_pc;
                        
                        //if not enough mana to cast
                        if (pc[fight_pc].stat[9] < effect[m].cost) button[k].disabled = true;

                        // The effect icon is a TILE_SIZE square centered in the 64 pixel slot and
                        // gets the same mana check as the button.
                        Rectangle r2 = r1;
                        r2.Width = TILE_SIZE;
                        r2.Height = TILE_SIZE;
                        r2.X = r1.X + ((r1.Width / 2) - (r2.Width / 2));
                        r2.Y = r1.Y + ((r1.Height / 2) - (r2.Height / 2));
                        effect_button(m, ref r2, false, found, true, (pc[fight_pc].stat[9] >= effect[m].cost));
                        r1.X -= (w + sw);
                        drawn++;
                        if (drawn >= (used_spell_slots - 1)) break;
                    }
                }

                // Reset Selection
                k = add_button(BTN_FIGHT_MEMBER_RESET, 0, ref r1, false, mini_button, "", 2, found);
                button[k].tile[1] = 237;
                button[k].tile_size[1] = 0.5f;
            }

            if (j >= 0) window[found].selected_button = j;
            // Shown only while no battle has been recorded and battle_notice is 1, and never for
            // an admin.
            if (party.history.battles == 0 && battle_notice == 1 && admin == 0)
            { // First ever battle, set up initial battle instructions
                s = "You've encountered your first enemy! Before each round of battle, you must choose an action for each of your party members by pressing one of the action buttons along the bottom of the screen.|IMPORTANT: Pressing the Attack button (crossed swords) will automatically attack the first enemy. If you wish to choose a specific enemy to attack, simply touch that enemy directly on screen instead of pressing an action button. Try it!";
                r1 = new Rectangle((int)(GAME_W / 2 - GAME_W * 0.7f / 2), 150, (int)(GAME_W * 0.7f), 250);
                found = add_window(ref r1, false, true, -1, s, null);
                window[found].can_cancel = false; // Must press okay...
                battle_notice = 0; // Save this field and won't appear any more even if power-leveled
                
            }
        }
    }
}
