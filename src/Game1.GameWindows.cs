/*
 * Builds every kind of game window through one entry point, open_window, which first closes any
 * open window of the requested kind and then lays out a new one. Each branch calls add_window to
 * get a window index, then calls add_button many times; the returned indexes are used to configure
 * entries in the shared button array, with rectangles given relative to the window's wbase.
 * Layouts read shared game state such as the party members in pc, party inventory and gold, shop
 * stores and save slots. The flash_spell, flash_equip and flash_inv markers are one-shot: each is
 * reset to -1 after its matching cell is sparkled. The character view, inventory views and tinker
 * view also write effect_request.source_win and the window's val1, and the character view and full
 * inventory store each member's status-button rectangle in focused_view_rect.
 */
using System.Dynamic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using Plugin.StoreReview;


namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// wt picks the window kind, and val is read differently per kind. The character view takes
        /// a member index, where a negative value means reuse last_member. The spell list takes the
        /// caster's member index, and the rest prompt and shop take an npc index. The map and
        /// character views pass val to their Exit button, and the inventory, character and tinker
        /// views also store it in the window's val1.
        /// </summary>
        void open_window(int wt, int val = 0)
        {
            // These locals are reused with unrelated meanings across branches and within one
            // branch. In the character view, for instance, x starts as a panel margin, then holds
            // a truncated rating, then a stat value, then a cell size, then a buff loop index, so
            // read each use from its latest assignment.
            int i, new_button, b, close_button, j, k, n, x, m, frame, selected;
            float mx, my, mw, my2, mw2, x2, y, y2, mw3, mh, mh2;
            Rectangle win_rect;
            string desc = "";
            string txt = "";
            Rectangle new_rect;

            // Full-size default rectangle used by the map, spell list, shop, inventory and tinker
            // windows. The character view uses its own rectangle for the window and treats
            // win_rect as scratch space.
            win_rect = new Rectangle(0, 0, 800, 480);

            //close
            selected = -1;
            // Only the first 20 window slots are scanned, so the window array must hold at least
            // that many entries. Closing runs before any add_window call in the branches below.
            for (i = 0; i < 20; i++)
            {
                // Because && binds tighter than ||, the active check applies only to the same-type
                // clause. The two pairing clauses close an inventory window when a character view
                // opens, and a character view when the inventory opens, whatever their active
                // flag.
                if (window[i].active && window[i].type == wt || (wt == WT_CHAR_VIEW && window[i].type == WT_INVENTORY) || (wt == WT_INVENTORY && window[i].type == WT_CHAR_VIEW))
                {
                    close_window(i);
                }
            }

            // The map window is a titled full-size window, and the only button this branch adds is
            // Exit in the lower-right corner.
            if (wt == WT_MAP)
            {
                update_stats();
                //add window
                i = add_window(ref win_rect, false, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Map of " + zone[party.zone].name;
                new_button = BTN_LOAD_NOW;
                window[i].type = wt;
                j = 11;
                // Width and height are passed as 0. Only the position is computed, from the window
                // size minus tile 11's size and a 20-pixel margin on each axis.
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                close_button =
                    add_button(1, val, ref new_rect, false, j, "Exit", 1, i);
                button[close_button].key_shortcut = 7;
            }
            else if (wt == WT_CHAR_VIEW)
            {
                // The character view fills a full window for one member: class tile, ratings, core
                // stats, resource bars, spells, equipment and active buffs. It also adds status
                // buttons for all four members along the bottom.
                update_stats();

                //add window
                new_rect = new Rectangle(0, 0, 800, 480);
                i = add_window(ref new_rect, false, true, -1, "", null);
                // The new window's index goes into effect_request.source_win, as in the inventory
                // and tinker branches. val1 keeps the raw val, which can still be negative, not
                // the member index resolved below.
                effect_request.source_win = i;
                window[i].val.val1 = val;

                // When focused is set, the window's progress is forced to 1 and its status to 0
                // instead of the values add_window gave it.
                if (focused)
                {
                    window[i].progress = 1.0f;
                    window[i].status = 0;
                }
                // Walks all 500 entries of this window's button_list, skipping negative entries
                // and inactive buttons, and sets each remaining button's progress to 1 and status
                // to 0. It runs before this branch adds any buttons, so it only touches entries
                // the list already holds.
                for (j = 0; j < 500; j++)
                {
                    n = window[i].button_list[j];
                    if (n >= 0 && button[n].active)
                    {
                        button[n].progress = 1.0f;
                        button[n].status = 0;
                    }
                }

                new_button = BTN_LOAD_NOW;
                window[i].type = wt;

                // A negative val falls back to last_member, and the result is saved back. For
                // example, opening with -1 after viewing member 2 shows member 2 again.
                j = val;
                if (j < 0)
                {
                    //no member passed
                    j = last_member;
                }

                last_member = j;

                //pc status btns
                mw = 120;
                mw2 = 80;
                my2 = 10;
                // Centres four 120-wide status buttons with 10-pixel gaps on x = 400: 400 - (240 +
                // 15) = 145. With the per-button step of 130 below, the left edges are 145, 275,
                // 405 and 535, and the row sits 10 pixels above the bottom.
                x2 = (int)(400 - ((mw * 4 / 2) + (my2 + my2 / 2)));
                y2 = window[i].wbase.Height - mw2 - 10;
                for (k = 0; k < 4; k++)
                {
                    // focused_view_rect is kept in screen coordinates by adding the window origin.
                    // The next statement subtracts that origin again to get the window-relative
                    // rectangle that add_button takes.
                    pc[k].focused_view_rect = new Rectangle((int)(x2 + window[i].wbase.X), (int)(y2 + window[i].wbase.Y), (int)mw, (int)mw2);
                    win_rect = new Rectangle(pc[k].focused_view_rect.X - window[i].wbase.X,
                    pc[k].focused_view_rect.Y - window[i].wbase.Y,
                    pc[k].focused_view_rect.Width,
                    pc[k].focused_view_rect.Height);
                    // Each member gets a BTN_STATUS button whose val is its member index, with
                    // tile 0 stretched over it.
                    n = add_button(BTN_STATUS, k, ref win_rect, false, 12, "", 1, i);
                    button[n].tile[0] = 0;
                    button[n].tile_stretch[0] = true;
                    // The shown member's button gets border style 5, and the window's
                    // selected_button is read at this moment. That value is written back just
                    // before the branch returns, so the selection stays as it was right after this
                    // button was added. If j is outside 0 to 3, nothing is captured here and the
                    // fallback after the Exit button is used.
                    if (k == j)
                    {
                        //highlight the current member
                        button[n].border_style = 5;
                        selected = window[i].selected_button;
                    }
                    x2 += mw + my2;
                }

                //name
                my2 = 36;
                // The header column (name, class tile, level, class name) is placed at half the
                // window width. my2 steps down by 14, 52 and 18 pixels, so the four rows sit at y
                // = 36, 50, 102 and 120.
                win_rect = new Rectangle(window[i].wbase.Width / 2, (int)my2, 300, 64);
                n = add_button(0, 0, ref win_rect, true, 0, pc[j].name, 0, i);
                button[n].text_align = 1;
                button[n].text_valign = 0;
                button[n].text_color = 0;
                button[n].clickable = false;
                my2 = my2 + 14;

                //appearance
                win_rect = new Rectangle(window[i].wbase.Width / 2, (int)my2, 32, 32);
                n = add_button(0, 0, ref win_rect, true, cls[pc[j].cls].tile, "", 1, i);
                button[n].clickable = false;
                my2 = my2 + 52;

                //level
                win_rect = new Rectangle(window[i].wbase.Width / 2, (int)my2, 300, 64);
                n = add_button(0, 0, ref win_rect, true, 0, "Level " + pc[j].level, 0, i);
                button[n].text_align = 1;
                button[n].text_valign = 0;
                button[n].text_color = 1;
                button[n].text_size = 0;
                button[n].clickable = false;
                my2 = my2 + 18;
                //class
                win_rect = new Rectangle(window[i].wbase.Width / 2, (int)my2, 300, 64);
                n = add_button(0, 0, ref win_rect, true, 0, cls[pc[j].cls].name, 0, i);
                button[n].text_align = 1;
                button[n].text_valign = 0;
                button[n].text_color = 0;
                button[n].clickable = false;

                //condition panels
                x = 4;
                // frame holds border style 3, shared by the four panels below; the same variable
                // is later reused for tile numbers and box widths.
                frame = 3;
                //status
                mw = 320;
                mh = 76;
                // Status panel at (4, 32), 320 by 76, drawn with tile 12 stretched at quarter
                // opacity. The stat bars placed later fall inside it because they take their
                // position and width from win_rect, which still holds this rectangle then.
                win_rect = new Rectangle(x, 32, (int)mw, (int)mh);
                n = add_button(0, 0, ref win_rect, false, 12, "", 1, i);
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.25f;
                button[n].border_style = frame;
                button[n].border_label = "Status";

                //effects
                mw = 320;
                // The Effects panel mirrors the Status panel against the right edge: its left side
                // is the window width minus the 4-pixel margin minus 320. The buff grid at the end
                // of this branch is centred inside it.
                Rectangle win_rect_effects = new Rectangle(window[i].wbase.Width - x - (int)mw, win_rect.Y, (int)mw, (int)mh);
                n = add_button(0, 0, ref win_rect_effects, false, 12, "", 1, i);
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.25f;
                button[n].border_style = frame;
                button[n].border_label = "Effects";

                //spells learned
                my2 = mh + x + win_rect.Y + 28f;
                // The Spells and Equipment panels start below the top row: my2 was just set to 76
                // + 4 + 32 + 28 = 140, and both panels are 212 tall.
                mh = 212;
                mw = 320;
                Rectangle win_rect_spell = new Rectangle(x, (int)my2, (int)mw, (int)mh);
                n = add_button(0, 0, ref win_rect_spell, false, 12, "", 1, i);
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.25f;
                button[n].border_style = frame;
                button[n].border_label = "Spells";

                //equipment
                mw = 320;
                Rectangle win_rect_equip = new Rectangle(window[i].wbase.Width - x - (int)mw, (int)my2, (int)mw, (int)mh);
                n = add_button(0, 0, ref win_rect_equip, false, 12, "", 1, i);
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.25f;
                button[n].border_style = frame;
                button[n].border_label = "Equipment";

                //avg 
                mw = window[i].wbase.Width - win_rect_equip.Width - win_rect_spell.Width - x - x - x - x;
                // The middle column takes what is left after both 320-wide side panels and four
                // 4-pixel margins (width - 656). In an 800-wide window that is 144 pixels, centred
                // on half the width.
                mx = window[i].wbase.Width / 2 - mw / 2;

                // This panel is invisible (alpha 0) and not clickable. Its top, 140 - 8 = 132, is
                // the anchor from which the rating icons, core stats, proficiency and
                // specialization rows are offset.
                Rectangle win_rect_avg = new Rectangle((int)mx, (int)my2 - 8, (int)mw, (int)mh);
                n = add_button(0, 0, ref win_rect_avg, false, 12, "", 1, i);
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.0f;

                //status conditions
                y = win_rect_avg.Y - 12;

                // Two rating tiles sit either side of centre at y = 132 - 12 = 120. Pass 0 puts
                // defense 82 pixels left of centre, and pass 1 puts attack 10 pixels right of it.
                for (k = 0; k < 2; k++)
                {
                    new_rect = new Rectangle(window[i].wbase.Width / 2 - 10 - 72, (int)y, 72, 64);
                    mw3 = 0;
                    if (k == 1)
                    {
                        new_rect.X = window[i].wbase.Width / 2 + 10;
                        frame = 289;
                        // Attack is the sum of the estimates for the two hand slots, 0 and 1, each
                        // given the member index; defense comes from get_def_total for the member.
                        mw3 = gval_atk_est(ref pc[j].equip[0], j) + gval_atk_est(ref pc[j].equip[1], j);
                        desc = "Your overall attack rating indicates your ability to inflict physical damage with your weapons. It is an estimate that takes into account your weapon damage, strength (damage bonus), agility (swings), and any dual-wield adjustments.";
                    }
                    else
                    {
                        frame = 290;
                        mw3 = get_def_total(j);
                        desc = "Your defense rating indicates your physical damage mitigation when attacked. It is primarily based on the defense values of your current armor.";
                    }

                    n = add_button(0, 0, ref new_rect, false, frame, "", 1, i);
                    button[n].text_align = 1;
                    button[n].text_valign = 0;
                    button[n].clickable = false;
                    button[n].tile_size[0] = .5f;
                    // The int cast truncates the rating toward zero before display, so an estimate
                    // of 12.8 shows as 12. This also overwrites the 4-pixel margin held in x,
                    // which is not read again.
                    x = (int)mw3;
                    txt = x.ToString();

                    // The number box is 10 pixels taller than the icon and is the clickable part:
                    // a BTN_NOTICE whose val.sval holds the explanation chosen above.
                    new_rect.Height += 10;
                    n = add_button(BTN_NOTICE, 0, ref new_rect, false, 0, txt, 0, i);
                    button[n].text_align = 1;
                    button[n].text_valign = 2;
                    button[n].clickable = true;
                    button[n].text_color = 1;
                    button[n].val.sval = desc;
                }

                y = win_rect_avg.Y + 54;
                //stats
                mx = win_rect.X;
                // mx, mw and my2 come from win_rect, which is still the Status panel. Bar rows
                // therefore start at x 4, use its 320 width, and begin at y 36.
                mw = win_rect.Width;
                my2 = win_rect.Y + 4;
                for (k = 0; k < 12; k++)
                {
                    // Only core stats plus indices 8, 9 and 11 are shown. Indices 8, 9 and 11
                    // become bars in the Status panel whatever their core flag; the rest become
                    // labelled numbers in the middle column.
                    if (stat_info[k].core || k == 8 || k == 9 || k == 11)
                    {
                        x = (int)(pc[j].stat[k]);
                        m = (int)(pc[j].stat_max[k]);
                        frame = stat_info[k].bar_tile;

                        // y steps down 42 once, just before stat 5, so core stats from index 5 on
                        // sit on a second row. y starts at 132 + 54 = 186, so the rows are at 186
                        // and 228 before the 6-pixel label lift.
                        if (k == 5)
                        {
                            y = (y + 42);
                        }

                        // Each bar row is 20 tall and rows are 24 apart, so the three bars sit at
                        // y 36, 60 and 84, inside the Status panel's span of 32 to 108. The track
                        // is 320 - 80 = 240 wide and starts 75 pixels into the panel, after a
                        // label at +10.
                        if (k == 8 || k == 9 || k == 11)
                        {
                            mw3 = mw - 80;
                            mh2 = 20;
                            if (k == 11)
                            {
                                mw3 = mw - 80;
                            }

                            new_rect = new Rectangle((int)(mx + 10), (int)my2, 300, (int)mh2);
                            n = add_button(0, 0, ref new_rect, false, 0, stat_info[k].abb, 0, i);
                            button[n].text_align = 0;
                            button[n].clickable = false;

                            // Fill width is the current-to-maximum ratio times the 240-pixel
                            // track; for example, 30 of 60 gives 120 pixels. The fill uses the
                            // stat's bar_tile.
                            mw2 = ((pc[j].stat[k] / pc[j].stat_max[k]) * mw3);
                            new_rect = new Rectangle((int)(mx + 75), (int)(my2 + (mh2 - mh2) / 2), (int)mw3, (int)mh2);
                            n = add_button(0, 0, ref new_rect, false, 12, "", 1, i);
                            button[n].tile_stretch[0] = true;
                            button[n].tile_alpha[0] = 0.5f;
                            button[n].clickable = false;
                            // The fill is added only when the truncated current value is at least
                            // 1, so a stat below 1 shows an empty track.
                            if (x >= 1)
                            {
                                new_rect = new Rectangle((int)(mx + 75), (int)(my2 + (mh2 - mh2) / 2), (int)mw2, (int)mh2);
                                n = add_button(0, 0, ref new_rect, false, frame, "", 1, i);
                                button[n].tile_stretch[0] = true;
                                button[n].clickable = false;
                            }

                            // The "current / max" text is laid over the full track as a clickable
                            // BTN_NOTICE holding the stat's description; both numbers are
                            // truncated to int.
                            txt = x + " / " + m;
                            new_rect = new Rectangle((int)(mx + 75), (int)(my2 + (mh2 - mh2) / 2), (int)mw3, (int)mh2);
                            n = add_button(BTN_NOTICE, 0, ref new_rect, false, 0, txt, 0, i);
                            button[n].val.sval = stat_info[k].description;
                            button[n].clickable = true;
                            button[n].text_size = 0;
                            my2 = my2 + 24;
                        }
                        else
                        {
                            // For the non-bar stats, frame is reused as an 80-pixel box width. By
                            // index, the box goes left of centre (width/2 - 87), right of centre
                            // (width/2 + 7) or centred (width/2 - 40); any core index not named
                            // below keeps the left position.
                            frame = 80;
                            new_rect = new Rectangle(window[i].wbase.Width / 2 - 7 - frame, (int)y, frame, TILE_SIZE);
                            if (k == 2) {
                              new_rect.X = window[i].wbase.Width / 2 - 7 - frame;
                            } 
                            else if (k == 3) {
                              new_rect.X = window[i].wbase.Width / 2 + 7;
                            }
                            
                            if (k == 5) {
                              new_rect.X = window[i].wbase.Width / 2 - 7 - frame;
                            } 
                            else if (k == 6) {
                              new_rect.X = window[i].wbase.Width / 2 + 7;
                            } 
                            else if (k == 4) {
                              new_rect.X = window[i].wbase.Width / 2 - frame / 2;
                            } 
                            else if (k == 7) {
                              new_rect.X = window[i].wbase.Width / 2 - frame / 2;
                            }
                            	
                            // The stat abbreviation is lifted 6 pixels and is the clickable notice
                            // carrying the description. The value sits 30 pixels lower in a box of
                            // the same size.
                            new_rect.Y = new_rect.Y - 6;
                            n = add_button(BTN_NOTICE, 0, ref new_rect, false, 0, stat_info[k].abb, 0, i);
                            button[n].text_size = 0;
                            button[n].text_align = 1;
                            button[n].text_valign = 1;
                            button[n].clickable = true;
                            button[n].val.sval = stat_info[k].description;

                            txt = x.ToString();
                            new_rect.Y = new_rect.Y + 30;
                            n = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                            button[n].text_align = 1;
                            button[n].text_valign = 0;
                            button[n].clickable = false;
                            // Positive values get text colour 5; zero or negative values get
                            // colour 8.
                            if (x > 0)
                            {
                                button[n].text_color = 5;
                            }
                            else
                            {
                                button[n].text_color = 8;
                            }
                        }
                    }
                }

                //armor proficiency
                y = win_rect_avg.Y + 141;
                // The proficiency block starts at 132 + 141 = 273: a 194-wide heading box at
                // width/2 - 97, with the value 16 pixels below it.
                new_rect = new Rectangle(window[i].wbase.Width / 2 - 90 - 7, (int)y, 194, 22);
                txt = "Armor Proficiency";
                n = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                button[n].text_size = 0;
                button[n].tile_stretch[0] = true;
                button[n].clickable = false;
                button[n].tile_alpha[0] = 0.75f;
                new_rect = new Rectangle(window[i].wbase.Width / 2 - 90 - 7, (int)y + 16, 194, 22);
                // armor_weight is compared against gs_low, gs_med and gs_high in turn, and any
                // other value shows "(no proficiency)". The explanation text is the same for every
                // class.
                if (cls[pc[j].cls].armor_weight == gs_low)
                {
                    txt = "Light Armor";
                }
                else if (cls[pc[j].cls].armor_weight == gs_med)
                {
                    txt = "Medium Armor";
                }
                else if (cls[pc[j].cls].armor_weight == gs_high)
                {
                    txt = "Heavy Armor";
                }
                else
                {
                    txt = "(no proficiency)";
                }
                n = add_button(BTN_NOTICE, 0, ref new_rect, false, 0, txt, 0, i);
                button[n].val.sval = "Armor proficiency reflects your ability to wear heavier armor effectively and is based on your class. For example, heavy plate armor demands a high level of proficiency while a simple cloth tunic requires very little.\n\nWearing armor heavier than your level of proficiency will result in lowered effectiveness. Try to equip armor that matches your proficiency level.";
                button[n].text_color = 6;
                button[n].text_size = 0;
                button[n].clickable = true;

                // Specialization follows 38 pixels lower, at 311, with the same heading-and-value
                // layout as the proficiency block.
                y = y + 38;
                new_rect = new Rectangle(window[i].wbase.Width / 2 - 90 - 7, (int)y, 194, 22);
                txt = "Specialization";
                n = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                button[n].text_color = 0;
                button[n].text_size = 0;
                button[n].clickable = false;
                button[n].tile_stretch[0] = true;
                button[n].tile_alpha[0] = 0.75f;
                new_rect = new Rectangle(window[i].wbase.Width / 2 - 90 - 7, (int)y + 16, 194, 22);
                if (cls[pc[j].cls].weapon_weight == gs_low)
                {
                    txt = "Light Weapons";
                }
                else if (cls[pc[j].cls].weapon_weight == gs_med)
                {
                    txt = "Medium Weapons";
                }
                else if (cls[pc[j].cls].weapon_weight == gs_high)
                {
                    txt = "Heavy Weapons";
                }
                else
                {
                    txt = "- none -";
                }
                n = add_button(BTN_NOTICE, 0, ref new_rect, false, 0, txt, 0, i);
                // A positive weapon_weight adds a sentence naming the displayed weapon text;
                // otherwise the "no weapon bonus" sentence is used. Either way, the general
                // explanation is appended after the blank line.
                if (cls[pc[j].cls].weapon_weight > 0)
                {
                    button[n].val.sval = "This class receives a bonus when using " + txt + ".\n\n";
                }
                else
                {
                    button[n].val.sval = "This class receives no weapon bonus.\n\n";
                }
                button[n].val.sval += "If available, weapon specialization indicates which types of weapons this class can use exceptionally well. When possible, try to equip weapons that match your specialization type.";
                button[n].text_color = 6;
                // Only a weapon_weight of exactly 0 greys the value with colour 8.
                if (cls[pc[j].cls].weapon_weight == 0)
                {
                    button[n].text_color = 8;
                }
                button[n].text_size = 0;
                button[n].clickable = true;

                //spell book
                n = 4;
                // Spell slots form 4 rows by 2 columns inside the Spells panel, filled row by row,
                // so slot k is at row k / 2, column k % 2. Cells are TILE_SIZE square with 4-pixel
                // spacing.
                my = 4;
                my2 = win_rect_spell.Y;
                mx = win_rect_spell.X + 4;
                x = TILE_SIZE;
                mw = TILE_SIZE;
                // Column pitch is (320 - 4 * 3) / 2 = 154, so the second column starts at panel x
                // + 4 + 154.
                mw2 = (win_rect_spell.Width - n * 3) / 2;
                y = 0;
                k = 0;
                for (y = 0; y < 4; y++)
                {
                    for (x2 = 0; x2 < 2; x2++)
                    {
                        // Cell top is panel top + 4 + (TILE_SIZE + 4) * row. With y = 2 and x2 = 1
                        // (slot 5), the cell is at panel x + 158 and panel y + 12 + 2 * TILE_SIZE.
                        new_rect = new Rectangle((int)(mx + x2 * mw2), (int)(my2 + my + (mw + my) * y), (int)mw, (int)mw);
                        if (k < 8)
                        {
                            if (pc[j].spell[k] > 0)
                            {
                                // flash_spell is checked only for learned slots. When it names
                                // this slot, it is reset to -1 and a yellow sparkle is spawned at
                                // the cell centre in screen coordinates, so the effect plays on
                                // this build of the window only.
                                if (flash_spell == k)
                                {
                                    flash_spell = -1;
                                    sparkle(window[i].wbase.X + new_rect.X+new_rect.Width/2, window[i].wbase.Y + new_rect.Y+new_rect.Height/2,new_rect.Width,PARTICLE_YELLOW,false);
                                }

                                int spell = pc[j].spell[k];
                                // n ends up as 1, so the button is added with style argument 3.
                                n = 0;
                                n++;
                                new_button = add_button(80,
                                j,
                                ref new_rect,
                                false,
                                245,
                                "",
                                2 + n,
                                i
                                );
                                // The spell button stores the member index as val and the spell
                                // slot as val2.
                                button[new_button].val.val2 = k;
                                // effect_button draws the spell onto the same cell. Its last
                                // argument is whether the member's stat 9 covers the spell's cost;
                                // the spell list below shows stat 9 as current MP.
                                effect_button(spell, ref new_rect, false, i, true, pc[j].stat[9] >= effect[spell].cost);

                                // The name label takes the rest of the column to the right of the
                                // icon: x moves by TILE_SIZE + 4, and the width becomes 154 -
                                // TILE_SIZE - 8.
                                new_rect.X = new_rect.X + (int)(mw + my);
                                new_rect.Width = (int)(mw2 - mw - my - my);

                                new_button = add_button(0, 0, ref new_rect, false, 0, strpack[effect[pc[j].spell[k]].name_str].text, 0, i);
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 1;
                                button[new_button].text_size = 0;
                                button[new_button].clickable = false;
                            }
                            else
                            {
                                // Unlearned slots show a faded tile 245 notice explaining how
                                // spells are learned, with val 0 and no slot value.
                                new_button = add_button(BTN_NOTICE, 0, ref new_rect, false, 245, "", 1, i);
                                button[new_button].val.sval = "When you learn a spell it will appear here.\n\nOnce you have found a spell book, select it from your inventory and click the Learn button to learn it.";
                                button[new_button].tile_alpha[0] = 0.75f;
                                button[new_button].text_color = 8;
                                button[new_button].text_size = 0;
                            }
                        }
                        k++;
                    }
                }

                //equip
                n = 4;
                // Equipment uses the same 4-by-2 geometry inside the Equipment panel: slot k is at
                // row k / 2, column k % 2, and the eight slots are read from pc[j].equip.
                my = 4;
                mx = win_rect_equip.X + 4;
                x = TILE_SIZE;
                mw = TILE_SIZE;
                mw2 = (win_rect_equip.Width - n * 3) / 2;
                my2 = win_rect_equip.Y;
                y = 0;
                k = 0;
                for (y = 0; y < 4; y++)
                {
                    for (x2 = 0; x2 < 2; x2++)
                    {
                        new_rect = new Rectangle((int)(mx + x2 * mw2), (int)(my2 + my + (mw + my) * y), (int)mw, (int)mw);
                        if (k < 8)
                        {
                            // A slot counts as filled when its num is above 0.
                            if (pc[j].equip[k].num > 0)
                            {
                                // flash_equip is checked only for filled slots and, like
                                // flash_spell, is reset to -1 once its sparkle is spawned.
                                if (flash_equip == k)
                                {
                                    flash_equip = -1;
                                    sparkle(window[i].wbase.X + new_rect.X + new_rect.Width / 2, window[i].wbase.Y + new_rect.Y + new_rect.Height / 2, new_rect.Width, PARTICLE_YELLOW, false);
                                }

                                // item_button builds the slot's button with BTN_EQUIP and the slot
                                // index as val; val2 is then set to the member index.
                                new_button = item_button(ref pc[j].equip[k], BTN_EQUIP, k, i, 244, new_rect, 0);  
                                button[new_button].val.val2 = j;

                                new_rect.X = new_rect.X + (int)(mw + my);
                                new_rect.Width = (int)(mw2 - mw - my - my);

                                txt = pc[j].equip[k].name;
                                // Names longer than 27 characters are cut to 25 plus "...", so a
                                // 30-character name shows as 28 characters. Names of 26 or 27
                                // characters stay whole.
                                if (txt.Length > 27)
                                {
                                    txt = txt.Substring(0, 25) + "...";
                                }

                                new_button = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 1;
                                button[new_button].text_size = 0;
                                button[new_button].clickable = false;

                                //check for dw
                                if ((k == 0 || k == 1) && dw_check(j))
                                {
                                    // The dual-wield marker is added only for the two hand slots,
                                    // and only when dw_check reports it for the member. It is a
                                    // 16-pixel square at the right end of the name label.
                                    new_rect.X = new_rect.X + new_rect.Width - 16;
                                    new_rect.Width = 16;
                                    new_rect.Height = 16;
                                    // get_dw_mod is scaled to a whole percent with truncation:
                                    // 0.75 gives 75, and 1.0 gives 100.
                                    x = (int)(get_dw_mod(ref pc[j].equip[k]) * 100);
                                    desc = "";
                                    new_button = add_button(BTN_NOTICE, 0, ref new_rect, false, 846, desc, 1, i);
                                    button[new_button].tile_alpha[0] = 0.5f;
                                    button[new_button].text_align = 2;
                                    button[new_button].text_valign = 2;
                                    button[new_button].text_size = 0;
                                    // Exactly 100 uses tile 844 and the light-weapon text. Any
                                    // other positive value uses tile 845 and quotes that percent.
                                    // Zero or below keeps tile 846 and shows "(!)" in colour 3.
                                    if (x == 100)
                                    {
                                        button[new_button].tile[0] = 844;
                                        txt = "You are dual wielding this light weapon.\n\nLight weapons are an excellent dual wield choice and perform well in each hand. They receive no penalty when dual wielding.";
                                    }
                                    else if (x > 0)
                                    {
                                        button[new_button].tile[0] = 845;
                                        txt = "You are dual wielding this medium weapon.\n\nBecause this is much more difficult than wielding a single weapon, this weapon's damage is reduced to " + x + "%.";
                                    }
                                    else
                                    {
                                        txt = "You are dual wielding this heavy weapon.\n\nHeavy weapons are ineffective when dual wielding, reducing this weapon's damage by " + x + "%. Heavy weapons perform best with no other weapons equipped.";
                                        button[new_button].text = "(!)";
                                        button[new_button].text_color = 3;
                                    }
                                    button[new_button].val.sval = txt;
                                    button[new_button].clickable = true;
                                }
                            }
                            else
                            {
                                //empty slot
                                new_button = add_button(BTN_NOTICE, 0, ref new_rect, false, 244, "", 1, i);
                                // An empty slot shows a faded tile 244 notice naming slot[k], plus
                                // a grey label with the same slot name where the item name would
                                // be.
                                button[new_button].val.sval = "When you equip an item of this type (" + slot[k].name + ") it will be placed into this slot. You must always equip weapons and armor to benefit from them.\n\nOnce you have found a piece of equipment, select it from your inventory and click the Equip button.";
                                button[new_button].tile_alpha[0] = 0.75f;
                                button[new_button].text_color = 8;
                                button[new_button].text_size = 0;
                                new_rect.X = new_rect.X + (int)(mw + my);
                                new_rect.Width = (int)(mw2 - mw - my - my);
                                new_button = add_button(0, 0, ref new_rect, false, 0, slot[k].name, 1, i);
                                button[new_button].text_color = 8;
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 1;
                                button[new_button].text_size = 0;
                                button[new_button].clickable = false;
                            }
                        }
                        k++;
                    }
                }

                //inventory
                frame = 200;
                // Opens the inventory with shortcut 8, the same number the inventory window gives
                // its Exit button. This view's Exit uses 11, which the inventory window gives to
                // member 0's status button.
                new_rect = new Rectangle(10, window[i].wbase.Height - 10 - 64, 64, 64);
                n = add_button(BTN_INV_OPEN, 0, ref new_rect, false, frame, "", 2, i);
                button[n].tile[1] = 847;
                button[n].key_shortcut = 8;

                new_button = 1;
                frame = 200;
                // Exit sits 10 pixels in from the lower-right corner at tile 200's full size, and
                // passes val, as the map window does.
                new_rect = new Rectangle(window[i].wbase.Width - tile[frame].rect.Width - 10, window[i].wbase.Height - tile[frame].rect.Height - 10, tile[frame].rect.Width, tile[frame].rect.Height);
                close_button = add_button(new_button, val, ref new_rect, false, frame, "Exit", 1, i);
                // If no highlighted member captured a selection earlier, the value read right
                // after adding Exit is used instead.
                if (selected == -1)
                {
                    selected = window[i].selected_button;
                }

                button[close_button].tile_stretch[0] = true;
                button[close_button].key_shortcut = 11;

                //buffs
                n = 0;
                // n counts buffs with a positive duration; the grid below uses it only to decide
                // whether empty cells get frames.
                for (x = 0; x < 10; x++)
                {
                    if (pc[j].buff[x].dur > 0)
                    {
                        n++;
                    }
                }

                m = 4;
                // Buff cells are square: (76 - 12) / 2 = 32 pixels for the 76-tall Effects panel,
                // with m = 4 as the gap.
                int size = (win_rect_effects.Height - m * 3) / 2;
                new_rect = win_rect_effects;

                // Centres a 5-column grid 5 * 32 + 4 * 4 = 176 wide, so the first column starts 88
                // pixels left of the panel's centre and 4 pixels below its top.
                new_rect.X = new_rect.X + new_rect.Width / 2 - (size * 5 + m * 4) / 2;
                new_rect.Y += m;
                new_rect.Width = size;
                new_rect.Height = size;
                // The ten buff slots fill column by column: even indices step down a row, while
                // odd indices step right and back up. Slot 0 is top-left, slot 1 is below it, slot
                // 2 is at the top of the second column, and slot 9 ends the fifth column.
                for (x = 0; x < 10; x++)
                {
                    if (pc[j].buff[x].dur > 0)
                    {
                        // An active buff gets a BTN_BUFF button holding the member as val and the
                        // buff slot as val2, the effect's icon from effect_button, and a text
                        // overlay with the remaining duration.
                        new_button = add_button(BTN_BUFF, j, ref new_rect, false, 12, "", 1, i);
                        button[new_button].val.val2 = x;
                        button[new_button].tile_alpha[0] = 0.35f;
                        effect_button(pc[j].buff[x].effect, ref new_rect, false, i, false, false);
                        new_button = add_button(0, j, ref new_rect, false, 0, " " + pc[j].buff[x].dur, 1, i);
                        button[new_button].clickable = false;
                        button[new_button].text_valign = 2;
                        button[new_button].text_align = 2;
                        button[new_button].border_style = 2;
                        // Buffs whose effect is flagged bad get colour 3 text and a red border;
                        // others get colour 6 and a light blue border.
                        if (effect[pc[j].buff[x].effect].bad)
                        {
                            button[new_button].text_color = 3;
                            button[new_button].border_color = Color.Red;
                        }
                        else
                        {
                            button[new_button].text_color = 6;
                            button[new_button].border_color = Color.LightBlue;
                        }
                    }
                    else if (n > 0)
                    {
                        // Unused slots get faint framed cells only when at least one buff is
                        // active; with no buffs, the Effects panel stays empty.
                        new_button = add_button(0, 0, ref new_rect, false, 12, "", 1, i);
                        button[new_button].tile_alpha[0] = 0.2f;
                        button[new_button].clickable = false;
                        button[new_button].border_style = 2;
                        button[new_button].border_color = new Color(196,173,146);
                    }

                    if (x % 2 == 0)
                    {
                        new_rect.Y += size + m;
                    }
                    else
                    {
                        new_rect.X += size + m;
                        new_rect.Y -= size + m;
                    }
                }

                // Writes back the selection captured earlier. Returning here ends the method,
                // which has no work left after this branch anyway.
                if (selected >= 0)
                {
                    window[i].selected_button = selected;
                    return;
                }
            }
            else if (wt == WT_SPELL_TARGET)
            {
                //cast target
                mw = 64;
                // The spell list uses 64-pixel icons with 32 pixels between rows and columns 360
                // apart, so the rows start at y 36, 132, 228 and 324.
                mw2 = 32;
                i = add_window(ref win_rect, true, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Choose a Spell to Cast";
                new_button = BTN_LOAD_NOW;
                window[i].type = wt;
                effect_request.do_source = 1;

                mx = 10;
                my = 36;
                // val is the caster; j is the same index, so pc[j] and pc[val] below read the same
                // member.
                j = val;
                mw3 = 360;
                y = 0;
                k = 0;
                for (y = 0; y < 4; y++)
                {
                    for (x2 = 0; x2 < 2; x2++)
                    {
                        new_rect = new Rectangle((int)(mx + x2 * mw3), (int)(my + (mw + mw2) * y), (int)mw, (int)mw);
                        if (k < 8)
                        {
                            if (pc[j].spell[k] > 0)
                            {
                                // Each learned spell becomes a BTN_SPELL_CAST button with val 1
                                // and val2 set to the spell slot. The effect's particle is the
                                // second tile, and its icon is the third, at half size.
                                new_button =
                                    add_button(BTN_SPELL_CAST, 1, ref new_rect, false, 245, "", 3, i);
                                button[new_button].val.val2 = k;
                                // val3 carries the caster index.
                                button[new_button].val.val3 = val;//pass caster
                                button[new_button].tile[1] = effect[pc[j].spell[k]].particle;
                                button[new_button].tile[2] = effect[pc[j].spell[k]].tile;
                                button[new_button].tile_size[2] = .5f;

                                // A spell is disabled when the caster's stat 9 is below its cost,
                                // when its when is 1 and mode.id is 5, or when its when is 2 and
                                // mode.id is 4. These checks only ever disable a button, never
                                // re-enable it.
                                if (pc[val].stat[9] < effect[pc[val].spell[k]].cost)
                                {
                                    button[new_button].disabled = true;
                                }
                                if (effect[pc[val].spell[k]].when == 1 && mode.id == 5)
                                {
                                    button[new_button].disabled = true;
                                }
                                if (effect[pc[val].spell[k]].when == 2 && mode.id == 4)
                                {
                                    button[new_button].disabled = true;
                                }

                                //spell description
                                new_rect.X = new_rect.X + (int)mw + 10;
                                new_rect.Width = (int)(mw3 - mw - 10 - 10);
                                new_rect.Height = new_rect.Height + 100;
                                txt = strpack[effect[pc[j].spell[k]].name_str].text;

                                new_button = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                                button[new_button].tile_stretch[0] = true;
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 0;
                                button[new_button].text_size = 1;
                                button[new_button].text_color = 1;
                                button[new_button].clickable = false;
                                new_rect.Y = new_rect.Y + 24;

                                //how it works
                                txt = "";

                                // The targeting line uses colour 3 for enemy targets (codes 3 and
                                // 4) and colour 6 otherwise.
                                n = 6;
                                if (effect[pc[j].spell[k]].target == 4 || effect[pc[j].spell[k]].target == 3)
                                {
                                    n = 3;
                                }

                                // Target codes 0 to 4 map to caster, friend, party, one enemy and
                                // all enemies; any other code leaves only the duration text, if
                                // any. For target 3 with dur 3, the line reads "Targets an Enemy
                                // (lasts 3 rounds) ".
                                if (effect[pc[j].spell[k]].target == 4)
                                {
                                    txt = txt + "Targets all Enemies ";
                                }
                                else if (effect[pc[j].spell[k]].target == 3)
                                {
                                    txt = txt + "Targets an Enemy ";
                                }
                                else if (effect[pc[j].spell[k]].target == 1)
                                {
                                    txt = txt + "Targets a Friend ";
                                }
                                else if (effect[pc[j].spell[k]].target == 0)
                                {
                                    txt = txt + "Targets the Caster ";
                                }
                                else if (effect[pc[j].spell[k]].target == 2)
                                {
                                    txt = txt + "Targets your Party ";
                                }

                                if (effect[pc[j].spell[k]].dur > 0)
                                {
                                    txt = txt + "(lasts " + effect[pc[j].spell[k]].dur.ToString() + " rounds) ";
                                }

                                new_button = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                                button[new_button].tile_stretch[0] = true;
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 0;
                                button[new_button].text_size = 0;
                                button[new_button].text_color = n;

                                button[new_button].clickable = false;
                                new_rect.Y = new_rect.Y + 20;

                                // The cost line uses colour 5, or colour 3 when the caster's stat
                                // 9 cannot pay it.
                                n = 5;
                                if (pc[j].stat[9] < effect[pc[j].spell[k]].cost)
                                {
                                    n = 3;
                                }
                                txt = "Costs " + effect[pc[j].spell[k]].cost + " MP";
                                new_button = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                                button[new_button].tile_stretch[0] = true;
                                button[new_button].text_align = 0;
                                button[new_button].text_valign = 0;
                                button[new_button].text_size = 0;
                                button[new_button].text_color = n;
                                button[new_button].clickable = false;
                            }
                            else
                            {
                                new_button = add_button(BTN_NOTICE, 0, ref new_rect, false, 245, "", 1, i);
                                button[new_button].tile_alpha[0] = 0.75f;
                                button[new_button].val.sval = "When you learn a spell it will be placed into this slot. Learned spells may be cast indefinitely, as long as you have enough mana.\n\nOnce you have found a spell book, select it from your inventory and click the Learn button.";
                            }
                        }
                        k++;
                    }
                }

                //mp
                new_rect = new Rectangle(20, window[i].wbase.Height - 75, 1000, 64);
                // Shows the caster's stat 9 against stat_max 9 as current MP, both truncated. n is
                // reused for the maximum and then for the new button index.
                m = (int)pc[val].stat[9];
                n = (int)pc[val].stat_max[9];
                txt = "Current MP:  " + m + " / " + n;
                n = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                button[n].tile_stretch[0] = true;
                button[n].text_align = 0;
                button[n].text_valign = 0;
                button[n].text_color = 5;
                button[n].clickable = false;

                new_rect.Y = new_rect.Y + 26;
                txt = "For a more detailed spell view, open your spellbook from your character page.";
                n = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                button[n].tile_stretch[0] = true;
                button[n].text_align = 0;
                button[n].text_valign = 0;
                button[n].text_color = 8;
                button[n].text_size = 0;
                button[n].clickable = false;

                new_button = 1;
                j = 15;
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                // Cancel uses button type 1 with val 0, placed 20 pixels in from the lower-right
                // corner using tile 15's size.
                close_button = add_button(1, 0, ref new_rect, false, j, "Cancel", 1, i);
            }
            else if (wt == WT_REST)
            {
                // The rest prompt is a 300 by 280 dialog given GAME_W / 2 and GAME_H / 2 as its
                // position.
                new_rect = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), 300, 280);

                i = add_window(ref new_rect, true, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Rest Now?";
                new_button = BTN_LOAD_NOW;
                window[i].type = wt;

                // A positive val is an npc index whose inn_cost picks the prompt; with val 0 or
                // below, no prompt is set.
                if (val > 0)
                {
                    x = npc[val].inn_cost;
                    if (x > 0)
                    {
                        window[i].prompt = "That'll be " + x + " gold for the night...";
                    }
                    else
                    {
                        window[i].prompt = "Your room is free for the night...";
                    }
                }


                new_button = 1;
                txt = "Cancel";

                j = 15;
                // Cancel sits at the lower left using tile 15, and Rest at the lower right using
                // tile 16; both are 20 pixels from the edges.
                new_rect = new Rectangle(20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                close_button = add_button(new_button, 0, ref new_rect, false, j, txt, 1, i);


                //rest
                new_button = BTN_REST_NOW;
                j = 16;
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                // BTN_REST_NOW carries val, the npc index used for the prompt.
                close_button = add_button(new_button, val, ref new_rect, false, j, "Rest", 1, i);
            }
            else if (wt == WT_FILE_SAVE)
            {
                // The save dialog is 600 by 360 and is given GAME_W / 2 and GAME_H / 2 as its
                // position.
                new_rect = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), 600, 360);

                i = add_window(ref new_rect, true, true, -1, "", null);
                window[i].show_title = true;
                window[i].type = wt;
                window[i].title = "Choose a Slot to Save";

                mw = 24;
                my = 60;
                j = 19;

                // Six save slots are checked. Only those with type 0 that are not the cloudsave
                // index are listed, each taking a 90-pixel row starting at y 60.
                for (x = 0; x < 6; x++)
                {
                    // The row advance is inside this filter, so skipped slots leave no gap.
                    if (savegame[x].type == 0 && x != cloudsave)
                    {
                        new_rect = new Rectangle((int)mw, (int)my, tile[j].rect.Width, tile[j].rect.Height);
                        // Slot labels are one-based, so savegame[0] shows as "Slot 1".
                        txt = "Slot " + (x + 1);
                        n = add_button(BTN_SAVE_NOW, x, ref new_rect, false, j, txt, 1, i);

                        mw2 = 0;
                        // Only slots with status 3 show class tiles for their party; a cls of -1
                        // marks an empty member, which is skipped.
                        if (savegame[x].status == 3)
                        {
                            for (k = 0; k < 4; k++)
                            {
                                if (savegame[x].cls[k] > -1)
                                {
                                    // Tiles are placed by member index, 50 pixels apart after the
                                    // slot button.
                                    new_rect = new Rectangle((int)(mw + tile[j].rect.Width + 20 + k * 50), (int)my, 64, 64);
                                    n = add_button(0, 0, ref new_rect, false, cls[savegame[x].cls[k]].tile, "", 1, i);
                                    button[n].clickable = false;
                                    // mw2 grows by 52 only for members shown, so with three shown
                                    // members the description shifts 156 pixels right.
                                    mw2 = mw2 + 48 + 4;
                                }
                            }
                        }

                        // The description starts mw2 plus 25 pixels after the slot button, so for
                        // a slot with no tiles it sits at 24 + button width + 25.
                        new_rect = new Rectangle((int)(mw2 + mw + tile[j].rect.Width + 25), (int)my, 400, tile[j].rect.Height);
                        n = add_button(0, 0, ref new_rect, false, 0, savegame[x].description, 0, i);
                        button[n].text_align = 0;
                        button[n].text_size = 0;
                        button[n].clickable = false;
                        my = my + 90;
                    }
                }

                new_button = 1;
                txt = "Cancel";

                j = 15;

                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 10, window[i].wbase.Height - tile[j].rect.Height - 10, 0, 0);
                close_button = add_button(new_button, 0, ref new_rect, false, j, txt, 1, i);
            }
            else if (wt == WT_SHOP)
            {
                // The shop grid is 8 columns by 8 rows of 64-pixel cells with 10-pixel gaps; mw
                // and my are column and row counts here, not sizes.
                mw = 8;
                my = 8;
                mh = 10;
                mh2 = 64;

                i = add_window(ref win_rect, false, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Select an Item to Buy";
                window[i].type = wt;
                // The shop window is given open_dur 0, progress 1 and blackout, the same settings
                // the tinker window uses.
                window[i].open_dur = 0;
                window[i].progress = 1;
                window[i].blackout = true;

                // Centres a grid 8 * 74 - 10 = 582 pixels wide, so in an 800-wide window the first
                // column is at (800 - 582) / 2 = 109.
                x2 = (window[i].wbase.Width - (mw * (mh2 + mh) - mh)) / 2;
                y2 = 40;
                y = 0;
                k = 0;

                for (y = 0; y < my; y++)
                {
                    for (x = 0; x < mw; x++)
                    {
                        // Cells stop at MAX_STORE_INV, and no cells at all are added when the
                        // npc's shop_inv is -1; k still counts every cell position.
                        if (k < MAX_STORE_INV && npc[val].shop_inv > -1)
                        {
                            // Cell k is at row k / 8, column k % 8, with cells 74 pixels apart
                            // starting from x2 and y 40.
                            new_rect = new Rectangle((int)(x2 + x * 74), (int)(y2 + y * 74), 64, 64);
                            if (store[npc[val].shop_inv].inv[k].num > 0)
                            {
                                txt = store[npc[val].shop_inv].inv[k].value + "g";

                                // The item button is inset 1 pixel on each side of the cell and
                                // uses BTN_INV_BUY with the store slot as val. Its text is then
                                // replaced by the price; a value of 25 shows "25g".
                                new_button = item_button(
                                    ref store[npc[val].shop_inv].inv[k],
                                    BTN_INV_BUY,
                                    k,
                                    i,
                                    851,
                                    new Rectangle(new_rect.X + 1, new_rect.Y + 1, new_rect.Width - 2, new_rect.Height - 2),
                                    0
                                    );
                                // val2 records which store the slot belongs to.
                                button[new_button].val.val2 = npc[val].shop_inv;

                                button[new_button].text = txt;
                                button[new_button].text_size = 0;

                                // Non-gear items with material above 1 get a "Lv" tag in colour 5
                                // over the cell; gear, and anything with material 1 or less, get
                                // none.
                                if (store[npc[val].shop_inv].inv[k].material > 1 && !item_type[store[npc[val].shop_inv].inv[k].item_type].gear)
                                {
                                    txt = "Lv " + store[npc[val].shop_inv].inv[k].material;
                                    new_button = add_button(0, 0, ref new_rect, false, 0, txt, 0, i);
                                    button[new_button].text_align = 0;
                                    button[new_button].text_valign = 0;
                                    button[new_button].text_color = 5;
                                    button[new_button].text_size = 0;
                                    button[new_button].clickable = false;
                                }
                            }
                            else
                            {
                                // Empty store slots become disabled, non-clickable tile 851 cells.
                                new_button = add_button(0, 0, ref new_rect, false, 851, "", 1, i);
                                button[new_button].clickable = false;
                                button[new_button].disabled = true;
                            }
                        }
                        k++;
                    }
                }

                // The money row sits at the lower left: gold icon tile 204, a "Gold" label, and
                // the amount as a BTN_GOLD button.
                x2 = 10;
                y2 = window[i].wbase.Height - 10 - 12 - 32;
                //MONEY
                frame = 204;
                new_rect = new Rectangle((int)x2, (int)y2, 32, 32);
                new_button = add_button(0, 0, ref new_rect, false, frame, "", 1, i);
                button[new_button].clickable = false;

                new_rect = new Rectangle((int)x2 + 32 + 8, (int)y2 - 1 - 6, 100, 44);
                new_button = add_button(0, 0, ref new_rect, false, 0, "Gold", 0, i);
                button[new_button].text_color = 1;
                button[new_button].text_align = 0;
                button[new_button].text_valign = 0;
                new_rect = new Rectangle((int)x2 + 32 + 8, (int)y2 + 1 - 6, 300, 44);
                // N0 formats with group separators and no decimals under the current culture;
                // 12345 gives "12,345" in en-US.
                new_button = add_button(BTN_GOLD, 0, ref new_rect, false, 0, party.gold.ToString("N0"), 0, i);
                button[new_button].text_align = 0;
                button[new_button].text_valign = 2;

                new_button = 1;


                //close button
                j = 200;
                // Exit uses tile 200 with width and height passed as 0, placed 10 pixels in from
                // the lower-right corner.
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 10, window[i].wbase.Height - tile[j].rect.Height - 10, 0, 0);
                close_button = add_button(new_button, 0, ref new_rect, false, j, "Exit", 1, i);

            }
            else if (wt == WT_INVENTORY || wt == WT_INVENTORY_VIEW_ONLY)
            {

                // This branch builds both the full inventory and the sell list. The sell list
                // differs in title, item button type and grid offset, and it has no member
                // buttons, sort button or Exit shortcut.
                i = add_window(ref win_rect, false, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Inventory";
                // The sell list keeps the Inventory window layout but replaces the title.
                if (wt == WT_INVENTORY_VIEW_ONLY)
                {
                    window[i].title = "Choose an Item to Sell";
                }

                window[i].type = wt;
                // As in the character view, focused starts the window at progress 1 and status 0.
                if (focused)
                {
                    window[i].progress = 1.0f;
                    window[i].status = 0;
                }

                effect_request.source_win = i;
                // val is stored in val1, after this window has become effect_request.source_win.
                window[i].val.val1 = val;

                mx = 0;
                if (wt == WT_INVENTORY)
                {
                    // In the full inventory, each item button uses type 57; the sell list uses
                    // BTN_INV_SELL instead.
                    new_button = 57;

                    mw = 120;
                    mh = 80;
                    j = 10;
                    // The member status buttons reuse the character view's layout: left edges at
                    // 400 - (240 + 15) = 145, then 275, 405 and 535, each 80 tall and 10 pixels
                    // above the bottom.
                    mh2 = 400 - ((mw * 2) + (j + j / 2));
                    my2 = y2 = window[i].wbase.Height - mh - 10;
                    for (k = 0; k < 4; k++)
                    {
                        new_rect = new Rectangle((int)mh2, (int)y2, (int)mw, (int)mh);
                        n = add_button(BTN_STATUS, k, ref new_rect, false, 12, "", 1, i);
                        button[n].tile[0] = 0;
                        // Member 0's status button takes shortcut 11, the number the character
                        // view gives its Exit button.
                        if (k == 0)
                        {
                            button[n].key_shortcut = 11;
                        }
                        // focused_view_rect is the same rectangle in screen coordinates, as the
                        // character view stores it.
                        pc[k].focused_view_rect = new Rectangle((int)(mh2 + window[i].wbase.X), (int)(y2 + window[i].wbase.Y), (int)mw, (int)mh);
                        mh2 = mh2 + mw + j;
                    }
                    // The full inventory's grid starts at y 27 + 15 = 42 and the sell list's at 37
                    // + 15 = 52; an mx of -3 cancels the fixed +3 in the cell formula.
                    my2 = 27;
                    mx = -3;
                }
                else
                {
                    // The sell list passes BTN_INV_SELL to item_button for every filled slot.
                    new_button = BTN_INV_SELL;
                    my2 = 37;
                    mx = -3;
                }

                my = 5;
                k = 0;
                int square = TILE_SIZE;
                int inv_count = 0;
                // The grid has 90 cells in 6 rows of 15, filled row by row, so party.inv[k] is at
                // row k / 15, column k % 15.
                for (y2 = 0; y2 < 6; y2++)
                {
                    for (x2 = 0; x2 < 15; x2++)
                    {
                        if (k < 90)
                        {
                            // x = column * (TILE_SIZE + 5) + 5, and y = row * (TILE_SIZE + 5) +
                            // my2 + 15.
                            new_rect = new Rectangle((int)(x2 * (square + my) + my + 3 + mx), (int)(y2 * (square + my) + my2 + 15), square, square);
                            // flash_inv is reset whether or not the slot holds an item, unlike
                            // flash_spell and flash_equip.
                            if (flash_inv == k)
                            {
                                flash_inv = -1;
                                sparkle(window[i].wbase.X + new_rect.X + new_rect.Width / 2, window[i].wbase.Y + new_rect.Y + new_rect.Height / 2, new_rect.Width, PARTICLE_YELLOW, false);
                            }
                            if (party.inv[k].num > 0)
                            {
                                // Filled slots use item_button with the branch's button type and
                                // slot k as val, over tile 848, with text colour 1.
                                n = item_button(
                                    ref party.inv[k],
                                    new_button,
                                    k,
                                    i,
                                    848,
                                    new_rect,
                                    0
                                    );

                                button[n].text_color = 1;



                                // Non-gear items above material 1 get a number overlay on tile
                                // 849; material 3 shows " 3".
                                if (party.inv[k].material > 1 && !item_type[party.inv[k].item_type].gear)
                                {
                                    txt = " " + party.inv[k].material;
                                    n = add_button(0, 0, ref new_rect, false, 849, txt, 1, i);
                                    button[n].text_align = 0;
                                    button[n].text_valign = 0;
                                    button[n].text_color = 5;
                                    button[n].text_size = 0;
                                    button[n].clickable = false;
                                }
                                // inv_count counts filled slots and only gates the sort button.
                                inv_count++;

                            }
                            else
                            {
                                // Empty slots become disabled, non-clickable tile 848 cells.
                                n = add_button(0, 0, ref new_rect, false, 848, "", 1, i);
                                button[n].clickable = false;
                                button[n].disabled = true;
                            }
                        }
                        k++;
                    }
                }

                x2 = 10;
                y2 = window[i].wbase.Height - 10 - 12 - 32;
                //MONEY
                frame = 204;
                new_rect = new Rectangle((int)x2, (int)y2, 32, 32);
                new_button = add_button(0, 0, ref new_rect, false, frame, "", 1, i);
                button[new_button].clickable = false;

                new_rect = new Rectangle((int)x2 + 32 + 8, (int)y2 - 1 - 6, 100, 44);
                new_button = add_button(0, 0, ref new_rect, false, 0, "Gold", 0, i);
                button[new_button].text_color = 1;
                button[new_button].text_align = 0;
                button[new_button].text_valign = 0;
                new_rect = new Rectangle((int)x2 + 32 + 8, (int)y2 + 1 - 6, 300, 44);
                new_button = add_button(BTN_GOLD, 0, ref new_rect, false, 0, party.gold.ToString("N0"), 0, i);
                button[new_button].text_align = 0;
                button[new_button].text_valign = 2;

                //sort button
                if (wt == WT_INVENTORY && mode.id == 4 && party.vehicle != 2 && inv_count > 2) {
                  // Sort appears only in the full inventory, when mode.id is 4, party.vehicle is
                  // not 2 and at least three slots are filled. It sits above the Exit button at
                  // the right.
                  new_rect = new Rectangle(window[i].wbase.Width -10- 32-24, window[i].wbase.Height - 10 - 64 - 10 - 32, TILE_SIZE  ,32);
                  new_button = add_button(BTN_SORT, 0, ref new_rect, false, 12, "Sort", 1, i);
                  button[new_button].tile_alpha[0]=.25f;
                  button[new_button].tile_stretch[0]=true;
                  button[new_button].text_size = 0;
                  button[new_button].border_style = 4;
                }

                new_button = 1;
                j = 200;
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 10, window[i].wbase.Height - tile[j].rect.Height - 10, tile[j].rect.Width, tile[j].rect.Height);
                close_button = add_button(new_button, 0, ref new_rect, false, j, "Exit", 1, i);
                button[close_button].tile_stretch[0] = true;
                // Only the full inventory binds shortcut 8 to Exit, the same number the character
                // view gives its inventory button.
                if (wt == WT_INVENTORY)
                {
                    button[close_button].key_shortcut = 8;
                }

            } else if (wt==WT_TINKER)
            {
                // The tinker window lists gear from the inventory and the party's equipped slots 0
                // to 2. It enables only items whose upgrade cost the party's raw materials cover.
                i = add_window(ref win_rect, false, true, -1, "", null);
                window[i].show_title = true;
                window[i].title = "Choose an Item to Upgrade";
                window[i].type = wt;
                // The tinker window gets the same open_dur 0, progress 1 and blackout settings as
                // the shop.
                window[i].open_dur = 0;
                window[i].progress = 1;
                window[i].blackout = true;
                effect_request.source_win = i;
                window[i].val.val1 = val;

                my2 = 34;
                mx = 2;
                my = 0;
                // j, b and x2 hold the counts of item types 7, 8 and 9. The checks below compare
                // them with upgrade_ore, upgrade_wood and upgrade_hide in that order, and the
                // counts are shown with tiles 150, 151 and 152.
                j = count_item(7);
                b = count_item(8);
                x2 = count_item(9);
                int inv_count = 0;

                my = 0;
                int square = TILE_SIZE;
                k = 0;
                // Cells follow the same 6-by-15 inventory order as the inventory window, but they
                // touch (my is 0) and start at x 5, y 34.
                for (y = 0; y < 6; y++)
                {
                    // k advances with every column in the for header, so it stays equal to row *
                    // 15 + column.
                    for (x = 0; x < 15; x++, k++)
                    {
                        if (k < 90)
                        {
                            new_rect = new Rectangle((int)(x * (square + my) + my + 3 + mx), (int)(y * (square + my) + my2), square, square);
                            if (party.inv[k].num > 0)
                            {
                                // Only gear whose type allows slot 0, 1 or 2 and has a nonzero
                                // stat 0 or stat 1 gets an item button; everything else becomes a
                                // disabled blank tile 200 cell.
                                if (item_type[party.inv[k].item_type].gear)
                                {
                                    if (item_type[party.inv[k].item_type].slot[0]==1  || item_type[party.inv[k].item_type].slot[1]==1 || item_type[party.inv[k].item_type].slot[2]==1)

                                    {
                                        if (item_type[party.inv[k].item_type].stat[0]!=0 || item_type[party.inv[k].item_type].stat[1]!=0)
                                        {
                                            new_button = item_button(
                                            ref party.inv[k],
                                            BTN_TINKER_INV,
                                            k,
                                            i,
                                            200,
                                            new_rect,
                                            0
                                            );
                                            button[new_button].text_color = 1;
                                            button[new_button].disabled = true;
                                            n = party.inv[k].item_type;
                                            // A listed item stays disabled unless its type has
                                            // some upgrade cost and each of the three counts is at
                                            // least the matching cost. For example, a cost of 2
                                            // ore, 1 wood and 0 hide is met by counts 3, 1 and 0
                                            // but not by 1, 5 and 5. Each enabled item adds to
                                            // inv_count.
                                            if ((item_type[n].upgrade_ore > 0 || item_type[n].upgrade_wood > 0 || item_type[n].upgrade_hide > 0) && (j >= item_type[n].upgrade_ore && b >= item_type[n].upgrade_wood && x2 >= item_type[n].upgrade_hide))
                                            {
                                                button[new_button].disabled = false;
                                                inv_count++;
                                            }
                                        } else 
                                        {
                                            new_button = add_button(0, 0, ref new_rect, false, 200, "", 1, i);
                                            button[new_button].clickable = false;
                                            button[new_button].disabled = true;
                                        }
                                    } else 
                                    {
                                        new_button = add_button(0, 0, ref new_rect, false, 200, "", 1, i);
                                        button[new_button].clickable = false;
                                        button[new_button].disabled = true;
                                    }
                                    
                                } else 
                                {
                                    new_button = add_button(0, 0, ref new_rect, false, 200, "", 1, i);
                                    button[new_button].clickable = false;
                                    button[new_button].disabled = true;
                                }
                            }
                            else
                            {
                                new_button = add_button(0, 0, ref new_rect, false, 200, "", 1, i);
                                button[new_button].clickable = false;
                                button[new_button].disabled = true;
                            }
                        }
                    }
                }

                // Equipped gear for each member with active equal to 1 is shown in columns 160
                // apart, starting at x 32 and y 330: the class tile first, then slots 0, 1 and 2.
                mx = 32f;
                my2 = 330;
                k = 0;
                for (k = 0; k < 4; k++)
                {
                    if (pc[k].active == 1)
                    {
                        new_rect = new Rectangle((int)(mx + k * 160), (int)my2, 32, 32);
                        n = add_button(0, 0, ref new_rect, false, cls[pc[k].cls].tile, "", 1, i);
                        button[n].clickable = false;
                        new_rect = new Rectangle((int)(mx + k * 160), (int)my2, square, square);
                        // Slot 0 sits 36 pixels right of the class tile, and slot 1 one tile
                        // further right.
                        new_rect.X += 36;
                        x = 0;
                        if (pc[k].equip[x].num > 0)
                        {
                            new_button = item_button(
                            ref pc[k].equip[x],
                            BTN_TINKER_EQUIP,
                            x,
                            i,
                            200,
                            new_rect,
                            0
                            );
                            button[new_button].val.val2 = k;
                            button[new_button].disabled = true;
                            // Equipped items use BTN_TINKER_EQUIP with the slot as val and the
                            // member as val2. The same cost rule applies as for inventory items,
                            // but without the gear and stat filter.
                            if ((item_type[pc[k].equip[x].item_type].upgrade_ore > 0 || item_type[pc[k].equip[x].item_type].upgrade_wood > 0 || item_type[pc[k].equip[x].item_type].upgrade_hide > 0) && (j >= item_type[pc[k].equip[x].item_type].upgrade_ore && b >= item_type[pc[k].equip[x].item_type].upgrade_wood && x2 >= item_type[pc[k].equip[x].item_type].upgrade_hide))
                            {
                                button[new_button].disabled = false;
                                inv_count++;
                            }
                        }
                        else
                        {
                            new_button = add_button(0, k, ref new_rect, false, 200, "", 1, i);
                            button[new_button].clickable = false;
                            button[new_button].disabled = true;
                        }
                        new_rect.X += square;
                        x = 1;
                        if (pc[k].equip[x].num > 0)
                        {
                            new_button = item_button(
                            ref pc[k].equip[x],
                            BTN_TINKER_EQUIP,
                            x,
                            i,
                            200,
                            new_rect,
                            0
                            );
                            button[new_button].val.val2 = k;
                            button[new_button].disabled = true;
                            if ((item_type[pc[k].equip[x].item_type].upgrade_ore > 0 || item_type[pc[k].equip[x].item_type].upgrade_wood > 0 || item_type[pc[k].equip[x].item_type].upgrade_hide > 0) && (j >= item_type[pc[k].equip[x].item_type].upgrade_ore && b >= item_type[pc[k].equip[x].item_type].upgrade_wood && x2 >= item_type[pc[k].equip[x].item_type].upgrade_hide))
                            {
                                button[new_button].disabled = false;
                                inv_count++;
                            }
                        }
                        else
                        {
                            new_button = add_button(0, k, ref new_rect, false, 200, "", 1, i);
                            button[new_button].clickable = false;
                            button[new_button].disabled = true;
                        }
                        // Slot 2 goes one tile lower and half a tile back from slot 1, centring it
                        // under the first two.
                        new_rect.Y += square;
                        new_rect.X -= square/2;
                        x = 2;
                        if (pc[k].equip[x].num > 0)
                        {
                            new_button = item_button(
                            ref pc[k].equip[x],
                            BTN_TINKER_EQUIP,
                            x,
                            i,
                            200,
                            new_rect,
                            0
                            );
                            button[new_button].val.val2 = k;
                            button[new_button].disabled = true;
                            if ((item_type[pc[k].equip[x].item_type].upgrade_ore > 0 || item_type[pc[k].equip[x].item_type].upgrade_wood > 0 || item_type[pc[k].equip[x].item_type].upgrade_hide > 0) && (j >= item_type[pc[k].equip[x].item_type].upgrade_ore && b >= item_type[pc[k].equip[x].item_type].upgrade_wood && x2 >= item_type[pc[k].equip[x].item_type].upgrade_hide))
                            {
                                button[new_button].disabled = false;
                                inv_count++;
                            }
                        }
                        else
                        {
                            new_button = add_button(0, k, ref new_rect, false, 200, "", 1, i);
                            button[new_button].clickable = false;
                            button[new_button].disabled = true;
                        }
                    }
                }

                //raw materials
                square = 32;
                // Raw material counts stack down the right edge from y 50, 52 pixels in from it.
                // Each material with a positive count takes 32 + 2 + 32 + 12 = 78 pixels, so with
                // only ore and hide, the hide tile lands at y 128.
                win_rect = new Rectangle(window[i].wbase.Width - 52, 50, square, square);

                // A material with a count of 0 is skipped entirely, so the ones after it move up.
                m = j;
                if (m > 0)
                {
                    n = add_button(0, 0, ref win_rect, false, 150, "", 1, i);
                    button[n].clickable = false;
                    win_rect.Y = win_rect.Y + square + 2;
                    n = add_button(0, 0, ref win_rect, false, 0, m.ToString(), 0, i);
                    button[n].text_align = 0;
                    win_rect.Y = win_rect.Y + square + 12;
                }

                m = b;
                if (m > 0)
                {
                    n = add_button(0, 0, ref win_rect, false, 151, "", 1, i);
                    button[n].clickable = false;
                    win_rect.Y = win_rect.Y + square + 2;
                    n = add_button(0, 0, ref win_rect, false, 0, m.ToString(), 0, i);
                    button[n].text_align = 0;
                    win_rect.Y = win_rect.Y + square + 12;
                }

                m = (int)x2;
                if (m > 0)
                {
                    n = add_button(0, 0, ref win_rect, false, 152, "", 1, i);
                    button[n].clickable = false;
                    win_rect.Y = win_rect.Y + square + 2;
                    n = add_button(0, 0, ref win_rect, false, 0, m.ToString(), 0, i);
                    button[n].text_align = 0;
                    win_rect.Y = win_rect.Y + square + 12;
                }

                //MONEY
                frame = 204;
                win_rect = new Rectangle(20, window[i].wbase.Height - square - 5, square, square);
                n = add_button(0, 0, ref win_rect, false, frame, "", 1, i);
                button[n].clickable = false;
                win_rect = new Rectangle(10 + square + 12, window[i].wbase.Height - square - 5, 300, square);
                // Gold is shown with plain ToString here, with no group separators, unlike in the
                // shop and inventory windows.
                n = add_button(BTN_GOLD, 0, ref win_rect, false, 0, party.gold.ToString(), 0, i);
                button[n].text_align = 0;

                new_button = 1;
                j = 11;
                // Exit uses tile 11, placed 20 pixels in from the lower-right corner.
                new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                close_button = add_button(new_button, 0, ref new_rect, false, j, "Exit", 1, i);

                // When no item or equipped slot is enabled, a second 400 by 120 dialog with an OK
                // button is added over the tinker window.
                if (inv_count == 0)
                {
                    new_rect = new Rectangle((int)(GAME_W / 2), (int)(GAME_H / 2), 400, 120);
                    // From here on, i refers to that dialog, not the tinker window.
                    i = add_window(ref new_rect, true, true, -1, "", null);
                    window[i].prompt = "It looks like you don't have enough raw materials to upgrade anything. Come back when you have found more raw materials such as ore, wood, and hide.";
                    j = 15;
                    new_rect = new Rectangle(window[i].wbase.Width - tile[j].rect.Width - 20, window[i].wbase.Height - tile[j].rect.Height - 20, 0, 0);
                    close_button = add_button(1, 0, ref new_rect, false, j, "OK", 1, i);
                }
            }
        }
    }
}
