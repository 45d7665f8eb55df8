/*
 * Draws the overworld play view each frame. It first works out how the lead character stands in
 * the terrain under their feet and picks the party sprite from the vehicle state. It then makes
 * three passes over the grid cells around the camera, one per tile layer, and draws route markers,
 * NPCs, the player, other online players and world-space display effects in the pass where each
 * belongs. After the passes it adds clouds, a darkness overlay, the realm-war status panel, the
 * zoom-and-spin fight transition and finally the party panel. Every world position is turned into
 * a screen position the same way: the centred origin minus the camera-to-object distance times
 * zoom. Tile slot 99 is shared scratch space, and this method rewrites it for each clipped sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Renders one frame of the world map. It reads camera, zone, grid, party and NPC state,
        /// and it writes only party.tile and the scratch sprite in tile slot 99.
        /// </summary>
        private void draw_play()
        {
            int i, j, k, l, g, bi, bj, size_int, rect, ae, verti, edge, ground;
            // These start at zero, so the player sprite is drawn at its plain position with no
            // clipping unless the terrain under the feet or a vehicle sets them below.
            int rise = 0, sink = 0, depth = 0, offset = 0;
            float ii, jj, de, bx, hx, hy, ll, tt, cc, wid, hit, alpha, distance, angle, z, local_size, show_rot;
            Color color;
            Rectangle ret;
            string t = "";
            alpha = 1;
            bool render_fight = false;

            // locate where pc is for simple hills, tree tops and rivers
            i = (int)(pc[0].loc.X / FISH_TS);
            // Samples the row just above the sprite's bottom edge (Y plus one tile, minus 2) at
            // the left corner column. The bounds test skips the outer ring of the zone, and only
            // the overlay layer base_tile[1] is consulted.
            j = (int)((pc[0].loc.Y + FISH_TS - 2) / FISH_TS);
            if (j > 0 &&
                i > 0 &&
                i < zone[party.zone].w - 1 &&
                j < zone[party.zone].h - 1 &&
                grid[i, j].base_tile[1] > 0)
            {
                depth = base_tile[grid[i, j].base_tile[1]].depth;
            }
            // Bottom right corner:
            i = (int)((pc[0].loc.X + FISH_TS - 1) / FISH_TS);
            // Samples the right corner of the same row and keeps the deeper of the two values. For
            // example, a left depth of 4 and a right depth of 8 leave depth at 8, so a sprite
            // straddling two tiles is clipped by the deeper one.
            if (j > 0 &&
                i > 0 &&
                i < zone[party.zone].w - 1 &&
                j < zone[party.zone].h - 1 &&
                grid[i, j].base_tile[1] > 0 &&
                base_tile[grid[i, j].base_tile[1]].depth > depth)
            {
                depth = base_tile[grid[i, j].base_tile[1]].depth;
            }
            // Middle
            i = (int)((pc[0].loc.X + 16) / FISH_TS);
            // Rise and sink come only from the column under the sprite's middle (X plus 16), not
            // from the corners.
            if (i > 0 && i < zone[party.zone].w - 1 &&
                j > 0 && j < zone[party.zone].h - 1 &&
                grid[i, j].base_tile[1] > 0)
            {
                rise = base_tile[grid[i, j].base_tile[1]].rise;
                sink = base_tile[grid[i, j].base_tile[1]].sink;
            }
            // Vehicle 1 and vehicle 2 swap in fixed sprite bases. Vehicle 2 also sets offset 72,
            // which later lifts the sprite by 72 and moves the player draw from pass 1 to pass 2,
            // above the top tile layer.
            if (party.vehicle == 1)
            {
                party.tile = 3789;
            }
            else if (party.vehicle == 2)
            {
                party.tile = 4281;
                offset = 72;
            }
            else
            {
                // On foot, the sprite base is the party leader's class tile.
                party.tile = cls[pc[party.leader].cls].tile;
            }

            // de is the zoom factor used to scale source-pixel sprite sizes onto the screen.
            de = camera.zoom;
            // bx is the on-screen size of one tile. When it is fractional, size_int truncates it,
            // and the mismatch later triggers seam padding.
            bx = FISH_TS * camera.zoom;
            size_int = (int)bx;
            // ii and jj are half the number of tiles that fit across and down the screen, plus a
            // 2-tile margin. For example, a 1280-wide screen with a tile size of 32 at zoom 2
            // gives bx 64 and ii 12.
            ii = (GAME_W / bx / 2) + 2;
            jj = (GAME_H / bx / 2) + 2;
            // opx and opy place the tile whose top-left is at the camera location in the centre of
            // the screen. Every screen position below is measured from this origin.
            float opx = GAME_W / 2 - bx / 2;
            float opy = GAME_H / 2 - bx / 2;
            // Pass k draws grid layer tile[k]. Pass 0 also fills the background, pass 1
            // interleaves route markers, NPCs, the player and online players, and pass 2 adds
            // water edges, the flying-vehicle player and display effects.
            for (k = 0; k < 3; k++)
            {
                // When the player is on foot and not sinking, a copy of the player is drawn before
                // the layer-1 tiles. The player is drawn again later in this same pass after the
                // NPCs.
                if (k == 1 && sink == 0 && render_fight == false && !createFightBG && offset == 0)
                {
                    i = 0;
                    // Each facing owns three consecutive frames, and face*3+1 picks the middle
                    // one. For example, party.tile 100 with face 2 gives 100-1+7 = 106.
                    j = party.tile - 1 + (pc[i].face * 3 + 1);
                    if (party.moving_dur > 0)
                    {
                        // While moving, the frame toggles between the frames on either side of the
                        // middle, so the standing frame never shows mid-walk. For example,
                        // moving_dur 0.12 gives 12 % 50 = 12, which is below 25, so frame 105;
                        // 0.37 gives 37, so frame 107.
                        if ((int)(party.moving_dur * 100) % 50 < 50 / 2)
                        {
                            j -= 1;
                        }
                        else
                        {
                            j += 1;
                        }
                    }
                    ll = opx - (camera.loc.X - pc[0].loc.X) * camera.zoom;
                    // Rise lifts the sprite and sink lowers it on screen, measured in world units
                    // before zoom.
                    tt = opy - (camera.loc.Y - (pc[0].loc.Y - rise + sink)) * camera.zoom;
                    draw_tile(j, ll, tt, bx, bx, 1.0f, 0, 0, 1);
                }
                // Rows run from -jj to +jj tiles around the camera in whole-tile steps.
                float verticalImage = -jj;
                while (verticalImage <= jj)
                {
                    hy = camera.loc.Y + (verticalImage * FISH_TS);
                    bj = (int)(hy / FISH_TS);
                    // Snapping to bj*32 puts every cell on the grid boundary, whatever the
                    // camera's sub-tile position.
                    tt = opy - ((camera.loc.Y - (bj * 32)) * camera.zoom);
                    float horizontalImage = -ii;
                    while (horizontalImage <= ii)
                    {
                        // Columns are computed the same way as rows, giving bi and the snapped
                        // screen x.
                        hx = camera.loc.X + (horizontalImage * FISH_TS);
                        bi = (int)(hx / FISH_TS);
                        ll = opx - ((camera.loc.X - (bi * 32)) * camera.zoom);
                        // These values are reset for each cell. i stays 0 for cells outside the
                        // zone, and those cells get only the background fill.
                        i = 0;
                        alpha = 1;
                        show_rot = 0;
                        local_size = bx;
                        if (zone[party.zone].darkness)
                        {
                            // In dark zones, brightness falls linearly from 1 at the player to 0
                            // at darkness_dist tiles, measured to the cell centre. For example,
                            // with darkness_dist 5 and 32-unit tiles, a cell 80 units away gives 1
                            // - 80/160 = 0.5.
                            distance = 1 - (get_distance(pc[0].loc.X, pc[0].loc.Y, hx + 16, hy + 16) / (FISH_TS * darkness_dist));
                            if (distance < 0)
                            {
                                distance = 0;
                            }
                            color = new Color(distance, distance, distance);
                        }
                        else
                        {
                            color = Color.White;
                        }
                        if (render_fight)
                        {
                            distance = get_distance(GAME_W / 2, GAME_H / 2, ll, tt);
                            angle = get_angle(GAME_W / 2, GAME_H / 2, ll, tt);
                            z = (fight_transitioning / 2) * (GAME_W / 1.6f);
                            if (distance < z)
                            {
                                distance = (z - distance) / (GAME_W / 4);
                                local_size = bx * (1 - distance);
                                show_rot = 360 * distance;
                                alpha = 1 - distance;
                            }
                        }
                        // rect marks a cell inside the zone bounds, and only those cells read a
                        // tile from the grid.
                        rect = 0;
                        if (bi >= 0 && bi < zone[party.zone].w && bj >= 0 && bj < zone[party.zone].h)
                        {
                            i = grid[bi, bj].tile[k];
                            rect = 1;
                        }
                        // In pass 2, an edge piece is drawn on a cell whose left neighbour has
                        // overlay layout 4 and which does not itself. The piece depends on the
                        // up-left and down-left neighbours.
                        if (k == 2 && bi > 0 && bj > 0 && bi < zone[party.zone].w && bj < zone[party.zone].h && base_tile[grid[bi - 1, bj].base_tile[1]].layout == 4 && base_tile[grid[bi, bj].base_tile[1]].layout != 4)
                        {
                            ae = verti = 0;
                            if (base_tile[grid[bi - 1, bj - 1].base_tile[1]].layout != 4)
                            {
                                ae = 1;
                            }
                            if (base_tile[grid[bi - 1, bj + 1].base_tile[1]].layout != 4)
                            {
                                verti = 1;
                            }
                            // Both diagonal neighbours without layout 4 give 122, only the upper
                            // one gives 123, only the lower one gives 125, and neither gives 124.
                            if (ae == 1 && verti == 1)
                            {
                                edge = 122;
                            }
                            else if (ae == 1)
                            {
                                edge = 123;
                            }
                            else if (verti == 1)
                            {
                                edge = 125;
                            }
                            else
                            {
                                edge = 124;
                            }
                            draw_tile(edge, ll, tt, local_size, local_size, alpha, 0, show_rot);
                        }
                        // In pass 0, the zone background tile is drawn under empty cells, under
                        // cells outside the zone, and under cells whose layer-0 tile is not the
                        // tile of any of the cell's three base tiles. If bg_slow is set, this fill
                        // is skipped.
                        if (k == 0 && zone[party.zone].bg_slow == false)
                        {
                            // Clearing rect here means the cell's layer-0 tile is one of its own
                            // base tiles, so it covers the cell and no background fill is needed.
                            if (rect == 1)
                            {
                                if (base_tile[grid[bi, bj].base_tile[0]].tile == i)
                                {
                                    rect = 0;
                                }
                                else if (base_tile[grid[bi, bj].base_tile[1]].tile == i)
                                {
                                    rect = 0;
                                }
                                else if (base_tile[grid[bi, bj].base_tile[2]].tile == i)
                                {
                                    rect = 0;
                                }
                            }
                            if (i == 0 || rect == 1)
                            {
                                // When the tile size is fractional, the tile is drawn one unit
                                // larger on each side so rounding cannot leave gaps. For example,
                                // zoom 1.3 with 32-unit tiles gives bx 41.6 against 41, so the
                                // tiles are padded.
                                if (bx != size_int)
                                {
                                    draw_tile(zone[party.zone].tile_bg, ll - 1, tt - 1, local_size + 2, local_size + 2, alpha, 0, show_rot, color);
                                }
                                else
                                {
                                    draw_tile(zone[party.zone].tile_bg, ll, tt, local_size, local_size, alpha, 0, show_rot, color);
                                }
                            }
                        }
                        // The layer tile is drawn with the same padding rule as the background.
                        if (i > 0)
                        {
                            if (bx != size_int)
                            {
                                draw_tile(i, ll - 1, tt - 1, local_size + 2, local_size + 2, alpha, 0, show_rot, color);
                            }
                            else
                            {
                                draw_tile(i, ll, tt, local_size, local_size, alpha, 0, show_rot, color);
                            }
                        }
                        horizontalImage++;
                    }
                    verticalImage++;
                }
                // Route markers are drawn in pass 1 once a path is done. The loop stops at the
                // first inactive step of the 250, and only unreached steps are drawn, at one-third
                // alpha.
                if (k == 1 && path_done && !createFightBG && render_fight == false)
                {
                    i = PARTICLE_GREEN;
                    for (bj = 0; bj < 250; bj++)
                    {
                        if (party.route[bj].active == false)
                        {
                            break;
                        }
                        if (party.route[bj].reached == false)
                        {
                            // Step 0 uses PARTICLE_GREEN. Once step 1 is drawn, tile 1302 is kept
                            // for it and for every later step; if step 1 is already reached, the
                            // later steps stay green.
                            if (bj == 1)
                            {
                                i = 1302;
                            }
                            ll = opx - (camera.loc.X - party.route[bj].x) * camera.zoom;
                            tt = opy - (camera.loc.Y - party.route[bj].y) * camera.zoom;
                            draw_tile(i, ll, tt, bx, bx, 0.33f, 0, 0);
                        }
                    }
                }
                if (k == 1 && !createFightBG)
                {
                    if (render_fight)
                    {
                        alpha = 1 - (fight_transitioning / 1);
                        if (alpha < 0)
                            alpha = 0;
                    }
                    else
                        alpha = 1;

                    // Zero entries in the 250-slot npc_list and NPCs with status 0 are skipped.
                    // Each NPC has two sprite layers, and status 4 takes its sprites from
                    // tile_used instead of tile.
                    for (i = 0; i < 250; i++)
                    {
                        j = npc_list[i];

                        if (j > 0 && npc[j].status != 0)
                        {
                            for (l = 0; l < 2; l++)
                            {
                                if (npc[j].status != 4)
                                {
                                    g = npc[j].tile[l];
                                }
                                else
                                {
                                    g = npc[j].tile_used[l];
                                }

                                if (g > 0)
                                {
                                    // Animation applies only when face is not -1 and r is
                                    // non-negative. The walk toggle uses a period of 80 on the
                                    // hundredths clock, slower than the player's 50.
                                    if (npc[j].face != -1 && npc[j].r >= 0)
                                    {
                                        g += npc[j].face * 3 + 1;
                                        if (npc[j].dur_moving > 0)
                                        {
                                            if ((int)(npc[j].dur_moving * 100) % 80 < 40)
                                            {
                                                g -= 1;
                                            }
                                            else
                                            {
                                                g += 1;
                                            }
                                        }
                                    }

                                    // The ground depth comes from the overlay tile under the NPC's
                                    // centre column at its feet row. Unlike the player's check,
                                    // this one allows the last row and column.
                                    ground = 0;
                                    bi = (int)((npc[j].loc.X + 16) / FISH_TS);
                                    bj = (int)((npc[j].loc.Y + FISH_TS - 1) / FISH_TS);
                                    if (
                                        bi > 0 &&
                                        bi < zone[party.zone].w &&
                                        bj > 0 &&
                                        bj < zone[party.zone].h &&
                                        grid[bi, bj].base_tile[1] > 0
                                        )
                                    {
                                        ground = base_tile[grid[bi, bj].base_tile[1]].depth;
                                    }
                                    // A sprite standing in depth is copied into scratch slot 99
                                    // with its source height cut by the depth, so the bottom is
                                    // hidden. For example, a 32-high sprite at depth 10 shows only
                                    // its top 22.
                                    if (ground > 0)
                                    {
                                        tile[99].texture = tile[g].texture;
                                        tile[99].rect.X = tile[g].rect.X;
                                        tile[99].rect.Width = tile[g].rect.Width;
                                        tile[99].rect.Y = tile[g].rect.Y;
                                        tile[99].rect.Height = tile[g].rect.Height - ground;
                                        g = 99;
                                    }

                                    // Each sprite layer adds its own tile_offset to the NPC
                                    // location.
                                    ll = opx - (camera.loc.X - (npc[j].loc.X + npc[j].tile_offset[l].X)) * camera.zoom;
                                    tt = opy - (camera.loc.Y - (npc[j].loc.Y + npc[j].tile_offset[l].Y)) * camera.zoom;
                                    if (zone[party.zone].darkness)
                                    {
                                        // NPC brightness is measured from the NPC location itself,
                                        // not from a cell centre.
                                        distance = 1 - (get_distance(pc[0].loc.X, pc[0].loc.Y, npc[j].loc.X, npc[j].loc.Y) / (FISH_TS * darkness_dist));
                                        if (distance < 0)
                                        {
                                            distance = 0;
                                        }
                                        color = new Color(distance, distance, distance);
                                    }
                                    else
                                    {
                                        color = Color.White;
                                    }

                                    // Sprites numbered 3800 and above get tile 3783 drawn under
                                    // them first, the same underlay the on-foot player gets.
                                    if (g >= 3800)
                                    {
                                        draw_tile(3783, ll, tt, tile[g].rect.Width * de, tile[g].rect.Height * de, alpha, 0, 0, color);
                                    }
                                    // The sprite is drawn at its source pixel size times zoom, not
                                    // at the fixed tile size bx.
                                    draw_tile(g, ll, tt, tile[g].rect.Width * de, tile[g].rect.Height * de, alpha, 0, 0, color);
                                }
                            }
                        }
                    }
                }
                // An on-foot player is drawn in pass 1 after the NPCs. With the vehicle offset
                // set, the player is drawn in pass 2 above the top tile layer.
                if ((k == 1 && offset == 0) || (k == 2 && offset > 0))
                {
                    if (!createFightBG)
                    {
                        // pc
                        j = party.tile - 1 + (pc[0].face * 3 + 1);

                        // This uses the same two-frame walk toggle as the copy drawn earlier in
                        // the pass.
                        if (party.moving_dur > 0)
                        {
                            if ((int)(party.moving_dur * 100) % 50 < 50 / 2)
                            {
                                j--;
                            }
                            else
                            {
                                j++;
                            }
                        }
                        ll = opx - (camera.loc.X - pc[0].loc.X) * camera.zoom;
                        // For the raised vehicle, tile 223 is drawn at half alpha a quarter of the
                        // sprite height below the feet. The sprite is then lifted by the offset
                        // with no sinking.
                        if (offset > 0)
                        {
                            tt = opy - (camera.loc.Y - (pc[0].loc.Y + (tile[j].rect.Height / 4))) * camera.zoom;
                            draw_tile(223, ll, tt, bx, bx, 0.5f, 0, 0);
                            rise = offset;
                            sink = 0;
                        }
                        else
                        {
                            // Sink takes over from the corner depth, so a sinking player is both
                            // lowered and clipped by the same amount. For example, sink 6 draws
                            // the sprite 6 lower with its bottom 6 cut off, and it appears to sink
                            // in place.
                            if (sink != 0)
                            {
                                depth = sink;
                            }
                            if (depth > 0)
                            {
                                // This reuses scratch slot 99, overwriting any NPC sprite copied
                                // there earlier in the pass.
                                bi = 99;
                                tile[bi].texture = tile[j].texture;
                                tile[bi].rect.X = tile[j].rect.X;
                                tile[bi].rect.Width = tile[j].rect.Width;
                                tile[bi].rect.Y = tile[j].rect.Y;
                                tile[bi].rect.Height = tile[j].rect.Height - depth;
                                j = bi;
                            }
                        }
                        tt = opy - (camera.loc.Y - (pc[0].loc.Y - rise + sink)) * camera.zoom;
                        // The underlay tile 3783 is drawn only when no vehicle is in use.
                        if (party.vehicle == 0)
                        {
                            draw_tile(3783, ll, tt, tile[j].rect.Width * de, tile[j].rect.Height * de, alpha, 0, 0);
                        }
                        draw_tile(j, ll, tt, tile[j].rect.Width * de, tile[j].rect.Height * de, alpha, 0, 0);
                    }
                }
                // Other online players are drawn in pass 1 only while chat is shown. Only active
                // entries of the 50 slots in the party's zone are drawn.
                if (show_chat == 1 && k == 1)
                {
                    for (i = 0; i < 50; i++)
                    {
                        if (online_pc[i].active == 1 && online_pc[i].z == party.zone)
                        {
                            // The base is the class tile minus 1, the same base form as the local
                            // player, and vehicles replace it with fixed bases.
                            j = cls[online_pc[i].cls[online_pc[i].leader]].tile - 1;

                            if (j > 0 && online_pc[i].cls[online_pc[i].leader] > 0)
                            {
                                z = 0;
                                ll = opx - (camera.loc.X - online_pc[i].x) * camera.zoom;
                                tt = opy - (camera.loc.Y - online_pc[i].y) * camera.zoom;
                                if (online_pc[i].vehicle == 1)
                                {
                                    j = 3788;
                                }
                                // For the raised vehicle, marker tile 223 is drawn below the
                                // player, and z lifts the sprite and the name labels by 72.
                                if (online_pc[i].vehicle == 2)
                                {
                                    z = 72;
                                    tt = opy - (camera.loc.Y - (online_pc[i].y + (tile[j].rect.Height / 4))) * camera.zoom;
                                    draw_tile(223, ll, tt, bx, bx, 0.5f, 0, 0);
                                    tt = opy - (camera.loc.Y - (online_pc[i].y - z)) * camera.zoom;
                                    sink = 0;
                                    j = 4280;
                                }
                                if (online_pc[i].face != -1)
                                {
                                    j += online_pc[i].face * 3 + 1;
                                    if (online_pc[i].moving > 0)
                                    {
                                        // Online walkers cycle through all three frames, stepping
                                        // every 300 ms. total_ms/300 % 3 gives 0, 1 or 2, which
                                        // shifts the frame by -1, 0 or +1.
                                        j += (-1 + (total_ms / 300 % 3)); // 3 cell of 16 wide spritesheet
                                    }
                                }
                                ll = opx - (camera.loc.X - online_pc[i].x) * camera.zoom;
                                tt = opy - (camera.loc.Y - (online_pc[i].y - z)) * camera.zoom;
                                if (online_pc[i].vehicle == 0)
                                {
                                    draw_tile(3783, ll, tt, tile[j].rect.Width * de, tile[j].rect.Height * de, alpha, 0, 0);
                                }
                                draw_tile(j, ll, tt, tile[j].rect.Width * de, tile[j].rect.Height * de, alpha, 0, 0);
                                g = j;
                                // Status 1 and 2 draw icons 113 and 114 twenty units above the
                                // sprite's top. Any other positive status draws nothing.
                                if (online_pc[i].status > 0)
                                {
                                    if (online_pc[i].status == 1)
                                    {
                                        j = 113;
                                    }
                                    else if (online_pc[i].status == 2)
                                    {
                                        j = 114;
                                    }
                                    else
                                    {
                                        j = 0;
                                    }

                                    if (j > 0)
                                    {
                                        draw_tile(j, ll, tt - 20 - tile[j].rect.Height, tile[j].rect.Width, tile[j].rect.Height, alpha, 0, 0);
                                    }
                                }
                                // j is restored to the drawn sprite so the label box is sized from
                                // it. The box is 12 sprite-widths wide, centred on x+16, and
                                // starts 96+z above the feet.
                                j = g;
                                ll = opx - (camera.loc.X - (online_pc[i].x + 16 - (tile[j].rect.Width * 6))) * camera.zoom;
                                tt = opy - (camera.loc.Y - (online_pc[i].y - 96 - z)) * camera.zoom;
                                wid = tile[j].rect.Width * (12) * de;
                                hit = 100 * de;
                                ret = new Rectangle((int)ll, (int)tt, (int)wid, (int)hit);
                                // Each label drawn moves the box up 14 so the next one stacks
                                // above it. The guild label needs more than one character.
                                if (online_pc[i].title.Length > 0)
                                {
                                    t = "<" + online_pc[i].title + ">";
                                    draw_text(t, ret, 1, 2, alpha, 0, 1, 1);
                                    ret.Y -= 14;
                                }
                                if (online_pc[i].guild.Length > 1)
                                {
                                    t = "{ " + online_pc[i].guild + " }";
                                    draw_text(t, ret, 1, 2, alpha, 0, 0);
                                    ret.Y -= 14;
                                }
                                t = online_pc[i].name;
                                draw_text(t, ret, 1, 2, alpha, 0, 6);
                            }
                        }
                    }
                }
                // World-space display effects are drawn in pass 2. Each must be active, have no
                // remaining hold, have started, and be flagged world.
                if (k == 2 && !createFightBG)
                {
                    for (i = 0; i < disp_limit; i++)
                    {
                        if (disp[i].active == true && disp[i].loc.hold <= 0 && disp[i].waiting_for_thread_to_start == 0 && disp[i].world == true)
                        {
                            j = disp[i].tile;
                            ll = opx - ((camera.loc.X - disp[i].loc.cur.x) * camera.zoom);
                            tt = opy - ((camera.loc.Y - disp[i].loc.cur.y) * camera.zoom);
                            // The size is the effect's rect times its scale and zoom, and its
                            // alpha is alpha times alpha_mod.
                            draw_tile(j, ll, tt, disp[i].loc.rect.Width * disp[i].loc.scale * camera.zoom, disp[i].loc.rect.Height * disp[i].loc.scale * camera.zoom, disp[i].loc.alpha * disp[i].loc.alpha_mod, 1, disp[i].loc.show_rot);
                            if (disp[i].text != null && disp[i].text.Length > 0)
                            {
                                // The text box is shifted up and left by half the rect and uses
                                // the unscaled rect size.
                                ll = opx - ((camera.loc.X - (disp[i].loc.cur.x - disp[i].loc.rect.Width / 2)) * camera.zoom);
                                tt = opy - ((camera.loc.Y - (disp[i].loc.cur.y - disp[i].loc.rect.Height / 2)) * camera.zoom);
                                ret = new Rectangle((int)ll, (int)tt, disp[i].loc.rect.Width, disp[i].loc.rect.Height);
                                draw_text(disp[i].text, ret, 1, 1, disp[i].loc.alpha * disp[i].loc.alpha_mod, 1, disp[i].text_color);
                            }
                        }
                    }
                }
            }

            for (i = 0; i < 4; i++)
            {
                // Up to four clouds are drawn unless mode.hold_id is 5. Each fades in over its
                // first 2 units of dur, and its 700 by 400 size does not follow zoom.
                if (cloud[i].active == 1 && mode.hold_id != 5)
                {
                    ll = opx - (camera.loc.X - cloud[i].x) * camera.zoom;
                    tt = opy - (camera.loc.Y - cloud[i].y) * camera.zoom;
                    distance = cloud[i].dur / 2;
                    if (distance > 1)
                    {
                        distance = 1;
                    }
                    draw_tile(958, ll, tt, 700, 400, cloud[i].alpha * distance, 1, cloud[i].rot);
                }
            }

            // Zones with dark set get a full-screen overlay tile on top of everything drawn so
            // far.
            if (zone[party.zone].dark > 0)
            {
                draw_tile(3781, 0, 0, GAME_W, GAME_H, 1, 0, 0);
            }

            // The realm-war panel sits one TILE_SIZE above the chat position. It shows the online
            // count, the area name and a claim bar below them.
            if (show_chat == 1 && rvr_online > 0)
            {
                ll = chat_x;
                tt = chat_y - TILE_SIZE;
                draw_tile(3786, ll, tt, 200, 48, 0.75f, 0, 0);
                ret = new Rectangle((int)ll, (int)tt + 16, 32, 32);
                draw_text(rvr_online.ToString() + "", ret, 1, 1, 1, 0, 0);
                ret = new Rectangle((int)ll + 32, (int)tt + 2, 160, 24);
                draw_text(rvr_area, ret, 1, 1, 1, 0, 1);
                if (rvr_pct > 0)
                {
                    // The bar width is 158 times rvr_pct. For example, 0.5 gives 79, and the
                    // owning guild's name is written over the full bar area.
                    cc = (158) * rvr_pct;
                    draw_tile(220, ll + 34, tt + 25, cc, 17, 0.75f, 0, 0);
                    ret = new Rectangle((int)ll + 34, (int)tt + 25, 158, 17);
                    draw_text(rvr_guild, ret, 1, 1, 1, 0, 6);
                }
                else if (rvr_pct != -1)
                {
                    ret = new Rectangle((int)ll + 34, (int)tt + 25, 158, 17);
                    draw_text("(unclaimed)", ret, 1, 1, 1, 0, 6);
                }
                tt += 5;

                // Of the 25 markers, the active ones are spaced 16 apart. Own-guild claims use 136
                // and other claims use 135 at two-thirds alpha; unclaimed markers use 137 at
                // one-third.
                for (i = 0; i < 25; i++)
                {
                    if (rvr[i].active == 1)
                    {
                        cc = hit = FISH_TS;

                        if (rvr[i].pct > 0)
                        {
                            if (rvr[i].guild_id == my_guild_id)
                            {
                                j = 136;
                            }
                            else
                            {
                                j = 135;
                            }
                            alpha = 0.66f;
                        }
                        else
                        {
                            j = 137;
                            alpha = 0.33f;
                        }

                        draw_tile(j, ll + 8 + (i * 16), tt, cc, hit, alpha, 1, 0);
                        // Each of the first two markers, when active, raises everything after it
                        // by 4. For example, with both active, marker 0 sits at tt, marker 1 at
                        // tt-4, and the rest at tt-8.
                        if (i < 2)
                        {
                            tt -= 4;
                        }
                    }
                }
            }

            if (fight_transitioning > 0 && createFightBG == false)
            {
                if (!render_fight)
                {
                    // The prepared fight background is scaled around the screen centre by 1 +
                    // 2*mod and rotated mod*15 degrees. It fades in fully by fight_transitioning
                    // 0.33. For example, 0.5 gives mod 0.25, a scale of 1.5 and a rotation of 3.75
                    // degrees at full alpha.
                    float mod = fight_transitioning / 2;
                    float scl = baseRenderTarget2D.Width;
                    float scr = baseRenderTarget2D.Height;
                    float alph = fight_transitioning / 0.33f;
                    if (alph > 1)
                        alph = 1;

                    scl += scl * mod * 2;
                    scr += scr * mod * 2;
                    // Placing the destination at the screen centre with the origin at the texture
                    // centre keeps the growth and spin centred.
                    spriteBatch.Draw(renderFightBG,
                         new Rectangle(baseRenderTarget2D.Width / 2,
                         baseRenderTarget2D.Height / 2,
                             (int)(scl),
                             (int)(scr)),
                             new Rectangle(0, 0, baseRenderTarget2D.Width, baseRenderTarget2D.Height),
                             Color.White * alph,
                             MathHelper.ToRadians(mod * 15),
                             new Vector2((baseRenderTarget2D.Width / 2), (baseRenderTarget2D.Height / 2)),
                             SpriteEffects.None,
                             1);
                    // Past mod 0.5, tile 13 covers the screen and fades from 0 to full as mod goes
                    // from 0.5 to 1.
                    if (mod > 0.5f)
                    {
                        draw_tile(13, 0, 0, baseRenderTarget2D.Width, baseRenderTarget2D.Height, (mod - 0.5f) / 0.5f, 0, 0);
                    }
                }
            }
            // The party panel is drawn last so it sits above the world. It is left out while the
            // fight background is being built.
            if (!createFightBG)
            {
                draw_party(0, -1);
            }
        }
    }
}
