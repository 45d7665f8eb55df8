/*
 * Builds a zone so it can be played. load_zone resets the party's movement state and parks the
 * vehicles. On a full load it also clears the grid and has load_map copy the zone's map image into
 * each cell's raw colour. Those colours are matched against the base_tile table to give every cell
 * up to three terrain layers. layout_tile then runs over the interior to pick edge and corner tile
 * variants and extra solid cells. After that come colour-based passability overrides,
 * vehicle-specific solidity, NPC placement and lighting. Display entries for NPCs and the camera
 * setup run on every load. Each step reads what the earlier ones wrote, so their order cannot
 * change.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Plugin.StoreReview;
using Xamarin.Essentials;
#endregion

namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// z is the zone index, zx/zy the starting cell, vehicle the party's vehicle code. When
        /// full_load is false, only party state, vehicle coordinates, NPC display entries and the
        /// camera are updated. In that case the grid and npc_list keep whatever the previous full
        /// load left in them.
        /// </summary>
        private void load_zone(int z, int zx, int zy, int vehicle, bool full_load)
        {


            party.zone = z;
            // The on-foot speed in pixels per second. The vehicle checks further down raise it
            // only if the party is still in a vehicle after the dock and airship branches.
            party.speed_pps = 128;
            party.vehicle = vehicle;
            party.engaged_npc = 0;
            party.last_npc = 0;
            // These are cleared so that no fight countdown or movement progress from the previous
            // zone carries over.
            party.next_fight = party.next_round = party.moved = 0;
            fight_transitioning = -1;
            next_sel = 0;
            click = 0;

            // dock holds an NPC index. When the condition below holds, the party leaves its
            // vehicle and the boat is parked one cell below that NPC, in that NPC's zone.
            if (zone[party.zone].dock > 0)
            {
                // The boat is moved if NPC 163 has any status, or NPC 162 has none, or the boat
                // already has nonzero coordinates.
                if (npc[163].status != 0 || npc[162].status == 0 || (party.boat_x != 0 && party.boat_y != 0))
                {
                    party.vehicle = 0;
                    party.boat_x = npc[zone[party.zone].dock].x;
                    party.boat_y = npc[zone[party.zone].dock].y + 1;
                    party.boat_z = npc[zone[party.zone].dock].zone;
                }
            }

            // The airship is moved only when both the zone and the party already have nonzero
            // airship coordinates. The boat check above can also move the boat on its own.
            if (zone[party.zone].airship_x != 0 && zone[party.zone].airship_y != 0)
            {
                if (party.air_x != 0 && party.air_y != 0)
                {
                    party.vehicle = 0;
                    party.air_x = zone[party.zone].airship_x;
                    party.air_y = zone[party.zone].airship_y;
                    // The airship's zone is set to the zone's exit zone, not to z. It is therefore
                    // placed where the exit leads, even though its coordinates come from this
                    // zone.
                    party.air_z = zone[party.zone].exit.zone;
                }
            }

            // This runs after the dock and airship branches may have reset vehicle to 0. Example:
            // arriving by airship (vehicle 2) in a zone where the airship gets re-parked leaves
            // the speed at 128, not 320.
            if (party.vehicle == 1)
            {
                party.speed_pps = 192;
            }
            if (party.vehicle == 2)
            {
                party.speed_pps = 320;
            }

            if (full_load)
            {
                // This check uses > 0, while the dock branch above uses != 0. A negative
                // coordinate is stored there but is not copied onto the NPC here.
                if (party.boat_x > 0 && party.boat_y > 0)
                {
                    int b = NPC_VEHICLE_BOAT;
                    npc[b].x = party.boat_x;
                    npc[b].y = party.boat_y;
                }
                if (party.air_x > 0 && party.air_y > 0)
                {
                    int b = NPC_VEHICLE_AIR;
                    npc[b].x = party.air_x;
                    npc[b].y = party.air_y;
                }

                // All four party members start on the same spot, converted from cells to pixels at
                // 32 per cell. Example: zx 10, zy 5 gives (320, 160).
                for (int b = 0; b < 4; b++)
                {
                    pc[b].loc = new Vector2(zx * 32, zy * 32);
                }
                // The whole MAX_GRID_SIZE square is cleared, not just this zone's size, so a
                // smaller zone keeps nothing from a larger one. Cells start with the zone's
                // default solidity and a speed multiplier of 1.
                for (int y = 0; y < MAX_GRID_SIZE; y++)
                {
                    for (int x = 0; x < MAX_GRID_SIZE; x++)
                    {
                        grid[x, y].tile[0] = 0;
                        grid[x, y].tile[1] = 0;
                        grid[x, y].tile[2] = 0;
                        grid[x, y].light = 0;
                        grid[x, y].solid = zone[z].solid_default;
                        grid[x, y].npc = 0;
                        grid[x, y].elevation = 0;
                        for (int c = 0; c < 3; c++)
                        {
                            grid[x, y].base_tile[c] = 0;
                        }
                        grid[x, y].speed_mod = 1;
                    }
                }
                // This must follow the clear and come before the colour matching below, which
                // reads the raw values it writes.
                load_map(z, false);
                // The two-cell border is skipped so the neighbour reads here and in layout_tile
                // stay inside the grid. For each cell, the first active entry out of 100 whose
                // r/g/b equals the cell's raw colour wins. Cells that match nothing keep the
                // zone's default solidity and an all-zero layer set.
                for (int y = 2; y < zone[z].size - 2; y++)
                {
                    for (int x = 2; x < zone[z].size - 2; x++)
                    {
                        for (int b = 0; b < 100; b++)
                        {
                            if (base_tile[b].active == true && grid[x, y].raw[0] == base_tile[b].r && grid[x, y].raw[1] == base_tile[b].g && grid[x, y].raw[2] == base_tile[b].b)
                            {
                                for (int c = 0; c < 3; c++)
                                {
                                    // Each layer value is itself a base_tile index. The tile drawn
                                    // for a layer is that entry's tile, so a layer of 0 shows
                                    // base_tile[0].tile until layout_tile changes it.
                                    grid[x, y].base_tile[c] = base_tile[b].layer[c];
                                }
                                grid[x, y].speed_mod = base_tile[b].speed_mod;
                                grid[x, y].tile[0] = base_tile[base_tile[b].layer[0]].tile;
                                grid[x, y].tile[1] = base_tile[base_tile[b].layer[1]].tile;
                                grid[x, y].tile[2] = base_tile[base_tile[b].layer[2]].tile;
                                // Only solid code 1 blocks the cell itself. Codes 2 and 3 leave it
                                // passable, and layout_tile may then block its neighbours instead.
                                if (base_tile[b].solid == 1)
                                {
                                    grid[x, y].solid = 1;
                                }
                                else
                                {
                                    grid[x, y].solid = 0;
                                }
                                break;
                            }
                        }
                    }
                }

                // Where layer 1 holds an object entry, the ground under it is taken from a
                // neighbour whose layer 0 is not an object. The checks run left, right, up, down
                // and each later match overwrites g, so the lower neighbour wins when several
                // qualify. The left and upper neighbours were already handled in this same pass,
                // so their updated layer 0 is what gets read.
                for (int y = 2; y < zone[z].size - 2; y++)
                {
                    for (int x = 2; x < zone[z].size - 2; x++)
                    {
                        int v = grid[x, y].base_tile[1];
                        if (v > 0)
                        {
                            if (base_tile[v].obj == true)
                            {
                                int g = 0;
                                if (grid[x - 1, y].base_tile[0] > 0)
                                {
                                    if (base_tile[grid[x - 1, y].base_tile[0]].obj == false) g = grid[x - 1, y].base_tile[0];
                                }
                                if (grid[x + 1, y].base_tile[0] > 0)
                                {
                                    if (base_tile[grid[x + 1, y].base_tile[0]].obj == false) g = grid[x + 1, y].base_tile[0];
                                }
                                if (grid[x, y - 1].base_tile[0] > 0)
                                {
                                    if (base_tile[grid[x, y - 1].base_tile[0]].obj == false) g = grid[x, y - 1].base_tile[0];
                                }
                                if (grid[x, y + 1].base_tile[0] > 0)
                                {
                                    if (base_tile[grid[x, y + 1].base_tile[0]].obj == false) g = grid[x, y + 1].base_tile[0];
                                }
                                if (g > 0)
                                {
                                    grid[x, y].base_tile[0] = g;
                                    grid[x, y].tile[0] = base_tile[g].tile;
                                    // The object's own layer-1 entry replaces layer 1 here.
                                    // Example: with base_tile[v].layer[1] equal to w, the cell's
                                    // layer 1 becomes w and its tile becomes base_tile[w].tile.
                                    grid[x, y].base_tile[1] = base_tile[v].layer[1];
                                    grid[x, y].tile[1] = base_tile[base_tile[v].layer[1]].tile;
                                }
                            }
                        }
                    }
                }

                // These loops are bounded by the zone's h and w, while the passes above use size.
                // layout_tile also writes into neighbouring cells, so cells laid out later in this
                // raster order can overwrite tiles set by earlier ones.
                for (int y = 2; y < zone[z].h - 2; y++)
                {
                    for (int x = 2; x < zone[z].w - 2; x++)
                    {
                        layout_tile(x, y);
                    }
                }

                // This runs after layout, so these two raw colours stay passable even if
                // layout_tile marked them solid as a neighbour of a bordered region.
                for (int y = 2; y < zone[z].h - 2; y++)
                {
                    for (int x = 2; x < zone[z].w - 2; x++)
                    {
                        if (grid[x, y].raw[0] == 255 && grid[x, y].raw[1] == 0 && grid[x, y].raw[2] == 255)
                        {
                            grid[x, y].solid = 0;
                        }
                        if (grid[x, y].raw[0] == 254 && grid[x, y].raw[1] == 254 && grid[x, y].raw[2] == 254)
                        {
                            grid[x, y].solid = 0;
                        }
                    }
                }

                if (party.vehicle != 0)
                {
                    for (int y = 0; y < MAX_GRID_SIZE; y++)
                    {
                        for (int x = 0; x < MAX_GRID_SIZE; x++)
                        {
                            // Only vehicle 1 changes solidity here. Tiles 341 and 343 on layer 0
                            // are blocked, any other cell with layers is blocked, and cells with
                            // no base layers at all become passable. Vehicle 2 leaves the solidity
                            // from the steps above as it is.
                            if (party.vehicle == 1)
                            {
                                if (grid[x, y].tile[0] == 341 || grid[x, y].tile[0] == 343)
                                {
                                    grid[x, y].solid = 1;
                                }
                                else
                                {
                                    if (grid[x, y].base_tile[0] == 0 && grid[x, y].base_tile[1] == 0 && grid[x, y].base_tile[2] == 0)
                                    {
                                        grid[x, y].solid = 0;
                                    }
                                    else
                                    {
                                        grid[x, y].solid = 1;
                                    }
                                }
                            }
                        }
                    }
                }

                // npc_list is rebuilt only on a full load. The display pass further down reads it
                // on every load, including partial ones.
                for (int b = 0; b < 250; b++)
                {
                    npc_list[b] = 0;
                }

                // e is the next free slot in npc_list. Pass 0 adds NPCs whose r is negative and
                // pass 1 adds the rest, so the list is ordered by that split and then by index.
                int e = 0;
                for (int d = 0; d < 2; d++)
                {
                    for (int b = 0; b < MAX_NPC; b++)
                    {
                        // The NPC standing for the vehicle the party is currently riding is
                        // skipped, so it is neither listed nor placed on the map.
                        if (party.vehicle != 1 || b != NPC_VEHICLE_BOAT)
                        {
                            if (party.vehicle != 2 || b != NPC_VEHICLE_AIR)
                            {
                                // NPC 19 is always listed regardless of its zone or active flag.
                                // It is then reset to cell (0, 0) with status 0.
                                if (b == 19 || (npc[b].zone == z && npc[b].active))
                                {

                                    if ((d == 0 && npc[b].r < 0) || (d == 1 && npc[b].r >= 0))
                                    {
                                        if (b == 19)
                                        {
                                            npc[b].x = npc[b].y = 0;
                                            npc[b].status = 0;
                                        }
                                        npc_list[e] = b;
                                        e++;
                                        // Reset NPCs get their default status and solidity back.
                                        // This happens before the status-4 check below, so a reset
                                        // status decides whether solid_after_use applies.
                                        if (npc[b].reset_on_zone == true)
                                        {
                                            if (full_load)
                                            {
                                                npc[b].status = npc[b].status_default;
                                                npc[b].solid = npc[b].default_solid;
                                            }
                                        }
                                        // An NPC with status 4 uses solid_after_use instead of its
                                        // normal solidity. A negative solid_after_use means there
                                        // is no override.
                                        if (npc[b].status == 4 && npc[b].solid_after_use >= 0)
                                        {
                                            npc[b].solid = npc[b].solid_after_use;
                                        }
                                        // This is called only after status and solidity are
                                        // settled for this load.
                                        place_npc(b);
                                        // NPCs with tile 254 light a radius of 5 cells. The cell
                                        // to their left is set fully lit first. Then each cell
                                        // closer than 5 by get_distance gains 1 − r/5 and is
                                        // clamped to 0..1. Example: at distance 2.5 a cell gains
                                        // 0.5. Overlapping lights add up until they reach 1.
                                        if (npc[b].tile[0] == 254)
                                        {
                                            grid[npc[b].x - 1, npc[b].y].light = 1f;
                                            for (int y = npc[b].y - 5; y <= npc[b].y + 5; y++)
                                            {
                                                for (int x = npc[b].x - 5; x <= npc[b].x + 5; x++)
                                                {
                                                    if (x >= 0 && x < MAX_GRID_SIZE && y >= 0 && y < MAX_GRID_SIZE)
                                                    {
                                                        float r = get_distance(x, y, npc[b].x, npc[b].y);
                                                        if (r < 5)
                                                        {
                                                            grid[x, y].light += 1 - r / 5;
                                                            if (grid[x, y].light < 0) grid[x, y].light = 0;
                                                            if (grid[x, y].light > 1) grid[x, y].light = 1;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // This runs on every load. Slot value 0 is treated as empty, so NPC index 0 never gets
            // a display entry here.
            for (int b = 0; b < 250; b++)
            {
                int c = npc_list[b];
                if (c > 0)
                {
                    // NPCs with tile 258 get a 32×32 world-space display rectangle, shifted 16
                    // pixels right of the NPC's pixel location.
                    if (npc[c].tile[0] == 258)
                    {
                        Rectangle r;
                        r = new Rectangle((int)npc[c].loc.X + 16, (int)npc[c].loc.Y, 32, 32);
                        int d = add_disp(ref r, 250, "", 0, 1, 1);
                        disp[d].world = true;
                    }
                }
            }

            // NPC 19 is twinkled only when it has status 2, is active and belongs to the current
            // zone.
            if (npc[19].status == 2 && party.zone == npc[19].zone && npc[19].active == true)
            {
                twinkle_npc(19);
            }

            // Position and target are both set, so the camera starts on the first party member and
            // does not pan in from its old spot.
            camera.loc.X = camera.target.X = pc[0].loc.X;
            camera.loc.Y = camera.target.Y = pc[0].loc.Y;
            // The target zoom starts from the zone's zoom and is doubled on mobile. If fewer than
            // 6 tiles of FISH_TS × zoom pixels fit into BASE_H, it is divided by 3. Example: a
            // target of 3.0 becomes 1.0.
            camera.zoom_target = zone[z].zoom;
            if (IsMobile()) camera.zoom_target *= 2.0f;
            if (BASE_H / (FISH_TS * camera.zoom_target) < 6)
            {
                camera.zoom_target /= 3;
            }
            // The starting zoom is 1 when the target is above 1 and 2 otherwise. This choice is
            // made before the airship halving below, so it uses the unhalved target.
            if (camera.zoom_target > 1)
            {
                camera.zoom = 1;
                camera.zoom_speed = 1;
            }
            else
            {
                camera.zoom = 2;
                camera.zoom_speed = 1;
            }

            // The camera moves at twice the party speed. Example: the boat's 192 px/s gives 384.
            camera.speed = party.speed_pps * 2;
            // The airship views more of the map. Example: a target of 1.5 starts the zoom at 1,
            // then the target becomes 0.75.
            if (party.vehicle == 2)
            {
                camera.zoom_target /= 2;
            }

        }

        /// <summary>
        /// Reads the zone's map image "map_" + z from the maps folder. Each pixel's colour goes
        /// into the raw R, G, B bytes of the grid cell with the same coordinates. The texture's
        /// width and height must not exceed the grid dimensions.
        /// </summary>
        private void load_map(int z, bool elevation)
        {
            string s = "map_" + z;
            // A separate ContentManager, created on first use, is used so that Unload below
            // releases only the map texture and not the game's other content.
            if (mapContentManager == null) { mapContentManager = new ContentManager(Content.ServiceProvider, Content.RootDirectory); }
            mapTexture = mapContentManager.Load<Texture2D>("Content/maps/" + s);
            // GetData fills an array that must hold exactly width × height colours.
            mapColorMap = new Color[mapTexture.Width * mapTexture.Height];
            mapTexture.GetData<Color>(mapColorMap);
            // co walks the row-major array returned by GetData. Its order matches the y-outer,
            // x-inner loops, so pixel (x, y) sits at index y × width + x.
            int co = 0;
            for (int y = 0; y < mapTexture.Height; y++)
            {
                for (int x = 0; x < mapTexture.Width; x++)
                {
                    var col = mapColorMap[co];
                    grid[x, y].raw[2] = col.B;
                    grid[x, y].raw[1] = col.G;
                    grid[x, y].raw[0] = col.R;
                    co++;
                }
            }
            // The pixel colours are already in mapColorMap and the grid at this point, so the
            // texture is no longer needed.
            mapContentManager.Unload();
        }

        /// <summary>
        /// For each of the three layers, picks a tile variant from the base entry's layout code.
        /// The variant depends on which of the four neighbours have a different base on that layer:
        /// a4 counts a different cell above, a1 below, a2 left and a3 right. Variants are offsets
        /// from base_tile[t].tile. Several modes write into neighbouring cells, into layer 0 or
        /// into layer c + 1. Later checks within a mode overwrite earlier ones, so the order of the
        /// ifs decides the result.
        /// </summary>
        private void layout_tile(int x, int y)
        {
            for (int c = 0; c < 3; c++)
            {
                int t = grid[x, y].base_tile[c];
                int u, i, b, a, k, a1, a2, a3, a4, b1, b2, f1, f2;
                // A layer of 0 is empty and gets no layout, though the check on t 11 further down
                // still runs.
                if (t > 0)
                {
                    // The counters are reset for every layer so one layer's edges cannot affect
                    // the next.
                    a1 = 0; a2 = 0; a3 = 0; a4 = 0;
                    b1 = 0; b2 = 0; f1 = 0; f2 = 0;
                    // Layout 1 keeps the border inside the region. Offsets −4..+4 form a block
                    // three tiles wide around the base tile: ±3 for the upper and lower edges, ±1
                    // for the left and right edges and ±2/±4 for corners. Example: with different
                    // cells above and to the left, a4 and a2 are set and the tile becomes base −
                    // 4.
                    if (base_tile[t].layout == 1)
                    {
                        if (grid[x, y - 1].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 3;
                            a4++;
                        }
                        if (grid[x, y + 1].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 3;
                            a1++;
                        }
                        if (grid[x - 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 1;
                            a2++;
                        }
                        if (grid[x + 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 1;
                            a3++;
                        }
                        // The corner checks run after the edge checks and override them. If three
                        // sides differ, the last matching corner wins. Example: with top, left and
                        // right different, base − 2 replaces base − 4.
                        if (a4 > 0 && a2 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 4;
                        }
                        if (a4 > 0 && a3 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 2;
                        }
                        if (a2 > 0 && a1 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 2;
                        }
                        if (a3 > 0 && a1 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 4;
                        }
                        // With solid code 2 the cell stays passable but each differing neighbour
                        // is blocked, making a solid ring just outside the region.
                        if (base_tile[t].solid == 2)
                        {
                            if (a2 > 0)
                            {
                                grid[x - 1, y].solid = 1;
                            }
                            if (a3 > 0)
                            {
                                grid[x + 1, y].solid = 1;
                            }
                            if (a4 > 0)
                            {
                                grid[x, y - 1].solid = 1;
                            }
                            if (a1 > 0)
                            {
                                grid[x, y + 1].solid = 1;
                            }
                        }
                    }
                    else if (base_tile[t].layout == 2 || base_tile[t].layout == 3)
                    {
                        // Layouts 2 and 3 draw the border in the neighbouring cells, not in the
                        // cell itself, using offsets with a row stride of 10: −11/−10/−9 above, ±2
                        // at the sides and +9/+10/+11 below. Layout 3 (cu 1) puts the top border
                        // two rows up, with a base − 5 tile in the row directly above.
                        int cu = 0;
                        if (base_tile[t].layout == 3) cu = 1;
                        u = c;
                        if (grid[x, y - 1].base_tile[c] != t)
                        {
                            if (grid[x - 1, y].base_tile[c] != t)
                            {
                                grid[x - 1, y - (1 + cu)].tile[u] = base_tile[t].tile - 11;
                            }
                            if (grid[x + 1, y].base_tile[c] != t)
                            {
                                grid[x + 1, y - (1 + cu)].tile[u] = base_tile[t].tile - 9;
                            }
                            if (cu > 0)
                            {
                                grid[x, y - 1].tile[u] = base_tile[t].tile - 5;
                            }
                            grid[x, y - (1 + cu)].tile[u] = base_tile[t].tile - 10;
                            a4++;
                        }
                        if (grid[x, y + 1].base_tile[c] != t)
                        {
                            if (grid[x - 1, y].base_tile[c] != t)
                            {
                                grid[x - 1, y + 1].tile[u] = base_tile[t].tile + 9;
                            }
                            if (grid[x + 1, y].base_tile[c] != t)
                            {
                                grid[x + 1, y + 1].tile[u] = base_tile[t].tile + 11;
                            }
                            grid[x, y + 1].tile[u] = base_tile[t].tile + 10;
                            a1++;
                        }
                        if (grid[x - 1, y].base_tile[c] != t)
                        {
                            grid[x - 1, y].tile[u] = base_tile[t].tile - 2;
                            a2++;
                        }
                        if (grid[x + 1, y].base_tile[c] != t)
                        {
                            grid[x + 1, y].tile[u] = base_tile[t].tile + 2;
                            a3++;
                        }
                        // When the upper edge and a side are both open, the side piece is also
                        // placed cu rows higher so it lines up with the raised top border of
                        // layout 3.
                        if (a4 > 0 && a3 > 0)
                        {
                            grid[x + 1, y - cu].tile[u] = base_tile[t].tile + 2;
                        }
                        if (a4 > 0 && a2 > 0)
                        {
                            grid[x - 1, y - cu].tile[u] = base_tile[t].tile - 2;
                        }
                        // These are inner corners: the top is open but a diagonal cell above
                        // belongs to the region. The top border piece becomes base − 4, or base −
                        // 6 for the right diagonal. If both diagonals match, base − 6 wins because
                        // it is written last.
                        if (a4 > 0 && grid[x - 1, y - 1].base_tile[c] == t)
                        {
                            f2++;
                            grid[x, y - (1 + cu)].tile[u] = base_tile[t].tile - 4;
                            if (cu > 0)
                            {
                                grid[x, y - 1].tile[u] = base_tile[t].tile + 1;
                            }
                        }
                        if (a4 > 0 && grid[x + 1, y - 1].base_tile[c] == t)
                        {
                            f1++;
                            grid[x, y - (1 + cu)].tile[u] = base_tile[t].tile - 6;
                            if (cu > 0)
                            {
                                grid[x, y - 1].tile[u] = base_tile[t].tile - 1;
                            }
                        }
                        // Likewise, a side piece becomes base + 4 or base + 6 when the cell
                        // diagonally above on that side belongs to the region.
                        if (a2 > 0 && grid[x - 1, y - 1].base_tile[c] == t)
                        {
                            b2++;
                            grid[x - 1, y].tile[u] = base_tile[t].tile + 4;
                        }
                        if (a3 > 0 && grid[x + 1, y - 1].base_tile[c] == t)
                        {
                            b1++;
                            grid[x + 1, y].tile[u] = base_tile[t].tile + 6;
                        }
                        // Codes 2 and 3 block every differing neighbour. Code 3 then reopens the
                        // cell above at inner corners and blocks the diagonal cell and the cell
                        // two rows up instead.
                        if (base_tile[t].solid == 2 || base_tile[t].solid == 3)
                        {
                            if (a2 > 0)
                            {
                                grid[x - 1, y].solid = 1;
                            }
                            if (a3 > 0)
                            {
                                grid[x + 1, y].solid = 1;
                            }
                            if (a4 > 0)
                            {
                                grid[x, y - 1].solid = 1;
                            }
                            if (a1 > 0)
                            {
                                grid[x, y + 1].solid = 1;
                            }
                            if (base_tile[t].solid == 3)
                            {
                                if (f1 > 0)
                                {
                                    grid[x, y - 1].solid = 0;
                                    grid[x - 1, y - 1].solid = 1;
                                    grid[x, y - 2].solid = 1;
                                }
                                if (f2 > 0)
                                {
                                    grid[x, y - 1].solid = 0;
                                    grid[x + 1, y - 1].solid = 1;
                                    grid[x, y - 2].solid = 1;
                                }
                            }
                        }
                    }
                    else if (base_tile[t].layout == 5)
                    {
                        // Layout 5 only places base − 1 on the next layer up in the cell above.
                        // The cell's own tile stays as the colour matching set it.
                        grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 1;
                    }
                    else if (base_tile[t].layout == 0)
                    {
                        // Layout 0 resets the tile to the plain base tile, undoing any change an
                        // earlier neighbour's layout wrote into this cell on this layer.
                        grid[x, y].tile[c] = base_tile[t].tile;
                    }
                    else if (base_tile[t].layout == 7)
                    {
                        // Layout 7 changes the tile only when three or four sides differ.
                        // Otherwise the matching pass's tile is kept. Example: with right, down
                        // and up different, the tile is base − 2. With all four different, every
                        // check passes and base − 4 is written last.
                        if (grid[x, y - 1].base_tile[c] != t)
                        {
                            a4++;
                        }
                        if (grid[x, y + 1].base_tile[c] != t)
                        {
                            a1++;
                        }
                        if (grid[x - 1, y].base_tile[c] != t)
                        {
                            a2++;
                        }
                        if (grid[x + 1, y].base_tile[c] != t)
                        {
                            a3++;
                        }

                        if (a3 > 0 && a1 > 0 && a4 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 2;
                        }
                        if (a2 > 0 && a1 > 0 && a4 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 1;
                        }
                        if (a3 > 0 && a2 > 0 && a4 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 3;
                        }
                        if (a2 > 0 && a1 > 0 && a3 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 4;
                        }
                    }
                    else if (base_tile[t].layout == 4)
                    {
                        // Layout 4 treats the cell as a horizontal run. At an open left or right
                        // end, the tile takes the end variant and layer 0 takes the neighbour's
                        // ground tile. When both ends are open, the tile is base + 2 and the
                        // ground comes from the cell below.
                        if (grid[x - 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 1;
                            grid[x, y].tile[0] = base_tile[grid[x - 1, y].base_tile[0]].tile;
                        }
                        if (grid[x + 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 1;
                            grid[x, y].tile[0] = base_tile[grid[x + 1, y].base_tile[0]].tile;
                        }
                        if (grid[x + 1, y].base_tile[c] != t && grid[x - 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 2;
                            grid[x, y].tile[0] = base_tile[grid[x, y + 1].base_tile[0]].tile;
                        }
                        // The cell above gets a cap on layer c + 1. It is base − 4 on an open top,
                        // base − 5 or − 3 at the left or right end and base − 6 at both ends. When
                        // the cell above belongs to the region, it gets base − 2.
                        if (grid[x, y - 1].base_tile[c] != t)
                        {
                            grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 4;
                            if (grid[x - 1, y].base_tile[c] != t)
                            {
                                grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 5;
                            }
                            if (grid[x + 1, y].base_tile[c] != t)
                            {
                                grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 3;
                            }
                            if (grid[x - 1, y].base_tile[c] != t && grid[x + 1, y].base_tile[c] != t)
                            {
                                grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 6;
                            }
                        }
                        else
                        {
                            grid[x, y - 1].tile[c + 1] = base_tile[t].tile - 2;
                        }
                        // Interior cells get variation: every cell where (x + y) is divisible by 3
                        // and both sides belong to the region changes. If the cell below has base
                        // 5, the tile becomes base + 3. Otherwise parity picks base + 4 or + 5.
                        // Example: (4, 2) sums to 6 and gets + 4, while (5, 4) sums to 9 and gets
                        // + 5.
                        if ((x + y) % 3 == 0)
                        {
                            if (grid[x, y + 1].base_tile[c] == 5)
                            {
                                if (grid[x + 1, y].base_tile[c] == t && grid[x - 1, y].base_tile[c] == t)
                                {
                                    grid[x, y].tile[c] = base_tile[t].tile + 3;
                                }
                            }
                            else if (grid[x + 1, y].base_tile[c] == t && grid[x - 1, y].base_tile[c] == t)
                            {
                                if ((x + y) % 2 == 0)
                                {
                                    grid[x, y].tile[c] = base_tile[t].tile + 4;
                                }
                                else
                                {
                                    grid[x, y].tile[c] = base_tile[t].tile + 5;
                                }
                            }
                        }
                    }
                    else if (base_tile[t].layout == 11)
                    {
                        // Layout 11 treats the shared entry q like t when looking for edges, so
                        // the two entries join without a border between them. Side edges are ± 1
                        // and vertical edges ± 4. The lower corners are + 5 and + 3 and set b1 or
                        // b2. The upper corners are − 3 and − 5 and set f1 or f2.
                        int q = base_tile[t].shared;
                        if (grid[x - 1, y].base_tile[c] != t && grid[x - 1, y].base_tile[c] != q)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 1;
                            a2++;
                        }
                        if (grid[x + 1, y].base_tile[c] != t && grid[x + 1, y].base_tile[c] != q)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 1;
                            a3++;
                        }
                        if (grid[x, y + 1].base_tile[c] != t && grid[x, y + 1].base_tile[c] != q)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 4;
                            a1++;
                        }
                        if (grid[x, y - 1].base_tile[c] != t && grid[x, y - 1].base_tile[c] != q)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 4;
                            a4++;
                        }
                        if (a1 > 0 && a3 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 5;
                            b1++;
                        }
                        if (a1 > 0 && a2 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 3;
                            b2++;
                        }
                        // When only a side is open, layer 0 is filled with that neighbour's tile
                        // on the same layer so the gap shows the adjacent terrain.
                        if (a2 > 0 && a1 == 0 && a4 == 0)
                        {
                            grid[x, y].tile[0] = base_tile[grid[x - 1, y].base_tile[c]].tile;
                        }
                        if (a3 > 0 && a1 == 0 && a4 == 0)
                        {
                            grid[x, y].tile[0] = base_tile[grid[x + 1, y].base_tile[c]].tile;
                        }
                        if (a4 > 0 && a3 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 3;
                            f1++;
                            // An upper corner or open top that sits under a layout-10 cell falls
                            // back to the plain base tile, which is cleared further down.
                            if (base_tile[grid[x, y - 1].base_tile[c]].layout == 10)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile;
                            }
                            else
                            {
                                grid[x, y].tile[0] = base_tile[grid[x + 1, y].base_tile[c]].tile;
                            }
                        }
                        else if (a4 > 0 && a2 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile - 5;
                            f2++;
                            if (base_tile[grid[x, y - 1].base_tile[c]].layout == 10)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile;
                            }
                            else
                            {
                                grid[x, y].tile[0] = base_tile[grid[x - 1, y].base_tile[c]].tile;
                            }
                        }
                        else if (a4 > 0 && base_tile[grid[x, y - 1].base_tile[c]].layout == 10)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile;
                        }

                        // Between a layout-10 column and a cell of t above and below, the code
                        // scans that column upward, down to row 2, until it reaches a cell that is
                        // not layout 10. If that cell is not t, both this cell's tile on layer c
                        // and its layer 0 are cleared.
                        if (base_tile[grid[x - 1, y].base_tile[c]].layout == 10 || base_tile[grid[x + 1, y].base_tile[c]].layout == 10)
                        {
                            if (grid[x, y - 1].base_tile[c] == t && grid[x, y + 1].base_tile[c] == t)
                            {
                                if (base_tile[grid[x - 1, y].base_tile[c]].layout == 10)
                                { u = x - 1; } else { u = x + 1; }
                                b = 0;
                                for (int j = y; j > 1; j--)
                                {
                                    if (base_tile[grid[u, j].base_tile[c]].layout != 10)
                                    {
                                        if (grid[u, j].base_tile[c] != t)
                                        {
                                            b = 1;
                                        }
                                        break;
                                    }
                                }
                                if (b == 1)
                                {
                                    grid[x, y].tile[0] = grid[x, y].tile[c] = 0;
                                }
                            }
                        }

                        // With the lower edge open, the code scans down the column. b counts a run
                        // of layout-10 cells and a keeps the longest run. A layout-11 cell resets
                        // the run and anything else stops the scan. Example: below this cell come
                        // two layout-10 cells and then other terrain, so a is 2.
                        if (a1 > 0)
                        {
                            a = 0; b = 0;
                            for (int j = y; j < zone[party.zone].h - 2; j++)
                            {
                                if (base_tile[grid[x, j].base_tile[c]].layout == 10)
                                {
                                    b++;
                                    if (b > a)
                                    {
                                        a = b;
                                    }
                                }
                                else if (base_tile[grid[x, j].base_tile[c]].layout == 11)
                                {
                                    b = 0;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // b is reused as an offset: + 1 after a lower-right corner, − 1 after
                            // a lower-left one, otherwise 0.
                            if (b1 > 0)
                            {
                                b = 1;
                            }
                            else if (b2 > 0)
                            {
                                b = -1;
                            }
                            else if (a1 > 0)
                            {
                                b = 0;
                            }

                            // This second walk down the column sets layer 0: the start cell takes
                            // the tile of the base below it, and each layout-10 cell takes its own
                            // base tile, each plus b. At the first other cell, a cell of t within
                            // a + 1 steps copies the tile above it. Otherwise the cell above gets
                            // its base tile + 4 + b. k counts the steps taken.
                            k = 0;
                            for (int j = y; j < zone[party.zone].h - 2; j++)
                            {
                                if (y == j)
                                {
                                    grid[x, j].tile[0] = base_tile[grid[x, j + 1].base_tile[c]].tile + b;
                                }
                                else
                                {
                                    if (base_tile[grid[x, j].base_tile[c]].layout == 10)
                                    {
                                        grid[x, j].tile[c] = grid[x, j].tile[0] = 0;
                                        grid[x, j].tile[0] = base_tile[grid[x, j].base_tile[c]].tile + b;
                                    }
                                    else
                                    {
                                        if (grid[x, j].base_tile[c] == t && k <= a)
                                        {
                                            grid[x, j].tile[0] = 0;
                                            grid[x, j].tile[0] = base_tile[grid[x, j - 1].base_tile[c]].tile + b;
                                        }
                                        else
                                        {
                                            grid[x, j - 1].tile[c] = grid[x, j - 1].tile[0] = 0;
                                            grid[x, j - 1].tile[c] = base_tile[grid[x, j - 1].base_tile[c]].tile + 4 + b;
                                        }
                                        break;
                                    }
                                }
                                k++;
                            }
                        }

                        // Any layer still showing the plain base tile after all of this is set to
                        // 0.
                        if (grid[x, y].tile[c] == base_tile[t].tile)
                        {
                            grid[x, y].tile[c] = 0;
                        }
                        if (grid[x, y].tile[0] == base_tile[t].tile)
                        {
                            grid[x, y].tile[0] = 0;
                        }

                    }
                    else if (base_tile[t].layout == 10)
                    {

                    }
                    else if (base_tile[t].layout == 6)
                    {
                        // Layout 6 always puts the base tile on layer 0 and picks an overlay. Open
                        // top gives + 1, bottom + 2, both + 4, left + 7, right + 8, both sides +
                        // 9. Upper corners give + 3 and + 5, lower corners + 15 and + 17. Each
                        // later check overrides the earlier ones.
                        u = c;
                        grid[x, y].tile[0] = base_tile[t].tile;
                        if (grid[x, y - 1].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 1;
                            a4++;
                        }
                        if (grid[x, y + 1].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 2;
                            a1++;
                        }
                        if (a4 > 0 && a1 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 4;
                        }
                        if (grid[x - 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 7;
                            a2++;
                        }
                        if (grid[x + 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 8;
                            a3++;
                        }
                        if (a2 > 0 && a3 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 9;
                        }
                        if (a2 > 0 && a4 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 3;
                            b2++;
                        }
                        if (a3 > 0 && a4 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 5;
                            b1++;
                        }
                        if (a2 > 0 && a1 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 15;
                            f2++;
                        }
                        if (a3 > 0 && a1 > 0)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 17;
                            f1++;
                        }
                        // Dead ends open on one side only get + 14, + 13, + 12 or + 6. If the
                        // entry has an exit cap group and layer 0 two cells past the end is 0, the
                        // end becomes a straight piece instead. The cell past the end then gets
                        // the group value on layer 0: + 1 to the right, + 0 to the left, + 2
                        // above, + 3 below.
                        if (a3 > 0 && a1 > 0 && a4 > 0)
                        {
                            i = base_tile[t].tile + 14;
                            if (base_tile[t].exit_cap_group > 0 && grid[x + 2, y].tile[0] == 0)
                            {
                                i = base_tile[t].tile + 4;
                                grid[x + 1, y].tile[0] = base_tile[t].exit_cap_group + 1;
                            }
                            grid[x, y].tile[c] = i;
                        }
                        if (a2 > 0 && a1 > 0 && a4 > 0)
                        {
                            i = base_tile[t].tile + 13;
                            if (base_tile[t].exit_cap_group > 0 && grid[x - 2, y].tile[0] == 0)
                            {
                                i = base_tile[t].tile + 4;
                                grid[x - 1, y].tile[0] = base_tile[t].exit_cap_group;
                            }
                            grid[x, y].tile[c] = i;
                            // A left dead end whose base matches the cell two to the left is
                            // bridged. The gap gets bridge_tile and both ends become base + 4. The
                            // upward check below does the same with bridge_tile + 1 and base + 9.
                            if (base_tile[t].bridge_tile > 0 && grid[x, y].base_tile[c] == grid[x - 2, y].base_tile[c])
                            {
                                grid[x - 1, y].tile[c] = base_tile[t].bridge_tile;
                                grid[x, y].tile[c] = grid[x - 2, y].tile[c] = base_tile[t].tile + 4;
                            }
                        }
                        if (a3 > 0 && a2 > 0 && a4 > 0)
                        {
                            i = base_tile[t].tile + 12;
                            if (base_tile[t].exit_cap_group > 0 && grid[x, y - 2].tile[0] == 0)
                            {
                                i = base_tile[t].tile + 9;
                                grid[x, y - 1].tile[0] = base_tile[t].exit_cap_group + 2;
                            }
                            grid[x, y].tile[c] = i;
                            if (base_tile[t].bridge_tile > 0 && grid[x, y].base_tile[c] == grid[x, y - 2].base_tile[c])
                            {
                                grid[x, y - 1].tile[c] = base_tile[t].bridge_tile + 1;
                                grid[x, y].tile[c] = grid[x, y - 2].tile[c] = base_tile[t].tile + 9;
                            }
                        }
                        if (a2 > 0 && a1 > 0 && a3 > 0)
                        {
                            i = base_tile[t].tile + 6;
                            if (base_tile[t].exit_cap_group > 0 && grid[x, y + 2].tile[0] == 0)
                            {
                                i = base_tile[t].tile + 9;
                                grid[x, y + 1].tile[0] = base_tile[t].exit_cap_group + 3;
                            }
                            grid[x, y].tile[c] = i;
                        }
                        // An isolated cell with all four neighbours different overrides everything
                        // above with base + 10.
                        if ((grid[x - 1, y].base_tile[c] != grid[x, y].base_tile[c]) && (grid[x + 1, y].base_tile[c] != grid[x, y].base_tile[c]) && (grid[x, y - 1].base_tile[c] != grid[x, y].base_tile[c]) && (grid[x, y + 1].base_tile[c] != grid[x, y].base_tile[c]))
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 10;
                        }
                    }
                    else if (base_tile[t].layout == 8)
                    {
                        // Layout 8 draws a block. A cell with both vertical neighbours different
                        // becomes + 1, and one with both horizontal neighbours different becomes +
                        // 3, also putting + 4 on layer 2 above if the top is open. Otherwise the
                        // corners use 0, 2, 6 and 8, as in a block three tiles wide, and edge
                        // cells keep their matched tile.
                        u = c;
                        if (grid[x, y - 1].base_tile[c] != t && grid[x, y + 1].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 1;
                        }
                        else if (grid[x - 1, y].base_tile[c] != t && grid[x + 1, y].base_tile[c] != t)
                        {
                            grid[x, y].tile[c] = base_tile[t].tile + 3;
                            if (grid[x, y - 1].base_tile[c] != t)
                            {
                                grid[x, y - 1].tile[2] = base_tile[t].tile + 4;
                            }
                        }
                        else
                        {
                            if (grid[x - 1, y].base_tile[u] != t && grid[x, y - 1].base_tile[c] != t)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile;
                            }
                            if (grid[x + 1, y].base_tile[u] != t && grid[x, y - 1].base_tile[c] != t)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile + 2;
                            }
                            if (grid[x - 1, y].base_tile[u] != t && grid[x, y + 1].base_tile[c] != t)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile + 6;
                            }
                            if (grid[x + 1, y].base_tile[u] != t && grid[x, y + 1].base_tile[c] != t)
                            {
                                grid[x, y].tile[c] = base_tile[t].tile + 8;
                            }
                        }
                    }

                    // tile_under is applied after every layout mode, so it replaces any ground
                    // layer 0 chosen above.
                    if (base_tile[t].tile_under > 0)
                    {
                        grid[x, y].tile[0] = base_tile[t].tile_under;
                    }
                }

                // For base 11, once this cell and the cells above, left and above-left all show
                // 438 on this layer, the 2×2 block becomes 496–499 in raster order. Cells are
                // visited left to right and top to bottom, so the block is completed at its
                // lower-right cell.
                if (t == 11)
                {
                    i = 438;
                    if (grid[x, y].tile[c] == i && grid[x, y].tile[c] == i && grid[x - 1, y - 1].tile[c] == i && grid[x, y - 1].tile[c] == i && grid[x - 1, y].tile[c] == i)
                    {
                        grid[x - 1, y - 1].tile[c] = 496;
                        grid[x, y - 1].tile[c] = 497;
                        grid[x - 1, y].tile[c] = 498;
                        grid[x, y].tile[c] = 499;
                    }
                }
            }
        }
    }
}
