/*
 * Builds entries of the shared npc array by index, one builder per kind: plain talkers, message
 * triggers, shops, fights, doors, switches, containers, decor, breakables and portals. Most
 * builders start with add_npc_object for zone, grid cell and base tile. They then set only the
 * fields their kind needs, storing texts through add_strpack. place_npc must run after a builder
 * has filled x, y, tile, status and solid. It turns the grid cell into a pixel position and
 * registers the npc in grid through update_npc_grid. twinkle_npc spawns a burst of yellow
 * particles over an npc's current location.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xamarin.Essentials;
using Android.Content;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Sets r to 0, overriding the -1 that add_npc_object writes. tile_used[0] equals t, so the
        /// tile does not change when the npc is used.
        /// </summary>
        void add_npc(int n, int z, int x, int y, int t, string dialogue)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].text_str = add_strpack(dialogue);
            npc[num].r = 0;
            npc[num].face = 0;
            npc[num].tile_used[0] = t;
            // Tiles 3932 through 4280 get r = 1 instead: t = 4000 gives 1, while t = 4281 stays 0.
            if (t >= 3932 && t <= 4280)
            {
                npc[num].r = 1;
            }
        }

        /// <summary>
        /// Built on add_npc with tile 0, so it has no sprite of its own. solid = 0 lets the player
        /// walk onto the cell, and reach is stored for this kind alone.
        /// </summary>
        void add_npc_message(int n, int z, int x, int y, int reach, string dialogue)
        {
            int num = n;
            add_npc(num, z, x, y, 0, dialogue);
            npc[num].text_str = add_strpack(dialogue);
            npc[num].r = 0;
            npc[num].face = 0;
            npc[num].solid = 0;
            npc[num].reach = reach;
            npc[num].status_after_use = 0;
        }

        /// <summary>
        /// Keeps the r = -1 from add_npc_object. shop = 2 and the stored shop name and inventory
        /// index are all this builder adds.
        /// </summary>
        void add_npc_shop(int n, int z, int x, int y, int t, string dialogue, string shop_name, int shop_inv)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].text_str = add_strpack(dialogue);
            npc[num].shop = 2;
            npc[num].shop_name_str = add_strpack(shop_name);
            npc[num].shop_inv = shop_inv;
        }

        /// <summary>
        /// Starts at status 1 with locked[0] = 100 and locked_num[0] = 1. text is stored as the
        /// locked text and text_win as the normal text. fight_premade records which prepared fight
        /// the npc triggers.
        /// </summary>
        void add_npc_fight(int n, int z, int x, int y, int t, int premade_fight, string text, string text_win)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].status = 1;
            npc[num].locked[0] = 100;
            npc[num].locked_num[0] = 1;
            npc[num].locked_text_str = add_strpack(text);
            npc[num].text_str = add_strpack(text_win);
            npc[num].status_after_use = 3;
            npc[num].status_after_reward = 0;
            npc[num].fight_premade = premade_fight;
            // Sprites larger than a 32-pixel cell are centred horizontally and bottom-aligned. A
            // 64x48 tile shifts X by -16 and Y by -16. The -= adds to whatever offset is already
            // stored.
            if (tile[t].rect.Width > 32)
            {
                npc[num].tile_offset[0].X -= (tile[t].rect.Width - 32) / 2;
            }
            if (tile[t].rect.Height > 32)
            {
                npc[num].tile_offset[0].Y -= tile[t].rect.Height - 32;
            }
        }

        /// <summary>
        /// A positive locked value becomes locked[0] with one required, plus the locked and unlock
        /// texts. Otherwise status keeps its current value.
        /// </summary>
        void add_npc_door(int n, int z, int x, int y, int t, int show_open_tile, int open_sound, int locked, string text_locked, string text_unlock)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].r = -1;
            npc[num].used_sound = open_sound;
            if (locked > 0)
            {
                npc[num].status = 1;
                npc[num].locked[0] = locked;
                npc[num].locked_num[0] = 1;
                npc[num].locked_text_str = add_strpack(text_locked);
                npc[num].unlock_text_str = add_strpack(text_unlock);
            }
            // A positive show_open_tile is drawn after use, and the door then stops being solid.
            // With 0 the door uses status_after_use 0 and keeps its tile.
            if (show_open_tile > 0)
            {
                npc[num].tile_used[0] = show_open_tile;
                npc[num].status_after_use = 4;
                npc[num].solid_after_use = 0;
            }
            else
            {
                npc[num].status_after_use = 0;
            }
        }

        /// <summary>
        /// Base fields shared by most builders. r = -1 is the default that add_npc and
        /// add_npc_message replace with 0.
        /// </summary>
        void add_npc_object(int n, int z, int x, int y, int t)
        {
            int num = n;
            npc[num].zone = z;
            npc[num].x = x;
            npc[num].y = y;
            npc[num].tile[0] = t;
            npc[num].r = -1;
        }

        /// <summary>
        /// Fills zone, position and tile directly instead of calling add_npc_object, so r is not
        /// touched here.
        /// </summary>
        void add_npc_switch(int n, int z, int x, int y, int t, int t_used, int solid, int status_npc, int status_to, string text)
        {
            int num = n;
            npc[num].zone = z;
            npc[num].x = x;
            npc[num].y = y;
            npc[num].tile[0] = t;
            npc[num].tile_used[0] = t_used;
            npc[num].solid = solid;
            npc[num].used_sound = 2;
            npc[num].text_str = add_strpack(text);
            npc[num].status_after_use = 4;
            npc[num].text_used_str = add_strpack("");
            // Only a positive status_npc fills the first on_use slot, pairing that npc index with
            // status_to.
            if (status_npc > 0)
            {
                npc[num].on_use_npc_status[0] = status_to;
                npc[num].on_use_npc[0] = status_npc;
            }
            npc[num].status_after_use = 4;
        }

        /// <summary>
        /// The reward is a copy of the item-table entry reward_item, with its count overwritten by
        /// reward_item_num.
        /// </summary>
        void add_npc_container(int n, int z, int x, int y, int t, int t_used, int reward_item, int reward_item_num, int reward_gold, int used_sound)
        {
            int num = n;
            add_npc_object(n, z, x, y, t);
            npc[num].tile_used[0] = t_used;
            npc[num].status_after_use = 3;
            npc[num].status_after_reward = 4;
            if (reward_item > 0)
            {
                copy_item(ref item[reward_item], ref npc[num].reward[0]);
                npc[num].reward[0].num = reward_item_num;
            }
            npc[num].reward_gold = reward_gold;
            npc[num].used_sound = used_sound;
            // Without a used tile, status_after_reward is 0 instead of 4.
            if (t_used == 0)
            {
                npc[num].status_after_reward = 0;
            }
        }

        /// <summary>
        /// Stacks two tiles, each used both before and after use. The bottom one is offset down by
        /// FISH_TS. face_req is stored as face_required.
        /// </summary>
        void add_npc_decor(int n, int z, int x, int y, int t, int t_bottom, int face_req, int reward_item, int reward_item_num, int reward_gold, int used_sound, string text_used)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].tile[0] = (npc[num].tile_used[0] = t);
            npc[num].tile[1] = (npc[num].tile_used[1] = t_bottom);
            npc[num].tile_offset[1].Y = FISH_TS;
            npc[num].status_after_use = 3;
            npc[num].status_after_reward = 4;
            if (reward_item > 0)
            {
                copy_item(ref item[reward_item], ref npc[num].reward[0]);
                npc[num].reward[0].num = reward_item_num;
            }
            npc[num].reward_gold = reward_gold;
            npc[num].used_sound = used_sound;
            npc[num].face_required = face_req;
            npc[num].text_used_str = add_strpack(text_used);
            // With no gold and no reward count below 1, the npc starts at status 4, the same value
            // other builders set after reward.
            if (npc[num].reward_gold < 1 && npc[num].reward[0].num < 1)
            {
                npc[num].status = 4;
            }
        }

        /// <summary>
        /// An item reward always gets a count of 1. Gold is stored only when positive.
        /// </summary>
        void add_npc_breakable(int n, int z, int x, int y, int t, int break_tiles, int break_sound, int reward_item, int reward_gold)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].breakable = break_tiles;
            npc[num].status_after_use = 3;
            npc[num].status_after_reward = 0;
            npc[num].used_sound = break_sound;
            if (reward_item > 0)
            {
                copy_item(ref item[reward_item], ref npc[num].reward[0]);
                npc[num].reward[0].num = 1;
            }
            if (reward_gold > 0)
            {
                npc[num].reward_gold = reward_gold;
            }
        }

        void add_npc_portal(int n, int z, int x, int y, int t, int z2, int x2, int y2)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].solid = 0;
            npc[num].port.zone = z2;
            npc[num].port.x = x2;
            npc[num].port.y = y2;
            // Tiles 263 and 264 use sound 29, and tile 282 uses sound 19. Other tiles keep
            // whatever used_sound already holds.
            if (t == 263 || t == 264)
            {
                npc[num].used_sound = 29;
            }
            if (t == 282)
            {
                npc[num].used_sound = 19;
            }
        }

        /// <summary>
        /// Fills two slots, n and n + 1, each leading to the other's cell. For example, with n =
        /// 10, npc 10 at (z, x, y) sends to (z2, x2, y2) and npc 11 there sends back. Callers must
        /// leave n + 1 free.
        /// </summary>
        void add_npc_portals(int n, int z, int x, int y, int t, int z2, int x2, int y2, int t2)
        {
            int num = n;
            add_npc_object(num, z, x, y, t);
            npc[num].solid = 0;
            npc[num].port.zone = z2;
            npc[num].port.x = x2;
            npc[num].port.y = y2;
            if (t == 263 || t == 264)
            {
                npc[num].used_sound = 29;
            }
            if (t == 282)
            {
                npc[num].used_sound = 19;
            }
            num++;
            add_npc_object(num, z2, x2, y2, t2);
            npc[num].solid = 0;
            npc[num].port.zone = z;
            npc[num].port.x = x;
            npc[num].port.y = y;
            if (t2 == 263 || t2 == 264)
            {
                npc[num].used_sound = 29;
            }
            if (t2 == 282)
            {
                npc[num].used_sound = 19;
            }
        }

        /// <summary>
        /// Cells are 32 pixels wide, so x = 5 and y = 3 give loc and target (160, 96). dur_left = 1
        /// and pushing = -1 start the npc at rest.
        /// </summary>
        void place_npc(int i)
        {
            npc[i].loc = new Vector2(npc[i].x * 32, npc[i].y * 32);
            npc[i].target = new Vector2(npc[i].x * 32, npc[i].y * 32);
            npc[i].grid_x = npc[i].x;
            npc[i].grid_y = npc[i].y;
            npc[i].dur_moving = 0f;
            npc[i].dur_left = 1f;
            npc[i].pushing = -1;
            // Tile 526 clears its cell's solid flag whatever the npc's own solid value.
            if (npc[i].tile[0] == 526)
            {
                grid[npc[i].grid_x, npc[i].grid_y].solid = 0;
            }
            update_npc_grid(i);
        }

        /// <summary>
        /// A 3x3 set of 16-pixel particles sits 10 pixels apart from loc + 8, covering offsets 8
        /// through 44.
        /// </summary>
        void twinkle_npc(int n)
        {
            for (int j = 0; j < 3; j++)
            {
                for (int k = 0; k < 3; k++)
                {
                    Rectangle rect = new Rectangle((int)(npc[n].loc.X + 8f + k * 10), (int)(npc[n].loc.Y + 8f + j * 10), 16, 16);
                    int num = add_disp(ref rect, PARTICLE_YELLOW, "", 1.25f, 2f, 1f);
                    disp[num].world = true;
                    disp[num].loc.alpha = 0.66f;
                    // random.Next() % 60 is 0 to 59, so the upward pull ranges from -35 to -94.
                    disp[num].loc.acc.y = -(35 + random.Next() % 60);
                    disp[num].loc.showing_rot = true;
                    disp[num].loc.spin_ps = 400f;
                    disp[num].loc.fade_in = false;
                    disp[num].loc.fade = true;
                    // hold is 0 to 9 divided by 20, giving 0 to 0.45, which staggers the
                    // particles.
                    disp[num].loc.hold = random.Next() % 10 / 20f;
                }
            }
        }

        /// <summary>
        /// An npc with status 0 is not written into grid.
        /// </summary>
        void update_npc_grid(int n)
        {
            if (npc[n].status != 0)
            {
                grid[npc[n].grid_x, npc[n].grid_y].npc = n;
                // A non-solid npc with port.zone of 0 or more also clears the cell's solid flag.
                if (npc[n].solid == 0 && npc[n].port.zone >= 0)
                {
                    grid[npc[n].grid_x, npc[n].grid_y].solid = 0;
                }
            }
        }
    }
}
