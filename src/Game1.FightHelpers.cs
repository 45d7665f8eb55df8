/*
 * Runs the fight queue. A caller resets the ft_use scratch record with clear_fight_thread, fills
 * in its fields, then copies it into the fight_thread array at next_thread with
 * insert_fight_thread, using the returned index as the new next_thread so queued steps play in
 * call order. check_fight_end finds a side with no one standing, queues the closing messages,
 * hands out gold and experience through give_exp, and fills fight.loot. cast_battle turns one
 * spell into per-target threads tied to display effects by next_disp_pair ids. Smaller helpers
 * choose a respawn point, repair targets, read and clear disabling buffs, keep a 900-line text
 * log, and step saves and loads across calls.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        // ================================================================================
        // Insertion
        // ================================================================================

        // Will insert a new fight thread at the given index,
        // also returning the next index (to make this easier
        // to use), which is simply index + 1.
        private int insert_fight_thread(int index)
        {
            // The array is used up to slot 499. Inserting pushes every entry from index onward one
            // slot later, and whatever was in slot 499 is lost.
            int a, b;

            // The loop walks downward so each slot is read before it is overwritten. For index 3
            // the order is 499←498, …, 4←3, which leaves slot 3 free for the new entry.
            for (a = 499; a >= index; a--)
            {
                // This guard only matters when index is 0. Without it the last pass would read
                // fight_thread[-1].
                if (a > 0)
                {
                    fight_thread[a].active = fight_thread[a - 1].active;
                    // Null strings are stored as empty, so later string concatenation and display
                    // never meet a null in a queued thread.
                    fight_thread[a].text = fight_thread[a - 1].text ?? "";
                    fight_thread[a].action = fight_thread[a - 1].action;
                    fight_thread[a].source = fight_thread[a - 1].source;
                    fight_thread[a].target = fight_thread[a - 1].target;
                    fight_thread[a].source_name = fight_thread[a - 1].source_name ?? "";
                    fight_thread[a].target_name = fight_thread[a - 1].target_name ?? "";
                    fight_thread[a].cast_effect = fight_thread[a - 1].cast_effect;
                    fight_thread[a].proc = fight_thread[a - 1].proc;
                    fight_thread[a].use_item = fight_thread[a - 1].use_item;
                    fight_thread[a].use_equip = fight_thread[a - 1].use_equip;
                    fight_thread[a].effect_mod = fight_thread[a - 1].effect_mod;
                    // Both ten-value lists are copied value by value into slot a's own lists, not
                    // by assigning the list itself.
                    for (b = 0; b < 10; b++) { fight_thread[a].damage[b] = fight_thread[a - 1].damage[b]; }
                    for (b = 0; b < 10; b++) { fight_thread[a].damage_mod[b] = fight_thread[a - 1].damage_mod[b]; }
                    fight_thread[a].heal = fight_thread[a - 1].heal;
                    fight_thread[a].mana = fight_thread[a - 1].mana;
                    fight_thread[a].mana_loss = fight_thread[a - 1].mana_loss;
                    fight_thread[a].rez = fight_thread[a - 1].rez;
                    fight_thread[a].damage_special = fight_thread[a - 1].damage_special;
                    fight_thread[a].heal_special = fight_thread[a - 1].heal_special;
                    fight_thread[a].target_x = fight_thread[a - 1].target_x;
                    fight_thread[a].target_y = fight_thread[a - 1].target_y;
                    fight_thread[a].offset_x = fight_thread[a - 1].offset_x;
                    fight_thread[a].offset_y = fight_thread[a - 1].offset_y;
                    fight_thread[a].dmg_fraction = fight_thread[a - 1].dmg_fraction;
                    fight_thread[a].swinging = fight_thread[a - 1].swinging;
                    fight_thread[a].wait_press = fight_thread[a - 1].wait_press;
                    fight_thread[a].sound = fight_thread[a - 1].sound;
                    fight_thread[a].end_fight = fight_thread[a - 1].end_fight;
                    fight_thread[a].looting = fight_thread[a - 1].looting;
                    fight_thread[a].wait_time = fight_thread[a - 1].wait_time;
                    fight_thread[a].will_trigger_disp_when_started = fight_thread[a - 1].will_trigger_disp_when_started;
                    fight_thread[a].waiting_for_disp_to_end = fight_thread[a - 1].waiting_for_disp_to_end;
                }
            }

            // The slot is marked active no matter what ft_use.active holds. clear_fight_thread
            // sets that flag false, so it is never copied from the scratch record.
            fight_thread[index].active = true;
            fight_thread[index].text = ft_use.text ?? "";
            fight_thread[index].action = ft_use.action;
            fight_thread[index].source = ft_use.source;
            fight_thread[index].target = ft_use.target;
            fight_thread[index].source_name = ft_use.source_name ?? "";
            fight_thread[index].target_name = ft_use.target_name ?? "";
            fight_thread[index].cast_effect = ft_use.cast_effect;
            fight_thread[index].proc = ft_use.proc;
            fight_thread[index].use_item = ft_use.use_item;
            fight_thread[index].use_equip = ft_use.use_equip;
            fight_thread[index].effect_mod = ft_use.effect_mod;
            for (b = 0; b < 10; b++) { fight_thread[index].damage[b] = ft_use.damage[b]; }
            for (b = 0; b < 10; b++) { fight_thread[index].damage_mod[b] = ft_use.damage_mod[b]; }
            fight_thread[index].heal = ft_use.heal;
            fight_thread[index].mana = ft_use.mana;
            fight_thread[index].mana_loss = ft_use.mana_loss;
            fight_thread[index].rez = ft_use.rez;
            fight_thread[index].damage_special = ft_use.damage_special;
            fight_thread[index].heal_special = ft_use.heal_special;
            fight_thread[index].target_x = ft_use.target_x;
            fight_thread[index].target_y = ft_use.target_y;
            fight_thread[index].offset_x = ft_use.offset_x;
            fight_thread[index].offset_y = ft_use.offset_y;
            fight_thread[index].dmg_fraction = ft_use.dmg_fraction;
            fight_thread[index].swinging = ft_use.swinging;
            fight_thread[index].end_fight = ft_use.end_fight;
            fight_thread[index].sound = ft_use.sound;
            fight_thread[index].wait_press = ft_use.wait_press;
            fight_thread[index].looting = ft_use.looting;
            fight_thread[index].wait_time = ft_use.wait_time;
            fight_thread[index].will_trigger_disp_when_started = ft_use.will_trigger_disp_when_started;
            fight_thread[index].waiting_for_disp_to_end = ft_use.waiting_for_disp_to_end;
            // Returning index + 1 lets callers chain next_thread =
            // insert_fight_thread(next_thread). Three calls in a row starting at 10 fill slots 10,
            // 11 and 12 and leave next_thread at 13.
            return index + 1;
        }

        // Will clear the use_thread to starting defaults
        private void clear_fight_thread()
        {
            // Callers must call this before filling ft_use for each new thread. Fields left over
            // from the previous insert would otherwise leak into the next one.
            int a;

            ft_use.active = false;
            ft_use.text = "";
            // A value of -1 stands for "none" on the index-like fields (action, source, target,
            // cast_effect, use_item, target_x/y, sound, end_fight). The checks that read these
            // fields must treat -1 that way.
            ft_use.action = -1;
            ft_use.source = -1;
            ft_use.target = -1;
            ft_use.source_name = "";
            ft_use.target_name = "";
            ft_use.cast_effect = -1;
            ft_use.proc = 0;
            ft_use.use_item = -1;
            ft_use.use_equip = 0;
            // effect_mod, damage_mod and dmg_fraction reset to 1f, the neutral value for a
            // multiplier. Resetting them to 0 would zero out any result they scale.
            ft_use.effect_mod = 1f;
            for (a = 0; a < 10; a++) { ft_use.damage[a] = 0; }
            for (a = 0; a < 10; a++) { ft_use.damage_mod[a] = 1f; }
            ft_use.heal = 0;
            ft_use.mana = 0;
            ft_use.mana_loss = 0;
            ft_use.rez = 0;
            ft_use.damage_special = 0;
            ft_use.heal_special = 0;
            ft_use.target_x = -1;
            ft_use.target_y = -1;
            ft_use.offset_x = 0;
            ft_use.offset_y = 0;
            ft_use.swinging = 0;
            ft_use.dmg_fraction = 1f;
            ft_use.sound = -1;
            ft_use.end_fight = -1;
            ft_use.wait_press = 0;
            ft_use.looting = 0;
            ft_use.waiting_for_disp_to_end = 0;
            ft_use.will_trigger_disp_when_started = 0;
            // The default wait is one second, so almost every caller here sets wait_time to 0 for
            // entries that should play straight away.
            ft_use.wait_time = 1f;
        }

        // This will add a new line to the fight text log. The log holds up to 900
        // entries; the oldest is removed.
        private void add_fight_text(int color, int icon, string text)
        {
            int a;

            // While debug_test is 1, nothing is logged at all, and empty or null text is silently
            // dropped too.
            if (debug_test == 1) { return; }

            if (text == null) { return; }
            if (text.Length < 1) { return; }

            // Slot 0 always holds the newest line. Older lines move up one slot, and the line in
            // slot 899 falls off when a new one is added.
            for (a = 899; a >= 0; a--)
            {
                if (a > 0)
                {
                    fight_text[a].active = fight_text[a - 1].active;
                    fight_text[a].text = "";
                    fight_text[a].text = fight_text[a - 1].text;
                    fight_text[a].color = fight_text[a - 1].color;
                    fight_text[a].tile = fight_text[a - 1].tile;
                    fight_text[a].damage = fight_text[a - 1].damage;
                    fight_text[a].healed = fight_text[a - 1].healed;
                    fight_text[a].swings = fight_text[a - 1].swings;
                    fight_text[a].miss = fight_text[a - 1].miss;
                    fight_text[a].dodge = fight_text[a - 1].dodge;
                    fight_text[a].block = fight_text[a - 1].block;
                    fight_text[a].crit = fight_text[a - 1].crit;
                    fight_text[a].fail = fight_text[a - 1].fail;
                    fight_text[a].action = fight_text[a - 1].action;
                }
                else
                {
                    // action is 1 for lines added while the fight is still running (fight_ended ==
                    // 0) and 0 for lines added after it ended.
                    if (fight_ended == 0) { fight_text[a].action = 1; }
                    else { fight_text[a].action = 0; }
                    fight_text[a].active = true;
                    fight_text[a].text = "";
                    fight_text[a].text = text;
                    fight_text[a].color = color;
                    fight_text[a].tile = icon;
                    // Each new line starts with its damage, healing and hit-result counters at
                    // zero. Code elsewhere may fill them in later on slot 0.
                    fight_text[a].damage = 0;
                    fight_text[a].healed = 0;
                    fight_text[a].crit = 0;
                    fight_text[a].dodge = 0;
                    fight_text[a].block = 0;
                    fight_text[a].fail = 0;
                    fight_text[a].miss = 0;
                    fight_text[a].swings = 0;
                }
            }
        }

        // ================================================================================
        // Battle Logic
        // ================================================================================

        // This will determine if the fight should end, either because all of the PCs
        // have been defeated, or because all of the enemies have been defeated.
        // This simply displays a matching thread message; it does not clean up the
        // needed persistent information.
        private void check_fight_end()
        {
            // c is reused as a found-someone flag for each side, f holds a button index, e tracks
            // the highest enemy level, and b counts party members still standing.
            int a, b, c, d, e, f;
            string msg = "";
            int ex, japplied;
            float fex, fdrop;

            // Once fight_ended is set, later calls return at once, so the end messages and rewards
            // are queued only once per fight.
            if (fight_ended > 0) { return; }

            // count PCs
            c = 0;
            // Party slots are 0 to 3. A slot counts as standing when it is active and its stat[8]
            // is positive.
            for (a = 0; a < 4; a++)
            {
                if (pc[a].active == 1)
                {
                    if (pc[a].stat[8] > 0)
                    {
                        c = 1;
                    }
                }
            }

            if (c == 0)
            {
                fight_ended = 1;
                // The pause button becomes the closing OK button. It starts disabled, and
                // fight_paused is cleared so the queued end threads can play.
                f = find_button(BTN_FIGHT_PAUSE);
                button[f].text = "OK";
                button[f].type = BTN_FIGHT_OK;
                button[f].disabled = true;
                fight_paused = false;

                // Each enemy still standing (slots 7 to 26) gets a zero-wait thread with itself as
                // both source and target, placed at its battle anchor.
                for (a = 7; a < 27; a++)
                {
                    if (pc[a].active == 1)
                    {
                        if (pc[a].stat[8] > 0)
                        {
                            clear_fight_thread();
                            ft_use.target = a;
                            ft_use.source = a;
                            ft_use.target_x = pc[a].battle.anchor.X;
                            ft_use.target_y = pc[a].battle.anchor.Y;
                            ft_use.wait_time = 0;
                            next_thread = insert_fight_thread(next_thread);
                        }
                    }
                }

                // A plain two-second wait thread comes before the final message. The message
                // carries end_fight 17 and wait_press 1, so it holds until the player presses
                // something.
                clear_fight_thread();
                ft_use.wait_time = 2;
                next_thread = insert_fight_thread(next_thread);
                clear_fight_thread();
                ft_use.end_fight = 17;
                ft_use.text = "Your party has fallen after " + fight_round + " round(s)...";
                ft_use.wait_time = 0;
                ft_use.wait_press = 1;
                next_thread = insert_fight_thread(next_thread);

                // Every thread after the newly queued ones is deactivated, so actions queued
                // earlier in the round do not play after the end message.
                for (a = next_thread; a < 500; a++)
                {
                    fight_thread[a].active = false;
                }

                return;
            }

            // The enemy side is checked only when some party member is still standing. If both
            // sides were down at once, the defeat path above would already have returned.
            c = 0;
            for (a = 7; a < 27; a++)
            {
                if (pc[a].active == 1)
                {
                    if (pc[a].stat[8] > 0)
                    {
                        c = 1;
                    }
                }
            }

            if (c == 0)
            {
                fight_ended = 1;
                f = find_button(BTN_FIGHT_PAUSE);
                // On victory the same button is relabelled "Continue" but keeps the BTN_FIGHT_OK
                // type and also starts disabled.
                button[f].text = "Continue";
                button[f].type = BTN_FIGHT_OK;
                button[f].disabled = true;
                fight_paused = false;

                for (a = 0; a < 4; a++)
                {
                    if (pc[a].active == 1)
                    {
                        if (pc[a].stat[8] > 0)
                        {
                            clear_fight_thread();
                            ft_use.target = a;
                            ft_use.source = a;
                            ft_use.target_x = pc[a].battle.anchor.X;
                            ft_use.target_y = pc[a].battle.anchor.Y;
                            ft_use.wait_time = 0;
                            next_thread = insert_fight_thread(next_thread);
                            // Surviving party members also get a self-targeted thread, and their
                            // pending action flag is cleared so no queued attack fires after
                            // victory.
                            pc[a].battle.action_ready = 0;
                        }
                    }
                }

                clear_fight_thread();
                ft_use.wait_time = 2;
                next_thread = insert_fight_thread(next_thread);

                clear_fight_thread();
                ft_use.end_fight = 15;
                ft_use.text = "You have defeated your enemies in " + fight_round + " round(s)!";
                ft_use.wait_time = 0;
                ft_use.wait_press = 1;
                next_thread = insert_fight_thread(next_thread);

                // give exp points and gold
                fex = 0;
                fdrop = 0;
                b = 0;
                e = 0;
                for (a = 0; a < 27; a++)
                {
                    if (pc[a].active == 1 && a >= 7)
                    {
                        // The gold from one enemy is the spread result for (level + 1)² / 2 with
                        // 0.25, times its rating, floored at 1. A level 3 enemy passes 16 / 2 = 8
                        // to get_spread_result.
                        d = (int)(get_spread_result((float)Math.Pow((double)pc[a].level + 1, 2) / 2f, 0.25f) * pc[a].rating);
                        if (d < 1) { d = 1; }
                        fex += d;
                        // The experience from one enemy is level² × rating, floored at 1 and then
                        // multiplied by 4. A level 3 enemy with rating 1 gives 9 × 4 = 36.
                        d = (int)(Math.Pow(pc[a].level, 2) * pc[a].rating);
                        if (d < 1) { d = 1; }
                        fdrop += d * 4;
                        // e ends as the highest level among the active enemy slots. It is used
                        // below to reduce experience for members who outlevel the fight.
                        if (pc[a].level > e) { e = pc[a].level; }
                    }
                }

                // All of the gold goes into the party pool, truncated to an int. It is not split
                // between members.
                japplied = (int)fex;
                party.gold += japplied;
                clear_fight_thread();
                ft_use.text = "You find " + japplied + " gold!";
                ft_use.wait_time = 0;
                next_thread = insert_fight_thread(next_thread);

                b = 0;
                for (a = 0; a < 4; a++)
                {
                    if (pc[a].active == 1 && pc[a].stat[8] > 0)
                    {
                        b++;
                    }
                }

                // The experience total is split evenly among standing members. For example, 36
                // shared by 2 gives 18 each, and any share that comes out below 1 is raised to 1.
                ex = (int)(fdrop / b);
                if (ex < 1) { ex = 1; }
                for (a = 0; a < 4; a++)
                {
                    if (pc[a].active == 1 && pc[a].stat[8] > 0)
                    {
                        fex = ex;
                        // A member above the highest enemy level loses 15% per level of
                        // difference, but only when that enemy level is above 4. A member at level
                        // 8 after a level 6 fight gets 100 reduced by 30% to 70. At seven or more
                        // levels above, the result drops below 1 and is then raised to 1.
                        d = pc[a].level - e;
                        if (d > 0)
                        {
                            if (e > 4)
                            {
                                fex -= fex * (0.15f * d);
                            }
                        }
                        d = (int)fex;
                        if (d < 1) { d = 1; }
                        clear_fight_thread();
                        ft_use.text = pc[a].name + " earns " + d + " experience!";
                        ft_use.wait_time = 0;
                        next_thread = insert_fight_thread(next_thread);
                        // give_exp may queue level-up or cap messages straight after this member's
                        // "earns" line.
                        give_exp(a, d);
                    }
                }

                // do some looting
                // clear the loot
                for (d = 0; d < 90; d++)
                {
                    fight.loot[d].name = "";
                    fight.loot[d].description = "";
                    fight.loot[d].num = 0;
                }

                // anyloot counts the drops found in this fight. It also indexes the next free
                // fight.loot slot and decides when the "treasure" header is queued.
                int anyloot = 0;
                int pe;
                item_struct drop = default(item_struct);
                drop.name = "";
                drop.description = "";
                drop.num = 0;

                // Pass a = -1 handles fight-wide finds that no enemy dropped. Passes 0 to 26 then
                // look at each slot, though only enemy slots 7 and up can drop items.
                for (a = -1; a < 27; a++)
                {
                    // Only drop.num is reset between passes. The rest of drop keeps the last
                    // copied item until copy_item overwrites it, so drop.num alone decides whether
                    // a drop happened.
                    drop.num = 0;
                    msg = "You found ";

                    if (a == -1)
                    {
                        if (show_chat == 1)
                        {
                            // With show_chat on there is a 2% roll (1 to 100, at most 2), which
                            // always passes for admin. That roll then picks item 30 on 1–3 (3%),
                            // item 29 on 4–15 (12%), and item 28 otherwise (85%).
                            if (random.Next() % 100 + 1 <= 2 || admin > 0)
                            {
                                b = (random.Next() % 100 + 1); //Make it more rare to get these loot items
                                if (b <= 3)
                                { d = 30; }
                                else if (b <= 15)
                                { d = 29; }
                                else { d = 28; }
                                copy_item(ref item[d], ref drop);
                                drop.num = 1;
                                msg = "What luck! You can purchase goods online with this ";
                            }
                        }

                        if (drop.num == 0)
                        {
                            d = 0;
                            // In zones 39 to 49 there is a 1% roll for one of items 32 to 35,
                            // picked evenly by random.Next() % 4. It is tried only if the chat
                            // drop above did not happen.
                            if (party.zone >= 39 && party.zone <= 49)
                            {
                                if (random.Next() % 100 + 1 <= 1 || admin > 0)
                                {
                                    d = 32 + random.Next() % 4;
                                }
                            }

                            if (d > 0)
                            {
                                copy_item(ref item[d], ref drop);
                                drop.num = 1;
                                msg = "You've found: ";
                            }
                        }

                        // A map of the current zone can turn up with a 2% roll when the party has
                        // no map yet and the zone's own map field is -1. It is announced with
                        // looting -10 and never enters fight.loot.
                        if (party.has_map[party.zone] < 1 && zone[party.zone].map == -1)
                        {
                            if (random.Next() % 100 + 1 <= 2 || admin > 0)
                            {
                                clear_fight_thread();
                                ft_use.text = "You've found a Map of the area!";
                                ft_use.wait_time = 0;
                                ft_use.looting = -10;
                                ft_use.wait_time = 0;
                                ft_use.wait_press = 1;
                                next_thread = insert_fight_thread(next_thread);
                                party.has_map[party.zone]++;
                                if (show_chat == 1)
                                {
                                    add_http_req("GS|fight_map|" + party.zone);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The default message starts as "You found <enemy name>". It is replaced
                        // below by "<name> dropped " when the name is longer than one character.
                        msg = msg + pc[a].name;
                        // Only active enemies at or below level_cap can drop anything, so enemies
                        // above the cap give no loot.
                        if (pc[a].active == 1 && a >= 7 && pc[a].level <= level_cap)
                        {
                            // Maybe drop an item
                            d = 0;
                            if (a >= 7)
                            {
                                // fight.list is indexed by enemy slot minus 7. The values 110 and
                                // 109 always drop items 22 and 23 and skip the boss and random
                                // rolls.
                                if (fight.list[a - 7] == 110) { d = 22; }
                                else if (fight.list[a - 7] == 109) { d = 23; }
                            }
                            if (d == 0)
                            {
                                // Good chance at gear if boss
                                if (pc[a].battle.boss >= 1 && party.zone != 4 && fight.test == 0)
                                {
                                    if (pc[a].extra_elem > 0)
                                    { pe = pc[a].extra_elem; }
                                    else if (pc[a].elem > 0)
                                    { pe = pc[a].elem; }
                                    else { pe = any_elem(); }
                                    d = gen_item(-3, pc[a].level, pe, 0);
                                    if (show_chat == 1)
                                    {
                                        add_http_req("GS|fight_drop|" + pack_text(item[d].name + " from " + pc[a].name));
                                    }
                                }
                                else
                                {
                                    b = random.Next() % 1000 + 1;
                                    // The roll is 1..1000, so the drop chance is 12.5%. Admin is
                                    // guaranteed one drop per fight. Rolls up to 40 use
                                    // one generator type and the rest use another.
                                    if (b <= 125 || (anyloot == 0 && admin > 0))
                                    {
                                        // Among the 12.5% of rolls that drop, rolls 1–40 (4%
                                        // overall) use generator type -6 and are reported online.
                                        // Rolls 41–125 (8.5%) use type -7 and are not reported.
                                        if ((b <= 40) || (admin > 0 && anyloot == 0))
                                        {
                                            d = gen_item(-6, pc[a].level, 0, 0);
                                            if (show_chat == 1)
                                            {
                                                add_http_req("GS|fight_drop|" + pack_text(item[d].name + " from " + pc[a].name));
                                            }
                                        }
                                        else
                                        {
                                            d = gen_item(-7, pc[a].level, 0, 0);
                                        }
                                    }
                                }
                            }

                            // gen_item and the fixed cases all give an index into item, and 0
                            // means nothing dropped. The found item is copied into drop, not
                            // referenced.
                            if (d > 0)
                            {
                                copy_item(ref item[d], ref drop);
                                drop.num = 1;
                                if (pc[a].name.Length > 1)
                                {
                                    msg = pc[a].name + " dropped ";
                                }
                            }
                        }
                    }
                    if (drop.num > 0)
                    {
                        // The first drop of the fight queues a one-second "You've found treasure!"
                        // header with looting 1. Each drop then gets its own line with looting 2.
                        if (anyloot == 0)
                        {
                            clear_fight_thread();
                            ft_use.looting = 1;
                            ft_use.text = "You've found treasure!";
                            ft_use.wait_time = 1;
                            next_thread = insert_fight_thread(next_thread);
                        }
                        clear_fight_thread();
                        ft_use.text = msg + drop.name + "!";
                        ft_use.wait_time = 0;
                        ft_use.looting = 2;
                        next_thread = insert_fight_thread(next_thread);
                        // Only the first 90 drops fit into fight.loot. Later ones are still
                        // announced and counted but cannot be taken.
                        if (anyloot < 90)
                        {
                            copy_item(ref drop, ref fight.loot[anyloot]);
                        }
                        anyloot++;
                    }
                }
                // The closing prompt with looting 3 and wait_press is queued only when at least
                // one item dropped.
                if (anyloot > 0)
                {
                    clear_fight_thread();
                    ft_use.looting = 3;
                    ft_use.text = "Click the items to take below...";
                    ft_use.wait_time = 0;
                    ft_use.wait_press = 1;
                    next_thread = insert_fight_thread(next_thread);
                }
                for (a = next_thread; a < 500; a++)
                {
                    fight_thread[a].active = false;
                }

                return;
            }
        }
        /// <summary>
        /// Adds ex experience to member p. Each time stat[11] plus ex reaches stat_base[11], it
        /// levels p up through level_pc and carries the excess forward, until the excess no longer
        /// reaches the next threshold or the level cap stops it.
        /// </summary>
        private void give_exp(int p, int ex)
        {
            int pc_level = 0;
            bool capped = false;
            // Worked example: stat[11] 80, stat_base[11] 100, ex 50. The loop enters, ex becomes
            // 50 − 20 = 30, and level_pc runs. The check then repeats against the new threshold.
            while (pc[p].stat[11] + ex >= pc[p].stat_base[11])
            {
                // At the cap, the "reached the cap" message is queued only while stat[11] is still
                // below the threshold. Once stat[11] is pinned to the threshold, later calls set
                // it again without repeating the message, and any excess is thrown away.
                if (pc[p].level >= level_cap)
                {
                    if (pc[p].stat[11] < pc[p].stat_base[11])
                    {
                        clear_fight_thread();
                        ft_use.text = pc[p].name + " has reached the current experience level cap!";
                        ft_use.wait_time = 0;
                        ft_use.looting = 6;
                        next_thread = insert_fight_thread(next_thread);
                        ft_use.wait_time = 1;
                    }
                    pc[p].stat[11] = pc[p].stat_base[11];
                    capped = true;
                    break;
                }
                // level_pc clears stat[11], so what is left over after the line is kept in ex.
                ex -= (int)Math.Ceiling(pc[p].stat_base[11] - pc[p].stat[11]);

                // Level-up messages and the online level report happen only in mode 5. In other
                // modes levels are still gained, just with nothing announced.
                if (mode.id == 5)
                {
                    clear_fight_thread();
                    ft_use.text = pc[p].name + " has gained a level and is now a level " + (pc[p].level + 1) + " " + cls[pc[p].cls].name + "!";
                    ft_use.wait_time = 0;
                    ft_use.looting = 5;
                    next_thread = insert_fight_thread(next_thread);

                    if (pc_level < pc[p].level + 1)
                    {
                        pc_level = pc[p].level + 1;
                    }
                }

                level_pc(p, pc[p].level + 1);

                if (mode.id == 5)
                {
                    // After level_pc, the most recently inserted thread is made to wait for a
                    // press, so the player must acknowledge each level gained.
                    fight_thread[next_thread - 1].wait_press = 1;
                }
            }
            if (!capped)
            {
                pc[p].stat[11] += ex;
            }
            // Only the highest level reached in this call is reported, once, after all the
            // level-ups are done.
            if (show_chat == 1 && pc_level > 0)
            {
                add_http_req("GS|level|" + pc_level);
            }
        }
        /// <summary>
        /// Picks where the party reappears after a defeat by setting hold_x, hold_y and hold_zone.
        /// The default is zone 0's safe point, and hold_vehicle is always cleared.
        /// </summary>
        private void died_zone()
        {
            int new_safe = party.zone;
            // The location of pc[0] is divided by FISH_TS to get tile coordinates for the region
            // checks in zone 1.
            int pc_x = (int)(pc[0].loc.X / FISH_TS);
            int pc_y = (int)(pc[0].loc.Y / FISH_TS);
            hold_x = zone[0].safe_x;
            hold_y = zone[0].safe_y;
            hold_zone = 0;
            hold_vehicle = 0;

            if (new_safe == 1)
            {
                // Zone 1 is split up by position. Tiles x 384–511 and y 200–411 send the party to
                // zone 10, and rows above 176 send it to zone 22. Anywhere else in zone 1 falls
                // through to the death_zone check below.
                if (pc_x >= 384 && pc_x <= 511 && pc_y >= 200 && pc_y <= 411)
                {
                    hold_x = zone[10].safe_x;
                    hold_y = zone[10].safe_y;
                    hold_zone = 10;
                    return;
                }
                else if (pc_y < 176)
                {
                    hold_x = zone[22].safe_x;
                    hold_y = zone[22].safe_y;
                    hold_zone = 22;
                    return;
                }
            }
            if (new_safe == 3 || new_safe == 4)
            {
                // Zones 3 and 4 always return the party to the fixed point 41, 26 in zone 0.
                hold_x = 41;
                hold_y = 26;
                hold_zone = 0;
                return;
            }
            // A zone's death_zone, when it is not negative, names the zone whose safe point is
            // used. A negative value keeps the zone 0 default.
            if (zone[new_safe].death_zone >= 0)
            {
                hold_x = zone[zone[new_safe].death_zone].safe_x;
                hold_y = zone[zone[new_safe].death_zone].safe_y;
                hold_zone = zone[new_safe].death_zone;
            }
        }
        // This will return an index of a PC or an enemy based on the passed index.
        // Often during combat a dead or inactive target may be selected, so this will work
        // to determine a new, valid target. The tar parameter is expected to be from 0 to
        // 27 but the types are not checked.
        private int get_valid_target(int tar)
        {
            int a;

            // Values 5 and 6 are not handled apart from other targets. Tracing tar 5: it fails the
            // range test, matches neither group in the search, and falls back to 7.
            if (tar == 4 || tar == 27) { return tar; } // nothing to check because this is an all allies or enemies shoot... but early out

            if (pc[tar].active == 1)
            {
                if ((tar >= 0 && tar < 4) || (tar >= 7 && tar < 27))
                {
                    if (pc[tar].stat[8] > 0) { return tar; }
                }
            }

            // at this point, we asked for a dead or inactive target, so
            // find the first valid
            for (a = 0; a < 27; a++)
            {
                if (pc[a].active == 1 && pc[a].stat[8] > 0)
                {
                    // just shoot for the same general group first
                    if ((tar < 4 && a < 4) || (tar >= 7 && a >= 7))
                    {
                        return a;
                    }
                }
            }
            // still haven't found it, so fall back to the first slot of the group
            if (tar < 4) { return 0; } else { return 7; }
        }


        // Sleeping some buffs will prevent any actions
        private int sleeping(int p)
        {
            float x, y, z;

            for (int a = 0; a < 10; a++)
            {
                if (pc[p].buff[a].dur > 0)
                {
                    // Each flag is cast to int before the test, so a fractional value such as 0.5
                    // becomes 0 and does not count.
                    x = (int)effect[pc[p].buff[a].effect].sleep;
                    y = (int)effect[pc[p].buff[a].effect].confuse;
                    z = (int)effect[pc[p].buff[a].effect].paralyze;
                    if (z > 0)
                    {
                        return 3; // foe paralyse buff
                    }
                    if (x > 0)
                    {
                        return 1; // foe sleep buff
                    }
                    else if (y > 0)
                    {
                        return 2; // foe confuse buff
                    }
                }
            }

            return 0;
        }

        // Something wakes a person out of their sleep
        private void wakeup(int p, int wtype)
        {
            for (int a = 0; a < 10; a++)
            {
                if (pc[p].buff[a].dur > 0)
                {
                    if (effect[pc[p].buff[a].effect].sleep > 0)
                    {
                        // Setting dur to 0 is enough to end a buff, because sleeping and this loop
                        // both skip slots whose dur is not positive.
                        pc[p].buff[a].dur = 0;
                    }
                    if (effect[pc[p].buff[a].effect].confuse > 0)
                    {
                        if (wtype == 1) // only if taking damage
                        {
                            pc[p].buff[a].dur = 0;
                        }
                    }
                    if (effect[pc[p].buff[a].effect].paralyze > 0)
                    {
                        if (wtype == 2) // only if taking bad buff
                        {
                            pc[p].buff[a].dur = 0;
                        }
                    }
                }
            }
        }

        // =========================================================================================
        // This function works to set up animation effect (both graphical and otherwise) for casting
        // a battle effect
        // =========================================================================================

        private void cast_battle(int e, float mod, int pre_pair, int target, float sx, float sy, int proc)
        {
            float fst = 0;
            float mx, my, tx, ty;
            float a;
            int i, x, p, sound;
            float angle;
            int s = cur_thread;

            p = fight_thread[s].source; // get the source from the original thread

            // Gather up special animation effects for this batch of spells.
            // This requires cycling through all potential targets and determining how
            // many times they would be animated, as well as some initial display.
            fst = 0f;
            int aret, nt;
            // One sound is chosen for the whole cast. Harmful effects with a duration use 20,
            // harmful instant effects use 25 (24 when aimed at all enemies), and helpful ones use
            // 17 with a duration or 23 without. Only the first thread created gets it, because
            // aret is then set to 0.
            aret = 0;
            if (effect[e].bad == true)
            {
                if (effect[e].dur > 0) { aret = 20; }
                else
                {
                    aret = 25;
                    if (target == 27) { aret = 24; }
                }
            }
            else
            {
                if (effect[e].dur > 0) { aret = 17; } else { aret = 23; }
            }
            for (nt = 0; nt < 27; nt++)
            {
                // don't allow casting on the dead unless it's an action to bring guys back
                x = 0;
                // Target 27 hits every slot from 7 to 26 and target 4 hits slots 0 to 3. Any other
                // target hits only that slot, and only if it is a valid party or enemy slot.
                if (nt >= 7 && target == 27) { x = 1; } // all enemies
                else if (nt < 4 && target == 4) { x = 1; } // all party members
                else if (nt < 4 && nt == target && target < 4) { x = 1; }
                else if (nt >= 7 && nt == target && target >= 7 && target < 27) { x = 1; }
                if (x == 1 && pc[nt].active == 1)
                {
                    // A slot that is down is skipped unless the effect has rez, so only reviving
                    // effects reach fallen targets.
                    if (effect[e].rez > 0 || pc[nt].stat[8] > 0)
                    {
                        if (effect[e].animation == 1)
                        {
                            //1 Heal animation
                            a = effect[e].animation_val;
                            fst = 0f;
                            // The heal animation splits one target's effect over animation_val
                            // threads. Each gets dmg_fraction 1/val + 0.005, so with val 4 each
                            // applies 0.255 and together they apply 1.02 of the effect.
                            for (i = 0; i < a; i++)
                            {
                                clear_fight_thread();
                                if (aret > 0) { ft_use.sound = aret; aret = 0; }
                                ft_use.target = ft_use.target = nt;
                                ft_use.source = fight_thread[s].source; // keep it the same
                                ft_use.wait_time = 0;
                                ft_use.cast_effect = e;
                                ft_use.proc = proc;
                                ft_use.dmg_fraction = 1f / effect[e].animation_val + 0.005f;
                                ft_use.effect_mod = mod;
                                // Every part waits for the display with id next_disp_pair to end,
                                // then when started triggers its own display id next_disp_pair + 1
                                // + i.
                                ft_use.waiting_for_disp_to_end = next_disp_pair;
                                ft_use.will_trigger_disp_when_started = (next_disp_pair + 1 + i);
                                next_thread = insert_fight_thread(next_thread);

                                // use the target to determine this modifier instead of the source
                                if (ft_use.target == p)
                                {
                                    mx = sx;
                                    my = sy;
                                }
                                else
                                {
                                    mx = pc[ft_use.target].battle.anchor.X + tile[pc[ft_use.target].tile].rect.Width / 2;
                                    my = pc[ft_use.target].battle.anchor.Y + tile[pc[ft_use.target].tile].rect.Height / 2;
                                }

                                create_cast_effect(
                                    effect[e].animation, // which animation to use
                                    effect[e].particle, // basic particle to represent somewhere in the animation
                                    12 + random.Next() % 08,
                                    fst, // delay in seconds before activation
                                    next_disp_pair, // id for this display thread
                                    pre_pair, // id for pre-displays - must be active, otherwise postpone this one
                                    sx, sy, // where the character is standing
                                    mx, my, // this is the destination, because it will delegate the rest of the points out
                                    400, // part 1 distance to travel
                                    0, // part 2 distance to travel
                                    random.Next() % 360 // direction to send outs from the starting point
                                );

                                // Each later part starts 0.1 s after the one before, so parts
                                // arrive one after another rather than all at once.
                                fst = fst + 0.1f;

                                // add another one that doesn't travel, but just spins
                                Rectangle rct = new Rectangle((int)(mx - 16 + random.Next() % 33), (int)(my - 16 + random.Next() % 33), 16, 16);
                                x = add_disp(ref rct, effect[e].particle, "", .5f, 4, 0); // on top of the other one
                                disp[x].world = true;
                                disp[x].loc.show_rot = 1;
                                disp[x].loc.spin_ps = 1600;
                                disp[x].loc.fade = false;
                                disp[x].waiting_for_thread_to_start = (next_disp_pair + 1 + i);
                            }


                            next_disp_pair = next_disp_pair + 2 + i; // advance past 2 and how many threads we setup
                        }
                        else if (effect[e].animation == 3)
                        {
                            // Meteor animation
                            clear_fight_thread();
                            if (aret > 0) { ft_use.sound = aret; aret = 0; }
                            ft_use.target = ft_use.target = nt;
                            ft_use.source = fight_thread[s].source; // keep it the same
                            ft_use.wait_time = 0;
                            ft_use.cast_effect = e;
                            ft_use.effect_mod = mod;
                            ft_use.proc = proc;

                            mx = pc[ft_use.target].battle.anchor.X + tile[pc[ft_use.target].tile].rect.Width;
                            // The meteor aims at the right edge of the target's tile and 1.75 tile
                            // heights below its anchor. The thread starts its display
                            // next_disp_pair when the thread begins.
                            my = pc[ft_use.target].battle.anchor.Y + tile[pc[ft_use.target].tile].rect.Height * 1.75f;

                            create_cast_effect(
                                effect[e].animation, // which animation to use
                                PARTICLE_FIREBALL, // basic particle to represent somewhere in the animation
                                24,
                                0,
                                0, // this won't be an animation, just the sprite moving
                                next_disp_pair, // id for pre-displays - must be active, otherwise postpone this one
                                sx, sy, // where the character is standing
                                mx, my, // this is the destination, because it will delegate the rest of the points out
                                0, // part 1 distance to travel
                                0, // part 2 distance to travel
                                6 // not used, not an animation
                            );

                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            next_thread = insert_fight_thread(next_thread);
                        }
                        else if (effect[e].animation == 5)
                        {
                            // Element animation
                            clear_fight_thread();
                            if (aret > 0) { ft_use.sound = aret; aret = 0; }
                            ft_use.target = ft_use.target = nt;
                            ft_use.source = fight_thread[s].source; // keep it the same
                            ft_use.wait_time = 0;
                            ft_use.cast_effect = e;
                            ft_use.proc = proc;
                            ft_use.effect_mod = mod;

                            // The element animation uses the tile of the effect's element as its
                            // particle and aims at the lower right corner of the target tile.
                            mx = pc[ft_use.target].battle.anchor.X + tile[pc[ft_use.target].tile].rect.Width;
                            my = pc[ft_use.target].battle.anchor.Y + tile[pc[ft_use.target].tile].rect.Height;

                            create_cast_effect(
                                effect[e].animation, // which animation to use
                                elem[effect[e].elem].tile, // basic particle to represent somewhere in the animation
                                24,
                                0,
                                0,
                                next_disp_pair, // id for pre-displays - must be active, otherwise postpone this one
                                sx, sy, // where the character is standing
                                mx, my, // this is the destination, because it will delegate the rest of the points out
                                0, // part 1 distance to travel
                                0, // part 2 distance to travel
                                6 // not used, not an animation
                            );

                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            next_thread = insert_fight_thread(next_thread);
                        }
                        else if (effect[e].animation == 4)
                        {
                            // Thrown animation
                            clear_fight_thread();
                            ft_use.target = ft_use.target = nt;
                            ft_use.source = fight_thread[s].source; // keep it the same

                            mx = pc[ft_use.target].battle.anchor.X + tile[pc[ft_use.target].tile].rect.Width;
                            my = pc[ft_use.target].battle.anchor.Y + tile[pc[ft_use.target].tile].rect.Height;

                            // The thrown effect starts 400 pixels left of the target and one
                            // screen height above it, and travels along the angle from there to
                            // the target.
                            tx = mx - 400;
                            ty = my - GAME_H;

                            angle = get_angle(tx, ty, mx, my);
                            sound = effect[e].particle;
                            // PARTICLE_ORANGE is swapped for PARTICLE_FIREBALL for the flying part
                            // only. The burst below still uses the effect's own particle.
                            if (sound == PARTICLE_ORANGE) { sound = PARTICLE_FIREBALL; }
                            create_cast_effect(
                                effect[e].animation, // which animation to use
                                sound, // basic particle to represent somewhere in the animation
                                16,
                                fst,
                                next_disp_pair, // id for this display thread
                                pre_pair, // id for pre-displays - must be active, otherwise postpone this one
                                tx, ty, // where the character is standing
                                mx, my, // this is the destination, because it will delegate the rest of the points out
                                700, // part 1 distance to travel
                                0, // part 2 distance to travel
                                angle // direction to send outs from the starting point
                            );

                            if (aret > 0) { ft_use.sound = aret; aret = 0; }
                            ft_use.cast_effect = e;
                            ft_use.proc = proc;
                            ft_use.effect_mod = mod;
                            ft_use.wait_time = 0;
                            // The thread waits for the thrown display to end, then when it starts
                            // it triggers the burst display with id next_disp_pair + 1, so the
                            // burst appears on impact.
                            ft_use.waiting_for_disp_to_end = next_disp_pair;
                            ft_use.will_trigger_disp_when_started = next_disp_pair + 1;

                            create_cast_effect(
                                3, // burst animation
                                effect[e].particle, // use the disp to grab the spell element
                                24,
                                0,
                                0, // this won't really be used, but do it anyway
                                next_disp_pair + 1, // id for this display thread
                                sx, sy, // where the character is standing
                                mx, my, // this is the destination, because it will delegate the rest of the points out
                                0, // part 1 distance to travel
                                0, // part 2 distance to travel
                                6 // not used, not an animation
                            );

                            next_thread = insert_fight_thread(next_thread);
                            // Successive thrown targets are staggered by 0.03 s. fst is not reset
                            // between targets in this branch.
                            fst = fst + .03f;

                            next_disp_pair = next_disp_pair + 2;
                        }
                        // Every target that was hit moves the display id counter on by 100, even
                        // when its animation value matched none of the branches and no thread was
                        // queued.
                        next_disp_pair = next_disp_pair + 100;
                    }
                }
            }
        }

        // Files
        private void handle_files()
        {
            if (que_save > 0)
            {
                file_status = "Saving to Slot " + (file_slot + 1) + ", please wait...";
                // The autosave and savestate slots replace the numbered "Slot n" text. file_slot
                // is zero-based, so slot 0 shows as "Slot 1".
                if (file_slot == autosave)
                {
                    file_status = "Autosaving, please wait...";
                }
                if (file_slot == savestate)
                {
                    file_status = "Saving state and exiting, please wait...";
                }
                // save_game runs on the second call, one call after the status text was first set.
                // The counter then runs on to 30 before it clears.
                if (que_save == 2)
                {
                    save_game(file_slot);
                }
                que_save++;
                if (que_save > 30)
                {
                    que_save = 0;
                    // Saving the state slot ends by starting a fade-out into hold mode with
                    // hold_id 2.
                    if (file_slot == savestate)
                    {
                        mode.hold = 1;
                        mode.hold_id = 2;
                        mode.fade_out = true;
                    }
                }
            }

            if (que_load > 0)
            {
                file_status = "Loading Slot " + (file_slot + 1) + ", please wait...";
                // The load itself runs when que_load reaches 2. que_load is then cleared, which
                // ends the load sequence.
                if (que_load == 2)
                {
                    load_game(file_slot, load_preview);
                    que_load = 0;
                    // When load_preview is non-zero, the data is only read for preview and the
                    // game does not move anywhere.
                    if (load_preview == 0)
                    {
                        if (file_slot == savestate)
                        {
                            // A loaded savestate is removed from disk and marked with status 2, so
                            // the same state cannot be loaded again.
                            DeleteFromDisk("slot_5"); // clear out the saved state
                            savegame[savestate].status = 2;
                        }
                        // The hold values point at where the loaded party stands. Mode 4 then
                        // places the party there before entering the main game mode.
                        hold_zone = party.zone;
                        hold_x = (int)pc[0].loc.X;
                        hold_y = (int)pc[0].loc.Y;
                        hold_npc = -1;
                        hold_vehicle = party.vehicle;
                        update_stats();
                        change_mode(4); // go into the hold area, which will then go to the main game mode
                    }
                }
                else
                {
                    que_load++;
                }
            }
        }

    }
}
