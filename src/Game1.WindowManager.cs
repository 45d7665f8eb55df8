/*
 * Spawns short-lived display entries through add_disp for damage numbers, spell effects, floating
 * text and sparkles, and runs a pooled window and button interface: twenty window slots, each
 * holding a list of indices into a shared pool of 500 buttons. Once per frame handle_ui walks the
 * windows from slot 19 down to slot 0. It advances their open and close animations and turns
 * shortcuts and focused-window input into simulated clicks at button centres. It records at most
 * one clicked button, whose action goes to do_button after the loop. Slots 0 and 19 are
 * full-screen base windows recreated by reset_windows, and add_window fills slots 1 to 18. Closing
 * takes two phases: begin_closing_window starts the animation, and handle_ui calls close_window
 * when progress reaches zero, which then runs window_closed.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Android;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Xamarin.Essentials;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Shows a damage readout as a row of separate tile sprites that fly off at the given
        /// angle: a run of digits for each element with positive damage, element icons between
        /// runs, and an optional leading tile. Digits come from tiles offset from a base, so color,
        /// or the first damaged element's text_color when color is 0, selects the digit set.
        /// </summary>
        private void bounce_text(float x, float y, float angle, int color,
            int pre_tile, int[] dmg)
        {
            string full_text = "";
            var c2 = color;
            int i;
            full_text = "";
            // Encodes the readout as a string: element 0 adds only its digits, and each later
            // element i adds the marker char (100 + i) and then its digits. With dmg[0] = 12,
            // dmg[2] = 5 and the rest 0 the string is "12", then char 102, then "5". Markers sit
            // at 100 and above, clear of the digit codes 48 to 57, which is how the second loop
            // tells them apart.
            for (i = 0; i < 10; i++)
                if (dmg[i] > 0)
                {
                    int c = 100 + i;
                    if (i > 0)
                        full_text += (char) c + dmg[i].ToString();
                    else
                        full_text += dmg[i].ToString();
                    // Only the first damaged element can set the starting colour, because c2 is
                    // non-zero afterwards; a non-zero color argument is never replaced here.
                    if (c2 == 0)
                        c2 = this.elem[i].text_color;
                }

            // A placeholder character reserves position 0 for pre_tile; the second loop never
            // reads its value.
            if (pre_tile > 0)
                full_text = "0" + full_text;
            // Timing and motion values for mode 4, passed to add_disp and set on each sprite
            // below; every other mode uses the slower, wider-spaced set in the if block.
            float base_delay = 0.66f,
                shake_offset = 0.33f,
                move_speed = 125,
                add_delay = 0.1f,
                move_y = 4.0f;
            if (this.mode.id != 4)
            {
                base_delay = 1.25f;
                shake_offset = 0.75f;
                move_speed = 200;
                add_delay = 0;
                move_y = 3;
            }

            // f is the character count, and so the number of tiles attempted.
            float f = full_text.Length;
            float w = 24, h = 24;
            float start_x = 0;
            // With a leading tile and at least one more character, the row starts one step to the
            // left, so the pre_tile sits left of the anchor x.
            if (pre_tile > 0 && f > 1)
                start_x -= w * shake_offset;
            int placed = 0;
            float elem_delay = 0;
            for (i = 0; i < f; i++)
            {
                int tile_use = 0;
                // Position 0 uses pre_tile when one was given; every other position is decoded
                // from the string.
                if (i > 0 || pre_tile == 0)
                {
                    int c = full_text.Substring(i, 1)[0];
                    // An element marker switches to that element's icon and also changes c2, so
                    // the digits after it use that element's colour set.
                    if (c >= 100)
                    {
                        tile_use = this.elem[c - 100].tile;
                        c2 = this.elem[c - 100].text_color;
                        elem_delay += 0.1f;
                    }
                    else
                        tile_use = c2 + (c - 48);
                }
                else
                {
                    tile_use = pre_tile;
                }

                if (tile_use > 0)
                {
                    // Tiles sit placed * w * shake_offset apart, so they overlap: with w = 24 the
                    // step is about 7.9 pixels in mode 4 and 18 pixels otherwise. placed counts
                    // only sprites actually created, so a failed add_disp leaves no gap.
                    Rectangle rect = new Rectangle((int) (x + start_x + placed * (w * shake_offset)),
                        (int) y, (int) w, (int) h);
                    int d = add_disp(ref rect, tile_use, "", move_y, base_delay, shake_offset);
                    // add_disp can return a negative index; those tiles are skipped and do not
                    // advance placed.
                    if (d >= 0)
                    {
                        this.disp[d].world = true;
                        this.disp[d].loc.floor = rect.Y;
                        this.disp[d].loc.speed_pps = move_speed;
                        this.disp[d].loc.move_angle = angle;
                        this.disp[d].loc.acc.y = 300;
                        this.disp[d].loc.showing_rot = true;
                        this.disp[d].loc.hold = elem_delay;
                        this.disp[d].loc.fade_in = false;
                        // The hold assigned last is the one that stays: add_delay times the tile's
                        // position. In mode 4 the third placed tile holds 0.2 s; other modes set
                        // add_delay to 0, so all their tiles start together.
                        this.disp[d].loc.hold = add_delay * placed;
                        placed++;
                    }
                }
            }
        }

        /// <summary>
        /// Spawns the visuals for one cast effect; each entry records will_trigger_thread and
        /// wait_for_thread so its completion can be linked to fight threads. Types 1, 2 and 4
        /// create one projectile aimed at (tx, ty) and return its disp index. Types 3 and 5 create
        /// bursts of particles around (tx, ty) and return 0. Any other type spawns nothing and also
        /// returns 0.
        /// </summary>
        private int create_cast_effect(int eff_type, int t, float size,
            float hold, int will_trigger_thread, int wait_for_thread,
            float sx, float sy, float tx, float ty,
            float val1, float val2, float val3)
        {
            int ret = 0;
            int tot;
            int i;
            float ta, angle;
            int thread_id = this.cur_thread;
            fight_thread_struct thread = this.fight_thread[thread_id];
            if (eff_type == 1 || eff_type == 2 || eff_type == 4)
            {
                // Projectile branch: size becomes a square sprite at (sx, sy), val1 is its speed
                // and val3 its starting heading.
                int s = (int) size;
                Rectangle dest = new Rectangle((int) sx, (int) sy, s, s);
                i = add_disp(ref dest, t, "", 4f, 2.5f, 3.5f);
                this.disp[i].world = true;
                this.disp[i].loc.floor = dest.Y;
                this.disp[i].loc.speed_pps = val1;
                // Type 1 starts at half of val1 with speed_increase set to val1; only type 1 also
                // spins, at 800 per second, and trails copies of its own tile.
                if (eff_type == 1)
                {
                    this.disp[i].loc.speed_pps = val1 / 2;
                    this.disp[i].loc.speed_increase = val1;
                }

                this.disp[i].loc.move_angle = val3;
                if (eff_type == 1)
                {
                    this.disp[i].loc.showing_rot = true;
                    this.disp[i].loc.spin_ps = 800f;
                }

                this.disp[i].loc.fade_in = false;
                this.disp[i].loc.targeted = true;
                this.disp[i].loc.end_target = true;
                this.disp[i].loc.target.x = tx;
                this.disp[i].loc.target.y = ty;
                this.disp[i].loc.expires = 2.5f;
                this.get_distance(dest.X, dest.Y, tx, ty);
                angle = this.get_angle(dest.X, dest.Y, tx, ty);
                // turn_ps is taken from get_move_angle, applied to the straight-line angle from
                // the spawn point to (tx, ty) and to the launch heading val3.
                ta = this.get_move_angle(angle, val3);
                this.disp[i].loc.turn_ps = ta;
                this.disp[i].loc.hold = hold;
                if (eff_type == 1)
                {
                    this.disp[i].trail = t;
                    this.disp[i].trail_alpha = 1;
                }
                else if (eff_type == 4)
                {
                    // Type 4 trails smoke at 0.65 alpha; type 2 gets no trail.
                    this.disp[i].trail = PARTICLE_SMOKE;
                    this.disp[i].trail_alpha = 0.65f;
                }

                this.disp[i].will_trigger_thread_when_done = will_trigger_thread;
                this.disp[i].waiting_for_thread_to_start = wait_for_thread;

                ret = i;
            }
            else if (eff_type == 3)
            {
                // Type 3 spreads val3 particles evenly over a 120-wide fan of move angles starting
                // at 300, each centred in its own slice. With val3 = 4 the slice is 30 and the
                // angles are 315, 345, 375 and 405. A val3 below 1 spawns nothing.
                int tot2 = (int) val3;
                for (tot = 0; tot < tot2; tot++)
                {
                    // random.Next() % 12 gives 0 to 11, so particles start between tx - 6 and tx +
                    // 5; speeds range from 160 to 259.
                    Rectangle r = new Rectangle((int) tx - 6 + this.random.Next() % 12,
                        (int) ty, 16, 16);
                    i = add_disp(ref r,
                        t, "", 0.55f, 2.0f, 2.5f);
                    this.disp[i].loc.speed_pps = 160 + this.random.Next() % 100;
                    this.disp[i].loc.move_angle = 300 + 120.0f / val3 / 2 + tot * (120.0f / val3);
                    this.disp[i].loc.acc.y = 180;
                    this.disp[i].trail = 216;
                    this.disp[i].trail_alpha = 0.65f;
                    this.disp[i].world = true;
                    this.disp[i].loc.fade_in = false;
                    this.disp[i].will_trigger_thread_when_done =
                        will_trigger_thread;
                    this.disp[i].waiting_for_thread_to_start = wait_for_thread;
                }
            }
            else if (eff_type == 5)
            {
                // Type 5 always spawns 12 particles between tx - 24 and tx + 24, 8 pixels below
                // ty. Their speed is 0 to 4 and their spin 0 to 399 per second.
                for (tot = 0; tot < 12; tot++)
                {
                    Rectangle r = new Rectangle((int) tx - 24 + this.random.Next() % 49,
                        (int) ty + 8, 16, 16);
                    i = add_disp(ref r, t, "", (float) 2.0,
                        (float) 2.0, 0);
                    this.disp[i].loc.speed_pps = this.random.Next() % 5;
                    this.disp[i].loc.move_angle = 0;
                    // acc.y is negative here, from -5 to -44, the opposite sign to the type 3
                    // burst's 180.
                    this.disp[i].loc.acc.y = -(5 + this.random.Next() % 40);
                    this.disp[i].trail = 216;
                    this.disp[i].loc.showing_rot = true;
                    this.disp[i].loc.spin_ps = this.random.Next() % 400;
                    this.disp[i].trail_alpha = 0.65f;
                    this.disp[i].world = true;
                    this.disp[i].loc.fade_in = false;
                    this.disp[i].will_trigger_thread_when_done =
                        will_trigger_thread;
                    this.disp[i].waiting_for_thread_to_start = wait_for_thread;
                }
            }

            return ret;
        }

        /// <summary>
        /// Floats one text label: a 500 by 64 entry with no tile, held for delay seconds, moving at
        /// 100 pixels per second with acc.y 200 and floor at the spawn y.
        /// </summary>
        private void pop_text(bool in_world, float x, float y, int tcolor, float delay, string text)
        {
            int i;

            Rectangle r = new Rectangle((int) x, (int) y, 500, 64);

            i = add_disp(ref r, 0, text, 3, 1.0f, 1.0f);

            this.disp[i].world = in_world;
            this.disp[i].text_color = tcolor;
            this.disp[i].loc.hold = delay;
            this.disp[i].loc.speed_pps = 100;
            this.disp[i].loc.move_angle = 0;
            this.disp[i].loc.acc.y = 200;
            this.disp[i].loc.floor = y;
        }

        /// <summary>
        /// Scatters a 3 by 3 grid of 16-pixel sparkle tiles over a square of side size centred on
        /// (x, y).
        /// </summary>
        private void sparkle(float x, float y, float size, int t, bool in_world)
        {
            x -= size / 2;
            y -= size / 2;
            int sparkle_tot = 3;
            for (int m = 0; m < sparkle_tot; m++)
            for (int m2 = 0; m2 < sparkle_tot; m2++)
            {
                // The grid step is size / 3 plus an 8-pixel inset: with size 48 centred at (100,
                // 100), the tiles start at 84, 100 and 116 on each axis.
                Rectangle r = new Rectangle((int) (x + 8 + m2 * (size / sparkle_tot)),
                    (int) (y + 8 + m * (size / sparkle_tot)), 16, 16);
                int i = add_disp(ref r,
                    t, "", 1.25f, 2.0f, 1.0f);
                this.disp[i].world = in_world;
                this.disp[i].loc.alpha = 0.66f;
                // Each sparkle gets its own acc.y, from -35 to -94, so the grid breaks apart as it
                // moves.
                this.disp[i].loc.acc.y = -(35 + this.random.Next() % 60);
                this.disp[i].loc.showing_rot = true;
                this.disp[i].loc.spin_ps = 400;
                this.disp[i].loc.fade_in = false;
                this.disp[i].loc.fade = true;
                // random % 10 / 20 staggers the starts in 0.05 s steps, from 0 to 0.45 s.
                this.disp[i].loc.hold = this.random.Next() % 10 / 20.0f;
            }
        }

        /// <summary>
        /// Per-frame input and animation pass. On entry a click of 1 marks a fresh press, which
        /// resets click_dur and stores the camera position. A click of 2 is a held press that adds
        /// to click_dur, and -1 is a click already used that must not reach the world. Windows are
        /// processed top slot first, so the highest window gets first claim on a click. The chosen
        /// button action runs only after every window and the world input have been handled.
        /// </summary>
        private void handle_ui(float timeTotal, float timeDelta)
        {
            // Caps a long frame at half a second, so a stall cannot push animations and timers far
            // forward in one step.
            if (timeDelta > 0.50f)
                timeDelta = 0.50f;

            int i, i2;
            int j, k;
            bool input_handled;
            int val1 = 0, val2 = 0, val3 = 0;
            string sval = null;
            this.button_count = 0;
            if (this.flash_dur > 0)
                this.flash_dur -= timeDelta;
            this.topmost_selected_button = -1;
            int key = this.click;
            if (key == 1)
            {
                this.click_dur = 0;
                this.init_cam_x = (int) this.camera.loc.X;
                this.init_cam_y = (int) this.camera.loc.Y;
            }

            if (key == 2)
                this.click_dur += timeDelta;

            // While the game mode holds, a pending click is dropped; a used (-1) click is left as
            // it is.
            if (this.mode.hold > 0 && this.click != -1)
                this.click = 0;

            this.focused = input_handled = false;
            this.chat_already_drawn = 0;
            int chat_focused = 0, fish_focused = 0;
            this.fight_focused = 0;
            // key is reused from here on as the type of the clicked button; 0 means none, and
            // do_button is skipped in that case.
            key = 0;
            i2 = -1;
            int k2 = -1;
            // skip_buttons gates shortcuts: it starts true and becomes false after the first
            // focused window is processed. That focused window still gets shortcuts, but windows
            // below it do not.
            bool skip_buttons = true;
            if (this.show_chat == 1)
                for (i = 0; i < this.chats; i++)
                {
                    if (this.chat[i].active == 1)
                        this.chat[i].dur += timeDelta;
                }

            // A requested system window first closes any open window of the same type.
            // request_window is then cleared, so the request is acted on only once.
            if (this.request_window >= 0)
            {
                for (i = 0; i < 20; i++)
                    if (this.window[i].active && this.window[i].type == this.request_window)
                        this.close_window(i);
                this.open_sys_window(this.request_window, 0);
                this.request_window = -1;
            }

            this.window_count = 0;
            // Top-down order: slot 19 first, slot 0 last.
            for (i = 19; i >= 0; i--)
            {
                if (this.window[i].active)
                {
                    this.window_count++;
                    bool update_buttons = true;
                    this.window[i].dur += timeDelta;
                    // Opening: progress = dur / open_dur, so 0.1 s into a 0.4 s opening gives
                    // 0.25. Buttons do not advance their own timers until the window is half open.
                    // An open_dur of 0 finishes opening at once.
                    if (this.window[i].status == 1)
                    {
                        if (this.window[i].open_dur != 0)
                            this.window[i].progress = this.window[i].dur / this.window[i].open_dur;
                        if (this.window[i].progress < .5f)
                            update_buttons = false;
                        if (this.window[i].progress >= 1 || this.window[i].open_dur == 0)
                            this.window[i].status = 0;
                    }
                    else if (this.window[i].status == -1)
                    {
                        // Closing runs progress from 1 down to 0; at 0, or at once when open_dur
                        // is 0, close_window frees the slot and its buttons.
                        if (this.window[i].open_dur != 0)
                            this.window[i].progress = 1 - this.window[i].dur / this.window[i].open_dur;
                        if (this.window[i].progress <= 0 || this.window[i].open_dur == 0)
                            this.close_window(i);
                    }

                    if (this.window[i].status == 0)
                    {
                        this.window[i].progress = 1;
                        // In mode 1 (text) windows, mode_dur counts up while the text plays. When
                        // val2 of the current segment differs from val3, sound 1 plays and val2 is
                        // set equal to val3. Once mode_dur is negative, set by the skip input or a
                        // click on the window, the else branch adds one OK button. The segment's
                        // val1 is the flag that prevents a second OK button.
                        if (this.window[i].mode_dur >= 0)
                        {
                            this.window[i].mode_dur += timeDelta;
                            if (this.window[i].mode == 1)
                            {
                                if (this.window[i].seg[this.window[i].text_segment].val2
                                    != this.window[i].seg[this.window[i].text_segment].val3)
                                    this.que_sound(1);
                                this.window[i].seg[this.window[i].text_segment].val2 =
                                    this.window[i].seg[this.window[i].text_segment].val3;
                            }
                        }
                        else if (this.window[i].mode == 1 && this.window[i].seg[
                            this.window[i].text_segment].val1 == 0)
                        {
                            this.window[i].seg[this.window[i].text_segment].val1 = 1;
                            // Places the OK button, tile 11, 10 pixels in from the window's
                            // bottom-right corner; zero width and height make add_button use the
                            // tile's size. Button coordinates are window-relative, since the hit
                            // tests add window.rect.
                            Rectangle rect = new Rectangle(
                                this.window[i].wbase.Width - this.tile[11].rect.Width - 10,
                                this.window[i].wbase.Height - this.tile[11].rect.Height - 10, 0, 0);
                            j = this.add_button(3, 0, ref rect, false, 11,
                                "OK", 1, i);
                        }
                    }

                    int click_which_button = -1;
                    j = -1;
                    if (this.window[i].active)
                    {
                        // Focus handling applies only to slots 1 to 18, and only the topmost
                        // focused window reads navigation input; lower focused windows just keep
                        // focused true.
                        if (this.window[i].focus && i > 0 && i < 19)
                        {
                            if (!this.focused)
                            {
                                if (this.mode.id == 5 && i == this.fight_win)
                                    this.fight_focused = 1;
                                if (this.mode.id == 7 && i == this.fish_win)
                                    fish_focused = 1;
                                if (this.window[i].type == 12)
                                    chat_focused = 1;

                                // Pressing input_button[1] while focused skips any text playback
                                // and, below, presses the selected button.
                                if (this.input_button[1] == 1)
                                    this.window[i].mode_dur = -1;

                                if (this.window[i].selected_button >= 0)
                                {
                                    k = this.window[i].button_list[this.window[i].selected_button];
                                    if (k >= 0 && this.button[k].active)
                                    {
                                        if (this.input_button[1] == 1)
                                        {
                                            if (this.window[i].mode == 1 && this.window[i].status == 0)
                                            {
                                                this.window[i].mode_dur = -1;
                                            }

                                            // The selected button is pressed by faking a click at
                                            // its centre in screen coordinates, so the normal hit
                                            // test later in this pass picks it up.
                                            this.click_x = this.window[i].rect.X +
                                                           this.button[k].rect.X +
                                                           this.button[k].rect.Width / 2;
                                            this.click_y = this.window[i].rect.Y +
                                                           this.button[k].rect.Y +
                                                           this.button[k].rect.Height / 2;
                                            this.click = 1;
                                            this.click_simulated = true;
                                        }
                                        else
                                        {
                                            // Without that press, selection movement is left to
                                            // move_selected_button; click_simulated is raised when
                                            // it returns true.
                                            if (this.move_selected_button(i))
                                                this.click_simulated = true;
                                        }
                                    }
                                }
                            }

                            this.focused = true;
                        }

                        bool collision = false;
                        if (this.click == 1)
                        {
                            Rectangle mrect = new Rectangle(this.click_x, this.click_y, 1, 1);
                            Rectangle wrect = new Rectangle(this.window[i].rect.X,
                                this.window[i].rect.Y,
                                this.window[i].rect.Width, this.window[i].rect.Height);
                            collision = this.rect_intersect(mrect, wrect);

                            // chat interactive box overrides window collisions
                            if (this.window[i].type == 12 && this.focused && chat_focused == 1)
                            {
                                // A click inside the chat box is tested against each visible chat
                                // line. A hit uses up the click (-1) even when the line has no
                                // ckey, and only a ckey longer than one character opens the player
                                // view.
                                Rectangle mrect2 = new Rectangle(this.click_x, this.click_y, 1, 1),
                                    txt_rect = new Rectangle(0, 0, 0, 0);
                                if (mrect2.Intersects(this.chat_box))
                                {
                                    if (this.renderChat != null)
                                    {
                                        for (j = 0; j < this.chats; j++)
                                        {
                                            if (this.chat[j].visible == 1)
                                            {
                                                txt_rect = this.chat[j].rect;
                                                txt_rect.X = this.chat_box.X + this.chat[j].rect.X;
                                                // Chat lines are laid out on renderChat, which is
                                                // taller than the box; the box shows its bottom
                                                // part, shifted by offset_chat_y. With renderChat
                                                // height 600, box height 200 and offset 0, a line at
                                                // Y 450 maps to chat_box.Y + 50.
                                                txt_rect.Y =
                                                    this.chat_box.Y + (this.chat[j].rect.Y -
                                                                       (this.renderChat.Height - this.chat_box.Height +
                                                                        this.offset_chat_y));
                                                if (mrect2.Intersects(txt_rect))
                                                {
                                                    if (this.chat[j].ckey != null && this.chat[j].ckey.Length > 1)
                                                        this.open_player(this.chat[j].ckey, j);
                                                    this.click = -1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A click on a window in slots 1 to 18 counts as handled, so it does not
                        // fall through; a click on a mode 1 window that is fully open also skips
                        // its text.
                        if (collision)
                        {
                            if (i > 0 && i < 19)
                                input_handled = true;
                            if (this.window[i].mode == 1 && this.window[i].status == 0)
                            {
                                this.window[i].mode_dur = -1;
                            }
                        }

                        if (this.focused)
                            input_handled = true;

                        // Every list slot is scanned, and empty slots hold -1. Mode 1 windows only
                        // service type 3 buttons, such as the OK button, so their other buttons
                        // stay idle while text is shown.
                        for (k = 0; k < 500; k++)
                        {
                            int b_id = this.window[i].button_list[k];
                            if (b_id >= 0 && this.button[b_id].active)
                            {
                                if (this.window[i].mode == 0 || this.button[b_id].type == 3)
                                {
                                    if (skip_buttons && this.button[b_id].clickable && !this.button[b_id].disabled)
                                    {
                                        // Type 1 buttons answer input_button[6]; others answer
                                        // their key_shortcut index. The input is set to -1 so one
                                        // press fires one button. A click is faked at the button
                                        // centre with collision forced true, so the hit test below
                                        // accepts it even without a pointer over the window.
                                        if (this.button[b_id].key_shortcut >= 0 || this.button[b_id].type == 1)
                                        {
                                            if ((this.button[b_id].type == 1 && this.input_button[6] == 1) ||
                                                (this.button[b_id].key_shortcut >= 0 && this.input_button[
                                                    this.button[b_id].key_shortcut] == 1))
                                            {
                                                if (this.button[b_id].type == 1 && this.input_button[6] == 1)
                                                    this.input_button[6] = -1;
                                                else
                                                    this.input_button[this.button[b_id].key_shortcut] = -1;
                                                this.click_x = this.window[i].rect.X +
                                                               this.button[b_id].rect.X +
                                                               this.button[b_id].rect.Width / 2;
                                                this.click_y = this.window[i].rect.Y +
                                                               this.button[b_id].rect.Y +
                                                               this.button[b_id].rect.Height / 2;
                                                this.click = 1;
                                                this.click_simulated = true;
                                                input_handled = true;
                                                collision = true;
                                            }
                                        }
                                    }

                                    if (update_buttons)
                                        this.button[b_id].dur += timeDelta;
                                    // An opening button copies the window's progress and becomes
                                    // idle (status 0) together with it.
                                    if (this.button[b_id].status == 1)
                                    {
                                        this.button[b_id].progress = this.window[i].progress;
                                        if (this.button[b_id].progress >= 1 || this.button[b_id].open_dur == 0)
                                            this.button[b_id].status = 0;
                                    }
                                    else if (this.button[b_id].status == -1)
                                    {
                                        if (this.button[b_id].open_dur != 0)
                                            this.button[b_id].progress =
                                                1 - this.button[b_id].dur * 2 / this.button[b_id].open_dur;
                                        // A closing button ends up with its window's progress and
                                        // is freed through close_button once that reaches 0, or at
                                        // once when open_dur is 0.
                                        this.button[b_id].progress = this.window[i].progress;
                                        if (this.button[b_id].progress <= 0 || this.button[b_id].open_dur == 0)
                                            this.close_button(b_id, i);
                                    }

                                    if (this.button[b_id].active)
                                    {
                                        // click_dur is a cooldown that counts down; the button can
                                        // be hit again only once it is at or below 0.
                                        if (this.button[b_id].click_dur > 0)
                                            this.button[b_id].click_dur -= timeDelta;
                                        if (this.window[i].status == 0)
                                        {
                                            if (this.button[b_id].status == 0 || this.button[b_id].status == 1)
                                            {
                                                if (this.button[b_id].type == BTN_ACTIVE_TEXT_INPUT)
                                                {
                                                    this.button[b_id].text =
                                                        this.keyboard_text;
                                                    // The cursor underscore shows when (int)(dur * 3) is
                                                    // even, so it blinks on for 1/3 s and off for 1/3 s.
                                                    if (((int) (this.button[b_id].dur * 3) % 2) == 0)
                                                        this.button[b_id].text +=
                                                            "_";
                                                }
                                                else if (this.button[b_id].type == BTN_TEXT_CHAR)
                                                {
                                                    // Character keys are rewritten every frame to follow
                                                    // keyboard_chars_lowercase.
                                                    if (this.keyboard_chars_lowercase)
                                                        this.button[b_id].text =
                                                            this.button[b_id].text.ToLower();
                                                    else
                                                        this.button[b_id].text =
                                                            this.button[b_id].text.ToUpper();
                                                }

                                                // A button can be hit only when the click is still
                                                // fresh (1), its cooldown has run out, optional_show
                                                // is not negative, and it is enabled and clickable.
                                                if (collision
                                                    && this.click == 1
                                                    && this.button[b_id].click_dur <= 0
                                                    && this.button[b_id].optional_show >= 0
                                                    && !this.button[b_id].disabled
                                                    && this.button[b_id].clickable)
                                                {
                                                    if (this.button[b_id].status == 1)
                                                    {
                                                        this.button[b_id].progress = 1;
                                                        this.button[b_id].status = 0;
                                                    }

                                                    // The hit test uses the button rect offset by the
                                                    // window's position. When several buttons contain
                                                    // the click, the last one in list order wins and
                                                    // becomes the window's selected button.
                                                    Rectangle mrect = new Rectangle(this.click_x, this.click_y, 1, 1);
                                                    Rectangle brect = new Rectangle(
                                                        this.window[i].rect.X + this.button[b_id].rect.X,
                                                        this.window[i].rect.Y + this.button[b_id].rect.Y,
                                                        this.button[b_id].rect.Width, this.button[b_id].rect.Height);
                                                    if (this.rect_intersect(mrect, brect))
                                                    {
                                                        click_which_button = b_id;
                                                        this.window[i].selected_button = k;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (this.focused) 
                            skip_buttons = false;
                        if (click_which_button >= 0)
                        {
                            // The winning button gets a 0.25 s cooldown scaled by click_dur_mod,
                            // and the click is used up. Its type, values, window and pool index
                            // are saved for do_button after the loop.
                            this.button[click_which_button].click_dur = 0.25f *
                                                                        this.button[click_which_button].click_dur_mod;
                            this.click = -1;
                            key = this.button[click_which_button].type;
                            i2 = i;
                            k2 = click_which_button;
                            val1 = this.button[click_which_button].val.val1;
                            val2 = this.button[click_which_button].val.val2;
                            val3 = this.button[click_which_button].val.val3;
                            sval = this.button[click_which_button].val.sval;
                            this.que_sound(0);
                        }
                    }

                    // A click that hit a window in slots 1 to 18, or that arrived while a window
                    // was focused, is cleared here, so lower windows and the world never see it.
                    if (input_handled && this.click > 0)
                        this.click = 0;
                }
            }

            // ad_on is turned off while a focused window is up, unless it is the fight, fish or
            // chat window.
            if (this.focused && this.fight_focused == 0 && chat_focused == 0 && fish_focused == 0)
                this.ad_on = false;
            // dpad_dur measures how long the game has gone with no mode hold and no focused
            // window; either one resets it to 0.
            if (this.mode.hold > 0 || this.focused)
                this.dpad_dur = 0;
            else
                this.dpad_dur += timeDelta;
            // Only a click that is not used up, with no focused window, reaches the world; a
            // positive result from handle_player_input is the NPC to start.
            if (!this.focused && !input_handled && this.click != -1)
            {
                if ((j = this.handle_player_input(timeDelta)) > 0)
                    this.start_npc(j);
            }

            // tally buttons
            for (i = 0; i < 500; i++)
            {
                if (this.button[i].active)
                    this.button_count++;
            }

            // do_button runs after all windows and world input, so windows it opens or closes are
            // first processed on the next frame.
            if (key != 0)
                this.do_button(key, val1, val2, val3, sval, i2, k2);
        }

        /// <summary>
        /// Resets the interface to its two base layers. It closes slots 0 to 18, frees every
        /// button, and recreates full-screen windows forced into slots 0 and 19 with open_dur 0, so
        /// they are open at once. close_window never deactivates slots 0 and 19, so add_window sets
        /// them up again in place.
        /// </summary>
        private void reset_windows()
        {
            int i;
            for (i = 0; i < 19; i++)
                this.close_window(i);
            for (i = 0; i < 500; i++)
                this.button[i].active = false;
            Rectangle rect = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
            i = this.add_window(ref rect, false, false, 0, "");
            this.window[i].open_dur = 0;
            i = this.add_window(ref rect, false, false, 19, "");
            this.window[i].open_dur = 0;
        }

        /// <summary>
        /// Returns the lowest active slot of the given window type, or -1.
        /// </summary>
        private int find_window(int wtype)
        {
            for (int i = 0; i < 20; i++)
                if (this.window[i].active && this.window[i].type == wtype)
                    return i;
            return -1;
        }

        /// <summary>
        /// Matches the type and val1 to val3 exactly. Omitted values default to 0, so a call with
        /// only a type finds only buttons whose three values are all 0.
        /// </summary>
        private int find_button(int btype, int bval1 = 0, int bval2 = 0, int bval3 = 0)
        {
            for (int i = 0; i < 500; i++)
                if (this.button[i].active && this.button[i].type == btype)
                    if (this.button[i].val.val1 == bval1
                        && this.button[i].val.val2 == bval2
                        && this.button[i].val.val3 == bval3)
                        return i;
            return -1;
        }

        /// <summary>
        /// Removes button i from window win: it deactivates the button and clears every list entry
        /// pointing at it. A negative i is ignored, but win must be a valid slot.
        /// </summary>
        private void close_button(int i, int win)
        {
            if (i < 0)
                return;
            int i2;
            for (i2 = 0; i2 < 500; i2++)
            {
                int b_id = this.window[win].button_list[i2];
                if (b_id == i)
                {
                    this.button[b_id].active = false;
                    this.window[win].button_list[i2] = -1;
                }
            }
        }

        /// <summary>
        /// Puts the button into the closing state; handle_ui then ties its progress to its window
        /// and frees it when that reaches 0.
        /// </summary>
        private void begin_closing_button(int i)
        {
            this.button[i].progress = 1;
            this.button[i].status = -1;
            this.button[i].dur = 0;
        }

        /// <summary>
        /// Starts the close animation for a window and all of its active buttons; handle_ui frees
        /// the slot later. Base slots 0 and 19 have no animation and go straight to close_window.
        /// </summary>
        private void begin_closing_window(int i)
        {
            int j;
            int b_id;
            if (i < 0)
                return;
            if (i == 0 || i == 19)
            {
                this.close_window(i);
                return;
            }

            for (j = 0; j < 500; j++)
            {
                b_id = this.window[i].button_list[j];
                if (b_id >= 0 && b_id < 500 && this.button[b_id].active)
                    this.begin_closing_button(b_id);
            }

            this.window[i].status = -1;
            this.window[i].dur = 0;
            this.window[i].progress = 1;
        }

        /// <summary>
        /// Frees a window's buttons and resets its whole button list to -1. Only slots 1 to 18 are
        /// deactivated and reported to window_closed; slots 0 and 19 stay active with empty lists.
        /// An inactive or negative slot is ignored, so closing twice does not run window_closed
        /// twice.
        /// </summary>
        private void close_window(int i)
        {
            int j;
            int b_id;
            if (i < 0 || !this.window[i].active)
                return;

            // Closing a type 6 window starts a mode hold with hold_id 4 and fade_out, from a mode
            // duration of 0.
            if (this.window[i].type == 6)
            {
                this.mode.dur = 0;
                this.mode.hold_id = 4;
                this.mode.hold = 1;
                this.mode.fade_out = true;
            }

            for (j = 0; j < 500; j++)
            {
                b_id = this.window[i].button_list[j];
                if (b_id >= 0 && this.button[b_id].active)
                    this.button[b_id].active = false;
                this.window[i].button_list[j] = -1;
            }

            if (i > 0 && i < 19)
            {
                this.window_closed(i);
                this.window[i].active = false;
            }
        }

        /// <summary>
        /// Claims the first free button in the pool and resets every field, so nothing from an
        /// earlier use of the slot carries over. A zero width or height is taken from tile t, and
        /// centered treats rect's position as the centre. Only buttons with a tile become
        /// clickable. With win from 0 to 19, the button joins that window's first free list slot.
        /// Each clickable button added becomes the selected one, so the last clickable button added
        /// is selected. Returns the pool index.
        /// </summary>
        private int add_button(int type, int val, ref Rectangle rect, bool centered, int t = 0,
            string text = "", int layers = 1, int win = -1)
        {
            int i;
            int found_index = 0;
            for (i = 0; i < 500; i++)
                if (!this.button[i].active)
                {
                    found_index = i;
                    break;
                }

            this.button[found_index].text = "";
            for (i = 0; i < 5; i++)
            {
                this.button[found_index].tile[i] = 0;
                this.button[found_index].tile_alpha[i] = 1;
                this.button[found_index].tile_stretch[i] = false;
                this.button[found_index].tile_size[i] = 1;
                this.button[found_index].tile_elem[i] = 0;
            }

            this.button[found_index].active = true;
            this.button[found_index].rect.X = rect.X;
            this.button[found_index].rect.Y = rect.Y;
            this.button[found_index].rect.Width = rect.Width;
            this.button[found_index].rect.Height = rect.Height;
            if (t > 0 && rect.Width == 0)
                this.button[found_index].rect.Width = this.tile[t].rect.Width;
            if (t > 0 && rect.Height == 0)
                this.button[found_index].rect.Height = this.tile[t].rect.Height;
            if (centered)
            {
                this.button[found_index].rect.X -= this.button[found_index].rect.Width / 2;
                this.button[found_index].rect.Y -= this.button[found_index].rect.Height / 2;
            }

            this.button[found_index].clickable = false;
            this.button[found_index].progress = 0;
            this.button[found_index].status = 1;
            this.button[found_index].dur = 0;
            this.button[found_index].layers = layers;
            this.button[found_index].tile[0] = t;
            if (t > 0)
                this.button[found_index].clickable = true;
            this.button[found_index].text = text;
            this.button[found_index].alpha = 1;
            this.button[found_index].click_dur = 0;
            this.button[found_index].click_dur_mod = 1;
            this.button[found_index].disabled = false;
            this.button[found_index].border_style = 0;
            this.button[found_index].border_label_height_boost = 0;
            this.button[found_index].optional_show = 0;
            this.button[found_index].border_label = null;
            this.button[found_index].border_color = Color.White;
            this.button[found_index].open_dur = TRANSITION_TIME_WINDOW;
            this.button[found_index].type = type;
            this.button[found_index].val.val1 = val;
            this.button[found_index].val.val2
                = this.button[found_index].val.val3
                    = this.button[found_index].val.val4 = 0;
            this.button[found_index].val.sval = "";
            this.button[found_index].text_align = 1;
            this.button[found_index].text_valign = 1;
            this.button[found_index].text_color = 0;
            this.button[found_index].text_size = 1;
            this.button[found_index].key_shortcut = -1;
            this.button[found_index].border_label_icon = 0;
            if (win >= 0 && win < 20)
            {
                for (i = 0; i < 500; i++)
                    if (this.window[win].button_list[i] == -1)
                    {
                        this.window[win].button_list[i] = found_index;
                        if (this.button[found_index].clickable)
                            this.window[win].selected_button = i;
                        break;
                    }
            }

            return found_index;
        }

        /// <summary>
        /// Rebuilds the drawn rect from wbase. For centered windows wbase X and Y are the centre,
        /// so a 200 by 100 window at (400, 300) is drawn from (300, 250).
        /// </summary>
        private void reposition_window(int i)
        {
            this.window[i].rect.X = this.window[i].wbase.X;
            this.window[i].rect.Y = this.window[i].wbase.Y;
            this.window[i].rect.Width = this.window[i].wbase.Width;
            this.window[i].rect.Height = this.window[i].wbase.Height;
            if (this.window[i].centered)
            {
                this.window[i].rect.X -= this.window[i].rect.Width / 2;
                this.window[i].rect.Y -= this.window[i].rect.Height / 2;
            }
        }

        /// <summary>
        /// Opens a window just above the highest active slot from 0 to 17, or in force_index when
        /// one is given, and resets all of its state. It opens over TRANSITION_TIME_WINDOW, or at
        /// once in mode 6. Non-empty text makes it a mode 1 text window whose height fits the text.
        /// </summary>
        private int add_window(ref Rectangle rect, bool centered, bool focused,
            int force_index = -1, string text = "", string title = null)
        {
            int i, found_index = 19;

            string foo = "";
            // Searches down from 17 for the highest active slot, with slot 0 always counted as
            // active. With slots 0, 1 and 3 active the new window goes to 4, and with none active
            // it goes to 1. Slot 19 is used only when forced.
            for (i = 17; i >= 0; i--)
            {
                if (this.window[i].active || i == 0)
                {
                    found_index = i + 1;
                    break;
                }
            }

            if (force_index >= 0)
                found_index = force_index;
            // A rect of exactly BASE_W by BASE_H is moved to the middle of the game screen,
            // whatever position was passed; since rect is passed by ref, the caller sees the new
            // position too.
            if (rect.Width == BASE_W && rect.Height == BASE_H)
            {
                rect.X = (int) (this.GAME_W / 2 - rect.Width / 2);
                rect.Y = (int) (this.GAME_H / 2 - rect.Height / 2);
            }

            this.window[found_index].active = true;
            this.window[found_index].centered = centered;
            this.window[found_index].wbase.X = rect.X;
            this.window[found_index].wbase.Y = rect.Y;
            this.window[found_index].wbase.Width = rect.Width;
            this.window[found_index].wbase.Height = rect.Height;
            this.window[found_index].type = 0;
            this.window[found_index].alpha = 1;
            this.window[found_index].fill_bg = 32;
            this.window[found_index].can_cancel = true;
            this.window[found_index].dur = 0;
            this.window[found_index].focus = focused;
            this.window[found_index].progress = 0;
            this.window[found_index].show_border = true;
            this.window[found_index].prompt = "";
            this.window[found_index].show_title = false;
            this.window[found_index].title = "";
            if (title != null)
            {
                this.window[found_index].show_title = true;
                this.window[found_index].title = title;
            }

            this.window[found_index].val.sval = "";
            this.window[found_index].val.val1 = this.window[found_index].val.val2
                = this.window[found_index].val.val3 = this.window[found_index].val.val4
                    = 0;
            this.window[found_index].status = 1;
            this.window[found_index].open_dur = TRANSITION_TIME_WINDOW;
            this.window[found_index].fill_alpha = 0.9f;
            this.window[found_index].mode = 0;
            this.window[found_index].mode_dur = 0;
            this.window[found_index].text_segment = 0;
            this.window[found_index].text_segments = 0;
            this.window[found_index].selected_button = 0;
            this.window[found_index].blackout = false;
            this.window[found_index].visible = true;
            this.window[found_index].title_color = 0;
            if (this.mode.id == 6)
                this.window[found_index].open_dur = 0;
            for (i = 0; i < 10; i++)
            {
                this.window[found_index].seg[i].sval = "";
                this.window[found_index].seg[i].val1 = this.window[found_index].seg[i].val2
                    = this.window[found_index].seg[i].val3 = 0;
            }

            for (i = 0; i < 500; i++)
                this.window[found_index].button_list[i] = -1;
            // '|' separates segments. Up to 10 (seg 0 to 9) are stored, and any text after the
            // tenth separator is dropped. The tallest segment, wrapped to the window width minus 8
            // in font 2, sets the window height.
            if (text.Length > 0)
            {
                this.window[found_index].mode = 1;
                this.window[found_index].text_segments = 1;
                int cur_seg = 0;
                float d = 0;
                for (i = 0; i < text.Length; i++)
                {
                    foo = text.Substring(i, 1);
                    if (foo[0] == '|')
                    {
                        foo = this.wrap_text(this.window[found_index].seg[cur_seg].sval,
                            this.window[found_index].wbase.Width
                            - 8,
                            2, 1);
                        Vector2 fms;
                        fms = this.font[2].MeasureString(foo);
                        if (fms.Y >= d)
                            d = fms.Y;
                        cur_seg++;
                        // After the tenth separator cur_seg is stepped back to 9 before leaving,
                        // so it never indexes past seg 9.
                        if (cur_seg <= 9) continue;

                        cur_seg--;
                        break;
                    }

                    this.window[found_index].seg[cur_seg].sval += foo;
                }

                this.window[found_index].text_segments = cur_seg + 1;
                Vector2 foo3;
                foo3 = this.font[2].MeasureString(this.wrap_text(this.window[found_index].seg[cur_seg].sval,
                    this.window[found_index].wbase.Width - 8,
                    2, 1));
                if (foo3.Y >= d)
                    d = foo3.Y;
                // Height is the tallest text plus the OK tile's height plus 20 pixels of margin,
                // and 32 more with a title. A window that is not centered keeps its bottom edge:
                // with wbase Y 400, height 100 and a new height of 160, Y becomes 340.
                if (d > 0)
                {
                    int height = (int) d
                                 + this.tile[11].rect.Height * 1 + 10 + 10;
                    if (this.window[found_index].show_title)
                        height += 32;
                    if (!this.window[found_index].centered)
                        this.window[found_index].wbase.Y
                            -= height - this.window[found_index].wbase.Height;
                    this.window[found_index].wbase.Height = height;
                }
            }

            this.reposition_window(found_index);

            return found_index;
        }

        /// <summary>
        /// Runs when close_window frees a window in slots 1 to 18. For a type 50 window it passes
        /// val1 to npc_event with val2 when val2 is positive, and to finish_npc otherwise. A type
        /// 60 window calls start_fight.
        /// </summary>
        private void window_closed(int w)
        {
            if (this.window[w].type == 50)
            {
                if (this.window[w].val.val2 > 0)
                    this.npc_event(this.window[w].val.val1,
                        this.window[w].val.val2);
                else
                    this.finish_npc(this.window[w].val.val1);
            }

            if (this.window[w].type == 60)
                this.start_fight();
        }
    }
}
