/*
 * Runs three routines of the game's Android build: drawing the chat log onto an offscreen texture,
 * opening a profile window for another player, and the per-frame world update. render_chat reads
 * the chat array and the scroll offset, and for each entry it draws it records whether it is
 * visible and where it sits. open_player fills a window from one chat entry and queues an HTTP
 * request for more data about the player. play_loop works on shared state in a fixed order each
 * frame: camera and clouds, remote players and NPCs, NPC touches, zone exits, random encounters,
 * buff rounds, the fishing button and queued strike packages. Much of it stops while mode.hold is
 * positive or an NPC is engaged.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Plugin.StoreReview;
using System;

namespace TalraRio;

public partial class Game1 : Game
{
    /// <summary>
    /// Redraws the chat log into the renderChat target, starting with the entry at chat_yscroll and
    /// stacking each later entry above the one before it. It returns without drawing if the chat
    /// array or the target is null. For each entry it draws, it stores a rectangle and a visible
    /// flag, and it leaves chat_roof at the index of the last entry drawn.
    /// </summary>
    public void render_chat()
    {
        // ctl indexes the font array, so every chat line is measured and drawn with font 1.
        int ctl = 1;
        int wrap_w = 0;
        int left = 0;
        int chat_num = 0;
        int chat_y = 0;
        string chat_text = "";
        string prefix = "";
        string spacer = "";
        _ = chat_box;
        if (chat == null)
        {
            return;
        }
        RenderTarget2D renderChat = this.renderChat;
        if (renderChat == null)
        {
            return;
        }
        float scale = chat_scale;
        ctl = 1;
        // When setting 9 is 0 the text is drawn at 80% of chat_scale, for example 1.0 becomes 0.8.
        if (setting[9].val == 0)
        {
            scale *= 0.8f;
        }
        // The target is set before clearing so the clear hits the offscreen texture. It is reset
        // to null at the end so later drawing goes to the back buffer again.
        GraphicsDevice.SetRenderTarget(this.renderChat);
        GraphicsDevice.Clear(Color.Blue);
        GraphicsDevice.Clear(Color.Transparent);
        spriteBatch.Begin();
        spacer = "      ";
        Vector2 size = font[ctl].MeasureString(spacer) * scale;
        left = 0;
        wrap_w = chat_box.Width;
        // chat_roof stays 0 when nothing is drawn; otherwise it ends at the highest index that was
        // drawn.
        chat_roof = 0;
        for (int i = 0; i < chats; i++)
        {
            // Every entry starts hidden, so entries below the scroll offset or past the top of the
            // box keep visible = 0 for hit tests.
            chat[i].visible = 0;
            // Entries that are inactive, below the scroll offset or have null text are skipped.
            // Once chat_num is 1, after an entry reached the top, every remaining entry is
            // skipped.
            if (chat[i].active != 1 || i < chat_yscroll || chat[i].text == null || chat_num != 0)
            {
                continue;
            }
            prefix = "";
            chat_text = wrap_text(prefix + chat[i].text, wrap_w, ctl, scale);
            size = font[ctl].MeasureString(chat_text) * scale;
            int icon_size = 16;
            // The entry at the scroll offset anchors the stack 6 pixels above the bottom of the
            // target. chat_y then only decreases, moving each later entry upward.
            if (i == chat_yscroll)
            {
                chat_y = renderChat.Height - 6;
            }
            // Each entry moves the cursor up by its measured height minus 6, but by at least the
            // 16-pixel icon size. A 40-pixel-tall text moves it up 34; a 20-pixel text gives 14,
            // which is under 16, so it moves up 16.
            size.Y -= 6f;
            if (size.Y < icon_size)
            {
                chat_y -= icon_size;
            }
            else
            {
                chat_y -= (int)size.Y;
            }
            // An entry that reaches y ≤ 1 is still drawn, possibly clipped at the top, but it sets
            // chat_num so no further entries are drawn.
            if (chat_y <= 1)
            {
                chat_num = 1;
            }
            Color col = chat[i].col;
            // Multiplying a Color by 1.2 scales each channel and clamps it to 255, so the handle
            // is drawn a little brighter than the message.
            Color handle_col = col * 1.2f;
            int icon_x = 0;
            // Up to two icons, tile and then tile2, are drawn side by side. icon_x adds up their
            // widths so the text starts just after them.
            for (int j = 0; j < 2; j++)
            {
                int tile_id = 0;
                tile_id = ((j == 0) ? chat[i].tile : chat[i].tile2);
                // Only ids from 1 to 5099 whose source rectangle is wider than one pixel are
                // drawn; any other value draws no icon.
                if (tile_id > 0 && tile_id < 5100 && tile[tile_id].rect.Width > 1)
                {
                    // One pixel is trimmed from each source dimension before scaling.
                    int width = tile[tile_id].rect.Width - 1;
                    int height = tile[tile_id].rect.Height - 1;
                    int y_off;
                    float ratio;
                    // A tall icon is scaled so its height is 16 and it is aligned to the top; a
                    // wide or square one is scaled so its width is 16 and it is centred
                    // vertically. Example: a 41×21 rectangle trims to 40×20, ratio 0.4, height 8,
                    // y_off 8−4=4, width 16. A 10×32 rectangle gives ratio 0.5, height 16, width
                    // 5.
                    if (width < height)
                    {
                        ratio = icon_size / (float)height;
                        height = (int)(height * ratio);
                        y_off = 0;
                    }
                    else
                    {
                        ratio = icon_size / (float)width;
                        height = (int)(height * ratio);
                        y_off = (int)(icon_size / 2f) - height / 2;
                    }
                    width = (int)(width * ratio);
                    // The +3 moves the icon down relative to the top of the text line.
                    spriteBatch.Draw(texture[tile[tile_id].texture], new Rectangle(left + icon_x, chat_y + y_off + 3, width, height), tile[tile_id].rect, Color.White);
                    icon_x += width;
                }
            }
            // A black copy offset by one pixel right and down is drawn first, so the coloured text
            // on top has a drop shadow.
            spriteBatch.DrawString(font[ctl], chat_text, new Vector2(left + 1 + icon_x, chat_y + 1), Color.Black, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            spriteBatch.DrawString(font[ctl], chat_text, new Vector2(left + icon_x, chat_y), col, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            // The handle is drawn at the same origin as the message, over its opening characters,
            // in the brighter handle colour.
            if (chat[i].handle != null && chat[i].handle.Length > 0)
            {
                spriteBatch.DrawString(font[ctl], prefix + chat[i].handle, new Vector2(left + icon_x, chat_y), handle_col, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            }
            // Stores the entry's area in render-target pixels for hit tests. It starts at left,
            // not after the icons, and uses the text width and the height already reduced by 6.
            chat[i].rect = new Rectangle(left, chat_y, (int)size.X, (int)size.Y);
            chat[i].visible = 1;
            chat_roof = i;
        }
        // Every entry is marked drawn, including those skipped or hidden above.
        for (int k = 0; k < chats; k++)
        {
            chat[k].drawn = 1;
        }
        spriteBatch.End();
        GraphicsDevice.SetRenderTarget(null);
    }

    /// <summary>
    /// Opens a profile window for the player with key ckey. When chat_id is 0 or more, title,
    /// handle, game and guild details come from that chat entry; when it is negative the window
    /// opens titled "Loading...". It does nothing unless use_online is 1.
    /// </summary>
    public void open_player(string ckey, int chat_id)
    {
        int btn_id = 0;
        int win_id = 0;
        int btn_tile = 0;
        string handle = "";
        string title = "";
        string gamertag = "";
        string online_games = "";
        if (use_online != 1)
        {
            return;
        }
        // The request tagged with the player key is queued before the window is built. The window
        // prompt tells the user that more information is loading.
        add_http_req("GS|pcv|" + ckey);
        // The chained assignment clears online_games and gamertag and starts info with a space and
        // a newline.
        string info = (online_games = (gamertag = "")) + " \n";
        handle = "";
        if (chat_id >= 0)
        {
            title = chat[chat_id].title;
            handle = chat[chat_id].handle;
            int[] classes = new int[4]
            {
                chat[chat_id].cls[0],
                chat[chat_id].cls[1],
                chat[chat_id].cls[2],
                chat[chat_id].cls[3]
            };
            chat_struct chat_struct2 = chat[chat_id];
            chat_struct chat_struct3 = chat[chat_id];
            gamertag = chat[chat_id].gamertag;
            // Known game ids map to display names, for example "zen" becomes "Zenobia"; any other
            // id is shown in upper case, so "abc" becomes "ABC".
            online_games = ((!(chat[chat_id].gameid == "db1")) ? ((!(chat[chat_id].gameid == "def")) ? ((!(chat[chat_id].gameid == "zen")) ? ((!(chat[chat_id].gameid == "db2")) ? ((!(chat[chat_id].gameid == "holwp")) ? ((!(chat[chat_id].gameid == "holw8")) ? chat[chat_id].gameid.ToUpper() : "Heroes of Larkwood (Win8)") : "Heroes of Larkwood (WP)") : "Dragon's Blade 2") : "Zenobia") : "Defender 3D") : "Dragon's Blade 1");
            // The title is shown in angle brackets. Guild and notes are listed only when they are
            // longer than one character.
            if (title.Length > 0)
            {
                info = info + "<" + title + ">\n";
            }
            if (chat[chat_id].guild.Length > 1)
            {
                info = info + "Guild: { " + chat[chat_id].guild + " }\n";
            }
            if (chat[chat_id].notes.Length > 1)
            {
                info = info + "\"" + chat[chat_id].notes + "\"\n";
            }
        }
        // Viewing your own key replaces the title and handle with online_name. Because handle then
        // equals online_name, the Message button below is not added.
        if (ckey == game_key)
        {
            title = online_name + " (YOU)";
            handle = online_name;
        }
        // The window is 720×408, positioned at the middle of the game area with the centered flag
        // set.
        Rectangle rect = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 720, 408);
        win_id = add_window(ref rect, centered: true, focused: true, -1, "");
        // Type 13 marks this as the profile window. The player key is kept in val.sval alongside
        // it.
        window[win_id].type = 13;
        window[win_id].title = ((chat_id < 0) ? "Loading..." : chat[chat_id].handle);
        window[win_id].show_title = true;
        // The prompt puts the game name first, then the title, guild and notes lines built above,
        // then the loading notice.
        window[win_id].prompt = "Playing: " + online_games + "\n\n" + info + "\n\nLoading more information, please wait...";
        window[win_id].val.sval = ckey;
        int col_x = 10;
        if (online_games.Length > 1)
        {
            col_x += 350;
        }
        _ = gamertag.Length;
        col_x = 10;
        // A Message button appears only for a handle longer than one character that is not the
        // local player's. Its sval is prefilled with ".t", the handle and a trailing space.
        if (handle.Length > 1 && handle != online_name)
        {
            btn_tile = 16;
            // Buttons sit 10 pixels above the window's bottom edge, using the height of their
            // tile. Message goes at the left and Done at the right.
            rect = new Rectangle(10, window[win_id].wbase.Height - tile[btn_tile].rect.Height - 10, 0, 0);
            btn_id = add_button(19, 100, ref rect, centered: false, btn_tile, "Message", 1, win_id);
            button[btn_id].val.sval = ".t " + handle + " ";
        }
        btn_tile = 11;
        rect = new Rectangle(window[win_id].wbase.Width - tile[btn_tile].rect.Width - 10, window[win_id].wbase.Height - tile[btn_tile].rect.Height - 10, 0, 0);
        // Done is created for every profile window, whether or not Message was added.
        btn_id = add_button(1, 0, ref rect, centered: false, btn_tile, "Done", 1, win_id);
    }

    /// <summary>
    /// Per-frame update of the world map, with time in seconds. Its steps run in this order:
    /// timers, camera easing, clouds, remote player movement, NPC movement and touch detection.
    /// While mode.hold is positive or an NPC is engaged it stops there. Otherwise it goes on to
    /// zone exits, encounters, buff rounds, the fishing button and strike packages, and it clears
    /// party.is_moving at the end.
    /// </summary>
    private void play_loop(float timeTotal, float timeDelta)
    {
        int num = 0;
        int num2 = 0;
        int dx = 0;
        int dy = 0;
        // The frame time is capped at 0.5 s, so after a 2-second stall everything advances only
        // half a second and NPCs and remote players cannot jump far past tiles.
        if (timeDelta > 0.5f)
        {
            timeDelta = 0.5f;
        }
        // A negative fight_transitioning means no transition is running; once it is 0 or more it
        // accumulates frame time.
        if (fight_transitioning >= 0f)
        {
            fight_transitioning += timeDelta;
        }
        if (next_sel > 0f)
        {
            next_sel -= timeDelta;
        }
        // zoned_in_dur counts time spent in the zone, stops growing once it reaches 30 s and
        // pauses during a hold.
        if (zoned_in_dur < 30f && mode.hold <= 0f)
        {
            zoned_in_dur += timeDelta;
        }
        int spell_slot = 0;
        int val = 0;
        int npc_id = 0;
        int m = 0;
        // tx,ty is the tile under the player's top-left corner and tx2,ty2 the tile under the
        // bottom-right corner of a 32-pixel body. At location (70,64): tx=2, tx2=(70+31)/32=3,
        // ty=2, ty2=95/32=2.
        int tx = (int)(pc[0].loc.X / 32f);
        int ty = (int)(pc[0].loc.Y / 32f);
        int tx2 = (int)((pc[0].loc.X + 32f - 1f) / 32f);
        int ty2 = (int)((pc[0].loc.Y + 32f - 1f) / 32f);
        bool busy = false;
        int touched_npc = 0;
        // While the party moves, utimer_location is raised to utimer_location_dur − utimer_soon,
        // which brings the location timer close to due. It is never lowered here.
        if (party.is_moving)
        {
            party.moving_dur += timeDelta;
            if (utimer_location < utimer_location_dur - utimer_soon)
            {
                utimer_location = utimer_location_dur - utimer_soon;
            }
        }
        else
        {
            party.moving_dur = 0f;
        }
        // The camera eases toward pc[0] on each axis at camera.speed pixels per second and snaps
        // to the target instead of overshooting. With speed 200, a frame of 0.1 s and a gap of 5,
        // the 20-pixel step would overshoot, so it snaps.
        camera.target.X = pc[0].loc.X;
        camera.target.Y = pc[0].loc.Y;
        if (camera.loc.X < camera.target.X)
        {
            camera.loc.X += timeDelta * camera.speed;
            if (camera.loc.X > camera.target.X)
            {
                camera.loc.X = camera.target.X;
            }
        }
        else if (camera.loc.X > camera.target.X)
        {
            camera.loc.X -= timeDelta * camera.speed;
            if (camera.loc.X < camera.target.X)
            {
                camera.loc.X = camera.target.X;
            }
        }
        if (camera.loc.Y < camera.target.Y)
        {
            camera.loc.Y += timeDelta * camera.speed;
            if (camera.loc.Y > camera.target.Y)
            {
                camera.loc.Y = camera.target.Y;
            }
        }
        else if (camera.loc.Y > camera.target.Y)
        {
            camera.loc.Y -= timeDelta * camera.speed;
            if (camera.loc.Y < camera.target.Y)
            {
                camera.loc.Y = camera.target.Y;
            }
        }
        // Zoom eases toward zoom_target in the same way, at zoom_speed per second, and is clamped
        // at the target.
        if (camera.zoom < camera.zoom_target)
        {
            camera.zoom += timeDelta * camera.zoom_speed;
            if (camera.zoom > camera.zoom_target)
            {
                camera.zoom = camera.zoom_target;
            }
        }
        else if (camera.zoom > camera.zoom_target)
        {
            camera.zoom -= timeDelta * camera.zoom_speed;
            if (camera.zoom < camera.zoom_target)
            {
                camera.zoom = camera.zoom_target;
            }
        }
        // There are four cloud slots. An active cloud older than 3 s and farther than GAME_W/zoom
        // from the player is retired. Inactive slots at or beyond the zone's cloud count stay
        // empty: with clouds = 2 only slots 0 and 1 spawn. With zoom at 0 or below, active clouds
        // are not moved.
        for (int i = 0; i < 4; i++)
        {
            if (cloud[i].active == 1)
            {
                if (!(camera.zoom > 0f))
                {
                    continue;
                }
                if (cloud[i].dur > 3f && get_distance(cloud[i].x, cloud[i].y, pc[0].loc.X, pc[0].loc.Y) > GAME_W / camera.zoom)
                {
                    cloud[i].active = 0;
                    continue;
                }
            }
            else if (i + 1 > zone[party.zone].clouds)
            {
                continue;
            }
            if (cloud[i].active == 1)
            {
                // Active clouds drift along a fixed 135-degree heading at their own speed and age
                // by the frame time.
                vector2 pos = get_location(cloud[i].x, cloud[i].y, 135f, cloud[i].speed * timeDelta);
                cloud[i].x = pos.x;
                cloud[i].y = pos.y;
                cloud[i].dur += timeDelta;
            }
            else
            {
                cloud[i].active = 1;
                // A new cloud spawns GAME_H/zoom away from the player at an angle from 245 to 384.
                // It gets a random rotation from 0 to 359, a speed from 10 to 59 and an alpha from
                // 0.15 to 0.39.
                vector2 spawn = get_location(pc[0].loc.X, pc[0].loc.Y, random.Next() % 140 + 245, GAME_H / camera.zoom);
                cloud[i].x = spawn.x;
                cloud[i].y = spawn.y;
                cloud[i].rot = random.Next() % 360;
                cloud[i].speed = random.Next() % 50 + 10;
                cloud[i].alpha = (random.Next() % 25 + 15) / 100f;
                cloud[i].dur = 0f;
            }
        }
        // Remote players are moved only while chat is shown, and only those in the player's zone
        // that are moving and not in vehicle 1. Vehicle 2 moves at 320 px/s; anyone else moves at
        // the party's own speed.
        if (show_chat == 1)
        {
            for (int j = 0; j < 50; j++)
            {
                if (online_pc[j].active != 1 || online_pc[j].z != party.zone || online_pc[j].moving != 1 || online_pc[j].vehicle == 1)
                {
                    continue;
                }
                float step;
                if (online_pc[j].vehicle == 2)
                {
                    step = 320f;
                }
                else if (online_pc[j].vehicle == 1)
                {
                    step = 192f;
                }
                else
                {
                    step = party.speed_pps;
                }
                step *= timeDelta;
                float x = online_pc[j].x;
                float y = online_pc[j].y;
                // Facing codes: 1 moves left, 2 right, 3 up and 0 down.
                if (online_pc[j].face == 1)
                {
                    online_pc[j].x -= step;
                }
                if (online_pc[j].face == 2)
                {
                    online_pc[j].x += step;
                }
                if (online_pc[j].face == 3)
                {
                    online_pc[j].y -= step;
                }
                if (online_pc[j].face == 0)
                {
                    online_pc[j].y += step;
                }
                int gx = (int)(online_pc[j].x / 32f);
                int gy = (int)(online_pc[j].y / 32f);
                // Vehicle 2 ignores solid tiles. For anyone else whose top-left tile lies strictly
                // inside 1 to 510, if either corner tile is solid the position goes back to where
                // it was at the start of this frame.
                if (online_pc[j].vehicle != 2 && gx > 0 && gx < 511 && gy > 0 && gy < 511)
                {
                    if (grid[gx, gy].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    gx = (int)((online_pc[j].x + 32f - 1f) / 32f);
                    gy = (int)((online_pc[j].y + 32f - 1f) / 32f);
                    if (grid[gx, gy].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    gx = (int)(online_pc[j].x / 32f);
                    gy = (int)(online_pc[j].y / 32f);
                    if (grid[gx, gy].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    gx = (int)((online_pc[j].x + 32f - 1f) / 32f);
                    gy = (int)((online_pc[j].y + 32f - 1f) / 32f);
                    if (grid[gx, gy].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                }
            }
        }
        int dir = 0;
        // npc_list holds up to 250 NPC ids; zero or negative ids and NPCs with status 0 are
        // skipped.
        for (int k = 0; k < 250; k++)
        {
            npc_id = npc_list[k];
            if (npc_id <= 0 || npc[npc_id].status == 0)
            {
                continue;
            }
            // The per-frame step is capped at 28 pixels, less than one 32-pixel tile.
            float step = timeDelta * npc[npc_id].speed_pps;
            if (step > 28f)
            {
                step = 28f;
            }
            // Horizontal travel finishes before vertical travel starts. On reaching the target the
            // NPC snaps to it, its pushing direction is cleared to −1 and check_pushes runs.
            if (npc[npc_id].target.X != npc[npc_id].loc.X)
            {
                if (npc[npc_id].loc.X > npc[npc_id].target.X)
                {
                    npc[npc_id].face = 1;
                    npc[npc_id].loc.X -= step;
                    if (npc[npc_id].loc.X <= npc[npc_id].target.X)
                    {
                        npc[npc_id].pushing = -1;
                        npc[npc_id].loc.X = npc[npc_id].target.X;
                        check_pushes();
                    }
                }
                if (npc[npc_id].loc.X < npc[npc_id].target.X)
                {
                    npc[npc_id].face = 2;
                    npc[npc_id].loc.X += step;
                    if (npc[npc_id].loc.X >= npc[npc_id].target.X)
                    {
                        npc[npc_id].pushing = -1;
                        npc[npc_id].loc.X = npc[npc_id].target.X;
                        check_pushes();
                    }
                }
                // dur_moving adds up time spent walking and is reset to 0 whenever the NPC is
                // idle.
                npc[npc_id].dur_moving += timeDelta;
            }
            else if (npc[npc_id].target.Y != npc[npc_id].loc.Y)
            {
                if (npc[npc_id].loc.Y > npc[npc_id].target.Y)
                {
                    npc[npc_id].face = 3;
                    npc[npc_id].loc.Y -= step;
                    if (npc[npc_id].loc.Y <= npc[npc_id].target.Y)
                    {
                        npc[npc_id].pushing = -1;
                        npc[npc_id].loc.Y = npc[npc_id].target.Y;
                        check_pushes();
                    }
                }
                if (npc[npc_id].loc.Y < npc[npc_id].target.Y)
                {
                    npc[npc_id].face = 0;
                    npc[npc_id].loc.Y += step;
                    if (npc[npc_id].loc.Y >= npc[npc_id].target.Y)
                    {
                        npc[npc_id].pushing = -1;
                        npc[npc_id].loc.Y = npc[npc_id].target.Y;
                        check_pushes();
                    }
                }
                npc[npc_id].dur_moving += timeDelta;
            }
            else if ((npc[npc_id].push && npc[npc_id].pushing == -1) || (npc[npc_id].dur_left > 0f && (route_end_npc != npc_id || !path_done)))
            {
                // The idle branch runs when a pushable NPC has nothing pending, or while a wander
                // timer is set, unless this NPC is the route end and the path is done.
                npc[npc_id].dur_left -= timeDelta;
                npc[npc_id].dur_moving = 0f;
                if (npc[npc_id].dur_left <= 0f || npc[npc_id].push)
                {
                    // The next wander wait is 3 to 9 whole seconds. A pushable NPC picks a move
                    // every time it is idle.
                    npc[npc_id].dur_left = 3 + random.Next() % 7;
                    // A move is tried only for NPCs with a wander radius r above 0 or a pending
                    // push, and never for the NPC the party is engaged with.
                    if ((npc[npc_id].r > 0 || npc[npc_id].pushing != -1) && party.engaged_npc != npc_id)
                    {
                        // Wandering gets up to 10 random tries. A pending push gets a single try
                        // in its own direction.
                        for (int l = 0; l < 10; l++)
                        {
                            if (npc[npc_id].pushing != -1)
                            {
                                if (l > 0)
                                {
                                    break;
                                }
                                // A push direction is a facing code turned into a step: 1 gives dx
                                // −1, 2 gives dx +1, 3 gives dy −1 and 0 gives dy +1. The NPC
                                // moves the way the pusher faces.
                                switch (npc[npc_id].pushing)
                                {
                                    case 1:
                                        dir = 0;
                                        break;
                                    case 2:
                                        dir = 1;
                                        break;
                                    case 3:
                                        dir = 2;
                                        break;
                                    case 0:
                                        dir = 3;
                                        break;
                                }
                            }
                            else
                            {
                                dir = random.Next() % 4;
                            }
                            dx = (dy = 0);
                            if (dir == 0)
                            {
                                dx = -1;
                            }
                            else if (dir == 1)
                            {
                                dx = 1;
                            }
                            else if (dir == 2)
                            {
                                dy = -1;
                            }
                            else if (dir == 3)
                            {
                                dy = 1;
                            }
                            int nx = npc[npc_id].grid_x + dx;
                            int ny = npc[npc_id].grid_y + dy;
                            // The destination must stay at least two tiles inside every zone edge.
                            if (nx < 2 || nx >= zone[party.zone].w - 2 || ny < 2 || ny >= zone[party.zone].h - 2)
                            {
                                continue;
                            }
                            // A wandering NPC must stay within r tiles of its home x,y on each
                            // axis: with r = 2 and home (10,10) it stays between 8 and 12. Pushed
                            // NPCs ignore this limit.
                            if (npc[npc_id].push || Math.Abs(nx - npc[npc_id].x) <= (float)npc[npc_id].r && Math.Abs(ny - npc[npc_id].y) <= (float)npc[npc_id].r)
                            {
                                // The destination must have speed_mod of at least 1, must not be
                                // solid or hold another NPC, and must not overlap the player's
                                // tiles.
                                if (!(grid[nx, ny].speed_mod >= 1f) || grid[nx, ny].solid != 0 || grid[nx, ny].npc != 0 || (nx >= tx && nx <= tx2 && ny >= ty && ny <= ty2))
                                {
                                    continue;
                                }
                                // The target is stored in pixels. The grid occupancy below moves
                                // straight away, so other movers see the destination as taken
                                // while the NPC is still walking there.
                                npc[npc_id].target.X = nx * 32;
                                npc[npc_id].target.Y = ny * 32;
                                nx = (int)(npc[npc_id].target.X / 32f);
                                ny = (int)(npc[npc_id].target.Y / 32f);
                                if (npc[npc_id].push)
                                {
                                    que_sound(28);
                                }
                                // If the destination works out to the current tile, the loop stops
                                // without touching the grid.
                                if (nx == npc[npc_id].grid_x && ny == npc[npc_id].grid_y)
                                {
                                    break;
                                }
                                // The old tile is cleared before the new one is claimed, so the
                                // NPC occupies exactly one grid cell.
                                grid[npc[npc_id].grid_x, npc[npc_id].grid_y].npc = 0;
                                npc[npc_id].grid_x = nx;
                                npc[npc_id].grid_y = ny;
                                grid[npc[npc_id].grid_x, npc[npc_id].grid_y].npc = npc_id;
                                break;
                            }
                        }
                    }
                }
            }
            // An NPC counts as touched when it is non-solid or has reach above 0, the party is not
            // in vehicle 2, and either player corner is within reach tiles of it on both axes.
            // Example: reach 1, NPC at (5,5), tx=4, tx2=5, ty=ty2=6 gives |4−5|=1 and |6−5|=1, so
            // it is touched.
            if ((npc[npc_id].solid == 0 || npc[npc_id].reach > 0) && party.vehicle != 2 && npc[npc_id].status != 0 && (Math.Abs(tx - npc[npc_id].grid_x) <= (float)npc[npc_id].reach || Math.Abs(tx2 - npc[npc_id].grid_x) <= (float)npc[npc_id].reach) && (Math.Abs(ty - npc[npc_id].grid_y) <= (float)npc[npc_id].reach || Math.Abs(ty2 - npc[npc_id].grid_y) <= (float)npc[npc_id].reach))
            {
                // Only the first touched NPC in a frame can trigger, and only if it differs from
                // last_npc. Standing next to an NPC therefore fires once until contact ends and m
                // stays 0.
                m++;
                if (party.last_npc != npc_id && m == 1)
                {
                    party.last_npc = npc_id;
                    touched_npc = npc_id;
                    // An NPC with ignore = 0 halts the party, marks the path as not done and
                    // brings the location timer near due.
                    if (npc[npc_id].ignore == 0)
                    {
                        path_done = false;
                        party.moving_dur = 0f;
                        party.is_moving = false;
                        if (utimer_location < utimer_location_dur - utimer_soon)
                        {
                            utimer_location = utimer_location_dur - utimer_soon;
                        }
                    }
                }
            }
        }
        if (m == 0)
        {
            party.last_npc = 0;
        }
        // Nothing below runs during a hold or while an NPC is engaged.
        if (mode.hold > 0f || party.engaged_npc > 0)
        {
            return;
        }
        // Standing within the outer two-tile ring of a zone that has an exit zone of 0 or more
        // starts a fade to the exit's destination through hold id 4. busy then stops a touched NPC
        // from starting in the same frame.
        if ((tx <= 1 || tx2 >= zone[party.zone].w - 2 || ty <= 1 || ty2 >= zone[party.zone].h - 2) && zone[party.zone].exit.zone >= 0)
        {
            hold_zone = zone[party.zone].exit.zone;
            hold_x = zone[party.zone].exit.x;
            hold_y = zone[party.zone].exit.y;
            mode.hold = 1f;
            mode.hold_id = 4;
            mode.fade_out = true;
            busy = true;
        }
        if (!busy && touched_npc > 0)
        {
            start_npc(touched_npc);
        }
        // Random encounters need a moving party on foot, admin not equal to 1 and a zone whose
        // safe flag is 0. party.moved is compared in pixels, 32 per tile.
        if (party.is_moving && admin != 1 && party.moved >= party.next_fight && zone[party.zone].safe == 0L && party.vehicle == 0)
        {
            if (party.next_fight < 1f)
            {
                // A next_fight below 1 means no threshold is set yet, so one is chosen 1 to
                // 2×tiles_per_fight tiles ahead, but at least 160 pixels. With tiles_per_fight 10
                // that is 32 to 640 pixels, raised to 160 when lower.
                party.next_fight = party.moved + (random.Next() % (tiles_per_fight * 2) + 1) * 32;
                if (party.next_fight < party.moved + 160f)
                {
                    party.next_fight = party.moved + 160f;
                }
                // If any character has an active buff with effect 2894, the threshold becomes 128
                // pixels ahead instead.
                for (int n = 0; n < 4; n++)
                {
                    for (int b = 0; b < 10; b++)
                    {
                        if (pc[n].buff[b].dur > 0f && pc[n].buff[b].effect == 2894)
                        {
                            party.next_fight = party.moved + 128f;
                            break;
                        }
                    }
                }
                if (admin == 2)
                {
                    party.next_fight = 1f;
                }
            }
            else
            {
                // Reaching the threshold resets moved, next_round and next_fight to 0, so both the
                // fight and buff-round counters start again.
                party.moved = (party.next_round = (party.next_fight = 0f));
                // gen_fight returns a level for the player's current tile; the fight is considered
                // only when that level is above 0.
                int fight_level = gen_fight((int)(pc[0].loc.X / 32f), (int)(pc[0].loc.Y / 32f), party.zone);
                if (fight_level > 0)
                {
                    // min_level is the lowest level among active characters. has_invis is set if
                    // any of the four characters has an active 2893 buff.
                    int min_level = level_cap;
                    int has_invis = 0;
                    int mob_level = fight_level;
                    for (int p = 0; p < 4; p++)
                    {
                        if (pc[p].level < min_level && pc[p].active == 1)
                        {
                            min_level = pc[p].level;
                        }
                        for (int b = 0; b < 10; b++)
                        {
                            if (pc[p].buff[b].dur > 0f && pc[p].buff[b].effect == 2893)
                            {
                                has_invis = 1;
                            }
                        }
                    }
                    // The fight is skipped when has_invis is set and the lowest level is at least
                    // two above the fight level: a level 10 fight with the lowest character at 12
                    // is skipped.
                    if (has_invis == 1 && min_level >= mob_level + 2)
                    {
                        busy = true;
                    }
                    else
                    {
                        start_fight();
                        party.is_moving = false;
                    }
                }
                if (utimer_location < utimer_location_dur - utimer_soon)
                {
                    utimer_location = utimer_location_dur - utimer_soon;
                }
            }
        }
        // Buff rounds tick every 384 pixels (12 tiles) of movement in zones that are not safe. The
        // first pass only arms the counter.
        if (party.is_moving && party.moved >= party.next_round && zone[party.zone].safe == 0L)
        {
            if (party.next_round < 1f)
            {
                party.next_round = party.moved + 384f;
            }
            else
            {
                party.next_round = 0f;
                for (int p = 0; p < 4; p++)
                {
                    // Popup offsets are reset for each character so its popups start fresh.
                    pop_delay = (pop_y = 0f);
                    // Characters with stat 8 at 0 or below, or that are inactive, skip the buff
                    // tick.
                    if (pc[p].stat[8] <= 0f || pc[p].active != 1)
                    {
                        continue;
                    }
                    for (int b = 0; b < 10; b++)
                    {
                        if (!(pc[p].buff[b].dur > 0f))
                        {
                            continue;
                        }
                        // Each active buff is applied again with dur_only, then loses one round.
                        // Below 1 it fades: a "- fade -" popup, buff_faded and add_faded.
                        cast(pc[p].buff[b].effect, -1, p, pc[p].buff[b].mod, dur_only: true);
                        pc[p].buff[b].dur -= 1f;
                        if (pc[p].buff[b].dur < 1f)
                        {
                            pop_pc_text(p, 8, "- fade -");
                            buff_faded(p, b);
                            add_faded(p, b);
                        }
                    }
                }
                // Rebuff attempts run afterwards for every faded slot of all four characters,
                // including those skipped above.
                pop_y = -1f;
                for (int p = 0; p < 4; p++)
                {
                    for (int b = 0; b < 10; b++)
                    {
                        if (pc[p].faded[b] > 0)
                        {
                            try_rebuff(p, b);
                        }
                    }
                }
            }
        }
        // The fish button is hidden off-screen at x −100 every frame. It reappears only in zone 1
        // when there is no hold, the party is on foot and the tile in front of the player can be
        // fished.
        if (fish_button >= 0 && party.zone == 1)
        {
            button[fish_button].rect.X = -100;
            if (mode.hold <= 0f && party.vehicle == 0)
            {
                // Starts from the tile under the player's centre and steps one tile in the facing
                // direction.
                tx = (int)((pc[0].loc.X + 16f) / 32f);
                ty = (int)((pc[0].loc.Y + 16f) / 32f);
                switch (pc[0].face)
                {
                    case 0:
                        ty++;
                        break;
                    case 3:
                        ty--;
                        break;
                    case 2:
                        tx++;
                        break;
                    case 1:
                        tx--;
                        break;
                }
                if (tx >= 0 && tx < zone[party.zone].w && ty >= 0 && ty < zone[party.zone].h)
                {
                    int can_fish = 0;
                    int top_tile = grid[tx, ty].base_tile[1];
                    int tile_bg = zone[party.zone].tile_bg;
                    // The top layer ids 16, 21 and 42 allow fishing, as does a tile with an empty
                    // base layer in a zone whose background tile is 374.
                    switch (top_tile)
                    {
                        case 16:
                        case 21:
                        case 42:
                            can_fish = 1;
                            break;
                        default:
                            if (tile_bg == 374 && grid[tx, ty].base_tile[0] == 0L)
                            {
                                can_fish = 1;
                            }
                            break;
                    }
                    if (can_fish == 1)
                    {
                        // The button is placed at GAME_W/2 − 24.
                        button[fish_button].rect.X = (int)(GAME_W / 2f - 24f);
                    }
                }
            }
        }
        // Strike packages are handled only while chat is shown and no hold is active. A teleport,
        // fight or save ends the pass, leaving later packages for a later frame.
        if (show_chat == 1 && mode.hold <= 0f)
        {
            spell_slot = 0;
            for (int pkg = 0; pkg < 50; pkg++)
            {
                if (strike_package[pkg].active != 1)
                {
                    continue;
                }
                // Each package is marked inactive before its effects run, so it is applied only
                // once even when the loop breaks.
                strike_package[pkg].active = 0;
                if (strike_package[pkg].text.Length > 1)
                {
                    add_chat(Color.HotPink, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", strike_package[pkg].text);
                }
                // An NPC id from 1 to 2199 gets its status overwritten, and its grid occupancy is
                // refreshed.
                if (strike_package[pkg].npc_id > 0 && strike_package[pkg].npc_id < 2200)
                {
                    npc[strike_package[pkg].npc_id].status = strike_package[pkg].npc_status;
                    update_npc_grid(strike_package[pkg].npc_id);
                    add_chat(Color.HotPink, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Something in the world has changed...");
                }
                // A positive item_id grants that item. Otherwise slot 6 is filled by gen_item from
                // the treasure fields, with element −1 meaning any element. item_num copies are
                // added, reported in chat and logged over HTTP.
                if (strike_package[pkg].item_num > 0)
                {
                    int item_id;
                    if (strike_package[pkg].item_id > 0)
                    {
                        item_id = strike_package[pkg].item_id;
                    }
                    else
                    {
                        item_id = 6;
                        int el = strike_package[pkg].treasure_elem;
                        if (el == -1)
                        {
                            el = any_elem();
                        }
                        gen_item(strike_package[pkg].treasure_type, strike_package[pkg].treasure_level, el, strike_package[pkg].treasure_eff);
                    }
                    add_item(ref item[item_id], strike_package[pkg].item_num);
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You receive: (" + strike_package[pkg].item_num + ") " + item[item_id].name);
                    add_http_req("GS|purchase|redeemed guild tokens for: " + pack_text(item[item_id].name));
                    add_chat(Color.Orange, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "WARNING: Save your game soon! This transaction cannot be repeated.");
                }
                // A restore package calls rest(0) and then update_stats, so the recalculated stats
                // match the rested party.
                if (strike_package[pkg].restore == 1)
                {
                    add_chat(Color.LimeGreen, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You feel refreshed!");
                    rest(0);
                    update_stats();
                }
                // spell picks an effect from element, level and type. Only ids from 1 to 2999 are
                // cast, at gval_base(level, gs_high) raised to gval_spell_pow.
                if (strike_package[pkg].eff_level > 0)
                {
                    int el = strike_package[pkg].eff_elem;
                    if (el == -1)
                    {
                        el = any_elem();
                    }
                    int eff_id = spell(el, strike_package[pkg].eff_level, strike_package[pkg].eff_type, 1);
                    if (eff_id > 0 && eff_id < 3000)
                    {
                        cast(eff_id, -1, 4, (float)Math.Pow(gval_base(effect[eff_id].level, gs_high), gval_spell_pow));
                        add_chat(Color.LightBlue, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Spell cast on your party: " + strpack[effect[eff_id].name_str].text);
                    }
                }
                // A nonzero port coordinate teleports the party through the same hold-4 fade as a
                // zone exit, with the vehicle carried in hold_vehicle.
                if (strike_package[pkg].port_x != 0 || strike_package[pkg].port_y != 0)
                {
                    hold_zone = strike_package[pkg].port_z;
                    hold_x = strike_package[pkg].port_x;
                    hold_y = strike_package[pkg].port_y;
                    hold_vehicle = strike_package[pkg].port_vehicle;
                    mode.hold = 1f;
                    mode.hold_id = 4;
                    mode.fade_out = true;
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "A magical force transports you...");
                    break;
                }
                // The fight field is a comma-separated list of mob ids, for example "12,15,12",
                // which gives list [12,15,12] and mobs = 3. Entries beyond fight.list.Length are
                // dropped, and a non-numeric entry makes Convert.ToInt32 throw.
                if (strike_package[pkg].fight.Length > 0)
                {
                    spell_slot = 0;
                    fight.ambush = 0;
                    fight.boss = 2;
                    fight.name = strike_package[pkg].text;
                    fight.can_run = false;
                    fight.bg = zone[party.zone].fight_bg;
                    fight.mobs = 5;
                    fight.test = 1;
                    string[] sep = new string[1] { "," };
                    string[] parts = strike_package[pkg].fight.Split(sep, StringSplitOptions.None);
                    val = 0;
                    string[] ids = parts;
                    foreach (string id_text in ids)
                    {
                        if (val >= fight.list.Length)
                        {
                            break;
                        }
                        int mob_id = (fight.list[val] = Convert.ToInt32(id_text));
                        val++;
                    }
                    fight.mobs = val;
                    start_fight();
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "The enemy approaches!");
                    break;
                }
                // A custom mob is built in mob slot 151 from comma fields. Field 0 is the name, 1
                // to 5 and 7 are integers, 6 is a damage percent, 8 is boss, 10 is the innate
                // chance with 11 to 14 its spell, 16 is the cast chance, 17 the spell count and 18
                // onward four fields per spell. Fields 9 and 15 are not read.
                if (strike_package[pkg].custom_mob.Length > 0)
                {
                    spell_slot = 0;
                    fight.ambush = 0;
                    fight.boss = 0;
                    fight.name = strike_package[pkg].text;
                    fight.can_run = false;
                    fight.bg = zone[party.zone].fight_bg;
                    fight.mobs = 1;
                    fight.test = 1;
                    string[] sep = new string[1] { "," };
                    string[] parts = strike_package[pkg].custom_mob.Split(sep, StringSplitOptions.None);
                    val = 0;
                    m = 151;
                    fight.list[val] = m;
                    // The damage percent is divided by 100, so 150 becomes a multiplier of 1.5.
                    val = Convert.ToInt32(parts[6]);
                    float mdmg = val / 100f;
                    pkg = 151;
                    create_mob(m, parts[0], Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]), Convert.ToInt32(parts[4]), Convert.ToInt32(parts[5]), mdmg, Convert.ToInt32(parts[7]));
                    mob[m].battle.boss = Convert.ToInt32(parts[8]);
                    // With an innate chance of 0 or below, both innate and innate_chance are set
                    // to 0.
                    val = Convert.ToInt32(parts[10]);
                    if (val > 0)
                    {
                        mob[m].innate = spell(Convert.ToInt32(parts[11]), Convert.ToInt32(parts[12]), Convert.ToInt32(parts[13]), Convert.ToInt32(parts[14]));
                        mob[m].innate_chance = Convert.ToInt32(parts[10]);
                    }
                    else
                    {
                        mob[m].innate_chance = (mob[m].innate = 0);
                    }
                    // With a cast chance of 0 or below, the mob's spell slots are left untouched.
                    val = Convert.ToInt32(parts[16]);
                    mob[m].cast_chance = val;
                    if (val > 0)
                    {
                        val = Convert.ToInt32(parts[17]);
                        // Slots below the count take spells from fields 18+4k to 21+4k and the
                        // rest are zeroed. A count of 2 fills slots 0 and 1 from fields 18 to 25
                        // and clears slots 2 to 7.
                        for (spell_slot = 0; spell_slot < 8; spell_slot++)
                        {
                            int at = 18 + spell_slot * 4;
                            if (spell_slot < val)
                            {
                                mob[m].spell[spell_slot] = spell(Convert.ToInt32(parts[at]), Convert.ToInt32(parts[at + 1]), Convert.ToInt32(parts[at + 2]), Convert.ToInt32(parts[at + 3]));
                            }
                            else
                            {
                                mob[m].spell[spell_slot] = 0;
                            }
                        }
                    }
                    fight.mobs = 1;
                    start_fight();
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "A powerful enemy approaches!");
                    break;
                }
                // A save package opens window 55 and ends the pass.
                if (strike_package[pkg].save == 1)
                {
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You may save your game here...");
                    open_window(55);
                    break;
                }
            }
        }
        // The location timer is brought near due once more if the party is still moving with chat
        // shown.
        if (party.is_moving && show_chat > 0 && utimer_location < utimer_location_dur - utimer_soon)
        {
            utimer_location = utimer_location_dur - utimer_soon;
        }
        // is_moving is false whenever this method returns, so the checks above see it true only
        // when it was set after the previous call.
        party.is_moving = false;
    }
}
