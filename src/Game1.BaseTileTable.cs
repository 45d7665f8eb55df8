/*
 * Sets up the base tile table, carries out a queued item, spell or equip request, and places
 * stacked pop-up text over a party member. load_base_tiles first gives every one of 100 base_tile
 * entries the same defaults and a new three-slot layer array, then overwrites the fields that
 * differ for entries 1 to 52. effect_ready reads its whole request from effect_request, so that
 * struct must be filled before the call. It updates pc equipment and mana, party.inv, sounds and
 * the window array, then reopens the request's source window and shows any message in an OK
 * prompt. pop_pc_text uses each member's pop_count to lift repeated pops above earlier ones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xamarin.Essentials;
using Plugin.StoreReview;
using Android.OS;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Builds the table in two passes: a reset of entries 0 to 99, then one block per defined
        /// entry. Each block sets only what differs from the reset, so a field missing from a block
        /// keeps its default: solid 1, speed_mod 1, depth, rise and sink 0, shared -1, and an empty
        /// fight_tile. The reset never touches active, r, g, b or tile, so entry 0 and entries 53
        /// to 99 keep whatever those fields already held.
        /// </summary>
        private void load_base_tiles()
        {
            // b is the loop counter here and then the index of the entry each block defines, so
            // each block writes base_tile[b] after a single assignment to b.
            int b;

            for (b = 0; b < 100; b++)
            {
                base_tile[b].solid = 1;
                base_tile[b].speed_mod = 1;
                // The blocks below write only layer[0] and layer[1] and rely on this array already
                // existing. Any layer a block leaves alone reads 0, and no block here writes
                // layer[2].
                base_tile[b].layer = new int[3];
                base_tile[b].depth = base_tile[b].rise = base_tile[b].sink = 0;
                base_tile[b].layer[0] = base_tile[b].layer[1] = base_tile[b].layer[2] = 0;
                base_tile[b].connect = 0;
                // -1 stays on every entry except 23, 24 and 25, which replace it below.
                base_tile[b].shared = -1;
                base_tile[b].obj = false;
                base_tile[b].fight_tile = "";
                base_tile[b].layout = 0;
                base_tile[b].tile_under = base_tile[b].exit_cap_group = base_tile[b].bridge_tile = 0;
            }

            // Entry 1 lists itself as its own layer[0]. Entries 2, 9, 10, 11, 16, 17 and 18 reuse
            // it as their layer[0] and put their own index in layer[1].
            b = 1;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 64;
            base_tile[b].g = 102;
            base_tile[b].b = 24;
            base_tile[b].layout = 2;
            base_tile[b].tile = 347;
            // solid takes three values in this table: 1 from the reset, 0, and 3. The entries set
            // to 3 are 1, 3, 31, 35, 36, 40, 44 and 52.
            base_tile[b].solid = 3;

            b = 2;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 0;
            base_tile[b].g = 94;
            base_tile[b].b = 32;
            base_tile[b].layout = 1;
            base_tile[b].tile = 304;
            base_tile[b].solid = 0;
            // depth 12 is set on entries 2, 8, 38 and 46 only; every other entry keeps 0.
            base_tile[b].depth = 12;
            // fight_tile names appear only on entries 2, 10, 36, 37, 38, 45 and 46; the rest keep
            // the empty string from the reset.
            base_tile[b].fight_tile = "scene_trees";

            b = 3;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 96;
            base_tile[b].g = 57;
            base_tile[b].b = 19;
            base_tile[b].layout = 3;
            base_tile[b].tile = 322;
            base_tile[b].solid = 3;

            b = 4;
            base_tile[b].active = true;
            // Entry 4 writes only layer[1], so its layer[0] stays 0 from the reset. The same holds
            // for 6, 7, 8, 13, 21 and the other entries that write only layer[1].
            base_tile[b].layer[1] = b;
            base_tile[b].r = 0;
            base_tile[b].g = 0;
            base_tile[b].b = 0;
            base_tile[b].layout = 4;
            base_tile[b].tile = 366;

            b = 5;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 140;
            base_tile[b].g = 98;
            base_tile[b].b = 57;
            base_tile[b].layout = 7;
            base_tile[b].tile = 401;
            base_tile[b].solid = 0;

            b = 6;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 141;
            base_tile[b].g = 198;
            base_tile[b].b = 63;
            base_tile[b].layout = 5;
            base_tile[b].tile = 528;

            b = 7;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 198;
            base_tile[b].g = 156;
            base_tile[b].b = 109;
            base_tile[b].layout = 6;
            base_tile[b].tile = 378;
            base_tile[b].solid = 0;

            b = 8;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 255;
            base_tile[b].g = 247;
            base_tile[b].b = 153;
            base_tile[b].layout = 1;
            base_tile[b].tile = 406;
            base_tile[b].solid = 0;
            base_tile[b].depth = 12;

            b = 9;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 196;
            base_tile[b].g = 223;
            base_tile[b].b = 155;
            base_tile[b].layout = 1;
            base_tile[b].tile = 424;
            base_tile[b].solid = 0;

            b = 10;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 199;
            base_tile[b].g = 178;
            base_tile[b].b = 154;
            base_tile[b].layout = 1;
            base_tile[b].tile = 433;
            base_tile[b].solid = 0;
            // speed_mod is lowered from its default of 1 only on entries 10 (0.75), 17 (0.6), 18
            // (0.5), 21 (0.5) and 50 (0.5). Entry 10 pairs its 0.75 with a sink of 2.
            base_tile[b].sink = 2;
            base_tile[b].speed_mod = 0.75f;
            base_tile[b].fight_tile = "scene_desert";

            b = 11;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 54;
            base_tile[b].g = 47;
            base_tile[b].b = 45;
            base_tile[b].layout = 6;
            base_tile[b].tile = 438;

            b = 12;
            base_tile[b].active = true;
            // Entry 12 takes entry 5 as its layer[0] rather than entry 1, and it is the only entry
            // that sets connect to 1.
            base_tile[b].layer[0] = 5;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 253;
            base_tile[b].g = 198;
            base_tile[b].b = 137;
            base_tile[b].layout = 8;
            base_tile[b].tile = 456;
            base_tile[b].connect = 1;

            b = 13;
            base_tile[b].active = true;
            // obj is set to true on entries 13, 14, 15 and 41 only.
            base_tile[b].obj = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 242;
            base_tile[b].g = 108;
            base_tile[b].b = 79;
            base_tile[b].layout = 5;
            base_tile[b].tile = 466;

            b = 14;
            base_tile[b].active = true;
            base_tile[b].obj = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 237;
            base_tile[b].g = 28;
            base_tile[b].b = 36;
            base_tile[b].tile = 467;

            b = 15;
            base_tile[b].active = true;
            base_tile[b].obj = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 158;
            base_tile[b].g = 11;
            base_tile[b].b = 15;
            base_tile[b].tile = 468;
            base_tile[b].solid = 0;

            b = 16;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 122;
            base_tile[b].g = 204;
            base_tile[b].b = 200;
            base_tile[b].layout = 6;
            base_tile[b].tile = 469;
            // Entries 16, 21 and 42 share tile_under 374 and bridge_tile 491. Entries 16 and 21
            // also share tile 469 and exit_cap_group 487, while 42 has its own tile and
            // exit_cap_group 699. Entries 48 and 50 use tile_under 722 and exit_cap_group 834 and
            // leave bridge_tile at 0.
            base_tile[b].tile_under = 374;
            base_tile[b].exit_cap_group = 487;
            base_tile[b].bridge_tile = 491;

            b = 17;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 246;
            base_tile[b].g = 142;
            base_tile[b].b = 86;
            base_tile[b].tile = 494;
            // rise is set only on entries 17 (4) and 18 (8). The higher rise goes with the lower
            // speed_mod, 0.5 against 0.6.
            base_tile[b].rise = 4;
            base_tile[b].solid = 0;
            base_tile[b].speed_mod = 0.6f;

            b = 18;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 1;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 249;
            base_tile[b].g = 173;
            base_tile[b].b = 129;
            base_tile[b].tile = 495;
            base_tile[b].rise = 8;
            base_tile[b].solid = 0;
            base_tile[b].speed_mod = 0.5f;

            b = 19;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 117;
            base_tile[b].g = 76;
            base_tile[b].b = 36;
            // Entry 19 reuses entry 3's tile 322, but it sets solid to 0 and leaves layout at 0.
            base_tile[b].tile = 322;
            base_tile[b].solid = 0;

            b = 20;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 166;
            base_tile[b].g = 124;
            base_tile[b].b = 82;
            base_tile[b].tile = 314;
            base_tile[b].solid = 0;

            b = 21;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 0;
            base_tile[b].g = 114;
            base_tile[b].b = 188;
            // Entry 21 copies entry 16's tile fields but leaves layer[0] at 0 and adds solid 0,
            // sink 4 and speed_mod 0.5. Entry 50 relates to entry 48 in the same way.
            base_tile[b].solid = 0;
            base_tile[b].sink = 4;
            base_tile[b].speed_mod = 0.5f;
            base_tile[b].layout = 6;
            base_tile[b].tile = 469;
            base_tile[b].tile_under = 374;
            base_tile[b].exit_cap_group = 487;
            base_tile[b].bridge_tile = 491;

            b = 22;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 149;
            base_tile[b].g = 149;
            base_tile[b].b = 149;
            base_tile[b].tile = 517;
            // Setting solid to 1 repeats the reset value, so entries 22, 26 and 27 would hold the
            // same value without it.
            base_tile[b].solid = 1;
            base_tile[b].layout = 10;

            b = 23;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            // shared links entries 23, 24 and 25 in a cycle: 23 to 24, 24 to 25, and 25 back to
            // 23. All three use tile 505 and layout 11 and differ only in their grey r, g and b.
            // Following shared from any of them returns to the start after three steps.
            base_tile[b].shared = b + 1;
            base_tile[b].r = 235;
            base_tile[b].g = 235;
            base_tile[b].b = 235;
            base_tile[b].tile = 505;
            base_tile[b].solid = 0;
            base_tile[b].layout = 11;

            b = 24;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].shared = b + 1;
            base_tile[b].r = 225;
            base_tile[b].g = 225;
            base_tile[b].b = 225;
            base_tile[b].tile = 505;
            base_tile[b].solid = 0;
            base_tile[b].layout = 11;

            b = 25;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            // Entry 25 closes the cycle with the literal 23, because b + 1 here would give 26.
            base_tile[b].shared = 23;
            base_tile[b].r = 215;
            base_tile[b].g = 215;
            base_tile[b].b = 215;
            base_tile[b].tile = 505;
            base_tile[b].solid = 0;
            base_tile[b].layout = 11;

            b = 26;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 89;
            base_tile[b].g = 133;
            base_tile[b].b = 39;
            base_tile[b].tile = 524;
            base_tile[b].solid = 1;

            b = 27;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 130;
            base_tile[b].g = 123;
            base_tile[b].b = 0;
            base_tile[b].tile = 525;
            base_tile[b].solid = 1;

            b = 28;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 57;
            base_tile[b].g = 181;
            base_tile[b].b = 74;
            base_tile[b].layout = 5;
            base_tile[b].tile = 530;

            b = 29;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 255;
            base_tile[b].g = 245;
            base_tile[b].b = 104;
            base_tile[b].layout = 5;
            base_tile[b].tile = 532;

            b = 30;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 244;
            base_tile[b].g = 154;
            base_tile[b].b = 194;
            base_tile[b].layout = 5;
            base_tile[b].tile = 534;

            b = 31;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 96;
            base_tile[b].g = 92;
            base_tile[b].b = 168;
            base_tile[b].layout = 3;
            base_tile[b].tile = 549;
            base_tile[b].solid = 3;

            b = 32;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 68;
            base_tile[b].g = 0;
            base_tile[b].b = 0;
            base_tile[b].layout = 4;
            base_tile[b].tile = 568;

            b = 33;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 99;
            base_tile[b].g = 99;
            base_tile[b].b = 99;
            base_tile[b].tile = 141;
            base_tile[b].solid = 0;

            b = 34;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 123;
            base_tile[b].g = 0;
            base_tile[b].b = 70;
            base_tile[b].layout = 4;
            base_tile[b].tile = 580;

            b = 35;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 0;
            base_tile[b].g = 166;
            base_tile[b].b = 81;
            base_tile[b].layout = 3;
            base_tile[b].tile = 598;
            base_tile[b].solid = 3;

            b = 36;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 163;
            base_tile[b].g = 222;
            base_tile[b].b = 219;
            base_tile[b].layout = 2;
            base_tile[b].tile = 623;
            base_tile[b].solid = 3;
            base_tile[b].sink = 3;
            base_tile[b].fight_tile = "scene_snow";

            b = 37;
            base_tile[b].active = true;
            // layer[0] points to entry 36, which is defined just above. That entry therefore has
            // to be set up before this one is used.
            base_tile[b].layer[0] = 36;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 197;
            base_tile[b].g = 236;
            base_tile[b].b = 235;
            base_tile[b].layout = 1;
            base_tile[b].tile = 640;
            base_tile[b].solid = 0;
            base_tile[b].fight_tile = "scene_snow";

            b = 38;
            base_tile[b].active = true;
            // Like 37, entry 38 stacks on entry 36 through layer[0], and entries 42 and 43 do the
            // same further down.
            base_tile[b].layer[0] = 36;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 28;
            base_tile[b].g = 187;
            base_tile[b].b = 110;
            base_tile[b].layout = 1;
            base_tile[b].tile = 676;
            base_tile[b].solid = 0;
            base_tile[b].depth = 12;
            base_tile[b].fight_tile = "scene_snow";

            b = 39;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 125;
            base_tile[b].g = 125;
            base_tile[b].b = 125;
            base_tile[b].tile = 646;
            base_tile[b].solid = 0;

            b = 40;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 122;
            base_tile[b].g = 0;
            base_tile[b].b = 38;
            base_tile[b].layout = 3;
            base_tile[b].tile = 659;
            base_tile[b].solid = 3;

            b = 41;
            base_tile[b].active = true;
            base_tile[b].obj = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 158;
            base_tile[b].g = 0;
            base_tile[b].b = 57;
            base_tile[b].tile = 664;
            base_tile[b].solid = 0;

            b = 42;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 36;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 165;
            base_tile[b].g = 242;
            base_tile[b].b = 239;
            base_tile[b].layout = 6;
            base_tile[b].tile = 681;
            base_tile[b].tile_under = 374;
            base_tile[b].exit_cap_group = 699;
            base_tile[b].bridge_tile = 491;

            b = 43;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 36;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 77;
            base_tile[b].g = 80;
            base_tile[b].b = 81;
            base_tile[b].layout = 6;
            base_tile[b].tile = 703;

            b = 44;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 68;
            base_tile[b].g = 14;
            base_tile[b].b = 98;
            base_tile[b].layout = 2;
            base_tile[b].tile = 763;
            base_tile[b].solid = 3;

            b = 45;
            base_tile[b].active = true;
            // Entries 45 to 48 take entry 44 as their layer[0], the same way 37, 38, 42 and 43
            // build on entry 36.
            base_tile[b].layer[0] = 44;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 104;
            base_tile[b].g = 46;
            base_tile[b].b = 136;
            base_tile[b].layout = 1;
            base_tile[b].tile = 789;
            base_tile[b].solid = 0;
            base_tile[b].fight_tile = "scene_uw";

            b = 46;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 44;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 33;
            base_tile[b].g = 6;
            base_tile[b].b = 48;
            base_tile[b].layout = 1;
            base_tile[b].tile = 780;
            base_tile[b].solid = 0;
            base_tile[b].depth = 12;
            base_tile[b].fight_tile = "scene_uw";

            b = 47;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 44;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 122;
            base_tile[b].g = 67;
            base_tile[b].b = 152;
            base_tile[b].layout = 6;
            base_tile[b].tile = 794;

            b = 48;
            base_tile[b].active = true;
            base_tile[b].layer[0] = 44;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 67;
            base_tile[b].g = 125;
            base_tile[b].b = 152;
            base_tile[b].layout = 6;
            base_tile[b].tile = 816;
            base_tile[b].tile_under = 722;
            base_tile[b].exit_cap_group = 834;

            b = 49;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 48;
            base_tile[b].g = 18;
            base_tile[b].b = 65;
            base_tile[b].layout = 5;
            base_tile[b].tile = 839;

            b = 50;
            base_tile[b].active = true;
            // Entries 49, 50 and 51 write only layer[1], unlike 45 to 48. Entry 51 shares tile 789
            // with entry 45 but has no layer[0] and no fight_tile.
            base_tile[b].layer[1] = b;
            base_tile[b].r = 89;
            base_tile[b].g = 142;
            base_tile[b].b = 167;
            base_tile[b].layout = 6;
            base_tile[b].tile = 816;
            base_tile[b].tile_under = 722;
            base_tile[b].exit_cap_group = 834;
            base_tile[b].solid = 0;
            base_tile[b].sink = 4;
            base_tile[b].speed_mod = 0.5f;

            b = 51;
            base_tile[b].active = true;
            base_tile[b].layer[1] = b;
            base_tile[b].r = 119;
            base_tile[b].g = 62;
            base_tile[b].b = 150;
            base_tile[b].layout = 1;
            base_tile[b].tile = 789;
            base_tile[b].solid = 0;

            b = 52;
            base_tile[b].active = true;
            base_tile[b].layer[0] = b;
            base_tile[b].r = 130;
            base_tile[b].g = 68;
            base_tile[b].b = 10;
            base_tile[b].layout = 3;
            base_tile[b].tile = 738;
            base_tile[b].solid = 3;
        }

        /// <summary>
        /// Resolves the pending effect_request in one of three ways. In mode 5 it only queues the
        /// request as a battle action. With do_source 3 it swaps an inventory item into an equip
        /// slot. Otherwise it uses an item (do_source 0) or casts a spell (do_source 1). e is the
        /// running success flag, p the number of targets that cost is multiplied by, and item_name
        /// collects the message text shown in a prompt at the end.
        /// </summary>
        private void effect_ready(int win)
        {
            // These single-letter locals are reused for unrelated values. e is an equip slot or
            // success flag and later a window type; w holds the rest value and later a new window
            // index; s is the spell cost and later a tile index.
            int c, e, f, g, i, j, m, p, s, t, u, v, w, z;
            float x;
            string item_name = "";
            g = effect_request.target;
            j = effect_request.slot;
            i = effect_request.effect;
            m = effect_request.do_source;
            t = effect_request.pc_source;
            s = 1;
            x = 1;
            // u and w stay 0 unless a successful effect has save or rest set. After the branches
            // they drive the layout rebuild, rest(1) and window 55.
            u = w = 0;
            update_stats();
            // In mode 5 the request only becomes the fighting member's pending action on target g.
            // Nothing is consumed and item_name stays empty, so no prompt opens.
            if (mode.id == 5)
            {
                pc[fight_pc].battle.action_ready = 1;
                pc[fight_pc].battle.action_target = g;
                fight_mode = 5;
            }
            else
            {
                if (effect_request.do_source == 3)
                {
                    // For equipping, pc_source names the equip slot, not a party member, and g is
                    // the member being equipped.
                    e = effect_request.pc_source;
                    c = 0;
                    // Slots 0 and 1 are checked against each other. f is the opposite slot, so
                    // equipping slot 1 looks at slot 0, and the reverse.
                    if (e == 1 || e == 0)
                    {
                        if (e == 1)
                            f = 0;
                        else
                            f = 1;
                        // The block applies only when the opposite slot holds an item whose type's
                        // type is 1 and whose weight is above 0.66. For example, a weight of 0.7
                        // blocks and 0.66 does not.
                        if (pc[g].equip[f].num > 0 && item_type[pc[g].equip[f].item_type].type == 1 && item_type[pc[g].equip[f].item_type].weight > 0.66f)
                        {
                            item_name = "You are already wielding a two-handed heavy weapon and cannot equip another item in your hands.";
                            c = 1;
                        }
                    }
                    // The item's type must allow slot e. When it does not, nothing is swapped and
                    // no message is set, so the call ends with no prompt.
                    if (c == 0 && (item_type[party.inv[j].item_type].slot[e] == 1))
                    {
                        // The swap goes through the temporary b so neither item is lost. The old
                        // equipment goes to b, the inventory item goes into the slot, and b goes
                        // back into inventory position j.
                        Game1.item_struct b = default;
                        copy_item(ref pc[g].equip[e], ref b);
                        copy_item(ref party.inv[j], ref pc[g].equip[e]);
                        copy_item(ref b, ref party.inv[j]);
                        // The equipped copy gets a count of 1 whatever count the inventory entry
                        // had.
                        pc[g].equip[e].num = 1;
                        que_sound(10);
                    }
                    update_stats();
                }
                else
                {
                    e = 1;
                    // Target 5 stands for the whole party, so p = 4 multiplies both mana cost and
                    // item count; any other target costs one unit. For example, a spell costing 5
                    // on target 5 needs 20 mana.
                    if (g == 5)
                        p = 4;
                    else
                        p = 1;
                    // x starts from the effect level through usable_mod. get_spell_mod replaces it
                    // only for a spell whose caster has enough mana.
                    x = usable_mod(effect[i].level);
                    // Any non-zero vehicle value stops the use before any item or mana is checked.
                    if (party.vehicle != 0)
                    {
                        e = 0;
                        item_name = "You can't do that while sailing or flying.";
                    }
                    else if (m == 0)
                    {
                        if (party.inv[j].use_type == 3)
                        {
                            // This first remove_item call passes false, and a result above 0 is
                            // read as too few items. The matching call with true, which takes the
                            // items, is made only after the cast succeeds; meanwhile flash_inv
                            // marks slot j.
                            if (remove_item(ref party.inv[j], p, false) > 0)
                            {
                                e = 0;
                                item_name = "You don't have enough of those to do that...";
                            }
                            else
                                flash_inv = j;
                        }

                        // use_type 5 teaches spell i to member g instead of casting it. e is
                        // cleared so the casting block below is skipped on this path.
                        if(e == 1 && party.inv[j].use_type == 5)
                        {
                            e = 0;
                            item_name = "";
                            flash_spell = -2;
                            // Only result 0 consumes the item, p units of it. Results 1 and 2 set
                            // a message and keep the item, and any other result sets no message.
                            switch(learn_spell(i,g))
                            {
                                case 0:
                                    remove_item(ref party.inv[j], p, true);
                                    break;
                                case 1:
                                    item_name = "That spell is already known by " + pc[g].name + ".";
                                    break;
                                case 2:
                                    item_name = pc[g].name + " has no free spell slots. Remove a spell from their spellbook and try again.";
                                    break;
                            }
                            // Windows 1 to 17 are closed and window 52 is opened for g, whatever
                            // learn_spell returned.
                            for (z = 1; z < 18; z++)
                            {
                                if (window[z].active)
                                    begin_closing_window(z);
                            }
                            open_window(52, g);
                        }
                    }
                    else if (m == 1)
                    {
                        s = effect[i].cost;
                        // Mana is stat[9] of the caster t, and the whole cost s * p must be
                        // available before casting.
                        if (pc[t].stat[9] < s * p)
                        {
                            e = 0;
                            item_name = "Not enough mana...";
                        }
                        else
                            x = get_spell_mod(i, t);

                        // The roll is 1 to 100, and the cast fails when the roll is above
                        // cast_chance. A failed roll still charges the full mana. This check is
                        // skipped when there was not enough mana, so nothing is charged in that
                        // case.
                        if (e == 1 && random.Next() % 100 + 1 > cast_chance(i, t))
                        {
                            e = 0;
                            item_name = pc[t].name + " lost their concentration and the spell failed.";
                            pc[t].stat[9] -= s * p;
                            que_sound(22);
                        }
                    }
                    if (e == 1)
                    {
                        e = 1;
                        // pop_delay and pop_y are cleared before casting so pop-ups from this cast
                        // start from the base position.
                        pop_delay = pop_y = 0;
                        // Targets -1 and 4 are passed to cast unchanged, the same as a single
                        // member. A result of 0 from cast counts as failure.
                        if (g == -1)
                        {
                            z = cast(i, t, g, x, false);
                            if (z == 0)
                                e = 0;
                        }
                        else if (g == 4)
                        {
                            z = cast(i, t, g, x, false);
                            if (z == 0)
                                e = 0;
                        }
                        else if (g == 5)
                        {
                            // For the whole party, cast runs once on each member from 0 to 3. Each
                            // member it fails on lowers p by one, so the later charge covers only
                            // the members it worked on. For example, cost 5 with one failure gives
                            // p = 3 and takes 15 mana. This path never clears e, even if all four
                            // fail.
                            for (z = 0; z < 4; z++)
                            {
                                pop_delay = pop_y = 0;
                                if (cast(i, t, z, x, false) == 0)
                                {
                                    --p;
                                    item_name = "The spell did not work on all party members...";
                                }
                            }
                        }
                        else if (cast(i, t, g, x, false) == 0)
                            e = 0;

                        // When cast fails, nothing is charged. Effects with rest or save equal to
                        // 1 report that they only work outdoors; all others report a plain
                        // failure.
                        if (e == 0)
                        {
                            flash_inv = -1;
                            if (effect[i].rest == 1 || effect[i].save == 1)
                                item_name = "This can only be used outdoors.";
                            else
                                item_name = "The spell failed...";
                        }
                        else
                        {
                            // Rest and save values of 1 or more are kept in w and u for the steps
                            // after the branches.
                            if (effect[i].rest >= 1)
                                w = effect[i].rest;
                            if (effect[i].save >= 1)
                                u = effect[i].save;
                            // When p has reached 0, as after all four party members fail, no items
                            // or mana are taken and no sound plays. Items are taken only for
                            // use_type 3, and only with this reduced p.
                            if (p>0)
                            {
                                if (m == 0)
                                {
                                    if(party.inv[j].use_type == 3)
                                        remove_item(ref party.inv[j], p, true);
                                }
                                else if (m == 1)
                                    pc[t].stat[9] -= s * p;

                                // Sound choice: target -1 plays 12. A bad effect plays 20 only if
                                // it has a duration, and plays nothing otherwise. A good effect
                                // plays 17 with a duration and 23 without.
                                if (effect[i].target == -1)
                                    que_sound(12);
                                else if (effect[i].bad)
                                {
                                    if (effect[i].dur > 0)
                                        que_sound(20);
                                }
                                else if (effect[i].dur > 0)
                                    que_sound(17);
                                else
                                    que_sound(23);
                            }
                        }
                    }
                }
            }

            // A rest or save effect clears the inventory highlight before the windows change
            // below.
            if (w >= 1 || u >= 1)
                flash_inv = -1;

            // The source window is rebuilt. Its type and val1 are read first, then it and every
            // active window above it up to 19 are closed from the top down. source_win is cleared
            // before a new window of the same type and value opens.
            if (effect_request.source_win > 0)
            {
                e = window[effect_request.source_win].type;
                f = window[effect_request.source_win].val.val1;
                for (v = 19; v >= effect_request.source_win; --v)
                {
                    if (window[v].active)
                        begin_closing_window(v);
                }
                effect_request.source_win = 0;
                open_window(e, f);
            }
            // Rest or save rebuilds the layout and sets the zoom to four times zoom_target.
            if (w >= 1 || u >= 1)
            {
                create_layout();
                camera.zoom = camera.zoom_target * 4;
            }

            // rest(1) runs only after the layout rebuild and after the source window has been
            // reopened.
            if (w >= 1)
            {
                que_sound(23);
                rest(1);
            }

            if (u >= 1)
            {
                // Window 55 opens for a save effect after any rest has run, and flash_inv is
                // cleared again afterwards.
                open_window(55, 0);
                flash_inv = -1;
            }

            Microsoft.Xna.Framework.Rectangle rect;
            // Messages of one character or less, including the empty string, open no prompt.
            if (item_name.Length > 1)
            {
                // The prompt starts at the screen centre and is a third of GAME_W wide and a
                // quarter of GAME_H high.
                rect = new Microsoft.Xna.Framework.Rectangle((int)GAME_W / 2, (int)GAME_H / 2, (int)GAME_W / 3, (int)GAME_H / 4);
                w = add_window(ref rect, true, true, -1, "", null);
                window[w].prompt = item_name;
                s = 15;
                // The OK button uses tile 15 and sits 20 pixels in from the prompt's right and
                // bottom edges. For example, a 640 by 270 prompt with a 100 by 40 tile puts it at
                // 520, 210.
                rect = new Microsoft.Xna.Framework.Rectangle(window[w].wbase.Width - tile[s].rect.Width - 20, window[w].wbase.Height - tile[s].rect.Height - 20, 0, 0);
                v = add_button(1, 0, ref rect, false, s, "OK", 1, w);
            }

            // The calling window win closes last, after any prompt and reopened source window are
            // in place. A win of 0 or below closes nothing.
            if (win > 0)
                begin_closing_window(win);
        }

        /// <summary>
        /// Shows text centred above party member et and stacks repeated pops. Each increment of
        /// pop_count, which this method only ever raises, moves the next text 15 pixels higher.
        /// </summary>
        private void pop_pc_text(int et, int text_color, string text)
        {
            float a;
            a = 0.0f;
            // For example, with pop_count 2, a is -30, so the text is drawn 40 pixels above the
            // top of the member's view rect.
            a -= pc[et].pop_count * 15;
            // The focused view rect is used while focused is true; otherwise the game view rect is
            // used.
            if (focused)
                pop_text(false, pc[et].focused_view_rect.X + pc[et].focused_view_rect.Width / 2, pc[et].focused_view_rect.Y - 10 + a, text_color, 0.0f, text);
            else
                pop_text(false, pc[et].game_view_rect.X + pc[et].game_view_rect.Width / 2, pc[et].game_view_rect.Y - 10 + a, text_color, 0.0f, text);
            // pop_count is raised only after drawing, so this pop uses the old count and the next
            // one goes 15 pixels higher.
            pc[et].pop_count++;
        }
    }
}
