using System;
using System.Net.Sockets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#if ANDROID
using Android.Runtime;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using System.Net.NetworkInformation;
#elif IOS
using Foundation;
using UIKit;
using KochavaTracker;
#endif

namespace TalraRio
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    /// 
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public int create_fight_log_button(int lines, int i)
        {
            int h = 4 + (20 * lines);
            int w = (int)GAME_W / 2;
            int x = (int)GAME_W / 2 - (w / 2);

            Rectangle r = new Rectangle(x, (int)GAME_H-10-h, w, h);
            int b = add_button(BTN_FIGHT_LOG_RENDER, 0, ref r, false, 12, "", 1, i);
            button[b].tile_alpha[0] = 0.50f;
            button[b].tile_stretch[0] = true;
            button[b].border_style = 2;
            button[b].clickable = false;

            return b;
        }

        void draw_fight_party_boxes(ref Rectangle rect)
        {
            int b;
            float x;
            float y, z, a, xx;
            float w;
            string t;
            int tile_id;
            int space_y;

            w = 120f;
            space_y = (rect.Height - 16) / 4;

            for (b = 0; b < 4; b++)
            {
                if (pc[b].active == 1)
                {
                    x = rect.X + 8;
                    z = 54f;

                    y = rect.Y + (space_y * b) + 8;

                    int tc = 5;
                    float alpha = 1.0f;

                    if (fight_pc == b)
                    {
                        tc = 1;
                        alpha = 1.0f;
                    }

                    draw_text(pc[b].name, new Rectangle((int)x, (int)y, (int)w + 8, (int)z), 0, 0, alpha, 0, tc, 1.0f, false);
                    y += 20;

                    tc = 0;
                    if (pc[b].stat[8] == pc[b].stat_max[8])
                    {
                        tc = 6;
                    }
                    else if (pc[b].stat[8] <= (pc[b].stat_max[8] / 4))
                    {
                        tc = 2;
                    }

                    t = ((int)pc[b].stat[8]).ToString() + "/" + ((int)pc[b].stat_max[8]).ToString();
                    draw_text("HP " + t, new Rectangle((int)x, (int)y, (int)w + 8, (int)z), 0, 0, alpha, 0, tc, 1.0f, false);
                    draw_text("HP", new Rectangle((int)x, (int)y, (int)w + 8, (int)z), 0, 0, alpha, 0, 0, 1.0f, false);
                    y += 22;

                    draw_tile(12, x, y, w, z - 2f, 0.25f, 0, 0, 1);

                    a = 1f;
                    xx = w * (pc[b].stat[8] / pc[b].stat_max[8]);
                    tile_id = 12;
                    draw_tile(tile_id, x, y + 1f, w, 12, 0.5f, 0, 0f, 1.0f);
                    tile_id = 210;
                    draw_tile(tile_id, x, y + 1f, xx, 12, 0.75f, 0, 0f, 1.0f);

                    if (pc[b].stat_max[9] > 0)
                    {
                        xx = w * (pc[b].stat[9] / pc[b].stat_max[9]);
                        tile_id = 12;
                        draw_tile(tile_id, x, y + 12, w, 8, 0.5f, 0, 0f, 1.0f);
                        tile_id = 213;
                        draw_tile(tile_id, x, y + 12, xx, 8, 0.75f, 0, 0f, 1.0f);
                    }

                    //draw buffs
                    float tx, ty, tw, th;

                    tx = x;
                    ty = y + 20;
                    tw = 16;
                    th = 16;

                    for (int i = 0; i < 10; i++)
                    {
                        if (pc[b].buff[i].dur >= 1)
                        {
                            a = 1f;

                            tile_id = pc[b].buff[i].tile;
                            draw_tile(tile_id, tx, ty, tw, th, a, 0, 0, 1.0f);

                            float tth = th * 2;
                            float j;
                            for (j = 0; j < pc[b].buff[i].dur && tth >= 4 && a > 0; tth -= 3, a -= 0.2f, j++)
                            {
                                draw_tile(pc[b].buff[i].bad ? 843 : 842, tx, ty + th + (j * 3) + 1, 16, 4, a, 0, 0, 1.0f);
                            }

                            tx += (tile[tile_id].rect.Width - 1);
                        }
                    }
                }
            }
        }

        void draw_fight()
        {
            int b, c, q, i, m, a, ab, yy;
            float x, y, t, tt, w, h, p, r, s;
            float xx, hh;
            float zoom, depth, al, sa;
            Rectangle rs, rrs;
            string bigtxt = "";
            float mod_x = 1f;
            float mod_y = 1f;

            p = 0.5f;
            spriteBatch.Draw(renderFightBG, new Rectangle(0, 0, baseRenderTarget2D.Width, baseRenderTarget2D.Height), new Microsoft.Xna.Framework.Color((p), (p), (p)));

            if (mode.dur < 2f)
            {
                q = 13;
                p = 1f - (mode.dur / 2f);
                t = 0;
                tt = 0;
                w = baseRenderTarget2D.Width;
                h = baseRenderTarget2D.Height;
                draw_tile(q, t, tt, w, h, p, 0, 0, 1.0f);
            }

            spriteBatch.End();

            spriteBatch.Begin(samplerState: SamplerState.PointClamp, sortMode: SpriteSortMode.FrontToBack);

            for (a = 26; a >= 0; a--)
            {
                if (a < 4 || a >= 7)
                {
                    zoom = fight.zoom;
                    if (pc[a].active == 1)
                    {
                        m = pc[a].tile;
                        x = pc[a].battle.current.X;
                        y = pc[a].battle.current.Y;

                        w = tile[m].rect.Width * zoom;
                        h = tile[m].rect.Height * zoom;

                        depth = y / GAME_H;

                        if (a >= 7 && pc[a].stat[8] < 1)
                        {
                            if (pc[a].battle.dur < 2f)
                            {
                                p = pc[a].battle.dur / 2f;
                                sa = 1.0f - p;
                                hh = h * (1 - p);
                                draw_tile(m, x * mod_x, (y + (h - hh)) * mod_y, w * mod_x, hh * mod_y, sa, 0, 1.0f, depth);
                            }
                        }
                        else
                        {
                            if (a < 4 || pc[a].stat[8] > 0)
                            {
                            int nzz = sleeping(a);

                            //Drawing bars and names
                            if (a >= 7 && fight_mode != 7)
                            {
                                q = -1;
                                    if (pc[a].stat[8] < pc[a].stat_max[8] && fight_mode != -1)
                                    {
                                        xx = w * (pc[a].stat[8] / pc[a].stat_max[8]);
                                        p = 8;
                                        s = y - (4 + p);
                                        draw_tile(12, x, s, w, p, 0.4f, 0, 0, depth + 0.001f);
                                        draw_tile(210, (int)((x + (w / 2)) - (xx / 2)), s, xx, p, 1.0f, 0, 0, depth + 0.0011f);
                                    }
                                    else
                                    {
                                        if (pc[a].battle.boss > 0)
                                        {
                                            q = 2;
                                        }
                                        else
                                        {
                                            q = 0;
                                        }

                                        bigtxt = pc[a].name;
                                    }
                                    //Draw Enemy Name
                                    if (q >= 0)
                                {
                                    rrs.X = (int)(((x + w / 2f) - (GAME_W / 2f)) * mod_x);
                                    rrs.Y = (int)((y - 100) * mod_y);
                                    rrs.Width = (int)GAME_W;
                                    rrs.Height = (int)(96 * mod_y);

                                    draw_text(bigtxt, rrs, 1, 2, 0.75f, 0, q, 1.0f, true);
                                }
                            }

                            if (a < 4 && pc[a].face == 2 && pc[a].stat[8] > 0)
                            {
                                q = -1;
                                    if (pc[a].equip[0].num > 0)
                                    {
                                        q = 0;
                                    }

                                if (q >= 0)
                                {
                                    if (pc[a].equip[q].num > 0)
                                    {
                                        p = 0f;
                                        if (pc[a].battle.swinging > 0)
                                        {
                                            p = 45 - ((pc[a].battle.swinging / 0.3f) * 45);
                                        }

                                        m = pc[a].equip[q].tile;
                                        if (pc[a].battle.swinging > 0)
                                        {
                                            p = -45 + ((pc[a].battle.swinging / 0.3f) * 135);
                                        }
                                        r = (x + (20 * zoom)) * mod_x;
                                        s = (y + (22 * zoom)) * mod_y;

                                        rrs.X = (int)r;
                                        rrs.Y = (int)s;
                                        rrs.Width = (int)(w * mod_x);
                                        rrs.Height = (int)(h * mod_y);

                                        spriteBatch.Draw(texture[tile[m].texture],
                                            rrs,
                                            tile[m].rect,
                                            Color.White, MathHelper.ToRadians(p), new Vector2(tile[m].cx, tile[m].cy),
                                            SpriteEffects.None,
                                            depth - 0.001f);

                                    }
                                }
                            }

                            al = 0f;
                            sa = 1.0f;
                            m = pc[a].tile;
                            if (a < 4)
                            {
                                    m += (pc[a].face * 3);
                                    if (pc[a].battle.busy) { m++; }
                                    if (pc[a].stat[8] < 1) { m = 272; }
                            }
                            else if (pc[a].stat[8] < 1)
                            {
                                sa = 0.25f;
                            }

                            if (pc[a].stat[8] > 0)
                            {
                                draw_tile(223, (x + (w * 0.15f)) * mod_x, (y + ((h) - (h / 3f)) + pc[a].battle.rise * zoom + 5) * mod_y, w * 0.7f * mod_x, (h / 3f) * mod_y, 0.75f, 0, 0, depth - 0.00111f);
                            }

                            if (fight_pc == a)
                            {
                                c = 895;
                                p = 0.5f + (float)(Math.Sin((mode.dur * 6)) * 0.25);
                                Color carrow = Color.White;

                                draw_tile(c,
                                         (x + (w * 0.5f) - (zoom)) * mod_x,
                                         (y + ((h) - (h / 8)) + pc[a].battle.rise * zoom) + 5, tile[c].rect.Width * zoom, tile[c].rect.Height * zoom, p, 1, 0, carrow, depth - 0.001105f);


                                c = 896;
                                Color carrow2 = Color.Yellow;

                                draw_tile(c,
                                         (x + (w * 0.5f) - (zoom)) * mod_x,
                                         (y + ((h) - (h / 8)) + pc[a].battle.rise * zoom) + 5, tile[c].rect.Width * zoom, tile[c].rect.Height * zoom, p, 1, 0, carrow2, depth - 0.001105f);
                            }

                            if (pc[a].battle.flashing > 0 && pc[a].stat[8] > 0)
                            {
                                p = pc[a].battle.flashing / 0.3f;

                                if (pc[a].stat[8] > 0)
                                {
                                    draw_tile(249, x * mod_x, (y + ((h) - (h / 3) / 2f) + pc[a].battle.rise * zoom) + 5, w * mod_x, (h / 3) * mod_y, p, 0, 0, depth);
                                }

                                p = p * 2;

                                if (p > 1)
                                {
                                    p -= 1;
                                }

                                yy = (int)(64 * p);
                                draw_tile(m, ((x ) - (yy / 2)) * mod_x, ((y ) - (yy / 2))* mod_y, (w + yy) * mod_x, (h +yy)* mod_y, sa, 0, al, depth - 0.0011f);
                            }
                            else if (pc[a].battle.shaking > 0 && pc[a].stat[8] > 0)
                            {
                                yy = 32;

                                draw_tile(PARTICLE_RED, ((x) - (yy / 2)) * mod_x, ((y) - (yy / 2))* mod_y, (w + yy) * mod_x, (h + yy)* mod_y, sa * 0.66f, 0, al, depth - 0.0011f);

                                p = pc[a].battle.shaking / SHAKE_DUR;
                                yy = (int)(-24 * p);
                                if (a < 4)
                                {
                                    al = -30 * p;
                                }
                                else
                                {
                                    al = 30 * p;
                                }
                                draw_tile(m, ((x + pc[a].battle.shaking_x) - (yy / 2))* mod_x, ((y + pc[a].battle.shaking_y) - (yy / 2))* mod_y, (w + yy) * mod_x, (h + yy) * mod_y, sa, 0, al, depth - 0.0011f);
                            }
                            else
                            {
                                draw_tile(m, x * mod_x, y*mod_y, w * mod_x, h * mod_y, sa, 0, al, depth);

                                if (a >= 4 && pc[a].battle.action_ready > 0 && pc[a].stat[8] > 0)
                                {
                                    draw_tile(185, (x + tile[pc[a].tile].rect.Width / 2) * mod_x, (y + tile[pc[a].tile].rect.Height * zoom) * mod_y, 16 * mod_x, 16 * mod_y, 0.75f, 1, 0, depth - 0.0011f);
                                }
                            }

                            if (a < 4 && pc[a].face == 2 && pc[a].stat[8] > 0)
                            {
                                q = -1;
                                if (pc[a].equip[1].num > 0)
                                {
                                    q = 1;
                                }

                                if (q >= 0)
                                {
                                    if (pc[a].equip[q].num > 0)
                                    {
                                        p = 0f;
                                        if (pc[a].battle.swinging > 0)
                                        {
                                            p = 45 - ((pc[a].battle.swinging / 0.3f) * 45);
                                        }

                                        m = pc[a].equip[q].tile;
                                        if (item_type[pc[a].equip[q].item_type].type == 2)
                                        {
                                            draw_tile(m, (x + (15 * zoom) - ((tile[m].cx * zoom))) * mod_x, (y + (26 * zoom) - ((tile[m].cy * zoom))) * mod_y, w * mod_x, h * mod_y, 0.5f, 0, p, depth + 0.001f);
                                        }
                                        else
                                        {
                                            r = (x + (14 * zoom)) * mod_x;
                                            s = (y + (26 * zoom)) * mod_y;

                                            rrs.X = (int)r;
                                            rrs.Y = (int)s;
                                            rrs.Width = (int)(w * mod_x);
                                            rrs.Height = (int)(h * mod_y);

                                            spriteBatch.Draw(texture[tile[m].texture],
                                                rrs,
                                                tile[m].rect,
                                                Color.White, MathHelper.ToRadians(p), new Vector2(tile[m].cx, tile[m].cy),
                                                SpriteEffects.None,
                                                depth + 0.001f);
                                        }
                                    }
                                }
                            }

                            if (a < 4
                                && pc[a].battle.action_ready > 0 && pc[a].stat[8] > 0
                                && pc[a].battle.action == 6)
                            {
                                    draw_tile(243, fight_colum_2.X + fight_colum_2.Width - w * mod_x - 8, y * mod_y, w * mod_x, h * mod_y, 1.0f, 0, 0f, depth + 0.0011f);
                            }

                            if (a < 4)
                            {
                                    q = nzz;
                                if (q > 0)
                                {
                                    p = (total_ms / 10) % 360;

                                    if (q == 1)
                                    {
                                        draw_tile(EFF_TILES + 49, (x + (20 * zoom) - ((tile[m].cx * zoom)) - 36) * mod_x, (y + (22 * zoom) - ((tile[m].cy * zoom))) * mod_y, FISH_TS * mod_x, FISH_TS * mod_y, 1.0f, 0, -p, depth + 0.0011f);
                                    }
                                    else if (q == 2)
                                    {
                                        draw_tile(EFF_TILES + 53, (x + (20 * zoom) - ((tile[m].cx * zoom)) - 36) * mod_x, (y + (22 * zoom) - ((tile[m].cy * zoom))) * mod_y, FISH_TS * mod_x, FISH_TS * mod_y, 1.0f, 0, p, depth + 0.0011f);
                                    }
                                    else if (q == 3)
                                    {
                                        draw_tile(EFF_TILES + 55, (x + (20 * zoom) - ((tile[m].cx * zoom)) - 36) * mod_x, (y + (22 * zoom) - ((tile[m].cy * zoom))) * mod_y, FISH_TS * mod_x, FISH_TS * mod_y, 1.0f, 0, p, depth + 0.0011f);
                                    }

                                }
                            }

                            if (a >= 7)  
                            {
                                i = 0;
                                r = s = 0;
                                p = 16;
                                xx = 0;
                                for (c = 0; c < 10; c++)
                                {
                                    if (pc[a].buff[c].dur > 0)
                                    {
                                        xx += p + 1;
                                    }
                                }
                                r = (int)(((x + (w / 2))) * mod_x - (xx / 2));
                                s = (int)(((y + h - (p / 2))) * mod_y);

                                for (c = 0; c < 10; c++)
                                {
                                    if (pc[a].buff[c].dur > 0)
                                    {
                                        m = effect[pc[a].buff[c].effect].tile;

                                        draw_tile(907, r + (p / 2) - 9, s + (p / 2) - 9, 18, 18, 0.65f, 0, 0, 0.98f);

                                        draw_tile(m, r, s, p, p, 1.0f, 0, 0, 0.99f);
                                        i++;
                                        r += p + 1;
                                    }
                                }
                            }

                            ab = 0;
                            c = 0;
                            for (c = 0; c < 4; c++)
                            {
                                if (pc[c].battle.action_target == a || (pc[c].battle.action_target == 27 && a >= 7) || (pc[c].battle.action_target == 4 && a < 4))
                                {
                                    if (pc[c].battle.action != 6
                                        && pc[c].battle.action != 7
                                        && pc[c].stat[8] > 0
                                        && pc[c].battle.action_ready > 0)
                                        {
                                        ab++;
                                    }
                                }
                            }
                            c = 0;
                            xx = (int)(w / 2 - 8f + (-ab * 8));
                            for (c = 0; c < 4; c++)
                            {
                                if (pc[c].battle.action_target == a || (pc[c].battle.action_target == 27 && a >= 7) || (pc[c].battle.action_target == 4 && a < 4))
                                {
                                    if (pc[c].battle.action != 6
                                        && pc[c].battle.action != 7
                                        && pc[c].stat[8] > 0
                                        && pc[c].battle.action_ready > 0)
                                        {
                                            float yo;

                                        if (pc[a].stat[8] < pc[a].stat_max[8])
                                        {
                                            yo = -10;
                                        }
                                        else
                                        {
                                            yo = 0;
                                        }
                                        draw_tile(246, (x + xx) * mod_x, ((y - FISH_TS) + yo) * mod_y, FISH_TS * mod_x, FISH_TS * mod_y, 0.5f, 0, 0, depth + 0.0005f);
                                        draw_tile(pc[c].tile, (x + xx + 8) * mod_x, ((y - 30) + yo) * mod_y, 16 * mod_x, 16 * mod_y, 1.0f, 0, 0, depth);
                                        xx += 16;
                                    }
                                }
                            }
                            }
                        }

                    }
                }
            }


            spriteBatch.End();

            spriteBatch.Begin(samplerState: SamplerState.PointClamp);

            //Chat Draw
            if (show_chat == 1 && chat_expand == 0 && chat != null)
            {
                if (mode.id == 4 || mode.id == 5)
                {
                    draw_tile(12, chat_box.X, chat_box.Y, chat_box.Width, chat_box.Height, 0.75f, 0, 0, 1.0f);

                    spriteBatch.Draw(
                        renderChat,
                        chat_box,
                        new Rectangle(0, renderChat.Height - chat_box.Height + offset_chat_y, chat_box.Width, chat_box.Height),
                        Color.White,
                        0,
                        new Vector2(0, 0),
                        SpriteEffects.None,
                        1.0f);
                    }
                }

            //RVR
            if (show_chat == 1 && rvr_online > 0)
            {
                x = chat_x;
                y = chat_y + chat_h;

                draw_tile(3786, x, y, 200, 48, 0.75f, 0, 0f, 1.0f);

                rs = new Rectangle((int)x, (int)y + 16, 32, 32);
                draw_text(rvr_online.ToString() ?? "", rs, 1, 1, 1.0f, 0, 0, 1.0f, true);

                rs = new Rectangle((int)x + 32, (int)y + 2, 160, 24);
                draw_text(rvr_area, rs, 1, 1, 1.0f, 0, 1, 1.0f, true);
                
                if(rvr_pct>0)
                {
                    w = 158f * rvr_pct;
                    draw_tile(220, x + 34, y + 25, w, 17, 0.75f, 0, 0f, 1.0f);
                    rs = new Rectangle((int)x + 34, (int)y + 25, 158, 17);
                    draw_text(rvr_guild, rs, 1, 1, 1.0f, 0, 6, 1.0f, true);
                }
                else if (rvr_pct != -1)
                {
                    rs = new Rectangle((int)x + 34, (int)y + 25, 158, 17);
                    draw_text("(unclaimed)", rs, 1, 1, 1.0f, 0, 6, 1.0f, true);
                }

                y += 4;

                //Area control status bars
                for (b = 0; b < 25; b++)
                {
                    if (rvr[b].active == 1)
                    {
                        w = 22;
                        h = 22;
                        if (rvr[b].pct > 0)
                        {
                            if (rvr[b].guild_id == my_guild_id)
                            {
                                q = 136;
                            }
                            else
                            {
                                q = 135;
                            }
                            sa = 0.66f;
                        }
                        else
                        {
                            q = 137;
                            sa = 0.33f;
                        }
                        draw_tile(q, x + 8 + (w *b) / 2, y, w, h, sa, 1, 0f, 1.0f);
                    }
                }
            }


            //Display text

            for (b = 0; b < disp_limit; b++)
            {
                if (disp[b].active && disp[b].loc.hold <= 0 && disp[b].world && disp[b].waiting_for_thread_to_start==0)
                {
                    m = disp[b].tile;
                    draw_tile(m, disp[b].loc.cur.x * mod_x, disp[b].loc.cur.y * mod_y, disp[b].loc.rect.Width * disp[b].loc.scale * mod_x, disp[b].loc.rect.Height * disp[b].loc.scale * mod_y,
                        disp[b].loc.alpha * disp[b].loc.alpha_mod, 1, disp[b].loc.show_rot, 1.0f);

                    if (disp[b].text != null && disp[b].text.Length > 0)
                    {
                        rs = new Rectangle((int)((disp[b].loc.cur.x - (disp[b].loc.rect.Width) / 2) * mod_x), (int)((disp[b].loc.cur.y - disp[b].loc.rect.Height / 2) * mod_y), (int)(disp[b].loc.rect.Width * mod_x), (int)(disp[b].loc.rect.Height * mod_y));
                        draw_text(disp[b].text, rs, 1, 1, disp[b].loc.alpha * disp[b].loc.alpha_mod, 1, disp[b].text_color, 1.0f, true);
                    }
                }
            }

        }

        void draw_fight_log(ref Rectangle rect)
        {
            ftext_count = 0;
            float fx = rect.X + 2;
            float fw = rect.Width - 4;
            float fh = rect.Height - 4;
            float fy = rect.Y + 2;
            float fy2 = 0;
            int i;
            string stext;

            float line = (int)font[0].MeasureString("Q").Y-1;



            fy2 = fy + fh;

            for (int k = 0; k < MAX_FIGHT_TEXT; k++)
            {
                i = k + fight_text_start;
                if (fight_text[i].active && fight_text[i].text != null && fight_text[i].text.Length > 1)
                {

                    rect = new Rectangle((int)fx, (int)(fy2-50-line), (int)fw, (int)(50+line));

                    if (fy2-line < fy)
                    {
                        break;
                    }

                    stext = fight_text[i].text;

                    if (fight_text[i].swings > 0)
                    {
                        stext = stext + "(" + fight_text[i].swings + ") ";
                    }
                    if (fight_text[i].damage > 0)
                    {
                        stext = stext + "Damage: " + fight_text[i].damage + " ";
                    }
                    if (fight_text[i].healed > 0)
                    {
                        stext = stext + "Healed: " + fight_text[i].healed + " ";
                    }
                    if (fight_text[i].crit > 0)
                    {
                        stext = stext + "(Crit x" + fight_text[i].crit + ") ";
                    }
                    if (fight_text[i].dodge > 0)
                    {
                        stext = stext + "(Dodge x" + fight_text[i].dodge + ") ";
                    }
                    if (fight_text[i].block > 0)
                    {
                        stext = stext + "(Block x" + fight_text[i].block + ") ";
                    }
                    if (fight_text[i].miss > 0)
                    {
                        stext = stext + "(Miss x" + fight_text[i].miss + ") ";
                    }
                    if (fight_text[i].fail > 0)
                    {
                        stext = stext + "(Fail x" + fight_text[i].fail + ") ";
                    }

                    draw_text(stext, rect, 0, 2, 1.0f, 0, fight_text[i].color, 1.0f, false);

                    fy2 -= line;
                    ftext_count++;
                }
            }
        }



        void draw_fish()
        {
            int x, y, a, ws;
            float tx, ty, tw, th, tz, l, alpha, w;
            float mod_x = 1f;
            float mod_y = 1f;
            String st = "";
            Rectangle rs;

            tx = 1f;
            ty = 1f;
            //If in Admin Mode, show all the juicy secrets
            if (admin > 0)
            {
                rs = new Rectangle((int)(400 * tx), 00, (int)(300 * tx), (int)(150 * ty));

                if (fishing.fish >= 0)
                {
                    draw_text("Reeling: " + fishing.reeling + "\nPulling: " + fish[fishing.fish].pulling
                    + "\nSizeMod: " + fish[fishing.fish].mod_size + "\nPressure: " + (fishing.reeling + fish[fishing.fish].pulling) + "/" + fishing.weight_max 
                    + "\nBreaking: " + fishing.breaking, rs, 0, 0, 1f, 1, 4, 1.0f, true);
                }
            }

            //draw shoreline.
            float lake_h = (FISH_SHORE + 1) * FISH_TS * ty;

            draw_tile(1325, 0, 0, BASE_W * tx, lake_h, 0.5f, 0, 0f, 1.0f);

            draw_tile(1326, 0, lake_h, BASE_W * tx, BASE_H* ty - lake_h, 1.0f, 0, 0f, 1.0f);


            l = FISH_TS;



            //draw lake
            for (ws = 0; ws < 4; ws++)
            {
                w = 0;

                for (y = 0; y < 15; y++)
                {
                    if (y > FISH_SHORE + 1)
                    {
                        w += 0.12f;
                    }

                    for (x = 0; x < 26; x++)
                    {
                        tx = x * l * mod_x;
                        ty= y * l * mod_y;

                        //draw lake layer 1
                        if (water.grid[x, y] == 2 && ws == 0)
                        {
                            a = 374;

                            alpha = 0.8f + random.Next() % 7 / 100f;
                            alpha -= w;
                            if (alpha < 0)
                            {
                                alpha = 0f;
                            }
                            if (alpha > 1)
                            {
                                alpha = 1f;
                            }
                            draw_tile(a, tx, ty, l * mod_x, l * mod_y, alpha, 0, 0f, 1.0f);
                        }

                        //waaaave!
                        else if (water.grid[x, y] == 1 && ws == 1)
                        {
                            a = 1336;
                            draw_tile(a, tx, ty, l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);
                        }
                        else
                        {
                            a = 0;
                        }

                        if (ws == 2 && x >= 0 && y < 14 && y > 0 && x < 26)
                        {
                            if (water.grid[x, y] == 1)
                            {
                                if (x > 0)
                                {
                                    if (water.grid[x - 1, y] != 1)
                                    {
                                        draw_tile(1335, tx - (FISH_TS * mod_x), ty, l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);
                                    }
                                }

                                if (x < 25)
                                {
                                    if (water.grid[x + 1, y] != 1)
                                    {
                                        draw_tile(1337, tx + (FISH_TS * mod_x), ty, l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);
                                    }
                                }
                            }
                        }

                        if (ws == 3 && x >= 0 && y < 14 && y > 0 && x < 25)
                        {
                            if (water.grid[x, y] != 1)
                            {
                                if (water.grid[x, y + 1] == 1)
                                {
                                    draw_tile(1333, tx, ty + (20 * mod_y), l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);

                                    if (x > 0)
                                    {
                                        if (water.grid[x - 1, y + 1] != 1)
                                        {
                                            draw_tile(1332, tx - (FISH_TS * mod_x), ty + (20 * mod_y), l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);
                                        }
                                    }
                                    if (x > 0)
                                    {
                                        if (water.grid[x + 1, y + 1] != 1)
                                        {
                                            draw_tile(1334, tx + (FISH_TS * mod_x), ty + (20 * mod_y), l * mod_x, l * mod_y, 1.0f, 0, 0f, 1.0f);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //draw items

                if (ws == 0)
                {

                    if (fishing.action == 2 || fishing.action == 3 || fishing.action == 8)
                    {
                        //draw line
                        float d = (int)get_distance(FISH_X, FISH_Y, fishing.bobber.x, fishing.bobber.y) / 5f;
                        tx = FISH_X;
                        ty = FISH_Y;
                        float vx = (fishing.bobber.x - FISH_X) / d;
                        float vy = (fishing.bobber.y - FISH_Y) / d;
                        float tb = 0.5f;
                        for (y = 0; y < d; y++)
                        {
                            if (tb <= 0)
                            {
                                break;
                            }
                            if (y > 5)
                            {
                                draw_tile(12, tx * mod_x, ty * mod_y, 2 * mod_x, 2 * mod_y, tb, 1, 0f, 1.0f);
                            }
                            tx += vx;
                            ty += vy;
                            tb -= 0.005f;
                        }

                        tx = fishing.bobber.x * mod_x;
                        ty = fishing.bobber.y * mod_y;
                        a = 1329;
                        tw = get_angle(fishing.bobber.x, fishing.bobber.y, FISH_X, FISH_Y);

                        draw_tile(a, tx, ty, FISH_TS * mod_x, FISH_TS * mod_y, 1.0f, 1, tw, 1.0f);
                    }
                    for (x = 0; x < 20; x++)
                    {
                        if (fish[x].active == 1)
                        {
                            a = fish[x].tile + (fish[x].dir * 2);
                            if (fish[x].moving > 0)
                            {
                                if (((int)(total_ms / 250f) % 2) == 0)
                                {
                                    a += 1;
                                }
                            }
                            tx = fish[x].cur.x * mod_x;
                            ty = fish[x].cur.y * mod_y;
                            tw = (tile[a].rect.Width * fish[x].mod_size) * mod_x;
                            th = (tile[a].rect.Height * fish[x].mod_size) * mod_y;
                            tz = 0;

                            draw_tile(a, tx, ty, tw, th, 1.0f, 1, tz, 1.0f);
                        }
                    }
                }

            }
            tx = (FISH_X - 64) * mod_x;
            ty = (FISH_Y) * mod_y;

            tx += 56 * mod_x;
            ty += (30) * mod_y;

            tz = 0;

            draw_tile(1328, tx, ty, 64 * mod_x, 64 * mod_y, 1.0f, 1, tz, 1.0f);

            tx = (FISH_X - 64) * mod_x;
            ty = (FISH_Y) * mod_y;

            a = cls[pc[party.leader].cls].tile + 6;
            a += 1;

            draw_tile(a, tx, ty, 64 * mod_x, 64 * mod_y, 1.0f, 0, 0.0f, 1.0f);

            //draw reel
            tx = 736;
            ty = 416;
            draw_tile(1338, tx, ty, 128, 128, 0.66f, 1, fishing.reel_rot, 1.0f);





            if (fishing.action != 0)
            {
                if (fishing.action == 1)
                {
                    tz = 0f;

                    th = 24;

                    tw = (fishing.powering/2f) * 306;

                    tx = BASE_W - tw - 136;
                    ty = BASE_H - th - FISH_TS;

                    draw_tile(12, 358 * mod_x, ty * mod_y, 306 * mod_x, th * mod_y, 0.5f, 0, 0, 1.0f);
                    draw_tile(220, tx * mod_x, ty * mod_y, tw * mod_x, th * mod_y, 1.0f, 0, 0, 1.0f);
                }
                else if (fishing.action == 3)
                {
                    if (fishing.fish >= 0)
                    {
                        th = 24;
                        tw = (fishing.breaking/3.5f) * 306;
                        tx = BASE_W - tw - 136;
                        ty = BASE_H - th - FISH_TS;

                        ty -= ad_h;

                        draw_tile(12, 358 * mod_x, ty * mod_y, 306 * mod_x, th * mod_y, 0.5f, 0, 0, 1.0f);
                        draw_tile(210, tx * mod_x, ty * mod_y, tw * mod_x, th * mod_y, 1.0f, 0, 0, 1.0f);

                        rs = new Rectangle((int)(358 * mod_x), (int)(ty * mod_y), (int)(306 * mod_x), (int)(th * mod_y));

                        if((fishing.breaking / 3.5f)>0.7f)
                        {
                            st = "LINE BREAKING!";
                        }
                        else
                        {
                            st = "Line Tension";
                        }

                        if (fishing.fish >= 0)
                        {
                            draw_text(st, rs, 2, 1, 1.0f, 1, 1, 1.0f, true);
                        }
                    }
                }
            }
        }
    }
}
