using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

// For the file i/o

using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using Color = Microsoft.Xna.Framework.Color;

#if Windows
using System.Windows.Forms;	// For the file save dialog
#endif

#if ANDROID
using Android.Content;
using ObneRia;
using Plugin.StoreReview;
using Kochava;
#endif


namespace TalraRio
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {

        #region Battle Section

        #region Action Loop

        // This routine is run each frame if the fight is active.  The purposes of this routine
        // are to update the entity's stats (such as buffs, debuffs, damage and healing over time), 
        // but most importantly kick off the next fight_thread, which in turn triggers events
        // for what happens during battle, such as attacks, spell casting, updating stats,
        // displaying floaty text, displaying effects, healing, damage, and finally ending the battle.
        private void fight_action_loop(float timeDelta)
        {
            // If the fight is paused, just leave, doing nothing
            if (fight_paused)
                return;

            // Accumulate time for the waiting routines that presumably call this routine
            thread_time += timeDelta;

            // We want to continually run through the fight_thread and look for activity to trigger,
            // but only if we aren't still waiting for something.
            if (cur_thread >= 0 && (fight_waiting > 0 || fight_thread[cur_thread].wait_press == 1))
            {
                debug_doing += "FW" + fight_waiting.ToString() + " ";

                if (setting[2].val == 1)  // Fast battle animations modifier
                    fight_waiting -= timeDelta * 2;
                else
                    fight_waiting -= timeDelta;

                // Don't let fight_waiting accidentally go negative
                if (fight_waiting < 0)
                    fight_waiting = 0;

                return;
            }

            int n = cur_thread,  // Initial index we are starting from, restored if the thread has to wait
                b,  // Index of the fight_thread currently being examined
                c,  // Loop count for several different loops
                e,  // Loop count for several different loops
                f,  // Loop count for several different loops
                g,  // Loop count for several different loops
                h,  // Loop count for several different loops
                i,  // Loop count for several different loops
                k,  // Source of a spell or effect of some kind, used for casting that information to another structure like fight_thread
                m,  // Loop count for several different loops
                p,  // Loop count for several different loops
                r,  // Roll for various dice roles in battle, such as crits, spell effects, looting, or cast ratings
                s,  // Disp_pair value sent along with some fight_thread trigger pairs for proper seqencing 
                t,  // Setting a value for the damage_special field of a fight_thread (3 for a block, 5 for a dodge, etc.)
                u = 0;  // Loop count for a do-while that looks for active fight_threads, to make certain we don't run more than a hard-coded max number of iterations looking

            float w,  // Spell power modifier, used while for casting, and updating menu images
                  x,
                  y,  // X position of the target particle of a cast
                  z,  // Y position of the target particle of a cast
                  ae, // Used in window math for item list in battle loot screen
                  @as,
                  bc;
            bool bd;

            vector2 be;
            Rectangle bf;

            do      // Loop to fetch active fight_threads that we didn't run through, continuing until we hit an active one
            {
                cur_thread++;
                if (cur_thread >= 500) cur_thread = 0;

                b = cur_thread;   // Looking through for active fight_threads.  If the fight structure has entructions at this spot, run them.
                if (u >= 499 || !fight_thread[b].active)  // If there aren't any more fight_threads to run as the battle is ending, make sure there's no other active ones left
                {
                    fight_thread[b].active = false;

                    // The battle finally ended, so wrap up battle prep and send us back to exploring
                    fight_mode = 2;
                    if (fight.ambush == 4) fight.ambush = 2;  // Turn off the group/foe's "flying off the screen" animation for battle entrance
                    else if (fight.ambush == 2) fight.ambush = 0;
                    else if (fight.ambush == 3) fight.ambush = 0;  // And for Sneak Attack

                    // Catch the edge case where a sleeping entity will still get sleep over time effects, etc., as the fight ended immediately
                    // after the entity was put to sleep, but before they could wake up or remove the "sleep over time" effect.
                    for (c = 0; c < 27; c++)
                    {
                        if (pc[c].stat[(int)STAT.HLTH] <= 0 || pc[c].active != 1 || (c >= 4 && c < 7)) continue;

                        for(e=0; e<10; e++)
                        {
                            if (pc[c].buff[e].dur > 0)
                            {
                                pc[c].buff[e].dur--;
                                if(pc[c].buff[e].dur < 1)
                                {
                                    if (c < 4)
                                        add_faded(c, e);
                                
                                    if (effect[pc[c].buff[e].effect].sleep > 0)
                                        add_fight_text(2, 0, pc[c].name + " wakes up!");

                                    if (effect[pc[c].buff[e].effect].confuse > 0)
                                        add_fight_text(2, 0, pc[c].name + " is no longer confused!");

                                    buff_faded(c, e); // Also check to see if we have to apply a spell effect that is triggered by the buff fading (like confusion for Terror)

                                }
                            }
                        }
                    }

                    // Extra endfight initiation just in case
                    if (fight_ended > 1)
                        fight_mode = fight_ended;

                    return;
                }
                bd = true;  // Set bd (thread active and able to run) to true, assuming we got this far with fight_thread[b].active

                // If there's a que'd fight_thread, check to see if we can run the current fight_thread based on what the que'd fight_thread's active entity is doing
                if (fight_thread[b].waiting_for_disp_to_end > 0 && thread_time < 2)
                {
                    cur_thread = n;  // Reset our position in the fight_thread loop so we don't skip the thread we're interested in
                    return;     // Nothing to see here, so leave
                }

                if(fight_thread[b].action >= 0 && fight_thread[b].source >= 0 && fight_thread[b].source < 27)
                {

                    // If the source of the current fight_thread is down, don't run it
                    if (pc[fight_thread[b].source].stat[(int)STAT.HLTH] < 1)
                        bd = fight_thread[b].active = false;

                    if (pc[fight_thread[b].source].active == 0)
                        bd = fight_thread[b].active = false;

                    // If our character is sleeping, don't run their actions
                    if (sleeping(fight_thread[b].source) == 1 || sleeping(fight_thread[b].source) == 3)
                        bd = fight_thread[b].active = false;
                }

                if (fight_thread[b].action >= 0 && fight_thread[b].source >= 0 && fight_thread[b].source < 27)
                {
                    if (sleeping(fight_thread[b].source) == 3 || sleeping(fight_thread[b].source) == 1 || pc[fight_thread[b].source].active != 1 || pc[fight_thread[b].source].stat[(int)STAT.HLTH] < 1)
                    {
                        fight_thread[b].active = false;
                        bd = false;

                        // Look to see whether this fight_thread holds up a disp routine, and if it does, remove the disp as well
                        for (c = 0; c < MAX_DISP; c++)
                        {
                            if (disp[c].waiting_for_thread_to_start > 0)
                            {
                                if (disp[c].active == true && disp[c].waiting_for_thread_to_start == fight_thread[b].will_trigger_disp_when_started)
                                    disp[c].active = false;
                            }
                        }
                    }
                }

                u++;
            } while (u < 500 && bd == false); // Keep looking until we find a thread that is active and able to run


            // At this point, 1) we know A) we have found an active fight_thread in our list (b), and it should be able to run, or B) no such thread exists.
            if (u >= 500)
                return;

            // We have one, so clean up and let's step into it.
            thread_time = 0;

            k = fight_thread[b].source;

            if (fight_thread[b].will_trigger_disp_when_started > 0)
            {
                for (c = 0; c < MAX_DISP; c++)
                {
                    if (disp[c].active == true && disp[c].waiting_for_thread_to_start == fight_thread[b].will_trigger_disp_when_started)
                        disp[c].waiting_for_thread_to_start = 0;
                }
            }

            // If there's a que'd disp, kill it.
            if (fight_thread[b].waiting_for_disp_to_end > 0)
            {
                for (c = 0; c < MAX_DISP; c++)
                {
                    if (disp[c].active == true && disp[c].will_trigger_thread_when_done == fight_thread[b].waiting_for_disp_to_end)
                        disp[c].active = false;
                }
            }

            if (fight_thread[b].wait_press == 1)  // In standard battle, after all the actions, a "txt" field is added to the chain but no action value is given, so the game remains in "wait for button" phase
            {
                g = find_button(BTN_FIGHT_OK);
                if (g >= 0) button[g].disabled = false;  // Turn on any wait buttons
            }

            if (fight_thread[b].end_fight > 0)
            {
                fight_ended = fight_thread[b].end_fight;    // This field denotes what type of fight stop control happens at the end
            }

            if (fight_thread[b].end_fight == 15)  // fight_ended = 15 for a normal fight win
            {
                cur_music = 4;  // Battle Win music

            }
            else if (fight_thread[b].end_fight == 16)  // fight_ended = 16 for a fight escape
            {
                start_music = -2;  // Clear start music so we don't carry over escape (if chackpoint was reached) music into battle
                cur_music = -1;
                que_sound(8);  // Battle flee sound
                fight_thread[b].wait_time = 2;
                for (c = 0; c < 4; c++)  // Move players into position and off-camera, ready to take the next selection from the player
                {
                    pc[c].battle.action_ready = 0;
                    if (pc[c].active == 1 && pc[c].stat[(int)STAT.HLTH] > 0)
                    {
                        pc[c].battle.target.X = -100 - c * 50;
                        pc[c].battle.target.Y = pc[c].battle.anchor.Y;
                        pc[c].face = 1;
                    }
                }
                for (c = b + 1; c < 500; c++) fight_thread[c].active = false; // Drop every thread queued after the escape
            }
            else if (fight_thread[b].end_fight == 17)  // fight_ended = 17 for a Game Over
            {
                start_music = 5;  // Death music
                cur_music = -1;
            }
            if (fight_thread[b].sound >= 0)
                que_sound(fight_thread[b].sound);

            // #########################
            // Battle Actions Begin Here
            // #########################

            if (fight_thread[b].action >= 0)    // ... and the result is found inside the "int action" field
            {
                pc[k].battle.action_ready = 0;   // We are no longer waiting for the player/entity to select an action
                pc[k].battle.flashing = 0.3f;        // The highlight next to the healh meter that indicates the source of the current thread, in this case an accion (move tothe enemy)

                for (c = 0; c < 27; c++)  // Moving everyone else back in place.  They can get knocked forward if they take damage
                {
                    if (pc[c].active != 1 || (c >= 4 && c < 7)) continue;
                    if (c != k)
                    {
                        pc[c].battle.target.X = pc[c].battle.anchor.X;
                        pc[c].battle.target.Y = pc[c].battle.anchor.Y;
                    }
                }

                // Fancy movement thing; this fight_thread gets moved in the queue, so the battle gets paused for awhile while the entity moves forward to attack 
                next_thread = b + 1;  // Setting next_thread as pair targets so two fight_thead items slide into place at the same time, where one is about to move elsewhere in the battle queue
                next_disp_pair++;  // Applies to current/next fight set, used to send a trigger back when the next thread triggers to allow the current entity to start moving again

                clear_fight_thread();
                ft_use.will_trigger_disp_when_started = s = next_disp_pair;   // Sortingfield ... s=next_disp_pair;
                ft_use.target = ft_use.source = k;
                ft_use.wait_time = 0.35f;  // Wait until the entity moves before we kick off the next fight thread
                if (k < 4)
                {
                    ft_use.target_x = pc[0].battle.anchor.X + 48.0F;  // Setting the entity x coordonate in a new thread, to shift it back to where it was
                    ft_use.sound = 14;
                }
                else
                    ft_use.sound = 13;

                next_thread = insert_fight_thread(next_thread);  // Sliding a temporary thread into the queue, to shift the entity forward
                next_disp_pair++;  // Keep things in sequence


                // ------------------
                //  Attacking Routine
                // ------------------
                if (fight_thread[b].action == 1)  // Normal standard attack
                {
                    int bi = 1;  // Check for a legit weapon attack, true at this point

                    if (fight.ambush >= 3)
                        add_fight_text(5, 0, pc[k].name + " performs a sneak attack from the shadows!");

                    p = fight_thread[b].target;
                    if ((p >= 0 && p < 4) || (p >= 7 && p < 27))  // Since enemues may die or Critters may flee, and we have support for change of target mid-battle, we have to make sure the target of the attack is still legit.
                    {
                        if (pc[fight_thread[b].target].active != 1 || pc[fight_thread[b].target].stat[(int)STAT.HLTH] < 1)
                        {
                            for (c = 0; c < 27; c++) // Just send it to the next legit target
                            {
                                if (pc[c].active == 1 && pc[c].stat[(int)STAT.HLTH] > 0)
                                {
                                    if ((p >= 7 && c >= 7) || (p < 4 && c < 4))
                                    {
                                        fight_thread[b].target = c;
                                        break;
                                    }
                                }
                            }
                            if (p == fight_thread[b].target) // No available targets
                            {
                                fight_thread[b].text = pc[k].name + " has no target! ";
                                bi = 0;
                            }
                        }
                    }

                    if (bi == 1)  // Have a target, and they are still alive
                    {
                        clear_fight_thread();
                        ft_use.source = fight_thread[b].source;  // Plug in data for the next move-forward sequence
                        if (ft_use.source < 4)
                        {
                            ft_use.target_x = @as = pc[fight_thread[b].target].battle.anchor.X - tile[pc[k].tile].rect.Width;
                            ft_use.target_y = bc = pc[fight_thread[b].target].battle.anchor.Y + (pc[fight_thread[b].target].battle.rise + tile[pc[fight_thread[b].target].tile].rect.Height - tile[pc[k].tile].rect.Height);
                        }
                        else
                        {
                            ft_use.target_x = @as = pc[fight_thread[b].target].battle.anchor.X + tile[pc[fight_thread[b].target].tile].rect.Width;
                            ft_use.target_y = bc = pc[fight_thread[b].target].battle.anchor.Y - (pc[k].battle.rise + tile[pc[k].tile].rect.Height - tile[pc[fight_thread[b].target].tile].rect.Height);
                        }

                        for (c = 0; c < 27; c++)  // Guard special
                        {
                            if (fight_thread[b].target == c || sleeping(c) > 0 || pc[c].active != 1 || pc[c].stat[(int)STAT.HLTH] < 1 || pc[fight_thread[b].target].stat[(int)STAT.HLTH] < 1)
                                continue;

                            if (!((fight_thread[b].target < 4 && c < 4) || (fight_thread[b].target >= 7 && fight_thread[b].target < 27 && c >= 7 && fight.ambush < 3))) continue;

                            if (pc[c].cls == 2 || pc[c].cls == 3)  // Critter abilities for guard
                                p = 22;
                            else if (pc[c].cls == 1)  // Mob abilities for guard
                                p = 40;
                            else
                                p = 0;

                            if (p == 0) continue;

                            if (pc[fight_thread[b].target].stat[(int)STAT.HLTH] / pc[fight_thread[b].target].stat_max[(int)STAT.HLTH] <= 0.25f)
                                p *= 2;

                            if (random.Next() % 100 + 1 > p) continue;

                            if (c < 4)
                            {
                                pc[c].battle.target.X = pc[fight_thread[b].target].battle.anchor.X + 24.0F;
                                pc[c].battle.target.Y = pc[fight_thread[b].target].battle.anchor.Y;
                            }
                            else
                            {
                                pc[c].battle.target.X = pc[fight_thread[b].target].battle.anchor.X - 24.0F;
                                pc[c].battle.target.Y = pc[fight_thread[b].target].battle.anchor.Y;
                            }
                            add_fight_text(5, 0, pc[c].name + " guards " + pc[fight_thread[b].target].name + "!");
                            fight_thread[b].target = c;
                            break;
                        }

                        ft_use.wait_time = 0.75f;  // Particle effects for attack happen at this point, wait there for the attack particles to dissipate
                        next_thread = insert_fight_thread(next_thread);

                        // Do the armed attacks
                        float bj,   // Dual wield modifier
                              bk,   // Count (number of weapon strikes)
                              bl,   // Base damage for the current hand
                              bm,   // Holds the damage number while calculating it
                              bn;   // Weapon count for weapons that have consecutive weaoponswings (ie daggers)
                        int bo,
                            bp,
                            bq,
                            br = 0;  // Number of strikes that hit
                        bj = 0;
                        bk = 0;
                        for (bp = 0; bp <= 1; bp++)  // pc[k].equip[0] = weapon left, equip[1] = weapon right
                        {
                            bn = 0;  // Reset weapon count for this hand
                            t = 0;  // Resetting damage modifier when we reset bn, so we know when to stop 
                            bl = get_wpn_dmg(ref pc[k].equip[bp], k);  // For empty slots, pc[k].equip[bp].num == 0 (stackable quantity value)
                            if (bl > 0)
                            {
                                if (dw_check(k) == true)
                                {
                                    bl *= get_dw_mod(ref pc[k].equip[bp]);
                                    bj = 2.0f;
                                }
                                else
                                    bj = 1.0f;

                                bl *= 0.5F + (gval_str_mod(ref pc[k].equip[bp], k) + gval_agl_mod(ref pc[k].equip[bp], k)) / 2; // Averaging STR/AGL, since swings are a combo of speed and strength
                                if (k >= 4)
                                    bk = 1.0F;
                                else if (get_weight_pct(ref pc[k].equip[bp]) <= 0.33F)
                                    bk = 2.0F;
                                else if (get_weight_pct(ref pc[k].equip[bp]) <= 0.66F)
                                    bk = 1.0F;
                                else
                                    bk = 1.0F;

                                bl /= bk;
                                if (bl < 1 && bp == 0)
                                    bl = 1;

                                if (sleeping(fight_thread[b].target) != 1 && sleeping(fight_thread[b].target) != 3)
                                {
                                    // As defenses get higher, it's harder to do damage, so scale it down in that case
                                    w = get_def_total(fight_thread[b].target) / bj / bk;
                                    if (pc[k].elem > 0)
                                        bl -= w / 4;
                                    else
                                        bl -= w / 2;
                                }

                                if (pc[fight_thread[b].target].battle.action == 6)
                                    bl /= 2;  // Guarding halves the damage

                                if (bl < 1)
                                {
                                    bk = 1.0F;
                                    bl = 1;
                                }
                            }

                            if (bl > 0 || t != 0)
                            {
                                bq = 0;
                                for (bo = 0; bo < bk; bo++)  // Multi grey haze
                                {
                                    t = 0;
                                    if (bl < 1)
                                        t = 3;

                                    bm = bl * pc[k].mod_dmg;  // This is the elemental weapon mod for mobs and enemies
                                    if (bm > 0)
                                    {
                                        if (bm < 10)
                                        {
                                            p = random.Next() % 100 + 1;
                                            if (p <= 25)
                                                bm--;
                                            if (p >= 75)
                                                bm++;
                                        }
                                        else if (admin == 0)
                                            bm = get_spread_result(bm, 0.2f);

                                        if (bm < 1) bm = 1;
                                    }

                                    m = (int)bm;
                                    if (m > 0)
                                    {
                                        e = get_dodge_chance(fight_thread[b].target);  // handles mobs, critterus, PC target, and destestability
                                        if (random.Next() % 100 + 1 <= e)
                                            t = 5;  // Dodge
                                    }
                                    else
                                        t = 3;

                                    if (t > 0)
                                        m = 0;

                                    if (m > 0)
                                    {
                                        br++;

                                        // General damage state nits
                                        // ---------------------------------------------------------------------------------------------------
                                        if (pc[fight_thread[b].target].battle.action != 6)
                                        {
                                            if (check_ds(1, k, fight_thread[b].target))  // Double physical damage state, Destestable
                                                t = 1;
                                            if (t == 1)
                                            {
                                                m *= 2;
                                                if (m < 2) m = 2;
                                            }
                                        }
                                        // ---------------------------------------------------------------------------------------------------
                                    }

                                    // -----------------------------------------------------------------------
                                    // Attack damage effects
                                    // -----------------------------------------------------------------------
                                    clear_fight_thread();
                                    if (m > 0 && br == 1)
                                    {
                                        for (e = 0; e < 10; e++)  // Fire Edge, etc
                                        {
                                            if (pc[k].buff[e].dur > 0 && effect[pc[k].buff[e].effect].atk_dmg > 0)
                                            {
                                                w = effect[pc[k].buff[e].effect].atk_dmg * pc[k].buff[e].mod;
                                                if (w < 1) w = 1;
                                                ft_use.damage_mod[effect[pc[k].buff[e].effect].elem] = w / get_dmg_lv(pc[k].equip[bp].material);
                                                ft_use.damage[effect[pc[k].buff[e].effect].elem] += w;
                                            }
                                        }
                                    }
                                    if (pc[k].equip[bp].num > 0 && m > 0 && pc[k].equip[bp].elem > 0 && item_type[pc[k].equip[bp].item_type].type == 1) // Weapon, but controlling for no weapon
                                    {
                                        w = m * (pc[k].equip[bp].elem_power * 0.5F);
                                        if (w < 1)
                                            w = 1;
                                        ft_use.damage[pc[k].equip[bp].elem] += w;
                                    }
                                    if (pc[k].extra_elem > 0 && m > 0)  // Flame Battler, extra element damage
                                    {
                                        w = m * pc[k].extra_dmg;
                                        if (w < 1) w = 1;
                                        ft_use.damage[pc[k].extra_elem] += w;
                                    }

                                    ft_use.damage_special = t;
                                    ft_use.damage[pc[k].elem] = m;  // Basic damage

                                    ft_use.source = fight_thread[b].source;
                                    ft_use.target = fight_thread[b].target;
                                    ft_use.swinging = 0.3F;
                                    if (ft_use.source < 4)  // Coordinates for where the bash/hit happens
                                        ft_use.offset_x = 8.0F;
                                    else
                                        ft_use.offset_x = -16.0F;

                                    ft_use.wait_time = (0.5f / bk) / bj;  // Weapon hits waiting

                                    next_thread = insert_fight_thread(next_thread);
                                    // ########################################################################
                                    // The bash/hit particle effect happens here on a separate fight_thread chain
                                    // ########################################################################

                                    // Multiple weapon swings, don't get multiple "hits" on the bash effects or the swinging and stuff won't work, as well as flat chance things
                                    if (m > 0 && bn == 0.0f)
                                    {
                                        if (bq == 0 && bp == 0 && pc[k].cls == 5 && k < 7 && sleeping(k) == 0 && random.Next() % 100 + 1 <= 50)
                                        {
                                            add_fight_text(5, 0, pc[k].name + " swings wildly with rage!");
                                            for (e = 0; e < 10; e++) ft_use.damage[e] = 0.0f;
                                            for (c = 7; c < 27; c++)
                                            {
                                                if (c == fight_thread[b].target || pc[c].active != 1 || pc[c].stat[(int)STAT.HLTH] <= 0 || sleeping(c) != 0)
                                                    continue;
                                                // function get_spread_result(c, percent) returns random result from c +- c * percent
                                                ft_use.damage[0] = get_spread_result(m, 0.25f) / 3;
                                                if (ft_use.damage[0] < 1) ft_use.damage[0] = 1;
                                                ft_use.target = c;
                                                ft_use.swinging = 0.0f;
                                                ft_use.offset_x = 0.0f;
                                                ft_use.wait_time = 0.0f;
                                                next_thread = insert_fight_thread(next_thread);
                                            }
                                        }
                                        bq++;  // On hit effects

                                        r = pc[k].innate;
                                        if (r > 0 && r < MAX_EFFECT)
                                        {
                                            if (r > 0 && br == 1)  // Innate effect triggers only on the first hit
                                            {
                                                if (random.Next() % 100 < pc[k].innate_chance || admin > 0)
                                                {
                                                    clear_fight_thread();
                                                    ft_use.source = fight_thread[b].source;
                                                    ft_use.target = fight_thread[b].target;
                                                    if (k >= 7)
                                                    {
                                                        if (effect[r].target == 4)
                                                            ft_use.target = 4;
                                                        else if (effect[r].target == 1 || effect[r].target == 0)
                                                            ft_use.target = ft_use.source;
                                                        else if (effect[r].target == 2)
                                                            ft_use.target = 7;
                                                    }
                                                    else
                                                    {
                                                        if (effect[r].target == 4)
                                                            ft_use.target = 27;
                                                        else if (effect[r].target == 1 || effect[r].target == 0)
                                                            ft_use.target = ft_use.source;
                                                        else if (effect[r].target == 2)
                                                            ft_use.target = 4;
                                                    }
                                                    ft_use.wait_time = 0.0f;
                                                    ft_use.will_trigger_disp_when_started = next_disp_pair;
                                                    next_thread = insert_fight_thread(next_thread);

                                                    x = (float)Math.Pow(gval_base(effect[r].level, gs_high), gval_spell_pow);  // Globals and multipliers
                                                    cast_battle(r, x, next_disp_pair, ft_use.target, @as, bc, 1);
                                                }
                                            }
                                        }

                                        r = pc[k].equip[bp].effect;
                                        if (r > 0 && r < MAX_EFFECT)
                                        {
                                            if (bq == 1 && pc[k].equip[bp].num > 0 && item_type[pc[k].equip[bp].item_type].type == 1 && pc[k].equip[bp].use_type == 1 && r > 0)  // Weapon effect triggers on the first hit
                                            {
                                                if (random.Next() % 100 < 6 || admin > 0)
                                                {
                                                    clear_fight_thread();
                                                    ft_use.source = fight_thread[b].source;
                                                    ft_use.target = fight_thread[b].target;
                                                    if (k >= 7)  // Mobs and enemies
                                                    {
                                                        if (effect[r].target == 4)
                                                            ft_use.target = 4;
                                                        else if (effect[r].target == 1 || effect[r].target == 0)
                                                            ft_use.target = ft_use.source;
                                                        else if (effect[r].target == 2)
                                                            ft_use.target = 7;
                                                    }
                                                    else
                                                    {
                                                        if (effect[r].target == 4) // All Enemies
                                                            ft_use.target = 27;
                                                        else if (effect[r].target == 1 || effect[r].target == 0) // Caster (0), caster or specific player (1)
                                                            ft_use.target = ft_use.source;
                                                        else if (effect[r].target == 2)
                                                            ft_use.target = 4;
                                                    }
                                                    ft_use.wait_time = 0.0f;
                                                    ft_use.will_trigger_disp_when_started = next_disp_pair;
                                                    next_thread = insert_fight_thread(next_thread);

                                                    x = (float)Math.Pow(gval_base(effect[r].level, gs_med), gval_spell_pow);  // Globals and multipliers
                                                    cast_battle(r, x, next_disp_pair, ft_use.target, @as, bc, 1);
                                                }
                                            }
                                        }

                                        //-----------------------------
                                        // Counterattack damage routine
                                        // ----------------------------
                                        p = 0;

                                        if (pc[fight_thread[b].target].elem > 0)  // Elemental counter attacks (like Entro)
                                        {
                                            if (p == 0)
                                            {
                                                clear_fight_thread();
                                                ft_use.target = fight_thread[b].source;  // Take eye off the ball and turn to the counterattack
                                                ft_use.source = fight_thread[b].target;
                                            }
                                            w = get_dmg_lv(pc[fight_thread[b].target].level) * 0.05F;  // Player lvl, not the element's damage
                                            if (w < 1) w = 1;
                                            ft_use.damage[pc[fight_thread[b].target].elem] += w;
                                            p++;
                                        }

                                        for (e = 0; e < 10; e++)  // Any spells that have counter attack damage (like Blinding Insects)
                                        {
                                            if (pc[fight_thread[b].target].buff[e].dur > 0 && effect[pc[fight_thread[b].target].buff[e].effect].ds_dmg > 0)
                                            {
                                                if (p == 0)
                                                {
                                                    clear_fight_thread();
                                                    ft_use.target = fight_thread[b].source;
                                                    ft_use.source = fight_thread[b].target;
                                                }

                                                w = effect[pc[fight_thread[b].target].buff[e].effect].ds_dmg * pc[fight_thread[b].target].buff[e].mod;
                                                if (w < 1) w = 1;
                                                ft_use.damage[effect[pc[fight_thread[b].target].buff[e].effect].elem] += w;
                                                p++;
                                            }
                                        }

                                        for (e = 0; e < 8; e++)  // Gear counter damage effects, only for shields and armors.  Think Studed Shields, Spiked Armor, etc
                                        {
                                            if (pc[fight_thread[b].target].equip[e].num > 0 && item_type[pc[fight_thread[b].target].equip[e].item_type].type == 2 && (item_type[pc[fight_thread[b].target].equip[e].item_type].slot[2] == 1 || item_type[pc[fight_thread[b].target].equip[e].item_type].slot[1] == 1))
                                            {
                                                if (pc[fight_thread[b].target].equip[e].elem > 0)
                                                {
                                                    if (p == 0)
                                                    {
                                                        clear_fight_thread();
                                                        ft_use.target = fight_thread[b].source;
                                                        ft_use.source = fight_thread[b].target;
                                                    }
                                                    w = get_ds_gear(pc[fight_thread[b].target].equip[e].material, pc[fight_thread[b].target].equip[e].elem_power);
                                                    ft_use.damage[pc[fight_thread[b].target].equip[e].elem] += w;
                                                    p++;
                                                }
                                            }
                                        }

                                        if (p > 0)
                                        {
                                            ft_use.wait_time = 0.0f;
                                            next_thread = insert_fight_thread(next_thread);
                                        }

                                        //-------------------
                                        // Juggs counter effects
                                        //-------------------
                                        for (e = 0; e < 8; e++)
                                        {
                                            if (bq == 1 && pc[fight_thread[b].target].equip[e].num > 0 && item_type[pc[fight_thread[b].target].equip[e].item_type].type == 2 && pc[fight_thread[b].target].equip[e].effect > 0 && pc[fight_thread[b].target].equip[e].effect < MAX_EFFECT && pc[fight_thread[b].target].equip[e].use_type == 1)
                                            {
                                                r = pc[fight_thread[b].target].equip[e].effect;
                                                if (r > 0 && r < MAX_EFFECT)
                                                {
                                                    if (random.Next() % 100 < 6 || admin > 0)
                                                    {
                                                        clear_fight_thread();
                                                        ft_use.source = fight_thread[b].target;  // Impact
                                                        ft_use.target = fight_thread[b].source;
                                                        if (ft_use.source >= 7)
                                                        {
                                                            if (effect[r].target == 4)
                                                                ft_use.target = 4;
                                                            else if (effect[r].target == 1 || effect[r].target == 0)
                                                                ft_use.target = ft_use.source;
                                                            else if (effect[r].target == 2)
                                                                ft_use.target = 7;
                                                        }
                                                        else
                                                        {
                                                            if (effect[r].target == 4)
                                                                ft_use.target = 27;
                                                            else if (effect[r].target == 1 || effect[r].target == 0)
                                                                ft_use.target = ft_use.source;
                                                            else if (effect[r].target == 2)
                                                                ft_use.target = 4;
                                                        }
                                                        ft_use.wait_time = 0.0f;
                                                        ft_use.will_trigger_disp_when_started = next_disp_pair;
                                                        next_thread = insert_fight_thread(next_thread);

                                                        x = (float)Math.Pow(gval_base(effect[r].level, gs_med), gval_spell_pow);  // Globals and multipliers
                                                        cast_battle(r, x, next_disp_pair, ft_use.target, @as, bc, 1);
                                                    }
                                                }
                                            }
                                        }

                                        // after first successful strike go back to base damage (no strong or weak)
                                        bn++;
                                    }

                                    next_disp_pair++;  // End hit sequence tasks
                                }
                            }
                        }
                    }
                }
                // ------------
                // Escape
                // ------------
                else if (fight_thread[b].action == 4)   // Attempt to flee battle
                {

                    clear_fight_thread();
                    ft_use.source = fight_thread[b].source;
                    ft_use.wait_time = 1.5f;
                    next_thread = insert_fight_thread(b + 1);

                    if (random.Next() % 100 < 40 && fight.can_run)
                    {
                        clear_fight_thread();
                        ft_use.text = pc[k].name + " leads the party to safety!";
                        ft_use.source = fight_thread[b].source;
                        ft_use.end_fight = 16;
                        ft_use.wait_time = 0.5f;
                        next_thread = insert_fight_thread(next_thread);
                    }
                    else
                    {
                        clear_fight_thread();
                        if (fight.can_run)
                            ft_use.text = "The escape failed!";
                        else
                            ft_use.text = "But escape is impossible!";
                        ft_use.source = fight_thread[b].source;
                        ft_use.wait_time = 0.5f;
                        next_thread = insert_fight_thread(next_thread);
                    }
                }
                // ---------------------------
                // Cast || Use Items
                // ---------------------------
                else if (fight_thread[b].action == 3 || fight_thread[b].action == 5 || fight_thread[b].action == 2)
                {
                    int bs = 1;
                    r = fight_thread[b].cast_effect;
                    fight_thread[b].cast_effect = 0;
                    p = fight_thread[b].target;
                    if ((p >= 0 && p < 4) || (p >= 7 && p < 27))  // If the single target died, choose a new target for the current spell
                    {
                        if (effect[r].rez < 1)  // Clerics can select downed characters
                        {
                            if (pc[fight_thread[b].target].active != 1 || pc[fight_thread[b].target].stat[(int)STAT.HLTH] < 1)
                            {
                                for (c = 0; c < 27; c++)
                                {
                                    if (pc[c].active == 1 && pc[c].stat[(int)STAT.HLTH] > 0)
                                    {
                                        if ((p >= 7 && c >= 7) || (p < 4 && c < 4))
                                        {
                                            fight_thread[b].target = c;
                                            break;
                                        }
                                    }
                                }
                                if (p == fight_thread[b].target) // No available targets
                                {
                                    fight_thread[b].text = pc[k].name + " has no target! ";
                                    bs = 0;
                                }
                            }
                        }
                    }

                    if (k < 4 && pc[k].stat[(int)STAT.MANA] < effect[r].cost && fight_thread[b].action == 3)
                    {
                        bs = 0;
                        clear_fight_thread();
                        ft_use.text = pc[k].name + " does not have enough mana to cast " + strpack[effect[r].name_str].text + "!";
                        ft_use.source = fight_thread[b].source;
                        next_thread = insert_fight_thread(next_thread);
                    }
                    else if (bs == 1)
                    {
                        if (fight_thread[b].action == 3 && k < 4)
                        {
                            pc[k].stat[(int)STAT.MANA] -= effect[r].cost;

                            // Cast failure routine
                            if (random.Next() % 100 + 1 > cast_chance(r, k))
                            {
                                bs = 0;
                                clear_fight_thread();
                                ft_use.text = pc[k].name + " lost their concentration and the spell failed!";
                                ft_use.source = fight_thread[b].source;
                                next_thread = insert_fight_thread(next_thread);
                                que_sound(12);
                            }
                        }

                        if (fight_thread[b].action == 2 && k < 4)
                        {
                            copy_item(ref party.inv[pc[k].battle.action_val], ref blank_item);  // Exact duplicate of item in party.inv
                            blank_item.num = 1;
                            if (remove_item(ref blank_item, 1, false) > 0)  // If we can't remove, then the battle item is no longer in the party.inv structure, so stop.
                            {
                                bs = 0;
                                clear_fight_thread();  // Item use for battle
                                ft_use.text = "...but there were none left.";
                                ft_use.wait_time = 1.0f;
                                next_thread = insert_fight_thread(next_thread);
                            }
                            else if (party.inv[pc[k].battle.action_val].use_type == 3)  // Actually Remove NOW
                                remove_item(ref blank_item, 1, true);  // Consumable that was "removed" above, so need to actually remove for remove_immediately == true
                        }

                        if (bs == 1)
                        {
                            clear_fight_thread();
                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            ft_use.wait_time = 0.75f;
                            ft_use.sound = 12;  // Chant sound
                            next_thread = insert_fight_thread(next_thread);
                            @as = pc[k].battle.target.X + 16;  // Source target
                            bc = pc[k].battle.target.Y + 16;
                            f = 18;
                            p = 0;
                            w = 0.0f;
                            for (; p < f; p++)  // Particles gathering in on the caster
                            {
                                be = get_location(@as, bc, (p * (360 / f)), 100 + random.Next() % 100);
                                bf = new Rectangle((int)be.x, (int)be.y, 16, 16);
                                e = add_disp(ref bf, effect[r].particle, "", 2, 1.0f, 3);
                                disp[e].world = true;
                                disp[e].loc.alpha = 1.0F;
                                disp[e].loc.show_rot = 1.0F;
                                disp[e].loc.spin_ps = 700.0F;
                                disp[e].loc.move_angle = get_angle(be.x, be.y, @as, bc);
                                disp[e].loc.speed_pps = 150 + (random.Next() % 150);
                                disp[e].waiting_for_thread_to_start = next_disp_pair;
                                disp[e].loc.targeted = true;
                                disp[e].loc.target.x = @as;
                                disp[e].loc.target.y = bc;
                                disp[e].loc.end_target = true;
                                disp[e].loc.fade_in = true;
                                disp[e].loc.hold = w;
                            }

                            g = PARTICLE_GREEN;
                            if (effect[r].bad == true)
                                g = PARTICLE_RED;
                            f = 8;
                            p = 0;
                            w = 0.0f;
                            for (; p < f; p++)
                            {
                                bf = new Rectangle((int)(@as - 12 + random.Next() % 25), (int)bc, 16, 16);
                                e = add_disp(ref bf, g, "", 1.5f, 1.0f, 2.0f);
                                disp[e].world = true;
                                disp[e].loc.alpha = 0.75f;
                                disp[e].loc.show_rot = 1.0f;
                                disp[e].loc.spin_ps = 300.0f;
                                disp[e].loc.speed_pps = 0.0f;
                                disp[e].loc.acc.y = -5 - random.Next() % 20;
                                disp[e].waiting_for_thread_to_start = next_disp_pair;
                                disp[e].loc.fade_in = true;
                                disp[e].loc.hold = w;
                                w += 0.05f;
                            }
                            next_disp_pair++;

                            clear_fight_thread();
                            ft_use.will_trigger_disp_when_started = s = next_disp_pair;  // Sorting
                            ft_use.wait_time = 0.0f;
                            next_thread = insert_fight_thread(next_thread);

                            // Modifier for magical power and spell lvl difference
                            next_disp_pair++;
                            if (fight_thread[b].action == 3)
                            {
                                if (k >= 7 && pc[k].cls != 9 && pc[k].cls != 8 && pc[k].cls != 7)
                                    x = (float)Math.Pow(gval_base(effect[r].level, gs_high), gval_spell_pow);
                                else
                                    x = get_spell_mod(r, k);  // PC and Critter casting
                            }
                            else
                                x = usable_mod(effect[r].level);
                            if (k >= 4) x *= gs_mob_mod_dmg;  // Global modifier for mobs/enemues

                            y = pc[k].battle.target.X + tile[pc[k].tile].rect.Width / 2;  // Target particle for cast
                            z = pc[k].battle.target.Y + tile[pc[k].tile].rect.Height / 2;
                            cast_battle(r, x, s, fight_thread[b].target, y, z, 0);  // The spell itself goes here
                        }
                    }
                }

                // -------------------------
                // shared Action final tasks
                // -------------------------
                clear_fight_thread();
                ft_use.target = k;
                ft_use.target_x = pc[k].battle.anchor.X;  // The entity moves back to it's slot
                ft_use.target_y = pc[k].battle.anchor.Y;
                ft_use.wait_time = 0.0f;
                ft_use.action = -1;
                next_thread = insert_fight_thread(next_thread);
            }  // End of action section

            next_disp_pair++;  // Sets a disp pair for each valid fight chain

            // Final catch
            if (k >= 0)  // Check to see if we need to move the current character somewhere according to other guidelines outside of the action section
            {
                if (fight_thread[b].target_x != -1)
                    pc[k].battle.target.X = fight_thread[b].target_x;
                if (fight_thread[b].target_y != -1)
                    pc[k].battle.target.Y = fight_thread[b].target_y;
                if (fight_thread[b].offset_x != 0)
                    pc[k].battle.current.X = pc[k].battle.target.X + fight_thread[b].offset_x;
                if (fight_thread[b].offset_y != 0)
                    pc[k].battle.current.Y = pc[k].battle.target.Y + fight_thread[b].offset_y;
            }


            // ########################################################################
            // The Spell section handles spells cast at the end of an action or the bonus damage spell that is triggered as a result of a critt
            // ########################################################################
            if (fight_thread[b].target >= 0)
            {
                if (fight_thread[b].cast_effect > 0)
                {
                    r = fight_thread[b].cast_effect;
                    cast(r, fight_thread[b].source, fight_thread[b].target, fight_thread[b].effect_mod, false);
                    if (effect[r].dur > 0)
                    {
                        if ((fight_thread[b].target < 4) || (fight_thread[b].target < 27 && fight_thread[b].target >= 7))
                        {
                            if (pc[fight_thread[b].target].stat[(int)STAT.HLTH] > 0)
                            {
                                @as = pc[fight_thread[b].target].battle.current.X + tile[pc[fight_thread[b].target].tile].rect.Width / 2;
                                bc = pc[fight_thread[b].target].battle.current.Y + tile[pc[fight_thread[b].target].tile].rect.Height / 2;
                                bf = new Rectangle((int)@as, (int)bc, 16, 16);
                                e = add_disp(ref bf, effect[r].tile, "", 2.0f, 3, 1.0f);
                                disp[e].world = true;
                                bf = new Rectangle((int)@as, (int)bc, 400, 200);
                                e = add_disp(ref bf, 0, strpack[effect[r].name_str].text, 2.5f, 1.0f, 1.0f);
                                disp[e].world = true;
                                disp[e].loc.speed_pps = 100;
                                disp[e].loc.acc.y = 100;
                                if (effect[r].bad == true)
                                    disp[e].text_color = 3;
                                else
                                    disp[e].text_color = 6;
                            }
                        }
                    }

                    // Elemental hit effects off of rolls
                    if (debug_test == 0 && effect[r].elem > 0 && fight_thread[b].proc == 0 && effect[r].base_eff == 0 && elem[effect[r].elem].burst > 0)
                    {
                        if (random.Next() % 100 < 12 || admin > 0)
                        {
                            x = (float)Math.Pow(gval_base(effect[r].level, gs_low), gval_spell_pow);
                            @as = pc[fight_thread[b].target].battle.target.X + tile[pc[fight_thread[b].target].tile].rect.Width / 2;   // target particle x
                            bc = pc[fight_thread[b].target].battle.target.Y; // target particle y
                            g = elem[effect[r].elem].burst;
                            f = fight_thread[b].target;
                            if (f < 7)
                            {
                                if (effect[g].target == 4)
                                    f = 4;
                                else if (effect[g].target == 2)
                                    f = 7;
                            }
                            else
                            {
                                if (effect[g].target == 4)
                                    f = 27;
                                else if (effect[g].target == 2)
                                    f = 4;
                            }

                            // Spreadout affect
                            clear_fight_thread();
                            ft_use.source = fight_thread[b].source;
                            ft_use.target = f;
                            ft_use.wait_time = 0.0f;
                            ft_use.text = strpack[effect[g].name_str].text + " Afterglow! " + strpack[effect[g].description_str].text + "! ";
                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            next_thread = insert_fight_thread(next_thread);
                            cast_battle(g, x, next_disp_pair, ft_use.target, @as, bc, 1);

                            // Proc affect
                            clear_fight_thread();
                            ft_use.source = fight_thread[b].source;
                            ft_use.target = f;
                            ft_use.wait_time = 0.0f;
                            ft_use.will_trigger_disp_when_started = next_disp_pair;
                            next_thread = insert_fight_thread(next_thread);

                            g = 0;
                            if (effect[r].elem == 1)  // Entro
                                g = spell(effect[r].elem, 1, 16); // Corruption
                            else if (effect[r].elem == 7)  // Flame
                                g = spell(effect[r].elem, effect[r].level - 1, 2);  // Ignite, Scorch
                            else if (effect[r].elem == 2)  // Lumin
                                g = spell(effect[r].elem, effect[r].level - 1, 0, 1);  // Decay
                            else if (effect[r].elem == 3)  // Cosmi
                                g = spell(effect[r].elem, effect[r].level, 15);  // Celerity, Limit
                            else if (effect[r].elem == 4)  // Terra
                                g = spell(effect[r].elem, effect[r].level);  // Hit
                            else if (effect[r].elem == 5)  // Aqua
                                g = spell(effect[r].elem, effect[r].level, 5);  // Muddled, Impair
                            else if (effect[r].elem == 8)  // Forma
                                g = spell(effect[r].elem, effect[r].level - 1, 0, 1);  // Enfeeble
                            else if (effect[r].elem == 9)  // Trix
                                g = spell(effect[r].elem, effect[r].level - 1, 2);  // Distress, Weaken
                            else if (effect[r].elem == 6)  // Meph
                                g = spell(effect[r].elem, effect[r].level, 14);  // Insufficiency

                            if (ft_use.target < 7)
                            {
                                if (effect[g].target == 4)
                                    f = 4;
                                else if (effect[g].target == 2)
                                    f = 7;
                            }
                            else
                            {
                                if (effect[g].target == 4)
                                    f = 27;
                                else if (effect[g].target == 2)
                                    f = 4;
                            }
                            if (g > 0)
                                cast_battle(g, x, next_disp_pair, f, @as, bc, 1);

                        }
                    }
                }

                //--------------------------
                // After effects of an action
                // -------------------------
                f = 1;
                if ((fight_thread[b].target >= 0 && fight_thread[b].target < 4) || (fight_thread[b].target >= 7 && fight_thread[b].target < 27))
                {
                    if (pc[fight_thread[b].target].active != 1 || pc[fight_thread[b].target].stat[(int)STAT.HLTH] < 1)
                    {
                        f = 0;
                        fight_thread[b].wait_time = 0;
                    }
                }

                if (f == 1)
                {
                    if (fight_thread[b].swinging > 0)
                        pc[fight_thread[b].source].battle.swinging = fight_thread[b].swinging;
                    if (fight_thread[b].damage_special > 0)  // Multaccolored spell printout section
                    {
                        if (fight_thread[b].damage_special == 3)
                        {
                            que_sound(21);
                            fight_text[0].block++;
                            fight_text[0].swings += 1;  // Blocking
                        }
                        else if (fight_thread[b].damage_special == 5)
                        {
                            que_sound(22);
                            fight_text[0].dodge++;
                            fight_text[0].swings += 1;  // player or enemy dodged
                        }
                        else if (fight_thread[b].damage_special == 4)
                        {
                            que_sound(22);
                            fight_text[0].miss++;
                            fight_text[0].swings += 1;
                        }
                        else if (fight_thread[b].damage_special == 2)
                        {
                            que_sound(22);
                            fight_text[0].fail++;
                            fight_text[0].swings += 1;
                        }
                        else if (fight_thread[b].damage_special == 1)
                        {
                            que_sound(11);
                            fight_text[0].crit += 1;
                        }
                        else if (fight_thread[b].damage_special == 6)
                        {
                            que_sound(11);
                            fight_text[0].crit += 1;
                        }  // Strong effect
                    }

                    if (fight_thread[b].heal_special > 0 && fight_thread[b].heal_special == 1)
                        que_sound(11);  // Sound was used for grace effects generally

                    // ----------------------
                    // Damage and heal display
                    // ----------------------
                    i = fight_thread[b].target;
                    g = 0;
                    for (c = 0; c < 10; c++)
                    {
                        if (fight_thread[b].damage[c] > 0)
                            g = 1;
                    }

                    int bt,
                        bu,
                        bv;
                    float bw;
                    if (g == 1 || fight_thread[b].damage_special > 0)  // Damage or miss/block
                    {
                        bu = bt = 0;
                        bw = 0;

                        @as = pc[i].battle.target.X + tile[pc[i].tile].rect.Width / 2;   // target particle x
                        bc = pc[i].battle.target.Y;  // target particle y

                        c = 0;
                        h = 0;
                        for (; c < 10; c++)
                        {
                            e_dmg[c] = resist_damage(fight_thread[b].damage[c], c, i, fight_thread[b].damage_mod[c]);
                            pc[i].stat[(int)STAT.HLTH] -= e_dmg[c];
                            fight_text[0].damage += e_dmg[c];
                            h += e_dmg[c];
                            if (c > 0 && e_dmg[c] > 0)  // Each element has a certain number of bursts they make when they hit
                            {
                                for (e = 0; e < 5; e++)
                                {
                                    bf = new Rectangle((int)@as, (int)bc + tile[pc[i].tile].rect.Height, 16, 16);
                                    bv = add_disp(ref bf, elem[c].particle, "", 1.0f, 1.0f, 3.0f);
                                    disp[bv].world = true;
                                    disp[bv].loc.speed_pps = 50;
                                    disp[bv].loc.acc.y = -100;
                                    disp[bv].loc.move_angle = (c * 3) + e * 22;
                                    disp[bv].loc.showing_rot = true;
                                    disp[bv].loc.spin_ps = 400;
                                    disp[bv].loc.fade_in = false;
                                    disp[bv].loc.fade = true;
                                }
                            }
                        }
                        if (h > 0)  // We should only hear this once, even if me have multicolored damage types
                        {
                            if (fight_thread[b].target < 4)  // Player or enemy hurt sound
                                que_sound(15);
                            else
                                que_sound(16);
                            fight_text[0].swings++;

                            if (sleeping(fight_thread[b].target) > 0)  // If they are suffering from the sleep over time effect and take damage, lose that effect and wake up
                                wakeup(fight_thread[b].target, 1);
                        }

                        if (pc[i].stat[(int)STAT.HLTH] < 1) pc[i].stat[(int)STAT.HLTH] = 0;

                        if (i < 4)  // Because of the placement of the critter, they react differently to a hit
                            bw = -2;
                        else
                            bw = 3;

                        if (fight_thread[b].damage_special > 0)
                            bu = 273 + fight_thread[b].damage_special - 1;

                        if (h > 0 || fight_thread[b].damage_special == 3)  // Damage or blocking
                        {
                            if (fight_thread[b].damage_special == 3)
                                w = 8.0F;
                            else
                                w = 24.0F;
                            pc[i].battle.shaking = SHAKE_DUR;
                            if (i < 4)
                                pc[i].battle.current.X -= w;
                            else
                                pc[i].battle.current.X += w;
                            pc[i].battle.shaking_x = pc[i].battle.shaking_y = 0.0F;
                        }

                        if (h > 0 && debug_test == 0)  // Watch the damage for preformance data
                        {
                            if (fight_thread[b].source >= 0 && fight_thread[b].source < 4)
                            {
                                pc[fight_thread[b].source].history.total_damage += h;
                                party.history.total_damage += h;
                                fight_out += h;
                            }
                            else
                            {
                                fight_inc += h;
                            }
                        }
                        bounce_text(@as, bc - pc[i].battle.next_bounce, bw, 0, bu, e_dmg);  // 0 == Burst white
                        pc[i].battle.last_bounce = thread_wait;
                        w = 24.0F;
                        pc[i].battle.next_bounce += w;
                        if (pc[i].battle.next_bounce > (w * 12))
                            pc[i].battle.next_bounce = 0;

                        if (pc[fight_thread[b].target].stat[(int)STAT.HLTH] < 1)
                        {
                            pc[fight_thread[b].target].battle.dur = 0.0f;  // Stop the jitter if they died during it

                            // Stop any shaking command below attack that this same attack initiated as well
                            for (c = b; c < 500; c++)
                            {
                                if (fight_thread[c].active && fight_thread[c].target == fight_thread[b].target && fight_thread[c].source == fight_thread[b].source)
                                {
                                    fight_thread[c].offset_x = fight_thread[c].offset_y = 0.0f;
                                }
                            }
                        }
                    }
                    else if (fight_thread[b].damage_special > 0)  // Missing or ... uuummm, mostly missing
                    {
                        bu = bt = 0;
                        bw = 0;
                        for (c = 0; c < 10; c++) e_dmg[c] = 0;

                        bu = 270 + fight_thread[b].damage_special - 1; // Miss == fight_thread[b].damage_special

                        if (i < 4)  // Placement of critters affects how text moves
                            bw = -3;
                        else
                            bw = 5;

                        bt = NUMBER_RED;  // Display RED only
                        bounce_text(pc[i].battle.target.X + tile[pc[i].tile].rect.Width, pc[i].battle.target.Y - pc[i].battle.next_bounce, bw, bt, bu, e_dmg);
                        pc[i].battle.last_bounce = thread_wait;
                        w = 32f;
                        pc[i].battle.next_bounce += w;
                        if (pc[i].battle.next_bounce > (w * 12))
                            pc[i].battle.next_bounce = 0;
                    }

                    if (fight_thread[b].heal > 0)
                    {
                        fight_text[0].healed += (int)fight_thread[b].heal;
                        bu = bt = 0;
                        bw = 0;
                        for (c = 0; c < 10; c++) e_dmg[c] = 0;

                        if (pc[i].stat[(int)STAT.HLTH] > 0 || fight_thread[b].rez > 0)  // If the entity has been killed in the meantime between cast and heal, don't heal
                        {
                            if (fight_thread[b].rez > 0)
                                pc[i].stat[(int)STAT.HLTH] = 0;  // Doing this to force processor to ignore healing from other spells (except live critters) that otherwise would bail this out

                            pc[i].stat[(int)STAT.HLTH] += fight_thread[b].heal;
                            bw = 0;
                            e_dmg[0] = (int)fight_thread[b].heal;
                            bt = NUMBER_GREEN;
                            if (fight_thread[b].heal_special == 1)
                                bu = 279; // Temperance

                            if (debug_test == 0 && fight_thread[b].source >= 0 && fight_thread[b].source < 4)
                            {
                                pc[fight_thread[b].source].history.total_heal += (int)fight_thread[b].heal;
                                party.history.total_heal += (int)fight_thread[b].heal;
                            }
                        }
                        bounce_text(pc[i].battle.target.X + tile[pc[i].tile].rect.Width, pc[i].battle.target.Y - pc[i].battle.next_bounce, bw, bt, bu, e_dmg);
                        pc[i].battle.last_bounce = thread_wait;
                        w = 32f;
                        pc[i].battle.next_bounce += w;
                        if (pc[i].battle.next_bounce > (w * 12))
                            pc[i].battle.next_bounce = 0;
                    }

                    if (fight_thread[b].mana > 0)
                    {
                        bu = bt = 0;
                        bw = 0;
                        for (c = 0; c < 10; c++) e_dmg[c] = 0;

                        if (fight_thread[b].rez > 0)  // Getting use of this field for healing mana as well
                        {
                            pc[i].stat[(int)STAT.MANA] = 0;  // Only for mana gain, and done with rez effects
                        }
                        pc[i].stat[(int)STAT.MANA] += fight_thread[b].mana;
                        bw = 0;
                        e_dmg[0] = (int)fight_thread[b].mana;
                        bt = NUMBER_BLUE;
                        bounce_text(pc[i].battle.target.X + tile[pc[i].tile].rect.Width, pc[i].battle.target.Y - pc[i].battle.next_bounce, bw, bt, bu, e_dmg);
                        pc[i].battle.last_bounce = thread_wait;
                        w = 32f;
                        pc[i].battle.next_bounce += w;
                        if (pc[i].battle.next_bounce > (w * 12))
                            pc[i].battle.next_bounce = 0;
                    }

                    if (fight_thread[b].mana_loss > 0)
                    {
                        bu = bt = 0;
                        bw = 0;
                        for (c = 0; c < 10; c++) e_dmg[c] = 0;

                        pc[i].stat[(int)STAT.MANA] -= fight_thread[b].mana_loss;
                        if (pc[i].stat[(int)STAT.MANA] < 1)
                            pc[i].stat[(int)STAT.MANA] = 0;

                        bw = 0;
                        e_dmg[0] = (int)fight_thread[b].mana_loss;
                        bt = NUMBER_PURPLE;

                        pc[i].battle.shaking = SHAKE_DUR;
                        if (i < 4)
                            pc[i].battle.current.X -= 18.0F;
                        else
                            pc[i].battle.current.X += 18.0F;
                        pc[i].battle.shaking_x = pc[i].battle.shaking_y = 0.0F;

                        bounce_text(pc[i].battle.target.X + tile[pc[i].tile].rect.Width, pc[i].battle.target.Y - pc[i].battle.next_bounce, bw, bt, bu, e_dmg);
                        pc[i].battle.last_bounce = thread_wait;
                        w = 24.0F;
                        pc[i].battle.next_bounce += w;
                        if (pc[i].battle.next_bounce > (w * 12))
                            pc[i].battle.next_bounce = 0;
                    }
                }
            }
            update_stats();  // Lots of floaty text

            fight_thread[b].active = false;
            fight_waiting = fight_thread[b].wait_time;

            // End battle text.  You get text on a loss, win, escape, and the loot screen.
            if (fight_ended > 0)  // Win, lose, escape, running thread state
            {
                if (fight_thread[b].text.Length > 1)
                {
                    f = 0; // Normal battle text
                    if (fight_thread[b].end_fight == 17)  // Game Over
                    {
                        f = 3;
                    }
                    else if (fight_thread[b].end_fight == 15)  // Win
                    {
                        f = 1;
                    }
                    else if (fight_thread[b].end_fight == 16)  // Escape
                    {
                        f = 5;
                    }
                    else if (fight_thread[b].looting == 5)  // Text
                    {
                        f = 1;
                        que_sound(26); // YAY!
                    }
                    else if (fight_thread[b].looting == -10)  //NO!
                    {
                        f = 2;
                        que_sound(27); // OH-OH!
                    }
                    else if (fight_thread[b].looting == 1)  // NO ONE SURVIVED!
                    {
                        f = 6;
                        que_sound(27); // OH-OH!
                    }
                    else if (fight_thread[b].looting == 2)
                    {
                        f = 5;
                    }
                    else if (fight_thread[b].looting == 3)  // Actual loot
                    {
                        f = 2;

                        // Post battle loot screen section
                        z = (int)(GAME_H - 10 - 32f - tile[11].rect.Height / 2);
                        bf = new Rectangle((int)(GAME_W - tile[11].rect.Width - 10 - tile[11].rect.Width), (int)z, 0, 0);
                        ae = bf.X;
                        // Done
                        g = find_button(BTN_FIGHT_OK);
                        if (g >= 0)
                        {
                            button[g].text = "Done";
                            button[g].tile[0] = 11;
                            ae = button[g].rect.X;
                            button[g].rect.X = bf.X;
                            button[g].rect.Y = bf.Y;
                            z = button[g].rect.Y;
                        }

                        // Take All
                        i = 16;
                        g = add_button(BTN_LOOT, -1, ref bf, false, i, "Take All", 1, fight_win);

                        m = window[fight_win].selected_button;
                        button[g].rect.X = (int)ae;
                        bf.X -= 4;
                        z = (int)(GAME_H - 10 - 64);
                        bf.X -= 64;
                        y = bf.X;
                        for (c = 0; c < 90; c++)
                        {
                            if (fight.loot[c].num <= 0)
                                break;
                            // Button
                            bf = new Rectangle((int)y, (int)z, 64, 64);
                            g = add_button(BTN_LOOT, c, ref bf, false, 241, "", 1, fight_win);
                            bf = new Rectangle((int)y + 1, (int)z + 1, 62, 62);
                            g = item_button(ref fight.loot[c], 0, c, fight_win, 0, bf, 0);
                            button[g].clickable = false;
                            y -= 68;

                        }

                        // Inventory Button (different location)
                        bf = new Rectangle(10, (int)GAME_H - 10 - 64, 64, 64);
                        g = add_button(BTN_INV_OPEN, 0, ref bf, false, 241, "", 2, fight_win);
                        button[g].tile[1] = 847;
                        button[g].key_shortcut = 8;
                        window[fight_win].selected_button = m;  // Bring back initial focus
                    }

                    add_fight_text(f, 0, fight_thread[b].text);
                }
            }
            else  // Regular battle text
            {
                e = 0;
                if (fight_thread[b].text.Length > 1)
                {
                    add_fight_text(e, 0, fight_thread[b].text);
                }
            }

            // If battle is not about to end, then check to see if everyone is alive
            if (fight_ended == 0)
                check_fight_end();
        }

        #endregion

        #endregion		// END Battle functions

    }  // class Game1 {
}
