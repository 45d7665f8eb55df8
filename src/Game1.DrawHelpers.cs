#region Using Statements
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace TalraRio
{
 	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
        /// <summary>
        /// Draws the map overlay for the party's current zone in one of two modes. If the zone has
        /// a map_tile, that image is stretched to 400 by 400 pixels at the screen centre and
        /// markers are placed by their fraction of zone size. If it has none, a grid of cells
        /// around the party is drawn. In both modes, when show_chat is 1, a column of outpost
        /// status rows follows.
        /// </summary>
        private void draw_map()
            {
            float t2, tile_size, dw, dh, temp2, ax, ay, x, y;
            int i, j, t, t1, c, d, d2, zone_no;
            Rectangle r, r3;

            float cx = (GAME_W / 2);
            float cy = (GAME_H / 2);
            float p_zoom;
            // Converts the lead character's pixel location to a tile index, adding half a tile
            // before truncating so it rounds to the nearest tile. With a tile size of 32 and loc.X
            // of 100, (100 + 16) / 32 is about 3.6, which becomes tile 3.
            int px = (int)((pc[0].loc.X + (FISH_TS / 2)) / FISH_TS);
            int py = (int)((pc[0].loc.Y + (FISH_TS / 2)) / FISH_TS);
            float col_w = 500.0f;
            float row_h = 336;
            // Zone 1 uses a fixed zoom of 4 and marker scale 4. Other zones scale the zoom with
            // camera.zoom_target and use marker scale 2.
            if (party.zone == 1)
                {
                p_zoom = 4;
                t2 = 4;
                }
            else
                {
                p_zoom = 4 + (camera.zoom_target * 3);
                t2 = 2;
                }
            // dw and dh are half the number of cells shown across and down, because the grid loops
            // run from -dw to dw. At zoom 4, dw is 125 and dh is 84, which gives 250 by 168 cells
            // of 4 pixels, about 1000 by 672 pixels.
            dw = (col_w / p_zoom); dh = (row_h / p_zoom);
            int wrapx, wrapy;
            float nw, nh, light;
            zone_no = party.zone;

            tile_size = p_zoom;
            nw = zone[zone_no].w; // map width
            nh = zone[zone_no].h; // map height
            float lx, ly;
            if (zone[zone_no].map_tile > 0)
                {
                // center is 1, so the 400 by 400 image is centred on cx, cy. This is why positions
                // below subtract 200. In this mode t2 is a marker size in pixels, because these
                // calls pass it directly rather than multiplying it by tile_size.
                draw_tile(zone[zone_no].map_tile, cx, cy, 400, 400, 0.75f, 1, 0, 1.0f);
                t2 = (16);
                if (show_chat == 1)
                    {
                    // Walks the 50 online player slots and marks only active players who are in
                    // the same zone as the party.
                    for (c = 0; c < 50; c++)
                        {
                        if (online_pc[c].active == 1)
                            {
                            if (online_pc[c].z == party.zone)
                                {
                                // The marker is the tile of the class of that player's leader
                                // slot, minus one. It is skipped when the class index is 0 or the
                                // resulting tile is not positive.
                                t = cls[online_pc[c].cls[online_pc[c].leader]].tile - 1;
                                if (t > 0 && online_pc[c].cls[online_pc[c].leader] > 0)
                                    {
                                    // Pixel position becomes a tile, the tile becomes a fraction
                                    // of zone size, and the fraction is scaled to 400 pixels and
                                    // offset by -200 from centre. With a zone size of 100, tile 50
                                    // gives 0.5 * 400 - 200 = 0, the screen centre.
                                    ax = cx + (((((float)online_pc[c].x / FISH_TS) / (float)zone[zone_no].size) * 400) - 200);
                                    ay = cy + (((((float)online_pc[c].y / FISH_TS) / (float)zone[zone_no].size) * 400) - 200);
                                    draw_tile(t, ax, ay, t2, t2, 1, 1, 0, 1);
                                    // The name box is 400 wide and centred on the marker's x. It
                                    // is 24 high and ends at the marker's y, so the name sits just
                                    // above the marker.
                                    r3 = new Rectangle((int)ax - 200, (int)ay - 24, 400, 24);
                                    d = 0;
                                    // Players in the viewer's guild are labelled with colour code
                                    // 1, which draw_text maps to yellow. All others use 0, which
                                    // is white.
                                    if (online_pc[c].guild != my_guild)
                                        d = 0;
                                    else
                                        d = 1;
                                    draw_text(online_pc[c].name, r3, 1, 2, 1, 0, d, 1);
                                    }
                                }
                            }
                        }
                    }
                t = party.tile;
                ax = cx + (((float)px / (float)zone[zone_no].size) * 400 - 200);
                ay = cy + (((float)py / (float)zone[zone_no].size) * 400 - 200);
                // temp2 climbs from 1 towards 2 over each second of total_ms and then drops back
                // to 1. It scales both the party marker's size and the value passed as its alpha.
                temp2 = 1 + ((total_ms % 1000) / 1000f); // pulse size
                draw_tile(t, ax, ay, t2 * temp2, t2 * temp2, temp2, 1, 0, 1); // party member

                // show NPC zone location for enemies & stairs
                for (i = 0; i < 250; i++)
                    {
                    // npc_list holds up to 250 NPC indices. Zero entries and NPCs whose status is
                    // 0 are skipped.
                    c = npc_list[i];
                    if (c > 0 && npc[c].status != 0)
                        {
                        t = npc[c].tile[0]; // NPC's tile number
                        if (t == 260 || t == 261 || t == 262) // enemies & stairs
                            {
                            // Uses the same half-tile rounding as the party position, so NPCs line
                            // up with the party on the map image.
                            lx = (int)((npc[c].loc.X + (FISH_TS / 2)) / FISH_TS);
                            ly = (int)((npc[c].loc.Y + (FISH_TS / 2)) / FISH_TS);
                            ax = cx + (((float)lx / (float)zone[zone_no].size) * 400 - 200);
                            ay = cy + (((float)ly / (float)zone[zone_no].size) * 400 - 200);
                            draw_tile(t, ax, ay, t2, t2, 1, 1, 0, 1);
                            }
                        }
                    }
                }
            else // No map background tile, just dynamic map
                {
                // Runs two passes over the same cells. Pass 0 issues only background cells and
                // pass 1 only markers, so every marker is submitted after all background cells.
                for (j = 0; j < 2; j++)
                    {
                    // x and y are floats stepped by 1 from the negative half-extent. With dh of
                    // 84, y takes the values -84 through 83.
                    for (y = -dh; y < dh; y++) // rows
                        {
                        for (x = -dw; x < dw; x++) // columns
                            {
                            wrapx = (int)(px + x); // map coords: x
                            wrapy = (int)(py + y); // map coords: y
                            // Light fades linearly from 1 at the view centre to 0 at each edge.
                            // The smaller of the horizontal and vertical values is then halved, so
                            // brightness peaks at 0.5. A cell halfway to the side edge, with x =
                            // dw / 2, gives lx = 0.5.
                            lx = (1 - Math.Abs(x / dw));
                            ly = (1 - Math.Abs(y / dh));
                            if (lx < ly)
                                light = lx;
                            else
                                light = ly;
                            light = light / 2;

                            t = zone[zone_no].tile_bg;
                            ax = cx + (x * tile_size); // screen coords x
                            ay = cy + (y * tile_size); // screen coords y

                            // Both tiles are reset for every cell, so cells outside the zone, or
                            // cells with nothing to show, draw nothing.
                            t = 0;
                            t1 = 0;
                            // This bounds test keeps grid indexing within the zone's width and
                            // height. Without it, cells past the map edge would index outside the
                            // grid.
                            if ((wrapx >= 0 && wrapx < nw) && (wrapy >= 0 && wrapy < nh)) // draw map
                                {
                                if (j == 0)
                                    {
                                    // Only cells with a nonzero base tile get a background. On
                                    // foot, solid 0 cells are drawn at half light and solid 1
                                    // cells at full light. Any other solid value is left blank.
                                    // With a vehicle, every such cell is drawn at half light.
                                    if (grid[wrapx, wrapy].base_tile[0] != 0 || grid[wrapx, wrapy].base_tile[1] != 0)
                                        {
                                        if (party.vehicle == 0)
                                            {
                                            if (grid[wrapx, wrapy].solid == 0)
                                                {
                                                t = 12; // black tile
                                                light = light * 0.5f;
                                                }
                                            else if (grid[wrapx, wrapy].solid == 1)
                                                {
                                                t = 12; // black tile
                                                light = light * 1.0f;
                                                }
                                            }
                                        else
                                            {
                                            t = 12; // black tile
                                            light = light * 0.5f;
                                            }
                                        }
                                    }
                                // Markers come only from the second pass, and only for NPCs that
                                // are active and whose first tile is in the listed set.
                                if (grid[wrapx, wrapy].npc > 0 && j == 1)
                                    {
                                    if (npc[grid[wrapx, wrapy].npc].status != 0)
                                        {
                                        // Enemies(or ANY NPC) still show up on map
                                        if (npc[grid[wrapx, wrapy].npc].tile[0] == 258 || npc[grid[wrapx, wrapy].npc].tile[0] == 149 || // 258=death 149=mad demon
                                            npc[grid[wrapx, wrapy].npc].tile[0] == 260 || // 260=red dot
                                            npc[grid[wrapx, wrapy].npc].tile[0] == 261 || // 261=flag
                                            npc[grid[wrapx, wrapy].npc].tile[0] == 262 || // 262=stairs
                                            (npc[grid[wrapx, wrapy].npc].tile[0] >= 166 && npc[grid[wrapx, wrapy].npc].tile[0] <= 170)) // crate, skeletons, tele
                                            {
                                            t1 = npc[grid[wrapx, wrapy].npc].tile[0];
                                            }
                                        }
                                    }
                                // The party check comes after the NPC check, so on a shared cell
                                // the party tile replaces the NPC marker.
                                if ((j == 1) && (px == wrapx) && (py == wrapy)) // party member
                                    {
                                    t1 = party.tile;
                                    }
                                }
                            // Both draws are centred on the cell position. The background fills
                            // exactly one cell, while markers are t2 times larger and spread over
                            // neighbouring cells.
                            if (t > 0) // background behind map
                                {
                                draw_tile(t, ax, ay, tile_size, tile_size, light, 1, 0, 1);
                                }
                            if (t1 > 0)
                                {
                                draw_tile(t1, ax, ay, tile_size * t2, tile_size * t2, 1, 1, 0, 1);
                                }
                            }
                        }
                    }
                // Show party members on other players dynamic maps with their class tile # to identify
                if (show_chat == 1)
                    {
                    for (c = 0; c < 50; c++)
                        {
                        if (online_pc[c].active == 1)
                            {
                            if (online_pc[c].z == party.zone)
                                {
                                t = cls[online_pc[c].cls[online_pc[c].leader]].tile - 1;
                                if (t > 0 && online_pc[c].cls[online_pc[c].leader] > 0)
                                    {
                                    // In the dynamic view, other players are placed by their tile
                                    // offset from the party times tile_size. The pixel-to-tile
                                    // value is not rounded, so partial tiles move the marker
                                    // smoothly.
                                    ax = cx + (((float)online_pc[c].x / FISH_TS) - px) * tile_size;
                                    ay = cy + (((float)online_pc[c].y / FISH_TS) - py) * tile_size;
                                    draw_tile(t, ax, ay, tile_size * t2, tile_size * t2, 1, 1, 0, 1);
                                    r3 = new Rectangle((int)ax - 200, (int)ay - 24, 400, 24);
                                    // Unlike the static map, names here always use colour code 0
                                    // (white), whatever the player's guild.
                                    draw_text(online_pc[c].name, r3, 1, 2, 1, 0, 0, 1);
                                    }
                                }
                            }
                        }
                    }
                } // end of dynamic map vs static

         if (show_chat == 1) // Show outpost/guild status
              {
              // Up to 25 outpost rows are drawn down the left side of the screen, and only active
              // entries are drawn. Each entry keeps its own row slot even when earlier entries are
              // inactive.
              for (c = 0; c < 25; c++)
                  {
                  if (rvr[c].active == 1)
                      {
                      // With x at -20, the name box starts at screen x 12 and the bar at 14.
                      x = -20;
                      // Rows are spaced by 40 pixels per outpost slot, counting from y = 32.
                      y = 32 + c * 40;
                      r3 = new Rectangle((int)x + 32, (int)y + 2, 160, 24);
                      d = 1;
                      draw_text(rvr[c].name, r3, 0, 1, 1, 0, d);
                      if (rvr[c].pct > 0)
                          {
                          // pct is the filled fraction of a 158-pixel bar, so 0.5 fills 79 pixels.
                          // A partly filled bar uses tile 220 and a full bar uses 221, drawn over
                          // a full-width tile-12 backing.
                          temp2 = (158 * rvr[c].pct);
                          if (rvr[c].pct < 1)
                              t1 = 220;
                          else
                              t1 = 221;
                          draw_tile(12, x + 34, y + 25, 158, 17, 0.5f, 0, 0);
                          draw_tile(t1, x + 34, y + 25, temp2, 17, 0.5f, 0, 0);
                          d2 = 3;
                          // The owning guild's name is drawn over the bar in colour code 5 (light
                          // blue) if it is the viewer's guild. Otherwise it uses code 3 (light
                          // coral).
                          if (rvr[c].guild_id == my_guild_id)
                              d2 = 5;
                          r = new Rectangle((int)x + 34, (int)y + 25, 158, 17);
                          draw_text(rvr[c].guild, r, 1, 1, 1, 0, d2, 1);
                          }
                      else if (rvr[c].pct != -1)
                          {
                          r = new Rectangle((int)x + 34, (int)y + 25, 158, 17);
                          draw_text("(unclaimed)", r, 1, 1, 1, 0, 6, 1);
                          }
                      }
                  }
              }
        }

        /// <summary>
        /// Fills a window rectangle, optionally adds a title strip, then frames it with 48-pixel
        /// border pieces. Every piece is scaled by size about the rectangle's centre. At size 1 the
        /// window keeps its given rectangle, and smaller sizes shrink it towards the middle.
        /// </summary>
        private void draw_window(int x, int y, int w, int h, int fill_bg, float alpha, float fill_alpha, float size, bool show_title, string title, bool cancel)
            {
            int ct_w, ct_h, border_size;
            int x1, y1, t;
            float ax, ay, aw, ah;
            border_size = 48;

            // Counts whole 48-pixel cells across, plus one more for any remainder. For w = 200
            // that is 4 cells with x1 = 8 left over, so ct_w becomes 5.
            ct_w = (int)(w / border_size);
            x1 = (int)(w - (ct_w * border_size));
            if (x1 > 0)
                ct_w += 1;
            ct_h = (int)(h / border_size);
            y1 = (int)(h - (ct_h * border_size));
            if (y1 > 0)
                ct_h += 1;

            // Scales the rectangle about its centre. With size 0.5, x 0 and w 200, the fill starts
            // at 50 and is 100 wide.
            ax = (float)x + ((float)w / 2) - size * ((float)w / 2);
            ay = (float)y + ((float)h / 2) - size * ((float)h / 2);
            aw = (float)w * size;
            ah = (float)h * size;
            t = fill_bg;
            draw_tile(t, ax, ay, aw, ah, (float)fill_alpha * (float)alpha, 0, 0);

            if (show_title == true)
                {
                t = 14;
                ah = 32;
                draw_tile(t, ax, ay, aw, ah, fill_alpha * alpha, 0, 0);

                // The title text is drawn only when size is positive, and it is scaled by the same
                // size. The strip itself is drawn regardless.
                if (size > 0)
                    {
                    ah = 32;
                    Rectangle r = new Rectangle((int)ax, (int)ay, (int)aw, (int)ah);
                    draw_text(title, r, 1, 1, alpha, 2, 0, size);
                    }
                }

            // The border is skipped only for a full-size window placed exactly at (0, 0). Such a
            // window gets just its fill and title.
            if ((x > 0 || y > 0) || size < 1) {
                // Walks a ring of cells from -1 to ct_h and from -1 to ct_w inclusive. Corners get
                // tiles 1, 3, 7 and 9 and edges get 2, 4, 6 and 8. Interior cells keep t = 0 and
                // are not drawn.
                for (int temp1 = -1; temp1 < ct_h + 1; temp1++)
                {
                    for (int temp3 = -1; temp3 < ct_w + 1; temp3++)
                    {
                        t = 0;
                        if (temp3 == -1 && temp1 == -1) t = 1;
                        else if (temp3 == ct_w && temp1 == -1) t = 3;
                        else if (temp3 == -1 && temp1 == ct_h) t = 7;
                        else if (temp3 == ct_w && temp1 == ct_h) t = 9;
                        else if (temp1 == -1) t = 2;
                        else if (temp3 == -1) t = 4;
                        else if (temp3 == ct_w) t = 6;
                        else if (temp1 == ct_h) t = 8;

                        if (t > 0)
                        {
                            // Cell positions are relative to the window's top-left. Index -1
                            // places the left and top border one full cell outside the rectangle.
                            ax = (int)(temp3 * border_size);
                            ay = (int)(temp1 * border_size);
                            aw = ah = border_size;
                            // When the width is not a multiple of 48, the top and bottom edge
                            // pieces in the last column shrink to the remainder, and the right
                            // border moves left to meet them. For w = 200, column 4 sits at 192
                            // and is 8 wide, and the right border starts at 240 - 40 = 200.
                            if (x1 > 0)
                            {
                                if (temp3 == (ct_w - 1))
                                    aw = x1;
                                if (temp3 == ct_w)
                                    ax -= (border_size - x1);

                            }
                            if (y1 > 0)
                            {
                                if (temp1 == (ct_h - 1))
                                    ah = y1;
                                if (temp1 == ct_h)
                                    ay -= (border_size - y1);
                            }
                            // Applies the same centre-based scaling as the fill, so the frame
                            // stays aligned with the background at any size.
                            ax = (float)x + ((float)w / 2) - size * ((float)w / 2) + ax * size;
                            ay = (float)y + ((float)h / 2) - size * ((float)h / 2) + ay * size;
                            aw = aw * size;
                            ah = ah * size;
                            // At non-unit scale, every piece except those in the last column or
                            // row is widened or heightened by one pixel. Each piece therefore
                            // overlaps its neighbour after conversion to whole-pixel rectangles.
                            if (size != 1)
                            {
                                if (temp3 < ct_w)
                                    aw += 1;
                                if (temp1 < ct_h)
                                    ah += 1;
                            }

                            draw_tile(t, ax, ay, aw, ah, ((float)fill_alpha * (float)alpha), 0, 0);
                        }
                    }
                }
                }
            }
        /// <summary>
        /// Wraps the string to the rectangle's width, then aligns it inside the rectangle. align 0,
        /// 1 and 2 give left, centre and right, and valign gives top, middle and bottom the same
        /// way. A 100-pixel-wide string centred in a 400-wide rectangle starts 150 pixels in.
        /// </summary>
        private void draw_text(string s, Rectangle rect, int align, int valign, float alpha, int text_size, int text_color, float dynamic_scale = 1, bool wrap = true)
            {
            Vector2 pos, loc, fh;
            float scl = dynamic_scale;
            if (wrap== true)
                s = wrap_text(s, rect.Width, text_size, scl);

            pos = new Vector2(0, 0);
            loc = new Vector2(rect.X, rect.Y);
            fh = font[text_size].MeasureString(s) * scl;
            if (align == 1)
                loc.X += (rect.Width - fh.X) / 2;
            else if (align == 2)
                loc.X += rect.Width - fh.X;

            if (valign == 1)
                loc.Y += (rect.Height - (fh.Y)) / 2;
            else if (valign == 2)
                loc.Y += rect.Height - (fh.Y);

            // Maps the colour code to a tint. Unlisted codes, including 0, stay white.
            Color col = Color.White;
            if (text_color == 1)
                col = Color.Yellow;
            else if (text_color == 3)
                col = Color.LightCoral; // = RED
            else if (text_color == 6)
                col = Color.LimeGreen;
            else if (text_color == 2)
                col = Color.Orange;
            else if (text_color == 5)
                col = Color.LightBlue; // = BLUE
            else if (text_color == 4)
                col = Color.Purple;
            else if (text_color == 8)
                col = Color.Gray;
            else if (text_color == 7)
                col = Color.Black;

            // A black copy is drawn one pixel down and right at depth 0.999 as a drop shadow, then
            // the coloured text is drawn at depth 1. Both are multiplied by alpha.
            spriteBatch.DrawString(font[text_size], s, new Vector2(loc.X + 1, loc.Y + 1), Color.Black * alpha, 0, pos, scl, SpriteEffects.None, 0.999f);
            spriteBatch.DrawString(font[text_size], s, loc, col * alpha, 0, pos, scl, SpriteEffects.None, 1f);
        }
        private void draw_chat_window()
            {
            // Shows chat only when a chat object exists and the chat is expanded. The dark backing
            // tile spans the whole game width.
            if (chat != null && chat_expand == 1)
                {
                float temp;
                if (chat_expand == 1)
                    temp = 1f;
                else
                    temp = 0.75f;

                draw_tile(12, chat_box.X, chat_box.Y, GAME_W, chat_box.Height, temp, 0, 0, 1);
                // The source rectangle takes the bottom chat_box.Height rows of the renderChat
                // target. This shows the lowest part of whatever was rendered there.
                spriteBatch.Draw(renderChat, chat_box, new Rectangle(0, renderChat.Height - chat_box.Height, chat_box.Width, chat_box.Height), Color.White, 0.0f, new Vector2(0, 0), SpriteEffects.None, 1);
                }
            }
        /// <summary>
        /// Registers tile i as a sub-rectangle of texture tex and ignores indices outside 0 to
        /// MAX_TILE - 1. cx and cy hold the tile's centre in source pixels, which draw_tile uses as
        /// its rotation origin.
        /// </summary>
        private void new_tile(int i, int x, int y, int w, int h, int tex)
            {
            if (i >= MAX_TILE || i < 0)
                return;
            tile[i].active = true;
            tile[i].texture = tex;
            tile[i].rect = new Rectangle(x, y, w, h);
            tile[i].cx = w / 2;
            tile[i].cy = h / 2;
            }
        /// <summary>
        /// Cuts a grid from a texture into consecutive tile numbers, row by row. Starting at 10
        /// with 3 columns and 2 rows gives tiles 10 through 15, where 12 is the end of row 0 and 13
        /// starts row 1.
        /// </summary>
        private void tile_set(int i, int x, int y, int cols, int rows, int size, int tex)
            {
            int j, k, n;
            n = i;
            for (k = 0; k < rows; k++)
                {
                for (j = 0; j < cols; j++)
                    {
                    new_tile(n, x + (j * size), y + (k * size), size, size, tex);
                    n++;
                    }
                }
            }
        /// <summary>
        /// Frame j of tile i is tile i + j, so animation frames must be registered as consecutive
        /// tile numbers starting at the base tile.
        /// </summary>
        private void animate_tile(int i, int tframes, float tfps)
            {
            tile[i].frames = tframes;
            tile[i].frame = new int[4];
            for (int j = 0; j < tframes; j++)
                {
                tile[i].frame[j] = i + j;
                tile[i].fps = tfps;
                }
            }

        /// <summary>
        /// Text of 10 characters or fewer is returned unchanged. Longer text is split on spaces,
        /// and each newline becomes a " | " token that forces a line break. Words are never split,
        /// so a word wider than width still gets a line of its own.
        /// </summary>
        public string wrap_text(string text, float width, int text_size, float scale = 1f)
            {
            if (text.Length <= 10)
                return text;

            text = text.Replace("\n", " | ");
            string[] words = text.Split(' ');
            StringBuilder returnString = new StringBuilder();
            float lineLength = 0;
            float length_space = (font[text_size].MeasureString(" ").X) * scale;
            foreach (string s in words)
                {
                Vector2 size = font[text_size].MeasureString(s) * scale;
                if (s == "|")
                    {
                    returnString.Append("\n");
                    lineLength = size.X + length_space;
                    continue;
                    }
                // Each word is added with a trailing space, and the running length includes one
                // space width. With width 100, words 40 wide and a space 5 wide, the first two
                // words give lengths 45 and 90. The third would reach 130, so it starts a new line
                // at length 45.
                if (lineLength + size.X < width)
                    {
                    returnString.Append(s + " ");
                    lineLength += size.X + length_space;
                    }
                else
                    {
                    returnString.Append("\n" + s + " ");
                    lineLength = size.X + length_space;
                    }
                }

            return returnString.ToString();
            }
        /// <summary>
        /// Forwards to the tinted overload with a white tint.
        /// </summary>
        private void draw_tile(int t_base, float x, float y, float w, float h, float alpha, int center, float rot, float depth = 1)
            {
            draw_tile(t_base, x, y, w, h, alpha, center, rot, Color.White, depth);
            }
        private void draw_tile(int t_base, float x, float y, float w, float h, float alpha, int center, float rot, Color col, float depth = 1)
            {
            // Nothing is drawn until load_complete is -1, when alpha is 0, or when the tile number
            // is below 1.
            if (load_complete != -1 || alpha == 0)
                return;
            int t, xx, yy;
            t = t_base;

            if (t < 1)
                return;

            int frame;
            if (tile[t].frames > 1 && t > 0)
                {
                // The frame index advances once per tile.fps units of total_ms and wraps at the
                // frame count. For example, total_ms 1250 with fps 100 and 4 frames gives 12 % 4 =
                // 0. Frame 0, or a paused game, keeps the base tile.
                frame = (int)((total_ms / tile[t].fps) % tile[t].frames);
                if (frame > 0 && frame < tile[t].frames && paused == false)
                    t = tile[t].frame[frame];
                }

            xx = (int)x; yy = (int)y;
            Vector2 origin = new Vector2(0, 0);
            // A rotation is given in degrees and pivots on the tile's stored centre. The
            // destination is shifted by half its size, so the result turns about the middle of the
            // drawn rectangle rather than its corner.
            if (rot != 0)
            {
                rot = MathHelper.ToRadians(rot);
                origin = new Vector2((float)(tile[t].rect.Width / 2), (float)(tile[t].rect.Height / 2));
                origin = new Vector2((float)tile[t].cx, (float)tile[t].cy);
                xx += (int)(w / 2);
                yy += (int)(h / 2);
            }

            // With center 1, x and y mark the middle of the drawn rectangle rather than its
            // top-left corner.
            if (center == 1)
                {
                xx -= (int)(w / 2);
                yy -= (int)(h / 2);
                }

            // The tile's source rectangle is stretched to w by h and tinted by col times alpha.
            // Fractional positions and sizes are truncated to whole pixels.
            spriteBatch.Draw(texture[tile[t].texture], new Rectangle(xx, yy, (int)w, (int)h), tile[t].rect, col * alpha, rot, origin, SpriteEffects.None, depth);
            }
        }
    }
