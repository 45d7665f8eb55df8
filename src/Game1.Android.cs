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
    public void render_chat()
    {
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
        if (setting[9].val == 0)
        {
            scale *= 0.8f;
        }
        GraphicsDevice.SetRenderTarget(this.renderChat);
        GraphicsDevice.Clear(Color.Blue);
        GraphicsDevice.Clear(Color.Transparent);
        spriteBatch.Begin();
        spacer = "      ";
        Vector2 size = font[ctl].MeasureString(spacer) * scale;
        left = 0;
        wrap_w = chat_box.Width;
        chat_roof = 0;
        for (int i = 0; i < chats; i++)
        {
            chat[i].visible = 0;
            if (chat[i].active != 1 || i < chat_yscroll || chat[i].text == null || chat_num != 0)
            {
                continue;
            }
            prefix = "";
            chat_text = wrap_text(prefix + chat[i].text, wrap_w, ctl, scale);
            size = font[ctl].MeasureString(chat_text) * scale;
            int icon_size = 16;
            if (i == chat_yscroll)
            {
                chat_y = renderChat.Height - 6;
            }
            size.Y -= 6f;
            if (size.Y < icon_size)
            {
                chat_y -= icon_size;
            }
            else
            {
                chat_y -= (int)size.Y;
            }
            if (chat_y <= 1)
            {
                chat_num = 1;
            }
            Color col = chat[i].col;
            Color handle_col = col * 1.2f;
            int icon_x = 0;
            for (int j = 0; j < 2; j++)
            {
                int tile_id = 0;
                tile_id = ((j == 0) ? chat[i].tile : chat[i].tile2);
                if (tile_id > 0 && tile_id < 5100 && tile[tile_id].rect.Width > 1)
                {
                    int width = tile[tile_id].rect.Width - 1;
                    int height = tile[tile_id].rect.Height - 1;
                    int y_off;
                    float ratio;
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
                    spriteBatch.Draw(texture[tile[tile_id].texture], new Rectangle(left + icon_x, chat_y + y_off + 3, width, height), tile[tile_id].rect, Color.White);
                    icon_x += width;
                }
            }
            spriteBatch.DrawString(font[ctl], chat_text, new Vector2(left + 1 + icon_x, chat_y + 1), Color.Black, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            spriteBatch.DrawString(font[ctl], chat_text, new Vector2(left + icon_x, chat_y), col, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            if (chat[i].handle != null && chat[i].handle.Length > 0)
            {
                spriteBatch.DrawString(font[ctl], prefix + chat[i].handle, new Vector2(left + icon_x, chat_y), handle_col, 0f, new Vector2(0f, 0f), scale, SpriteEffects.None, 1f);
            }
            chat[i].rect = new Rectangle(left, chat_y, (int)size.X, (int)size.Y);
            chat[i].visible = 1;
            chat_roof = i;
        }
        for (int k = 0; k < chats; k++)
        {
            chat[k].drawn = 1;
        }
        spriteBatch.End();
        GraphicsDevice.SetRenderTarget(null);
    }

    public void open_player(string ckey, int chat_id)
    {
        int btn_id = 0;
        int win_id = 0;
        int gm_level = 0;
        string handle = "";
        string title = "";
        string gamertag = "";
        string online_games = "";
        if (use_online != 1)
        {
            return;
        }
        add_http_req("GS|pcv|" + ckey);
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
            online_games = ((!(chat[chat_id].gameid == "db1")) ? ((!(chat[chat_id].gameid == "def")) ? ((!(chat[chat_id].gameid == "zen")) ? ((!(chat[chat_id].gameid == "db2")) ? ((!(chat[chat_id].gameid == "holwp")) ? ((!(chat[chat_id].gameid == "holw8")) ? chat[chat_id].gameid.ToUpper() : "Heroes of Larkwood (Win8)") : "Heroes of Larkwood (WP)") : "Dragon's Blade 2") : "Zenobia") : "Defender 3D") : "Dragon's Blade 1");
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
        if (ckey == game_key)
        {
            title = online_name + " (YOU)";
            handle = online_name;
        }
        Rectangle rect = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 720, 408);
        win_id = add_window(ref rect, centered: true, focused: true, -1, "");
        window[win_id].type = 13;
        window[win_id].title = ((chat_id < 0) ? "Loading..." : chat[chat_id].handle);
        window[win_id].show_title = true;
        window[win_id].prompt = "Playing: " + online_games + "\n\n" + info + "\n\nLoading more information, please wait...";
        window[win_id].val.sval = ckey;
        int col_x = 10;
        if (online_games.Length > 1)
        {
            col_x += 350;
        }
        _ = gamertag.Length;
        col_x = 10;
        if (handle.Length > 1 && handle != online_name)
        {
            gm_level = 16;
            rect = new Rectangle(10, window[win_id].wbase.Height - tile[gm_level].rect.Height - 10, 0, 0);
            btn_id = add_button(19, 100, ref rect, centered: false, gm_level, "Message", 1, win_id);
            button[btn_id].val.sval = ".t " + handle + " ";
        }
        gm_level = 11;
        rect = new Rectangle(window[win_id].wbase.Width - tile[gm_level].rect.Width - 10, window[win_id].wbase.Height - tile[gm_level].rect.Height - 10, 0, 0);
        btn_id = add_button(1, 0, ref rect, centered: false, gm_level, "Done", 1, win_id);
    }

    private void play_loop(float timeTotal, float timeDelta)
    {
        int num = 0;
        int num2 = 0;
        int num3 = 0;
        int num4 = 0;
        if (timeDelta > 0.5f)
        {
            timeDelta = 0.5f;
        }
        if (fight_transitioning >= 0f)
        {
            fight_transitioning += timeDelta;
        }
        if (next_sel > 0f)
        {
            next_sel -= timeDelta;
        }
        if (zoned_in_dur < 30f && mode.hold <= 0f)
        {
            zoned_in_dur += timeDelta;
        }
        int num5 = 0;
        int num6 = 0;
        int num7 = 0;
        int num8 = 0;
        int num9 = (int)(pc[0].loc.X / 32f);
        int num10 = (int)(pc[0].loc.Y / 32f);
        int num11 = (int)((pc[0].loc.X + 32f - 1f) / 32f);
        int num12 = (int)((pc[0].loc.Y + 32f - 1f) / 32f);
        bool flag = false;
        int num13 = 0;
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
                vector2 vector = get_location(cloud[i].x, cloud[i].y, 135f, cloud[i].speed * timeDelta);
                cloud[i].x = vector.x;
                cloud[i].y = vector.y;
                cloud[i].dur += timeDelta;
            }
            else
            {
                cloud[i].active = 1;
                vector2 vector2 = get_location(pc[0].loc.X, pc[0].loc.Y, random.Next() % 140 + 245, GAME_H / camera.zoom);
                cloud[i].x = vector2.x;
                cloud[i].y = vector2.y;
                cloud[i].rot = random.Next() % 360;
                cloud[i].speed = random.Next() % 50 + 10;
                cloud[i].alpha = (random.Next() % 25 + 15) / 100f;
                cloud[i].dur = 0f;
            }
        }
        if (show_chat == 1)
        {
            for (int j = 0; j < 50; j++)
            {
                if (online_pc[j].active != 1 || online_pc[j].z != party.zone || online_pc[j].moving != 1 || online_pc[j].vehicle == 1)
                {
                    continue;
                }
                float num14;
                if (online_pc[j].vehicle == 2)
                {
                    num14 = 320f;
                }
                else if (online_pc[j].vehicle == 1)
                {
                    num14 = 192f;
                }
                else
                {
                    num14 = party.speed_pps;
                }
                num14 *= timeDelta;
                float x = online_pc[j].x;
                float y = online_pc[j].y;
                if (online_pc[j].face == 1)
                {
                    online_pc[j].x -= num14;
                }
                if (online_pc[j].face == 2)
                {
                    online_pc[j].x += num14;
                }
                if (online_pc[j].face == 3)
                {
                    online_pc[j].y -= num14;
                }
                if (online_pc[j].face == 0)
                {
                    online_pc[j].y += num14;
                }
                int num15 = (int)(online_pc[j].x / 32f);
                int num16 = (int)(online_pc[j].y / 32f);
                if (online_pc[j].vehicle != 2 && num15 > 0 && num15 < 511 && num16 > 0 && num16 < 511)
                {
                    if (grid[num15, num16].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    num15 = (int)((online_pc[j].x + 32f - 1f) / 32f);
                    num16 = (int)((online_pc[j].y + 32f - 1f) / 32f);
                    if (grid[num15, num16].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    num15 = (int)(online_pc[j].x / 32f);
                    num16 = (int)(online_pc[j].y / 32f);
                    if (grid[num15, num16].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                    num15 = (int)((online_pc[j].x + 32f - 1f) / 32f);
                    num16 = (int)((online_pc[j].y + 32f - 1f) / 32f);
                    if (grid[num15, num16].solid == 1)
                    {
                        online_pc[j].x = x;
                        online_pc[j].y = y;
                    }
                }
            }
        }
        int num18 = 0;
        for (int k = 0; k < 250; k++)
        {
            num7 = npc_list[k];
            if (num7 <= 0 || npc[num7].status == 0)
            {
                continue;
            }
            float num17 = timeDelta * npc[num7].speed_pps;
            if (num17 > 28f)
            {
                num17 = 28f;
            }
            if (npc[num7].target.X != npc[num7].loc.X)
            {
                if (npc[num7].loc.X > npc[num7].target.X)
                {
                    npc[num7].face = 1;
                    npc[num7].loc.X -= num17;
                    if (npc[num7].loc.X <= npc[num7].target.X)
                    {
                        npc[num7].pushing = -1;
                        npc[num7].loc.X = npc[num7].target.X;
                        check_pushes();
                    }
                }
                if (npc[num7].loc.X < npc[num7].target.X)
                {
                    npc[num7].face = 2;
                    npc[num7].loc.X += num17;
                    if (npc[num7].loc.X >= npc[num7].target.X)
                    {
                        npc[num7].pushing = -1;
                        npc[num7].loc.X = npc[num7].target.X;
                        check_pushes();
                    }
                }
                npc[num7].dur_moving += timeDelta;
            }
            else if (npc[num7].target.Y != npc[num7].loc.Y)
            {
                if (npc[num7].loc.Y > npc[num7].target.Y)
                {
                    npc[num7].face = 3;
                    npc[num7].loc.Y -= num17;
                    if (npc[num7].loc.Y <= npc[num7].target.Y)
                    {
                        npc[num7].pushing = -1;
                        npc[num7].loc.Y = npc[num7].target.Y;
                        check_pushes();
                    }
                }
                if (npc[num7].loc.Y < npc[num7].target.Y)
                {
                    npc[num7].face = 0;
                    npc[num7].loc.Y += num17;
                    if (npc[num7].loc.Y >= npc[num7].target.Y)
                    {
                        npc[num7].pushing = -1;
                        npc[num7].loc.Y = npc[num7].target.Y;
                        check_pushes();
                    }
                }
                npc[num7].dur_moving += timeDelta;
            }
            else if ((npc[num7].push && npc[num7].pushing == -1) || (npc[num7].dur_left > 0f && (route_end_npc != num7 || !path_done)))
            {
                npc[num7].dur_left -= timeDelta;
                npc[num7].dur_moving = 0f;
                if (npc[num7].dur_left <= 0f || npc[num7].push)
                {
                    npc[num7].dur_left = 3 + random.Next() % 7;
                    if ((npc[num7].r > 0 || npc[num7].pushing != -1) && party.engaged_npc != num7)
                    {
                        for (int l = 0; l < 10; l++)
                        {
                            if (npc[num7].pushing != -1)
                            {
                                if (l > 0)
                                {
                                    break;
                                }
                                switch (npc[num7].pushing)
                                {
                                    case 1:
                                        num18 = 0;
                                        break;
                                    case 2:
                                        num18 = 1;
                                        break;
                                    case 3:
                                        num18 = 2;
                                        break;
                                    case 0:
                                        num18 = 3;
                                        break;
                                }
                            }
                            else
                            {
                                num18 = random.Next() % 4;
                            }
                            num3 = (num4 = 0);
                            if (num18 == 0)
                            {
                                num3 = -1;
                            }
                            else if (num18 == 1)
                            {
                                num3 = 1;
                            }
                            else if (num18 == 2)
                            {
                                num4 = -1;
                            }
                            else if (num18 == 3)
                            {
                                num4 = 1;
                            }
                            int num19 = npc[num7].grid_x + num3;
                            int num20 = npc[num7].grid_y + num4;
                            if (num19 < 2 || num19 >= zone[party.zone].w - 2 || num20 < 2 || num20 >= zone[party.zone].h - 2)
                            {
                                continue;
                            }
                            if (npc[num7].push || Math.Abs(num19 - npc[num7].x) <= (float)npc[num7].r && Math.Abs(num20 - npc[num7].y) <= (float)npc[num7].r)
                            {
                                if (!(grid[num19, num20].speed_mod >= 1f) || grid[num19, num20].solid != 0 || grid[num19, num20].npc != 0 || (num19 >= num9 && num19 <= num11 && num20 >= num10 && num20 <= num12))
                                {
                                    continue;
                                }
                                npc[num7].target.X = num19 * 32;
                                npc[num7].target.Y = num20 * 32;
                                num19 = (int)(npc[num7].target.X / 32f);
                                num20 = (int)(npc[num7].target.Y / 32f);
                                if (npc[num7].push)
                                {
                                    que_sound(28);
                                }
                                if (num19 == npc[num7].grid_x && num20 == npc[num7].grid_y)
                                {
                                    break;
                                }
                                grid[npc[num7].grid_x, npc[num7].grid_y].npc = 0;
                                npc[num7].grid_x = num19;
                                npc[num7].grid_y = num20;
                                grid[npc[num7].grid_x, npc[num7].grid_y].npc = num7;
                                break;
                            }
                        }
                    }
                }
            }
            if ((npc[num7].solid == 0 || npc[num7].reach > 0) && party.vehicle != 2 && npc[num7].status != 0 && (Math.Abs(num9 - npc[num7].grid_x) <= (float)npc[num7].reach || Math.Abs(num11 - npc[num7].grid_x) <= (float)npc[num7].reach) && (Math.Abs(num10 - npc[num7].grid_y) <= (float)npc[num7].reach || Math.Abs(num12 - npc[num7].grid_y) <= (float)npc[num7].reach))
            {
                num8++;
                if (party.last_npc != num7 && num8 == 1)
                {
                    party.last_npc = num7;
                    num13 = num7;
                    if (npc[num7].ignore == 0)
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
        if (num8 == 0)
        {
            party.last_npc = 0;
        }
        if (mode.hold > 0f || party.engaged_npc > 0)
        {
            return;
        }
        if ((num9 <= 1 || num11 >= zone[party.zone].w - 2 || num10 <= 1 || num12 >= zone[party.zone].h - 2) && zone[party.zone].exit.zone >= 0)
        {
            hold_zone = zone[party.zone].exit.zone;
            hold_x = zone[party.zone].exit.x;
            hold_y = zone[party.zone].exit.y;
            mode.hold = 1f;
            mode.hold_id = 4;
            mode.fade_out = true;
            flag = true;
        }
        if (!flag && num13 > 0)
        {
            start_npc(num13);
        }
        if (party.is_moving && admin != 1 && party.moved >= party.next_fight && zone[party.zone].safe == 0L && party.vehicle == 0)
        {
            if (party.next_fight < 1f)
            {
                party.next_fight = party.moved + (random.Next() % (tiles_per_fight * 2) + 1) * 32;
                if (party.next_fight < party.moved + 160f)
                {
                    party.next_fight = party.moved + 160f;
                }
                for (int n = 0; n < 4; n++)
                {
                    for (int num21 = 0; num21 < 10; num21++)
                    {
                        if (pc[n].buff[num21].dur > 0f && pc[n].buff[num21].effect == 2894)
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
                party.moved = (party.next_round = (party.next_fight = 0f));
                int num22 = gen_fight((int)(pc[0].loc.X / 32f), (int)(pc[0].loc.Y / 32f), party.zone);
                if (num22 > 0)
                {
                    int num23 = level_cap;
                    int num24 = 0;
                    int num25 = num22;
                    for (int num26 = 0; num26 < 4; num26++)
                    {
                        if (pc[num26].level < num23 && pc[num26].active == 1)
                        {
                            num23 = pc[num26].level;
                        }
                        for (int num27 = 0; num27 < 10; num27++)
                        {
                            if (pc[num26].buff[num27].dur > 0f && pc[num26].buff[num27].effect == 2893)
                            {
                                num24 = 1;
                            }
                        }
                    }
                    if (num24 == 1 && num23 >= num25 + 2)
                    {
                        flag = true;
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
        if (party.is_moving && party.moved >= party.next_round && zone[party.zone].safe == 0L)
        {
            if (party.next_round < 1f)
            {
                party.next_round = party.moved + 384f;
            }
            else
            {
                party.next_round = 0f;
                for (int num28 = 0; num28 < 4; num28++)
                {
                    pop_delay = (pop_y = 0f);
                    if (pc[num28].stat[8] <= 0f || pc[num28].active != 1)
                    {
                        continue;
                    }
                    for (int num29 = 0; num29 < 10; num29++)
                    {
                        if (!(pc[num28].buff[num29].dur > 0f))
                        {
                            continue;
                        }
                        cast(pc[num28].buff[num29].effect, -1, num28, pc[num28].buff[num29].mod, dur_only: true);
                        pc[num28].buff[num29].dur -= 1f;
                        if (pc[num28].buff[num29].dur < 1f)
                        {
                            pop_pc_text(num28, 8, "- fade -");
                            buff_faded(num28, num29);
                            add_faded(num28, num29);
                        }
                    }
                }
                pop_y = -1f;
                for (int num30 = 0; num30 < 4; num30++)
                {
                    for (int num31 = 0; num31 < 10; num31++)
                    {
                        if (pc[num30].faded[num31] > 0)
                        {
                            try_rebuff(num30, num31);
                        }
                    }
                }
            }
        }
        if (fish_button >= 0 && party.zone == 1)
        {
            button[fish_button].rect.X = -100;
            if (mode.hold <= 0f && party.vehicle == 0)
            {
                num9 = (int)((pc[0].loc.X + 16f) / 32f);
                num10 = (int)((pc[0].loc.Y + 16f) / 32f);
                switch (pc[0].face)
                {
                    case 0:
                        num10++;
                        break;
                    case 3:
                        num10--;
                        break;
                    case 2:
                        num9++;
                        break;
                    case 1:
                        num9--;
                        break;
                }
                if (num9 >= 0 && num9 < zone[party.zone].w && num10 >= 0 && num10 < zone[party.zone].h)
                {
                    int num32 = 0;
                    int num33 = grid[num9, num10].base_tile[1];
                    int tile_bg = zone[party.zone].tile_bg;
                    switch (num33)
                    {
                        case 16:
                        case 21:
                        case 42:
                            num32 = 1;
                            break;
                        default:
                            if (tile_bg == 374 && grid[num9, num10].base_tile[0] == 0L)
                            {
                                num32 = 1;
                            }
                            break;
                    }
                    if (num32 == 1)
                    {
                        button[fish_button].rect.X = (int)(GAME_W / 2f - 24f);
                    }
                }
            }
        }
        if (show_chat == 1 && mode.hold <= 0f)
        {
            num5 = 0;
            for (int num34 = 0; num34 < 50; num34++)
            {
                if (strike_package[num34].active != 1)
                {
                    continue;
                }
                strike_package[num34].active = 0;
                if (strike_package[num34].text.Length > 1)
                {
                    add_chat(Color.HotPink, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", strike_package[num34].text);
                }
                if (strike_package[num34].npc_id > 0 && strike_package[num34].npc_id < 2200)
                {
                    npc[strike_package[num34].npc_id].status = strike_package[num34].npc_status;
                    update_npc_grid(strike_package[num34].npc_id);
                    add_chat(Color.HotPink, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Something in the world has changed...");
                }
                if (strike_package[num34].item_num > 0)
                {
                    int num35;
                    if (strike_package[num34].item_id > 0)
                    {
                        num35 = strike_package[num34].item_id;
                    }
                    else
                    {
                        num35 = 6;
                        int num36 = strike_package[num34].treasure_elem;
                        if (num36 == -1)
                        {
                            num36 = any_elem();
                        }
                        gen_item(strike_package[num34].treasure_type, strike_package[num34].treasure_level, num36, strike_package[num34].treasure_eff);
                    }
                    add_item(ref item[num35], strike_package[num34].item_num);
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You receive: (" + strike_package[num34].item_num + ") " + item[num35].name);
                    add_http_req("GS|purchase|redeemed guild tokens for: " + pack_text(item[num35].name));
                    add_chat(Color.Orange, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "WARNING: Save your game soon! This transaction cannot be repeated.");
                }
                if (strike_package[num34].restore == 1)
                {
                    add_chat(Color.LimeGreen, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You feel refreshed!");
                    rest(0);
                    update_stats();
                }
                if (strike_package[num34].eff_level > 0)
                {
                    int num36 = strike_package[num34].eff_elem;
                    if (num36 == -1)
                    {
                        num36 = any_elem();
                    }
                    int num37 = spell(num36, strike_package[num34].eff_level, strike_package[num34].eff_type, 1);
                    if (num37 > 0 && num37 < 3000)
                    {
                        cast(num37, -1, 4, (float)Math.Pow(gval_base(effect[num37].level, gs_high), gval_spell_pow));
                        add_chat(Color.LightBlue, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Spell cast on your party: " + strpack[effect[num37].name_str].text);
                    }
                }
                if (strike_package[num34].port_x != 0 || strike_package[num34].port_y != 0)
                {
                    hold_zone = strike_package[num34].port_z;
                    hold_x = strike_package[num34].port_x;
                    hold_y = strike_package[num34].port_y;
                    hold_vehicle = strike_package[num34].port_vehicle;
                    mode.hold = 1f;
                    mode.hold_id = 4;
                    mode.fade_out = true;
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "A magical force transports you...");
                    break;
                }
                if (strike_package[num34].fight.Length > 0)
                {
                    num5 = 0;
                    fight.ambush = 0;
                    fight.boss = 2;
                    fight.name = strike_package[num34].text;
                    fight.can_run = false;
                    fight.bg = zone[party.zone].fight_bg;
                    fight.mobs = 5;
                    fight.test = 1;
                    string[] array = new string[1] { "," };
                    string[] array2 = strike_package[num34].fight.Split(array, StringSplitOptions.None);
                    num6 = 0;
                    string[] array3 = array2;
                    foreach (string text in array3)
                    {
                        if (num6 >= fight.list.Length)
                        {
                            break;
                        }
                        int num38 = (fight.list[num6] = Convert.ToInt32(text));
                        num6++;
                    }
                    fight.mobs = num6;
                    start_fight();
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "The enemy approaches!");
                    break;
                }
                if (strike_package[num34].custom_mob.Length > 0)
                {
                    num5 = 0;
                    fight.ambush = 0;
                    fight.boss = 0;
                    fight.name = strike_package[num34].text;
                    fight.can_run = false;
                    fight.bg = zone[party.zone].fight_bg;
                    fight.mobs = 1;
                    fight.test = 1;
                    string[] array4 = new string[1] { "," };
                    string[] array5 = strike_package[num34].custom_mob.Split(array4, StringSplitOptions.None);
                    num6 = 0;
                    num8 = 151;
                    fight.list[num6] = num8;
                    num6 = Convert.ToInt32(array5[6]);
                    float num39 = num6 / 100f;
                    num34 = 151;
                    create_mob(num8, array5[0], Convert.ToInt32(array5[1]), Convert.ToInt32(array5[2]), Convert.ToInt32(array5[3]), Convert.ToInt32(array5[4]), Convert.ToInt32(array5[5]), num39, Convert.ToInt32(array5[7]));
                    mob[num8].battle.boss = Convert.ToInt32(array5[8]);
                    num6 = Convert.ToInt32(array5[10]);
                    if (num6 > 0)
                    {
                        mob[num8].innate = spell(Convert.ToInt32(array5[11]), Convert.ToInt32(array5[12]), Convert.ToInt32(array5[13]), Convert.ToInt32(array5[14]));
                        mob[num8].innate_chance = Convert.ToInt32(array5[10]);
                    }
                    else
                    {
                        mob[num8].innate_chance = (mob[num8].innate = 0);
                    }
                    num6 = Convert.ToInt32(array5[16]);
                    mob[num8].cast_chance = num6;
                    if (num6 > 0)
                    {
                        num6 = Convert.ToInt32(array5[17]);
                        for (num5 = 0; num5 < 8; num5++)
                        {
                            int num40 = 18 + num5 * 4;
                            if (num5 < num6)
                            {
                                mob[num8].spell[num5] = spell(Convert.ToInt32(array5[num40]), Convert.ToInt32(array5[num40 + 1]), Convert.ToInt32(array5[num40 + 2]), Convert.ToInt32(array5[num40 + 3]));
                            }
                            else
                            {
                                mob[num8].spell[num5] = 0;
                            }
                        }
                    }
                    fight.mobs = 1;
                    start_fight();
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "A powerful enemy approaches!");
                    break;
                }
                if (strike_package[num34].save == 1)
                {
                    add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "You may save your game here...");
                    open_window(55);
                    break;
                }
            }
        }
        if (party.is_moving && show_chat > 0 && utimer_location < utimer_location_dur - utimer_soon)
        {
            utimer_location = utimer_location_dur - utimer_soon;
        }
        party.is_moving = false;
    }
}
