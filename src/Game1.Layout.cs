/*
 * Builds the screen layout for the current game mode and supplies static helpers used across the
 * game. create_layout sizes the chat strip from chat_expand and calls reset_windows. It then adds
 * windows and buttons for the active mode through add_window and add_button, adjusting each one
 * through the index they return. music_sound_toggle adds two setting buttons to a given window.
 * The static helpers cover a capped log list, Base64 text, string files in isolated storage,
 * embedded resource reading, colour blending, and angle, direction and distance maths in which 0
 * degrees points up and angles run clockwise. TextWithTokens strips {key=value} tokens out of
 * display text, and the structs at the end are plain data records.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Plugin.StoreReview;
using System.Net.Http;
using Xamarin.Essentials;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Dynamic;

namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Rebuilds the layout for the current mode. It sizes the chat strip, calls reset_windows,
        /// then branches on mode.id (7, 3, 2, 5 or 4) and adds windows and buttons, configuring
        /// each through the index add_window or add_button returns. Any other mode gets only the
        /// chat geometry. It reads chat_expand, show_chat, chat_reply, savegame, party,
        /// hold_vehicle, game_type and admin, so the result reflects their values at the moment it
        /// runs.
        /// </summary>
        private void create_layout()
        {
            int i = 0;
            int num = 0;
            int mode_id = 0;
            int pos_y = 0;
            int height = 0;
            int focus_button = -1;
            string str = "";
            Rectangle rect;
            // fish_button is reset to -1 here and only the mode 4 branch assigns a real index, so
            // in every other mode it stays -1.
            this.fish_button = -1;
            mode_id = mode.id;
            // The chat strip is 24 px tall when collapsed (chat_expand == -1) and 88 px when
            // expanded; pos_y is 0 either way, so the strip sits flush on the bottom edge.
            if (chat_expand == -1)
            {
                height = 24;
                pos_y = 0;
            }
            else
            {
                height = 88;
                pos_y = 0;
            }
            // Example with GAME_W 800 and GAME_H 480, collapsed: the rect is (0, 456, 672, 24),
            // and the 128 px taken off the width leaves room for two 64 px columns to the right of
            // the strip.
            this.chat_box = new Rectangle(0, (int)((float)this.GAME_H - (float)pos_y - (float)height), (int)this.GAME_W - 64 - 64, height);
            // Modes 5 and 7 override this with a 64 px strip at the top; mode 7 reserves only one
            // 64 px column, which matches its single column of chat buttons at the right edge.
            if (this.mode.id == 5)
            {
                this.chat_box = new Rectangle(0, 0, (int)this.GAME_W - 64 - 64, 64);
            }
            else if (this.mode.id == 7)
            {
                this.chat_box = new Rectangle(0, 0, (int)this.GAME_W - 64, 64);
            }
            // These copies of the strip geometry are what mode 4 later uses to stack its chat
            // buttons and place the expand and shrink buttons, so they must be set before the mode
            // branches.
            this.chat_x = this.chat_box.X;
            this.chat_y = this.chat_box.Y;
            this.chat_w = this.chat_box.Width;
            this.chat_h = this.chat_box.Height;
            // Called once, after the chat geometry is known and before any window or button is
            // added in the branches below.
            this.reset_windows();
            if (mode_id == 7)
            {
                // The fishing layout uses one full-screen window to hold Exit, Begin Cast and the
                // chat buttons; its index is also stored in fish_win.
                this.fishing.do_action = 0;
                rect = new Rectangle(0, 0, (int)this.GAME_W, (int)this.GAME_H);
                this.fish_win = (i = this.add_window(ref rect, false, true, 1, "", null));
                // The window cannot be cancelled and starts hidden, with open_dur 0 and progress
                // already at 1.
                this.window[i].can_cancel = false;
                this.window[i].visible = false;
                this.window[i].open_dur = 0f;
                this.window[i].progress = 1f;
                int tile = 15;
                // Exit sits 10 px from the left and 10 px above the bottom, placed using tile 15's
                // height; a width and height of 0 are passed.
                rect = new Rectangle(10, (int)((float)this.GAME_H - (float)this.tile[tile].rect.Height) - 10, 0, 0);
                num = this.add_button(BTN_FISH_END, 0, ref rect, false, tile, "Exit", 1, i);
                // Begin Cast is added only while fishing.action is 0; otherwise the window holds
                // just Exit and the chat buttons.
                if (this.fishing.action == 0)
                {
                    // The chained assignment also sets height to 128, so the action button is a
                    // 128x128 square in the bottom-right corner.
                    float side = height = 128;
                    rect = new Rectangle((int)((float)this.GAME_W - side), (int)((float)this.GAME_H - height), (int)side, (int)height);
                    num = this.add_button(BTN_FISH_ACTION, 0, ref rect, false, 0, "Begin Cast", 1, i);
                    this.button[num].clickable = true;
                }
                // With chat shown, three 64 px buttons fill the right-edge column from the top:
                // the tile 12/117 button at y 0, the ".g " button at y 64 and the reply button at
                // y 128.
                if (this.show_chat == 1)
                {
                    rect = new Rectangle((int)((float)this.GAME_W - 64f), 64, 64, 64);
                    num = this.add_button(19, 0, ref rect, false, 1507, "", 1, i);
                    this.button[num].clickable = true;
                    this.button[num].val.sval = ".g ";
                    rect = new Rectangle((int)((float)this.GAME_W - 64f), 128, 64, 64);
                    num = this.add_button(19, 1, ref rect, false, 118, "", 1, i);
                    this.button[num].clickable = true;
                    // The reply button's sval is ".t " followed by chat_reply and a trailing
                    // space. The button is disabled while chat_reply has fewer than 2 characters,
                    // for example when it is empty.
                    this.button[num].val.sval = ".t " + this.chat_reply + " ";
                    if (this.chat_reply.Length < 2)
                    {
                        this.button[num].disabled = true;
                    }
                    rect = new Rectangle((int)((float)this.GAME_W - 64f), 0, 64, 64);
                    num = this.add_button(19, 0, ref rect, false, 12, "", 2, i);
                    this.button[num].tile[1] = 117;
                    this.button[num].tile_alpha[0] = 0.9f;
                    this.button[num].clickable = true;
                }
            }
            else if (mode_id == 3)
            {
                // The party creation window is given the screen middle as its position and an
                // 800x480 size, and it cannot be cancelled.
                rect = new Rectangle((int)this.GAME_W / 2, (int)this.GAME_H / 2, 800, 480);
                i = this.add_window(ref rect, false, true, -1, "", null);
                this.window[i].can_cancel = false;
                this.window[i].type = 4;
                this.window[i].show_title = true;
                this.window[i].title = "Create Your Party";
                this.window[i].open_dur = 0f;
                float row_x = 250f;
                pos_y = 72;
                // The two-line help label spans the bottom of the window: 10 px in from the left,
                // 10 px above the bottom, 32 px tall and 48 px narrower than the window. It is not
                // clickable.
                rect = new Rectangle(10, this.window[i].wbase.Height - 10 - 32, this.window[i].wbase.Width - 48, 32);
                num = this.add_button(0, 0, ref rect, false, 0, "Members near the top of the order will be attacked more.\nPlace tougher members at the top and weaker members at the bottom.", 0, i);
                this.button[num].text_align = 0;
                this.button[num].text_valign = 2;
                this.button[num].clickable = false;
                this.button[num].text_size = 0;
                this.button[num].text_color = 0;
                focus_button = -1;
                // Four party member rows, each 90 px below the previous, starting at y 72 (72,
                // 162, 252, 342). focus_button keeps the first row's button so focus starts on member one.
                for (int j = 0; j < 4; j++)
                {
                    row_x = 250f;
                    // pc_create_button builds row j inside window i and returns a button index;
                    // row_x stays 250 for every row.
                    num = this.pc_create_button(j, (int)row_x, pos_y, i);
                    if (j == 0 || focus_button == -1)
                    {
                        focus_button = num;
                    }
                    pos_y += 90;
                }
                int tile = 15;
                // Cancel and Begin share the bottom-right corner with 10 px margins. Begin is
                // right-aligned to the window edge, and Cancel sits one tile 15 width plus 10 px
                // further left. With a window width of 800 and a tile 15 width of 150, Cancel's x
                // is 800 - 10 - 150 - 10 - 150 = 480.
                rect = new Rectangle((this.window[i].wbase.Width - 10 - this.tile[tile].rect.Width) - 10 - this.tile[tile].rect.Width, this.window[i].wbase.Height - 10 - this.tile[tile].rect.Height, 0, 0);
                num = this.add_button(7, 0, ref rect, false, tile, "Cancel", 1, i);
                tile = 16;
                rect = new Rectangle(this.window[i].wbase.Width - 10 - this.tile[tile].rect.Width, this.window[i].wbase.Height - 10 - this.tile[tile].rect.Height, 0, 0);
                num = this.add_button(BTN_START_NEW, 0, ref rect, false, tile, "Begin", 1, i);
                // Focus is set to the first party row before the welcome window is added.
                this.window[i].selected_button = focus_button;
                // A second window, 65% by 55% of the screen and given the screen middle as its
                // position, carries the welcome text; from here on i refers to it rather than to
                // the party window.
                rect = new Rectangle((int)(this.GAME_W / 2f), (int)(this.GAME_H / 2f), (int)(this.GAME_W * 0.65f), (int)(this.GAME_H * 0.55f));
                str = "Welcome to Dragon's Blade: Heroes of Larkwood!\n\nIn this unique world, treasure is dynamically generated and the contents of treasure chests will be different each time you start a new game.\n\nNow it's time to choose your party! Remember that you can add, remove, and modify your characters later from an Inn.";
                i = this.add_window(ref rect, true, true, -1, str, null);
            }
            else if (mode_id == 2)
            {
                // The title screen is one full-screen, borderless, non-cancellable window with
                // three buttons on a row below the middle.
                rect = new Rectangle(0, 0, (int)this.GAME_W, (int)this.GAME_H);
                i = this.add_window(ref rect, false, true, -1, "", null);
                this.window[i].can_cancel = false;
                this.window[i].type = 0;
                this.window[i].show_border = false;
                this.window[i].open_dur = 0f;
                float center_x = (float)(this.window[i].wbase.Width / 2);
                // The button row's y is 55% of GAME_H plus tile 16's height plus 16 px. For
                // example, GAME_H 480 with a 60 px tile gives 264 + 76 = 340.
                float buttons_y = (float)((int)((float)this.GAME_H * 0.55f));
                int tile = 16;
                buttons_y += (float)(this.tile[tile].rect.Height + 16);
                rect = new Rectangle((int)center_x, (int)buttons_y, 0, 0);
                // New Game sits at the horizontal middle, with Resume or Load Game to its left and
                // Options to its right; each side button is offset from the middle by a tile width
                // plus 16 px.
                num = this.add_button(12, 0, ref rect, true, tile, "New Game", 1, i);
                // focus_button is still -1 here, so the default focus falls back to whatever add_button
                // left as the window's selected button, normally New Game.
                if (focus_button == -1)
                {
                    focus_button = this.window[i].selected_button;
                }
                // A save state with status 3 replaces Load Game with Resume. It also adds a
                // non-clickable label as wide as tile 15, placed half a tile height plus 10 px
                // above the row.
                if (this.savegame[this.savestate].status == 3)
                {
                    // This x is measured with tile 16's width before tile is switched to 15, so
                    // the left button gets the same offset in both branches.
                    rect = new Rectangle((int)(center_x - (float)this.tile[tile].rect.Width) - 16, (int)buttons_y, 0, 0);
                    tile = 15;
                    num = this.add_button(BTN_RESUME_SAVE_STATE, 0, ref rect, true, tile, "Resume", 1, i);
                    rect = new Rectangle((int)(center_x - (float)this.tile[tile].rect.Width) - 16, (int)(buttons_y - (float)(this.tile[tile].rect.Height / 2) - 10f), this.tile[tile].rect.Width, 24);
                    num = this.add_button(0, 0, ref rect, true, 0, str + "Save State", 0, i);
                    this.button[num].clickable = false;
                    this.button[num].text_size = 0;
                    this.button[num].text_valign = 2;
                    this.button[num].text_color = 1;
                }
                else
                {
                    rect = new Rectangle((int)(center_x - (float)this.tile[tile].rect.Width) - 16, (int)buttons_y, 0, 0);
                    tile = 17;
                    num = this.add_button(10, 0, ref rect, true, tile, "Load Game", 1, i);
                }
                tile = 19;
                rect = new Rectangle((int)(center_x + (float)this.tile[tile].rect.Width) + 16, (int)buttons_y, 0, 0);
                num = this.add_button(4, 0, ref rect, true, tile, "Options", 1, i);
                // Focus is re-applied after the left and right buttons are added, restoring the
                // value taken right after New Game.
                this.window[i].selected_button = focus_button;
            }
            else if (mode_id == 5)
            {
                // The fight layout adds a single non-clickable backdrop in window 0 over
                // fight_colum_1: tile 24, stretched, at half alpha with border style 5.
                // fight_colum_1 itself is passed by reference as the rect argument.
                num = this.add_button(BTN_FIGHT_PARTY_RENDER, 0, ref this.fight_colum_1, false, 24, "", 1, 0);
                this.button[num].tile_stretch[0] = true;
                this.button[num].tile_alpha[0] = 0.5f;
                this.button[num].border_style = 5;
                this.button[num].clickable = false;
            }
            else if (mode_id == 4)
            {
                // The game view adds four status buttons across the bottom centre, then two icon
                // pairs, the chat column, and optional Land, Fish and test buttons, all in window
                // 0.
                float btn_w = 120f;
                float btn_h = 80f;
                int gap = 8;
                float bottom_y = ((float)this.GAME_H - btn_h) - (float)gap;
                // status_x starts half the row's width left of centre. The row is 4 x 120 + 3 x 8
                // = 504 px, and 2 x 120 + 12 = 252 is half of that. With GAME_W 800 the buttons
                // land at x 148, 276, 404 and 532, leaving 148 px on each side.
                float status_x = ((float)this.GAME_W / 2f) - ((btn_w * 2f) + (float)(gap + (gap / 2)));
                float status_y = bottom_y;
                i = 0;
                while (i < 4)
                {
                    rect = new Rectangle((int)status_x, (int)status_y, (int)btn_w, (int)btn_h);
                    // Each status button is added with i as its second argument, and its rect is
                    // copied to pc[i].game_view_rect; only the first one gets key shortcut 11.
                    num = this.add_button(BTN_STATUS, i, ref rect, false, 12, "", 1, 0);
                    this.button[num].tile[0] = 0;
                    if (i == 0)
                    {
                        this.button[num].key_shortcut = 11;
                    }
                    this.pc[i].game_view_rect = rect;
                    status_x += btn_w + (float)gap;
                    i++;
                }
                // IsMobile always returns true, so gap becomes 16 and both icon pairs are anchored
                // to c_dpad_x and c_action_x.
                if (IsMobile())
                {
                    gap = 16;
                }
                float icon_w = 64f;
                float icon_h = 64f;
                float icon_y = ((float)this.GAME_H - icon_h) - (float)gap;
                float anchor_x = 0f;
                if (IsMobile())
                {
                    // anchor_x is c_dpad_x minus 88 (64 + 8 + 16). The type 4 icon therefore
                    // starts at c_dpad_x - 72 and the log icon at c_dpad_x + 8, so the pair spans
                    // 72 px either side of c_dpad_x.
                    anchor_x = this.c_dpad_x - (icon_w + (float)(gap / 2) + (float)gap);
                }
                rect = new Rectangle((int)(anchor_x + (float)gap), (int)icon_y, (int)icon_w, (int)icon_h);
                num = this.add_button(4, 0, ref rect, false, 241, "", 2, 0);
                this.button[num].tile[1] = 38;
                this.button[num].tile_size[1] = 0.75f;
                this.button[num].clickable = true;
                this.button[num].val.val2 = 1;
                this.button[num].key_shortcut = 9;
                rect = new Rectangle((int)(anchor_x + (float)gap + icon_w + (float)gap), (int)icon_y, (int)icon_w, (int)icon_h);
                num = this.add_button(BTN_LOG, 0, ref rect, false, 241, "", 2, 0);
                this.button[num].tile[1] = 37;
                this.button[num].tile_size[1] = 0.75f;
                this.button[num].clickable = true;
                this.button[num].val.val2 = 1;
                this.button[num].key_shortcut = 10;
                anchor_x = (float)this.GAME_W;
                if (IsMobile())
                {
                    // anchor_x is c_action_x plus 88, which puts button 100 at c_action_x + 8 and
                    // button 77 80 px to its left, at c_action_x - 72.
                    anchor_x = this.c_action_x + (icon_w + (float)(gap / 2) + (float)gap);
                }
                // The right pair is laid out right to left from anchor_x; button 100 is outermost,
                // button 77 next to it.
                rect = new Rectangle((int)((anchor_x - (float)gap) - icon_w), (int)icon_y, (int)icon_w, (int)icon_h);
                num = this.add_button(100, 0, ref rect, false, 241, "", 2, 0);
                this.button[num].tile[1] = 36;
                this.button[num].tile_size[1] = 0.75f;
                this.button[num].clickable = true;
                this.button[num].val.val2 = 1;
                this.button[num].key_shortcut = 7;
                rect = new Rectangle((int)((anchor_x - (float)gap) - icon_w - (float)gap - icon_w), (int)icon_y, (int)icon_w, (int)icon_h);
                num = this.add_button(77, 0, ref rect, false, 241, "", 2, 0);
                this.button[num].tile[1] = 35;
                this.button[num].tile_size[1] = 0.75f;
                this.button[num].clickable = true;
                this.button[num].val.val2 = 1;
                this.button[num].key_shortcut = 8;
                // Chat side buttons stack upward 64 px at a time from the bottom of the chat
                // box, clamped so the first one never hangs below it. The online toggle (18)
                // takes the bottom place while offline and tops the stack while online.
                rect = new Rectangle((int)((float)this.GAME_W - 64f), (this.chat_y + this.chat_h) - 64, 64, 64);
                if (rect.Y > (this.chat_box.Y + this.chat_box.Height) - rect.Height)
                {
                    rect.Y = (this.chat_box.Y + this.chat_box.Height) - rect.Height;
                }
                // With chat shown, four buttons fill the column upward before the toggle: the tile
                // 117 button, the type 31 "menu" button, the ".g " button and the reply button.
                // With a collapsed strip and GAME_H 480 they sit at y 416, 352, 288 and 224, and
                // the toggle at 160.
                if (this.show_chat == 1)
                {
                    num = this.add_button(19, 0, ref rect, false, 12, "", 2, 0);
                    this.button[num].clickable = true;
                    this.button[num].tile_alpha[0] = 0.9f;
                    this.button[num].tile[1] = 117;
                    rect.Y -= 64;
                    num = this.add_button(31, 0, ref rect, false, 12, "", 2, 0);
                    this.button[num].text_size = 0;
                    this.button[num].tile[1] = 3784;
                    this.button[num].tile_alpha[1] = 0.75f;
                    this.button[num].tile_alpha[0] = 0.75f;
                    this.button[num].clickable = true;
                    this.button[num].val.sval = "menu";
                    rect.Y -= 64;
                    num = this.add_button(19, 0, ref rect, false, 12, "", 2, 0);
                    this.button[num].tile[1] = 1507;
                    this.button[num].tile_alpha[0] = 0.5f;
                    this.button[num].clickable = true;
                    this.button[num].val.sval = ".g ";
                    rect.Y -= 64;
                    num = this.add_button(19, 1, ref rect, false, 12, "", 2, 0);
                    this.button[num].clickable = true;
                    this.button[num].tile[1] = 118;
                    this.button[num].tile_alpha[0] = 0.5f;
                    this.button[num].val.sval = ".t " + this.chat_reply + " ";
                    // This follows the same rule as the fishing reply button: fewer than 2
                    // characters in chat_reply leaves it disabled.
                    if (this.chat_reply.Length < 2)
                    {
                        this.button[num].disabled = true;
                    }
                    rect.Y -= 64;
                }
                // The toggle is labelled "Offline" while show_chat is 1 and "Online" otherwise.
                num = this.add_button(18, 0, ref rect, false, 12, (this.show_chat == 1) ? "Offline" : "Online", 1, 0);
                this.button[num].text_size = 0;
                this.button[num].tile_alpha[0] = 0.75f;
                this.button[num].tile_stretch[0] = true;
                this.button[num].clickable = true;
                if (this.party.vehicle == 2 || this.hold_vehicle == 2)
                {
                    // The Land button only shows while on, or holding, vehicle 2; it is centered
                    // by subtracting 32 from the screen middle.
                    rect = new Rectangle((int)((float)this.GAME_W / 2f - 32f), 80, 64, 48);
                    num = this.add_button(BTN_DISMOUNT, 0, ref rect, false, 12, "Land", 1, 0);
                    this.button[num].tile_alpha[0] = 0.5f;
                    this.button[num].tile_stretch[0] = true;
                }
                // The fishing button waits off screen; play_loop moves it to the centre while the
                // leader faces water in zone 1.
                rect = new Rectangle(-100, 80, 48, 48);
                // fish_button keeps this index. At x -100 and 48 px wide, the button spans -100 to
                // -52, entirely left of the screen.
                this.fish_button = this.add_button(BTN_FISH_START, 0, ref rect, false, 12, "Fish", 1, 0);
                this.button[this.fish_button].tile_alpha[0] = 0.5f;
                this.button[this.fish_button].tile_stretch[0] = true;
                this.button[this.fish_button].text_size = 0;
                // Test buttons appear when game_type is 1 and admin is 0 or more, or whenever
                // admin is above 0; with game_type 1 and a negative admin, none are added.
                if (this.game_type == 1 || this.admin > 0)
                {
                    // icon_w is reused from here on as the running x of the test buttons.
                    icon_w = 0f;
                    icon_y = 20f;
                    btn_w = 64f;
                    btn_h = 64f;
                    if (this.admin >= 0)
                    {
                        // Test Save sits at (0, 20) and Test Fight at (67, 20), each 64x64, with
                        // each step being 64 + 3 px.
                        rect = new Rectangle((int)icon_w, (int)icon_y, (int)btn_w, (int)btn_h);
                        num = this.add_button(70, 0, ref rect, false, 13, "Test Save", 1, 0);
                        this.button[num].tile_alpha[0] = 0.33f;
                        this.button[num].tile_stretch[0] = true;
                        this.button[num].text_size = 0;
                        icon_w += btn_w + 3f;
                        rect = new Rectangle((int)icon_w, (int)icon_y, (int)btn_w, (int)btn_h);
                        num = this.add_button(14, 3, ref rect, false, 13, "Test Fight", 1, 0);
                        this.button[num].tile_alpha[0] = 0.33f;
                        this.button[num].tile_stretch[0] = true;
                        this.button[num].text_size = 0;
                        icon_w += btn_w + 3f;
                    }
                }
                if (this.show_chat == 1)
                {
                    // The expand and shrink buttons sit in the 64 px column just right of the chat
                    // strip, at chat_x + chat_w, which is GAME_W - 128. Expanded, the button added
                    // with 1 fills the top half of the strip's height and the Shrink button added
                    // with -1 fills the bottom half, 44 px each for an 88 px strip. Collapsed, a
                    // single 64x32 button sits at the strip's bottom and is relabelled Restore.
                    if (this.chat_expand != -1)
                    {
                        rect = new Rectangle(this.chat_x + this.chat_w, this.chat_y, 64, this.chat_h / 2);
                    }
                    else
                    {
                        rect = new Rectangle(this.chat_x + this.chat_w, (this.chat_y + this.chat_h) - 32, 64, 32);
                    }
                    num = this.add_button(BTN_CHAT_TOGGLE, 1, ref rect, false, 12, "Expand", 1, 0);
                    this.button[num].tile_alpha[0] = 0.75f;
                    this.button[num].tile_stretch[0] = true;
                    this.button[num].text_size = 0;
                    this.button[num].text_color = 5;
                    if (this.chat_expand != -1)
                    {
                        rect = new Rectangle(this.chat_x + this.chat_w, this.chat_y + (this.chat_h / 2), 64, this.chat_h / 2);
                        num = this.add_button(BTN_CHAT_TOGGLE, -1, ref rect, false, 12, "Shrink", 1, 0);
                        this.button[num].tile_alpha[0] = 0.85f;
                        this.button[num].tile_stretch[0] = true;
                        this.button[num].text_size = 0;
                        this.button[num].text_color = 0;
                    }
                    else
                    {
                        this.button[num].text = "Restore";
                    }
                }
            }
        }
        /// <summary>
        /// Adds the music and sound toggles to window win. The tile shows each setting's state:
        /// setting[0] picks 183/184 and setting[1] picks 181/182. The buttons sit side by side
        /// at the top-left, or stacked at the left edge 80 px above the bottom in mode 4.
        /// </summary>
        private void music_sound_toggle(int win)
        {
            // Outside mode 4 the second button starts at x 8 + 32 + 4 = 44. In mode 4 it starts at
            // y GAME_H - 40, so the stacked pair ends flush with the bottom edge.
            int num;
            int tile_id;
            int y;
            int x = 8;
            y = 8;
            int w = 32;
            int h = 40;
            if (this.mode.id == 4)
            {
                x = 0;
                y = (int)(this.GAME_H - 80f);
            }
            Rectangle rect = new Rectangle(x, y, w, h);
            tile_id = 183;
            // Only a value of exactly 1 switches to tile 184; any other value keeps 183, and
            // setting[1] follows the same rule for 181/182.
            if (this.setting[0].val == 1)
            {
                tile_id = 184;
            }
            num = this.add_button(8, 0, ref rect, false, tile_id, "", 1, win);
            this.button[num].text_size = 0;
            this.button[num].val.val2 = 1;
            if (this.mode.id == 4)
            {
                rect = new Rectangle(x, y + h, w, h);
            }
            else
            {
                rect = new Rectangle((x + w) + 4, y, w, h);
            }
            tile_id = 181;
            if (this.setting[1].val == 1)
            {
                tile_id = 182;
            }
            num = this.add_button(8, 1, ref rect, false, tile_id, "", 1, win);
            this.button[num].text_size = 0;
            this.button[num].val.val2 = 1;
        }
        public static int log_press = 0;
        public static int log_page = 0;
        public static List<string> log_lines = new List<string>();
        /// <summary>
        /// Keeps a capped in-memory log. Once the list holds more than 100 entries, the next call
        /// clears it and adds a "--- clear ---" marker before the new message, so the list never
        /// exceeds 101 entries.
        /// </summary>
        public static void Log(string message)
        {

            if (Game1.log_lines.Count > 100)
            {
                Game1.log_lines.Clear();
                Game1.log_lines.Add("--- clear ---");
            }
            Game1.log_lines.Add(message);
        }
        /// <summary>
        /// Encodes the text's UTF-8 bytes as Base64; null or empty input gives "". For "hi" the
        /// result is "aGk=".
        /// </summary>
        public static string ToBase64(string text)
        {
            if (text == null || text.Length < 1)
            {
                return "";
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
        /// <summary>
        /// Reverses ToBase64; null or empty input gives "". Input that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException, which is not caught here.
        /// </summary>
        public static string FromBase64(string encodedText)
        {
            if (encodedText == null || encodedText.Length < 1)
            {
                return "";
            }

            var encodedTextBytes = Convert.FromBase64String(encodedText);
            return Encoding.UTF8.GetString(encodedTextBytes);
        }
        public static string GetStoragePath()
        {
            // android
            return "";
        }
        /// <summary>
        /// Stores value as the file key + ".nm2" in the application's isolated store. Any existing
        /// file is deleted first so that FileMode.CreateNew can succeed. Every exception is logged
        /// and swallowed, so callers get no failure signal.
        /// </summary>
        public static void WriteStringToDisk(string key, string value)
        {
            try
            {
                IsolatedStorageFile f = IsolatedStorageFile.GetUserStoreForApplication();

                if (f.FileExists(key + ".nm2")) { f.DeleteFile(key + ".nm2"); }

                using (var outputFile = f.OpenFile(key + ".nm2", System.IO.FileMode.CreateNew))
                {
                    byte[] buffer = Encoding.Default.GetBytes(value);
                    outputFile.Write(buffer, 0, buffer.Length);
                }
                Log("WriteStringToDisk() Wrote to disk string length " + value.Length + " to key \"" + key + "\"");
            }
            catch (Exception ex)
            {
                Log("WriteStringToDisk() Unable to write \"" + key + "\" from disk: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns the whole contents of key + ".nm2", or not_present_value when anything fails. A
        /// missing file makes FileMode.Open throw, which lands in the catch and returns the
        /// default.
        /// </summary>
        public static string ReadStringFromDisk(string key, string not_present_value = "")
        {
            string readValue = not_present_value;
            try
            {
                using (var inputFile = IsolatedStorageFile.GetUserStoreForApplication().OpenFile(key + ".nm2", System.IO.FileMode.Open))
                {
                    if (inputFile != null)
                    {
                        var streamReader = new StreamReader(inputFile);
                        readValue = streamReader.ReadToEnd();
                    }
                }

                Log("ReadStringFromDisk() Read from disk string length " + readValue.Length + " from key \"" + key + "\"");
            }
            catch (Exception ex)
            {
                readValue = not_present_value;
                Log("ReadStringFromDisk() Unable to read \"" + key + "\" from disk: " + ex.Message);
            }

            return readValue;
        }
        /// <summary>
        /// Deletes key + ".nm2"; any error, including a missing file, is logged instead of thrown.
        /// </summary>
        public static void DeleteFromDisk(string key)
        {
            try
            {
                IsolatedStorageFile f = IsolatedStorageFile.GetUserStoreForApplication();
                f.DeleteFile(key + ".nm2");
                Log("Deleted from disk: " + key);
            }
            catch (Exception ex)
            {
                Log("Unable to delete from disk: " + key + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Unlike the write, read and delete helpers, this has no try/catch, so a failure to open
        /// the store propagates to the caller.
        /// </summary>
        public static bool DiskHasString(string key)
        {
            return IsolatedStorageFile.GetUserStoreForApplication().FileExists(key + ".nm2");
        }
        /// <summary>
        /// Splits on a whole-string delimiter and keeps empty entries: "a,,b" split by "," gives
        /// ["a", "", "b"], and an empty line gives [""].
        /// </summary>
        public static string[] SplitString(string line, string splitBy)
        {
            string[] delimiter = { splitBy };
            return line.Split(delimiter, StringSplitOptions.None);
        }
        /// <summary>
        /// Builds the manifest resource name by putting a fixed namespace prefix before the base
        /// name; both content readers look resources up through it.
        /// </summary>
        public static string GetContentResourceFullName(string baseResourceName)
        {
            // android
            string fullResourceName = "obneria.Content." + baseResourceName;
            return fullResourceName;
        }
        /// <summary>
        /// Reads an embedded resource of the executing assembly line by line, with ReadLine
        /// stripping the line endings. If no resource has that name, GetManifestResourceStream
        /// returns null and the StreamReader constructor throws ArgumentNullException.
        /// </summary>
        public static List<string> GetContentResourceAsLines(string baseResourceName)
        {
            List<string> lines = new List<string>();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetContentResourceFullName(baseResourceName)))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
            }
            return lines;
        }
        /// <summary>
        /// Blends sourceColor's RGB toward (r, g, b) by pct, computing each channel as source +
        /// (target - source) * pct. A pct of 0 keeps the source and 1 gives the target; red (1, 0,
        /// 0) blended toward (0, 0, 1) at 0.5 gives (0.5, 0, 0.5). The three-float Color
        /// constructor makes the result fully opaque, so the source alpha is not carried over.
        /// </summary>
        internal static Microsoft.Xna.Framework.Color ApplyColor(float r, float g, float b, Microsoft.Xna.Framework.Color sourceColor, float pct)
        {
            return new Color(((sourceColor.ToVector3().X) + (((r)) - sourceColor.ToVector3().X) * pct), ((sourceColor.ToVector3().Y) + (((g)) - sourceColor.ToVector3().Y) * pct), ((sourceColor.ToVector3().Z) + (((b)) - sourceColor.ToVector3().Z) * pct));
        }
        /// <summary>
        /// Uses the same resource lookup as GetContentResourceAsLines but returns the whole text as
        /// one string.
        /// </summary>
        public static string GetContentResourceAsString(string baseResourceName)
        {
            string result = "";
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetContentResourceFullName(baseResourceName)))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            if (result == null)
            {
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Returns the point that lies distance away from from at the given angle in degrees, where
        /// 0 points up (negative Y) and angles grow clockwise, matching GetAngle. Subtracting 90
        /// converts to the convention Cos and Sin use: angle 90 becomes 0 and gives from +
        /// (distance, 0), while angle 0 becomes 270 and gives from + (0, -distance).
        /// </summary>
        public static Vector2 GetLocation(Vector2 from, float distance, float angle)
        {
            float rot = angle;
            // Each wrap step adds or subtracts 360 once, so only angles within about one turn of
            // 0..360 are brought into range; Cos and Sin give the same point either way.
            if (rot < 0)
            {
                rot += 360;
            }
            if (rot > 359)
            {
                rot -= 360;
            }
            rot = rot - 90;
            if (rot < 0)
            {
                rot += 360;
            }
            if (rot > 359)
            {
                rot -= 360;
            }
            Vector2 target;
            target.X = (float)(from.X + Math.Cos(MathHelper.ToRadians(rot)) * distance);
            target.Y = (float)(from.Y + Math.Sin(MathHelper.ToRadians(rot)) * distance);
            return target;

        }
        /// <summary>
        /// Returns the angle from from to to in degrees, in the range 0 to 360, with 0 straight up
        /// on screen and 90 to the right. Atan2 receives dx first and -dy second, so from the
        /// origin a target at (10, 0) gives 90 and one at (0, 10) gives 180.
        /// </summary>
        public static float GetAngle(Vector2 from, Vector2 to)
        {
            // Android
            float rot = (float)MathHelper.ToDegrees((float)Math.Atan2(to.X - from.X, -(to.Y - from.Y)));
            if (rot < 0) { rot = (360f) + rot; }
            if (rot >= 360) { rot -= 360; }
            return rot;
        }
        /// <summary>
        /// Sorts an angle into four 90-degree buckets: (45, 135] gives 2, (135, 225] gives 0, and
        /// (225, 315] gives 1. Everything else gives 3, including exactly 45, anything above 315
        /// and any negative angle.
        /// </summary>
        public static int GetDirectionFromAngle(float angle)
        {
            if (angle > 45 & angle <= 135)
            {
                return 2;
            }
            if (angle > 135 & angle <= 225)
            {
                return 0;
            }
            if (angle > 225 & angle <= 315)
            {
                return 1;
            }
            return 3;
        }
        /// <summary>
        /// Maps directions 0 to 3 to the centre of their GetDirectionFromAngle bucket (2 to 90, 0
        /// to 180, 1 to 270, anything else to 0), so a round trip through both methods returns the
        /// same direction.
        /// </summary>
        public static float GetAngleFromDirection(int direction)
        {
            if (direction == 2) return 90;
            if (direction == 1) return 270;
            if (direction == 0) return 180;
            return 0;
        }
        /// <summary>
        /// Plain Euclidean distance; (0, 0) to (3, 4) gives 5.
        /// </summary>
        public static float GetDistance(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }
        public static bool IsMobile()
        {
            // android
            return true;
        }
        /// <summary>
        /// Produces a short label for a key. The minus and plus keys become "-" and "+", and the
        /// top-row digits D0 to D9 become "0" to "9". Every other key falls back to its enum name,
        /// so Keys.A gives "A" and Keys.NumPad1 gives "NumPad1".
        /// </summary>
        public static string KeyToString(Keys key)
        {
            if (key == Keys.OemMinus)
            {
                return "-";
            }
            if (key == Keys.OemPlus)
            {
                return "+";
            }
            else if (key == Keys.D0)
            {
                return "0";
            }
            else if (key == Keys.D1)
            {
                return "1";
            }
            else if (key == Keys.D2)
            {
                return "2";
            }
            else if (key == Keys.D3)
            {
                return "3";
            }
            else if (key == Keys.D4)
            {
                return "4";
            }
            else if (key == Keys.D5)
            {
                return "5";
            }
            else if (key == Keys.D6)
            {
                return "6";
            }
            else if (key == Keys.D7)
            {
                return "7";
            }
            else if (key == Keys.D8)
            {
                return "8";
            }
            else if (key == Keys.D9)
            {
                return "9";
            }
            else
            {
                return key.ToString();
            }
        }

        public static Color[] mapColorMap = new Color[] { };
        public static Texture2D mapTexture = null;
        public static ContentManager mapContentManager = null;

        /// <summary>
        /// Holds a display string in which each {...} token has been replaced by a fixed
        /// placeholder, alongside the parsed tokens in the order they appear.
        /// </summary>
        public class TextWithTokens
        {
            public string text = ""; // display text with tokens excluded for calculations
            public string textOriginal = ""; // full original display text
            public string tokenReplace = ""; // text to use as a temporary replace for a token
            /// <summary>
            /// Width of tokenReplace as measured in font; it is set only when the text contains
            /// '{', and stays 0 otherwise.
            /// </summary>
            public int tokenReplaceWidth;
            public SpriteFont font;
            /// <summary>
            /// Null unless the text contains '{'. Otherwise it holds one dictionary per closed
            /// token, each with "key" and, when the key is "t", an int under "tile".
            /// </summary>
            public List<Dictionary<string, object>> tokens;
            // tokens should be structured like this KVP collection (for each found token)
            // value of the key is defined by what's needed in the token
            // "t" = "tile_num"
            // "c" = "char_num"

            public TextWithTokens(SpriteFont fontToUse, string textOriginal, string tokenReplace = "--.--")
            {
                text = "";
                font = fontToUse;
                this.textOriginal = textOriginal;
                this.tokenReplace = tokenReplace;
                // Parses in a single pass. A '{' appends the placeholder to text and starts a new
                // token, characters up to the matching '}' collect into the token, and all other
                // characters copy through. "Hit {t=12} now" yields text "Hit --.-- now" and one
                // token {key: "t", tile: 12}.
                if (textOriginal.Contains("{"))
                {
                    Vector2 size = font.MeasureString(tokenReplace);
                    tokenReplaceWidth = (int)size.X;
                    tokens = new List<Dictionary<string, object>>();
                    int length = textOriginal.Length;
                    var chars = textOriginal.ToCharArray();
                    bool gatheringToken = false;
                    string token = "";
                    for (int i = 0; i < length; i++)
                    {
                        var c = chars[i];
                        if (c == '{')
                        {
                            gatheringToken = true;
                            // A '{' inside an open token restarts that token and adds another
                            // placeholder. A token never closed by '}' adds a placeholder but no
                            // dictionary, and its characters are dropped from text.
                            token = "";
                            text += tokenReplace;
                        }
                        else if (gatheringToken)
                        {
                            // we are still gathering a token
                            if (c == '}')
                            {
                                // we are done gathering token
                                gatheringToken = false;
                                Game1.Log("Token: " + token);
                                // Only the part before the first '=' becomes the key; for key "t",
                                // the part after it is parsed by Convert.ToInt32.
                                var tokenArray = token.Split('=');
                                string tokenKey = tokenArray[0];
                                var tokenParams = new Dictionary<string, object>();
                                tokenParams.Add("key", tokenKey);
                                if (tokenKey == "t")
                                {
                                    // tokenArray[1] is the tile number
                                    tokenParams.Add("tile", Convert.ToInt32(tokenArray[1]));
                                }
                                tokens.Add(tokenParams);
                            }
                            else
                            {
                                token += c.ToString();
                            }
                        }
                        else
                        {
                            text += c.ToString();
                        }
                    }
                    Game1.Log("Token removed str: " + text);
                }
                else
                {
                    text = textOriginal;
                }
            }
        }

        public struct ad_struct
        {
            public string name;
            public string ad_id;
            public int mp_ad;
        }
        /// <summary>
        /// The layer array is null in a default value; copying the struct copies the array
        /// reference, not the array.
        /// </summary>
        public struct base_tile_struct
        {
            public bool active;
            public byte r;
            public byte g;
            public byte b;
            public int tile;
            public int layout;
            public int solid;
            public int tile_under;
            public int exit_cap_group;
            public int bridge_tile;
            public float speed_mod;
            public string fight_tile;
            public int depth;
            public int sink;
            public int rise;
            public int[] layer;
            public float connect;
            public bool obj;
            public int shared;
        }
        public struct battle_struct
        {
            public Vector2 anchor;
            public Vector2 current;
            public Vector2 target;
            public float moving;
            public float flashing;
            public float shaking;
            public float shaking_x;
            public float shaking_y;
            public float swinging;
            public int status;
            public int boss;
            public bool busy;
            public float rise;
            public int guarded;
            public int row;
            public float next_bounce;
            public float last_bounce;
            public int action;
            public int action_val;
            public int action_target;
            public int action_ready;
            public float dur;
            public string action_name;
        }
        public struct buff_struct
        {
            public float dur;
            public int effect;
            public float mod;
            public bool bad;
            public int tile;
            public int counters;
            public int caster;
        }
        /// <summary>
        /// This is the entry type of button[]. After add_button returns, create_layout writes
        /// indexes 0 and 1 of tile and tile_alpha, index 0 of tile_stretch, index 1 of tile_size,
        /// and then val.sval or val.val2, clickable, disabled, the text fields and key_shortcut.
        /// </summary>
        public struct button_struct
        {
            public bool active;
            public Rectangle rect;
            public float alpha;
            public int layers;
            public int[] tile;
            public float[] tile_alpha;
            public bool[] tile_stretch;
            public float[] tile_size;
            public int[] tile_elem;
            public string text;
            public bool disabled;
            public bool clickable;
            public float dur;
            public float progress;
            public int status;
            public float open_dur;
            public float click_dur;
            public float click_dur_mod;
            public int type;
            public int text_align;
            public int text_valign;
            public int text_color;
            public int text_size;
            public int border_style;
            public int border_label_height_boost;
            public string border_label;
            public Color border_color;
            public int border_label_icon;
            public Game1.val_struct val;
            public int optional_show;
            public int key_shortcut;
        }
        public struct camera_struct
        {
            public Vector2 loc;
            public Vector2 target;
            public float speed;
            public float zoom;
            public float zoom_target;
            public float zoom_speed;
        }
        /// <summary>
        /// The cls array is null in a default value and has to be allocated before it is indexed.
        /// </summary>
        public struct chat_struct
        {
            public int active;
            public float dur;
            public string text;
            public string handle;
            public string gameid;
            public int type;
            public string ckey;
            public int tile;
            public int tile2;
            public Color col;
            public Rectangle rect;
            public int visible;
            public int drawn;
            public int item;
            public string link;
            public string title;
            public string guild;
            public string notes;
            public string gamertag;
            public int[] cls;
        }
        public struct cloud_struct
        {
            public int active;
            public float rot;
            public float speed;
            public float x;
            public float y;
            public float scale;
            public float alpha;
            public float dur;
        }
        /// <summary>
        /// stat_base is null in a default value and has to be allocated before it is indexed.
        /// </summary>
        public struct cls_struct
        {
            public string name;
            public string description;
            public int tile;
            public float[] stat_base;
            public float dmg_mod;
            public float weapon_weight;
            public float armor_weight;
            public bool playable;
            public int start_hp;
            public int start_mp;
            public int ideal_weapon;
            public int ideal_secondary;
            public int ideal_armor;
        }
        public struct disp_struct
        {
            public bool active;
            public Game1.loc_struct loc;
            public int tile;
            public bool world;
            public string text;
            public int text_color;
            public int trail;
            public float last_trail;
            public float trail_alpha;
            public int sound;
            public int will_trigger_thread_when_done;
            public int waiting_for_thread_to_start;
        }
        public struct effect_request_struct
        {
            public string ask_target;
            public string use_name;
            public string use_target;
            public int do_source;
            public int pc_source;
            public int effect;
            public int slot;
            public int target;
            public int source_win;
        }
        /// <summary>
        /// The stat, powered, hp, mp and cure arrays are all null in a default value, so each has
        /// to be allocated before it is indexed; port is a nested port_struct copied along with the
        /// struct.
        /// </summary>
        public struct effect_struct
        {
            public bool active;
            public int name_str;
            public int name_pre_str;
            public int name_post_str;
            public int tile;
            public float[] stat;
            public float[] powered;
            public float spread;
            public int when;
            public int target;
            public bool bad;
            public int counters;
            public float dur;
            public int creation;
            public bool learned;
            public int caster_effect;
            public int level;
            public int base_eff;
            public int description_str;
            public int description_pre_str;
            public int elem;
            public int rez;
            public float[] hp;
            public float[] mp;
            public bool drain;
            public int special;
            public Game1.port_struct port;
            public int particle;
            public int cost;
            public int[] cure;
            public int animation;
            public float animation_val;
            public float atk_dmg;
            public float ds_dmg;
            public float resist_dmg;
            public int dynamic;
            public int rest;
            public int save;
            public float confuse;
            public float sleep;
            public float paralyze;
        }
        public struct elem_struct
        {
            public string name;
            public string name_damage;
            public string pre_name;
            public int tile;
            public int text_color;
            public int particle;
            public int effect_tile;
            public int burst;
            public int opposite;
            public int[] stat;
        }
        /// <summary>
        /// list and loot are null in a default value; loot holds item_struct entries by value.
        /// </summary>
        public struct fight_struct
        {
            public int[] list;
            public int mobs;
            public bool can_run;
            public int boss;
            public int ambush;
            public string name;
            public int npc_use;
            public Game1.item_struct[] loot;
            public float zoom;
            public string bg;
            public int test;
        }
        public struct fight_text_struct
        {
            public bool active;
            public string text;
            public int color;
            public int tile;
            public int damage;
            public int healed;
            public int dodge;
            public int miss;
            public int block;
            public int fail;
            public int crit;
            public int swings;
            public int action;
        }
    }
}
