/*
 * Builds one of several full-screen system windows, chosen by the window-type code wt: import,
 * load game, options, help, about, update notes, credits, privacy or the on-screen keyboard. Any
 * open window of the same type is set closing first, then a new 800x480 window is added and filled
 * through add_button, placing buttons with x/y cursors that advance inside the window's base
 * rectangle. Each branch sets a caption bt and a button type closeIndex, and a shared tail uses
 * them to put the close button in the bottom-right corner with tile exitIndex. The shared counter
 * log_press persists across calls: opening any type other than 3 resets it, and repeated opens of
 * type 3 switch that window to a paged log view.
 */
using System;
using System.Linq; 
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TalraRio    
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Opens the system window of type wt, replacing any existing window of that type; the
        /// layout and close button depend entirely on which branch wt selects.
        /// </summary>
        void open_sys_window(int wt, int val=0)
        {
            // Stays -1 unless the options branch sets it, and the tail assigns a key shortcut to
            // the close button only when it is non-negative.
            int key_shortcut = -1;
            int i,w,btn,t,x,j;
            float wx, bxx, byy, putx, puty;
            Rectangle br;
            string bt="", valtxt = "";
            // begin_closing_window is called only when find_window returns a non-negative index,
            // so an existing window of this type starts closing before its replacement is added.
            t = find_window(wt);
            if (t >= 0) begin_closing_window(t);
            br.X = 0; br.Y = 0; br.Width = 800; br.Height = 480;
            w = add_window(ref br, false, true, -1, "", null);
            window[w].show_title = true;
            window[w].type = wt;
            // Tile used for the close button in the tail; the keyboard branch switches it from 11
            // to 16.
            var exitIndex = 11;
            // Any window other than type 3 breaks the run of consecutive type-3 opens that the
            // about branch counts.
            if (wt != 3) log_press = 0;
            // A value of -1 means no close button. Every handled wt overwrites it, so an unhandled
            // code gets a titled window with no buttons at all.
            int closeIndex = -1;
            if (wt == 15) //import saved game
            {
                window[w].title = "Import Your Saved Game";
                bt = "Cancel";
                closeIndex = 1;
                window[w].prompt = "Get ready to enter the backup code you received when previously saving to the cloud. This is a 10 digit code which consists of only letters and numbers.\n\nIf you do not have a code yet, from the device you wish to backup turn on Online Backup from the Options Menu and save your game.";

                puty = 280;

                i = 17;
                br.X = window[w].wbase.Width / 2;
                br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(30, 0, ref br, true, i, "Enter Code", 1, w);
            }
            else if (wt == 8) //load game
            {
                window[w].title = "Choose a Saved Game to Load";
                bt = "Cancel";
                closeIndex = 1;
                bxx = 50;
                byy = 60;
                i = 19; //backpack_button slot
                // Walks six save slots and skips slots of type 2 as well as the slot index held in
                // cloudsave. Each shown slot takes an 80-pixel row from y 60, so with three shown
                // slots the rows sit at 60, 140 and 220 and Cloud Save lands at 300.
                for (j = 0; j < 6; j++)
                {
                    if (savegame[j].type != 2 && j!=cloudsave)
                    {
                        br.X = (int)bxx; br.Y = (int)byy;
                        br.Width = tile[i].rect.Width; br.Height = tile[i].rect.Height;
                        valtxt = "Slot " + (j + 1).ToString();
                        if (savegame[j].type == 1) valtxt = "Autosave";

                        // The slot index j is the button value, so the load button knows which
                        // save it stands for.
                        t = add_button(11, j, ref br, false, i, valtxt, 1, w);
                        // Load buttons start disabled and are enabled only for saves whose status
                        // is 3; other slots stay listed but cannot be pressed.
                        button[t].disabled = true;
                        if (savegame[j].status == 3) button[t].disabled = false;
                        
                        // wx grows by 62 for each class entry that is not negative, and the
                        // description's x offset is pushed right by that total.
                        wx = 0;
                        if (savegame[j].status == 3)
                        {
                            for (x = 0; x < 4; x++)
                            {
                                if (savegame[j].cls[x] >= 0)
                                {
                                    br.X = (int)(bxx + tile[i].rect.Width + 20 + x * 60); br.Y = (int)byy;
                                    br.Width = 64; br.Height = 64;
                                    // The save's class index selects an entry in cls, whose tile
                                    // becomes a non-clickable icon.
                                    btn = add_button(0, 0, ref br, false, cls[savegame[j].cls[x]].tile, "", 1, w);
                                    button[btn].clickable = false;
                                    wx += 62;
                                }
                            }
                        }
                        
                        br.X = (int)(wx + bxx + tile[i].rect.Width + 20); br.Y = (int)byy;
                        br.Width = 400; br.Height = tile[i].rect.Height;
                        btn = add_button(0, 0, ref br, false, 0, savegame[j].description, 0, w);
                        button[btn].text_align = 0;
                        button[btn].text_size = 0;
                        button[btn].clickable = false;

                        byy += 80;
                    }
                }
                i = 17; //big button back
                br.X = (int)bxx; br.Y = (int)byy;
                br.Width = tile[i].rect.Width; br.Height = tile[i].rect.Height;
                btn = add_button(29, 0, ref br, false, i, "Cloud Save", 1, w);
            }
            else if (wt == 1) //options
            {
                key_shortcut = 9;
                // When mode 5 is active with fight_mode 7 and the fight is not yet paused, the
                // fight-pause button's own action is run through do_button, provided find_button
                // locates that button.
                if (mode.id == 5 && !fight_paused && fight_mode == 7)
                {
                    btn = find_button(BTN_FIGHT_PAUSE, 0, 0, 0);
                    if (btn >= 0) do_button(BTN_FIGHT_PAUSE, 0, 0, 0, "", 0, btn);
                }
                float breite;
                window[w].can_cancel = false;
                window[w].title = "Options";
                bxx = 20;
                byy = 65;
                float storeSelfX = bxx;
                float storeSelfY = byy;
                int cols = 3;
                int shown = 0;

                // Splits the window into three columns: storePos is the left third, bounds2 is a
                // right column as wide as tile 17 plus 40, and bounds3 is the middle remainder.
                // For an 800x480 base, storePos is 266 wide and 398 high, and bounds3 starts at x
                // 286.
                var storePos = new Rectangle{ X = 0, Y = 52, Width = window[w].wbase.Width/3, Height = window[w].wbase.Height - 42 - 40 };
                var bounds2 = new Rectangle{ X = window[w].wbase.Width - storePos.Width, Y = storePos.Y, Width = tile[17].rect.Width + 40, Height = storePos.Height };
                var bounds3 = new Rectangle{ X = storePos.X + storePos.Width + 20, Y = storePos.Y, Width = window[w].wbase.Width - storePos.Width - bounds2.Width - 20, Height = storePos.Height };
                const int marginY = 4;
                // Six checkbox rows with five 4-pixel gaps fill bounds3's height. With a height of
                // 398 this gives (398 - 20) / 6 = 63 pixels per square.
                int buttonSize = (bounds3.Height - marginY*5) / 6;
                storeSelfX = bounds3.X + 20;
                storeSelfY = bounds3.Y;
                for (j = 0; j < 12; j++)
                {
                    // Setting 7 appears only when its value is 1 or on mobile, setting 9 never
                    // appears, and setting 11 is hidden on mobile.
                    if (setting[j].val == 1 || IsMobile() || j != 7)
                    {
                        if (j != 9 && (j != 11 || !IsMobile()))
                        {
                            // Settings whose name is one character or shorter are skipped.
                            if (setting[j].name.Length > 1) //not the version id
                            {
                                br.X = (int)storeSelfX;
                                br.Y = (int)storeSelfY;
                                br.Width = buttonSize;
                                br.Height = buttonSize;
                                // The checkbox shows "X" while the setting's value is 1, and the
                                // setting index j is its button value.
                                btn = add_button(8, j, ref br, false, 12, (setting[j].val == 1 ? "X" : ""), 2, w);
                                button[btn].border_style = 3;
                                button[btn].tile_stretch[0] = true;
                                button[btn].tile_alpha[0] = 0.35f;
                                button[btn].text_color = 6;
                                button[btn].text_size = 2;

                                br.X = (int)(storeSelfX+buttonSize+10);
                                br.Y = (int)storeSelfY;
                                // The label fills the rest of a storePos-width row after the
                                // square and three 10-pixel gaps.
                                br.Width = storePos.Width-buttonSize-10-10-10;
                                br.Height = buttonSize;
                                t = add_button(0, 0, ref br, false, 0, setting[j].name, 0, w);
                                button[t].text_align = 0;
                                // Stores the label's button index in the checkbox's val2, which
                                // ties each checkbox to its label.
                                button[btn].val.val2 = t;
                                button[btn].tile_stretch[0] = true;

                                // Each shown setting moves the row cursor down by one square plus
                                // the 4-pixel margin.
                                storeSelfY += buttonSize+marginY;
                                shown++;
                            }
                        }
                    }
                }
                bt = "Done";
                closeIndex = 9;

                // The left column is handed to inject_store_links, shifted 20 pixels right but
                // keeping its full width.
                inject_store_links(w, new Rectangle(storePos.X+20,storePos.Y,storePos.Width,storePos.Height));
                
                br.X = 10; br.Y = 0; br.Width = 90; br.Height = 32;
                // A small, non-clickable version label in the top-left corner.
                i = add_button(0, 0, ref br, false, 0, version, 0, w);
                button[i].text_align = 0;
                button[i].text_valign = 1;
                button[i].clickable = false;
                button[i].text_color = 5;
                button[i].text_size = 0;

                // breite is the vertical gap that lets six tile-17 buttons and five gaps fill the
                // height minus 62. The division is on integers, so if tile 17 were 60 high on a
                // 480 base, the gap would be (418 - 360) / 5 = 11.
                breite = ((window[w].wbase.Height-20-42) - tile[17].rect.Height*6) / 5;
                putx = window[w].wbase.Width - 20 - (tile[17].rect.Width);
                // The first button goes one slot above the lowest slot, which leaves the lowest
                // slot for the close button added in the tail.
                puty = (window[w].wbase.Height - 20) - tile[17].rect.Height - breite - tile[17].rect.Height;
                i = 17; //big button back
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(17, 0, ref br, false, i, "What's New", 1, w);
                       
                // Each later button moves up one slot, so the column fills from bottom to top.
                puty -= (tile[17].rect.Height + breite);
                i = 17; //big button back
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(15, 0, ref br, false, i, "About", 1, w);
                        
                puty -= (tile[17].rect.Height + breite);
                i = 17; //big button back
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(16, 0, ref br, false, i, "Credits", 1, w);

                puty -= (tile[17].rect.Height + breite);
                i = 15;
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(7, 0, ref br, false, i, "Main Menu", 1, w);
                // Main Menu is still placed in mode 2 but cannot be pressed.
                if (mode.id == 2) button[btn].disabled = true;

                // The slot advances even when Save State is not added in mode 2. That leaves an
                // empty slot, and Help stays in the same position in every mode.
                puty -= (tile[17].rect.Height + breite);
                if (mode.id != 2)
                {
                    i = 19; //backpack_button
                    br.X = (int)putx; br.Y = (int)puty;
                    br.Width = 0; br.Height = 0;
                    btn = add_button(28, 0, ref br, false, i, "Save State\nand Exit", 1, w);
                    // Outside mode 4, this button's type becomes BTN_NOTICE and its sval carries
                    // the restriction message in place of the save action.
                    if (mode.id != 4)
                    {//not in fight
                        button[btn].type = Game1.BTN_NOTICE;
                        button[btn].val.sval = "You can only use this option while adventuring and out of battle.";
                    }
                }

                // The sixth slot opens Help and Information (button type 6).
                puty -= (tile[17].rect.Height + breite);
                i = 17; //big button back
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(6, 0, ref br, false, i, "Help", 1, w);
            }
            else if (wt == 14) //about
            {
                window[w].title = "Help and Information";
                bt = "Close";
                closeIndex = 1;
                putx = 50;
                puty = 60;

                br.X = (int)putx; br.Y = (int)puty;
                br.Width = window[w].wbase.Width - 100; br.Height = window[w].wbase.Height - 300;
                btn = add_button(0, 0, ref br, false, 0, "Visit our facebook page or the forums for more help, information, and updates.", 0, w);
                button[btn].text_align = 0;
                button[btn].text_valign = 0;
                // The link buttons start 30 pixels below the top of the text box, inside its area.
                puty += 30;
                
                i = 17; //big button back
                br.X = (int)(putx); br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                // Button type 25 carries its target address in val.sval; both link buttons share
                // this type.
                btn = add_button(25, 0, ref br, false, i, "Facebook", 1, w);
                button[btn].val.sval = "http://www.facebook.com/ExampleStudioGames";
                button[btn].text_size = 0;

                i = 19; //big button back
                br.X = (int)(putx + tile[17].rect.Width + 20); br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                btn = add_button(25, 0, ref br, false, i, "Forums", 1, w);
                button[btn].val.sval = "http://forum.studio.example/viewforum.php?f=8";
                button[btn].text_size = 0;
                // Moves the cursor below the link row so the rating text and its button sit
                // underneath.
                puty += 110;
                
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = window[w].wbase.Width - 100; br.Height = 200;
                i = 16; //big button back
                btn = add_button(0, 0, ref br, false, 0, "Enjoying the game? Please help us grow by rating it!", 0, w);
                button[btn].text_align = 0;
                button[btn].text_valign = 0;
                puty += 30;
                
                br.X = (int)putx; br.Y = (int)puty;
                br.Width = 0; br.Height = 0;
                i = 16; //big button back
                btn = add_button(26, 0, ref br, false, i, "Rate It", 1, w);
                button[btn].text_size = 0;
                puty += 110;
            }
            else if (wt == 3) //about
            {
                window[w].title = "About " + game_name;
                bt = "Close";
                closeIndex = 1;

                // The default about text combines version and all_platforms with fixed lines.
                valtxt = "Copyright (c) 2013 Example Studio\n\nVersion " + version + "\n\nThis game was originally released in 2013 for Windows Phone and is now available on " + all_platforms + "." + "\n\n" + "Questions, comments, or suggestions?\nPlease contact support@studio.example";
                
                byte font_size = 1;
                putx = 50;
                puty = 60;

                // Counts consecutive opens of this window. On the third, RequestReview is called
                // once, because the check is for equality, and from then on the window shows the
                // log instead of the about text.
                log_press += 1;
                if (log_press >= 3)
                {
                    if (log_press == 3) RequestReview();
                    font_size = 0;
                    putx = 10;
                    puty = 32f;
                    valtxt = "";

                    // Shows a page of 19 log lines starting at log_page * 19, with a negative page
                    // clamped to 0. Lines past the end of log_lines show "-". For example, page 2
                    // lists entries 38 to 56, numbered 0 to 18 on screen because the prefix is i,
                    // not i + from.
                    int from = log_page*19;
                    if (from<0) from = 0;
                    var count = 19;
                    for (i = 0; i < count; i++)
                        valtxt += i + ") "+(i+from < log_lines.Count ? (log_lines[i+from]) : "-")+"\n";

                    i = 17; //big button back
                    br.X = 20+ tile[i].rect.Width + 20; br.Y = (window[w].wbase.Height - tile[i].rect.Height - 20);
                    br.Width = 0; br.Height = 0;
                    // Both arrow buttons use button type 15, the same type as the About button,
                    // with values -1 and 1. They sit to the right of the Credits button along the
                    // bottom edge.
                    btn = add_button(15, -1, ref br, false, i, "<", 1, w);

                    br.X = 20+ tile[i].rect.Width + 20 + tile[i].rect.Width + 20; br.Y = (window[w].wbase.Height - tile[i].rect.Height - 20);
                    br.Width = 0; br.Height = 0;
                    btn = add_button(15, 1, ref br, false, i, ">", 1, w);
                }
                else
                {
                    // Below the threshold the page resets, so the log view always opens on its
                    // first page.
                    log_page = 0;
                }

                br.X = (int)putx; br.Y = (int)puty;
                // The text box spans the width less putx on each side and runs from puty to the
                // bottom edge.
                br.Width = (int)(window[w].wbase.Width - (putx * 2)); br.Height = (int)(window[w].wbase.Height - puty);
                btn = add_button(0, 0, ref br, false, 0, valtxt, 0, w);
                button[btn].text_align = 0;
                button[btn].text_valign = 0;
                button[btn].text_size = font_size;
                
                i = 17; //big button back
                br.X = 20; br.Y = window[w].wbase.Height - tile[i].rect.Height - 20;
                br.Width = 0; br.Height = 0;
                btn = add_button(16, 0, ref br, false, i, "Credits", 1, w);
            }
            else if (wt == 10) //latest additions
            {
                window[w].title = "Latest Update Notes";
                bt = "Close";
                closeIndex = 1;

                putx = 50;
                puty = 60;

                br.X = (int)putx; br.Y = (int)puty;
                br.Width = window[w].wbase.Width - 100; br.Height = window[w].wbase.Height - 300;
                btn = add_button(0, 0, ref br, false, 0, "Version "+version+" Notes:\n\n", 0, w);
                button[btn].text_align = 0;
                button[btn].text_valign = 0;
                // The update notes are appended after the version header in the same text button.
                button[btn].text += update_notes;
            }
            else if (wt == 7) //credits
            {
                window[w].title = "Credits";
                bt = "Close";
                closeIndex = 1;

                valtxt = "";
                valtxt+="Programming, Art and Game Design:\nJordan Sample\nsupport@studio.example\n\n";
                valtxt+="Created with Monogame\nmonogame.net\n\n";
                valtxt+="Additional Artwork:\nArtist One (artistone.example)\nCasey Sample\n\n";

                putx = 50;
                puty = 60;

                br.X = (int)putx; br.Y = (int)puty;
                br.Width = window[w].wbase.Width - 100; br.Height = window[w].wbase.Height - 300;
                // Credits are one left- and top-aligned text block in the standard content area.
                btn = add_button(0, 0, ref br, false, 0, valtxt, 0, w);
                button[btn].text_align = 0;
                button[btn].text_valign = 0;
            }
            else if (wt == 2) //privacy
            {
                window[w].title = "Privacy Policy";
                bt = "OK";
                closeIndex = 1;

                putx = 50;
                puty = 50;

                br.X = (int)putx; br.Y = (int)puty;
                br.Width = window[w].wbase.Width - 100; br.Height = window[w].wbase.Height - 300;
                // The privacy text is one text block in the standard content area, closed with an
                // OK button.
                btn = add_button(0, 0, ref br, false, 0, "This application does not collect or transmit any user personal information, with the exception of technical information included in HTTP requests (such as your IP address). No personal information is used, stored, secured or disclosed by services this application works with. If you would like to report any violations of this policy, please contact support@studio.example.", 0, w);
                button[btn].text_align = 0;
            }
            else if (wt == 5) //keyboard
            {
                // keyboard_open is set here when the keyboard window is built.
                keyboard_open = 1;
                window[w].title = keyboard_title;
                window[w].show_title = true;
                bt = "DONE";
                closeIndex = 13;
                window[w].open_dur = 0;
                window[w].progress = 1f;
                window[w].status = 0; //force it open
                puty = 48;
                putx = 50;
                // Optional details appear above the input field and push it 48 pixels lower.
                if (keyboard_details.Length>0)
                {
                    br.X = (int)putx; br.Y = (int)puty;
                    br.Width = window[w].wbase.Width - 100; br.Height = window[w].wbase.Height - 300;
                    btn = add_button(0, 0, ref br, false, 0, keyboard_details, 0, w);
                    button[btn].text_color = 8;
                    button[btn].text_align = 1;
                    button[btn].text_valign = 0;
                    puty += 48;
                }

                // The input field is centered at half the window width, one tile high, and shows
                // keyboard_text.
                br.X = window[w].wbase.Width/4; br.Y = (int)puty;
                br.Width = window[w].wbase.Width / 2; br.Height = TILE_SIZE;
                btn = add_button(BTN_ACTIVE_TEXT_INPUT, 0, ref br, false, 12, keyboard_text, 1, w);
                button[btn].tile_stretch[0] = true;
                button[btn].tile_alpha[0] = 1f;
                button[btn].text_color = 1;
                button[btn].text_align = 0;
                button[btn].text_valign = 1;
                button[btn].clickable = false;
                button[btn].border_style = 1;
                button[btn].border_color = Color.Yellow;

                puty += 48;

                // Splits the width inside the putx margins into ten columns with 4-pixel gaps. An
                // 800 base gives (700 - 36) / 10 = 66 pixels per key.
                var key_max_x = window[w].wbase.Width - (int)putx * 2;
                var key_max_y = window[w].wbase.Height - (int)puty - 20 - 69 - 20;
                
                var key_space = 4;
                var key_col = 10;
                key_max_x = (key_max_x - key_space * (key_col - 1)) / key_col;
                // Keys are 40 high when details are shown, which makes room for the extra text,
                // and otherwise TILE_SIZE.
                key_max_y = keyboard_details.Length>0 ? 40 : TILE_SIZE;
                
                var i2 = 0;
                var x2 = 0;
                var y2 = (int)puty;
                // col2 starts at key_col, so the first pass opens a new row. y2 advances before a
                // key is placed, so the first row sits one key height below puty.
                var col2 = key_col;
                // Creates one key per character plus two extra keys after them. Each key's value
                // is its index i2, which is how a press is matched to a character or to an extra
                // key.
                for (i2 = 0; i2 < keyboard_chars.Length + 2; i2++)
                {
                    if (col2 >= key_col)
                    {
                        x2 = (int)putx+1;
                        y2 += key_max_y;
                        if (i2>0) y2 += key_space;
                        col2 = 0;
                    }
                    var key_txt = "";
                    int tile_val = 0;
                    if (i2 == keyboard_chars.Length)
                    {
                        tile_val = 840; //X
                    }
                    else if (i2 == keyboard_chars.Length + 1)
                    {
                        tile_val = 839; //Backspace
                    }
                    else
                    {
                        key_txt = keyboard_chars.Substring(i2, 1);
                        // A space in keyboard_chars becomes an icon key with no text.
                        if (key_txt == " ")
                        {
                            key_txt = "";
                            tile_val = 841; //DONE CHECKMARK
                        }
                    }
                    br.X = x2; br.Y = y2;
                    br.Width = key_max_x; br.Height = key_max_y;
                    // Icon keys pass 2 where text keys pass 1, and tile_val goes into the button's
                    // second tile slot.
                    btn = add_button(BTN_TEXT_CHAR, i2, ref br, false, 12, key_txt, tile_val == 0 ? 1 : 2, w);
                    if (tile_val>0) button[btn].tile[1] = tile_val;
                    button[btn].tile_stretch[0] = true;
                    button[btn].tile_alpha[0] = 0.25f;
                    button[btn].text_color = 0;
                    button[btn].text_align = 1;
                    button[btn].text_valign = 1;
                    button[btn].click_dur_mod = 0.1f;
                    col2 += 1;
                    x2 += key_max_x + key_space;
                }

                // The cancel button sits in the bottom-left corner with button type 1.
                i = 15; //button back
                br.X = 20; br.Y = window[w].wbase.Height - tile[i].rect.Height - 20;
                br.Width = 0; br.Height = 0;
                btn = add_button(1, 0, ref br, false, i, "Cancel", 1, w); //cancel variable
                             
                // These settings replace the closeIndex of 13 set at the top of this branch, so
                // the tail adds a BTN_TEXT_DONE button on tile 16.
                exitIndex = 16;
                closeIndex = Game1.BTN_TEXT_DONE;
            }
            // Shared tail: the close button goes in the bottom-right corner, 20 pixels from both
            // edges, with caption bt and the tile chosen by exitIndex.
            if (closeIndex >= 0) //done? == display button in the corner
            {
                br.X = window[w].wbase.Width - tile[exitIndex].rect.Width - 20; br.Y = window[w].wbase.Height - tile[exitIndex].rect.Height - 20;
                br.Width = 0; br.Height = 0;
                btn = add_button(closeIndex, 0, ref br, false, exitIndex, bt, 1, w);
                if (key_shortcut >= 0) button[btn].key_shortcut = key_shortcut;
            }
        }
    }
}
