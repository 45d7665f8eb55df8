/*
 * Fills the shared tile table with sprite source rectangles. First it clears every entry. Then it
 * binds numeric ids to rectangles on the UI, tile, item, character, monster, main and scene
 * textures. new_tile registers one rectangle per id, and tile_set cuts a grid of equal square
 * cells into consecutive ids, so the id after each tile_set call is usually its start plus columns
 * times rows. Animation comes from animate_tile or from writing frame, frames and fps on an entry
 * directly, and cx and cy are written after their ids are registered. Starting ids of several
 * blocks go into shared fields (the NUMBER_, PARTICLE_ and ELEM_ fields, EFF_TILES and each elem
 * entry's effect_tile) so other code can find a block by name.
 */
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Plugin.StoreReview;
using System.Net.Http;
using Xamarin.Essentials;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        /// <summary>
        /// Takes no arguments and returns nothing; its only effects are writes into tile, elem and
        /// the shared id fields, in the fixed order below.
        /// </summary>
        void load_tiles()
        {

            int i;
            int counter;
            // span is the id width of one item block: 14 TEXTURE_TILES frames plus 6 TEXTURE_ITEMS
            // frames in the first group, and 20 TEXTURE_ITEMS frames in the later group from 1940.
            int span = 20;

            // Clearing active and frames on every slot up to MAX_TILE means any id that no call
            // below registers stays inactive and carries no animation frames.
            for (i = 0; i < MAX_TILE; i++)
            {
                tile[i].active = false;
                tile[i].frames = 0;
            }

            // Ids 0 to 39 are interface sprites.
            new_tile(0, 0, 0, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            // tile_set takes a first id, source x and y, a column count, a row count, a square
            // cell size and a texture, and uses columns times rows consecutive ids; for example
            // tile_set(154, ..., 9, 1, ...) is followed by the next registration at 163.
            tile_set(1, TILE_SIZE, TILE_SIZE, 3, 3, TILE_SIZE, TEXTURE_UI);
            new_tile(5, 96, 96, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(10, 160, 64, 32, 32, TEXTURE_UI);
            new_tile(11, 340, 2, 137, 69, TEXTURE_UI);
            new_tile(12, 3, 50, 10, 10, TEXTURE_UI);
            new_tile(13, 3, 65, 10, 10, TEXTURE_UI);
            new_tile(14, 240, 192, TILE_SIZE, 52, TEXTURE_UI);
            new_tile(15, 484, 2, 137, 69, TEXTURE_UI);
            new_tile(16, 628, 2, 137, 69, TEXTURE_UI);
            new_tile(17, 772, 2, 137, 69, TEXTURE_UI);
            new_tile(18, 340, 98, 137, 69, TEXTURE_UI);
            new_tile(19, 484, 98, 137, 69, TEXTURE_UI);
            new_tile(20, TILE_SIZE, 240, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(21, 96, 240, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(22, 32, 320, 64, 64, TEXTURE_UI);
            new_tile(23, 3, 80, 10, 10, TEXTURE_UI);
            new_tile(24, 3, 95, 10, 10, TEXTURE_UI);
            new_tile(25, 3, 110, 10, 10, TEXTURE_UI);
            new_tile(26, 32, 416, 128, 128, TEXTURE_UI);
            new_tile(27, 320, 192, 120, 80, TEXTURE_UI);
            new_tile(28, 128, 320, 16, 16, TEXTURE_UI);
            new_tile(29, 144, 320, 16, 16, TEXTURE_UI);
            // Id 31 takes a 960 by 540 rectangle from the origin of TEXTURE_MAIN, unlike the other
            // interface ids, which come from TEXTURE_UI.
            new_tile(31, 0, 0, 960, 540, TEXTURE_MAIN);
            new_tile(32, 512, 512, 256, 256, TEXTURE_UI);
            new_tile(33, 528, 336, TILE_SIZE, 60, TEXTURE_UI);
            new_tile(34, 480, 336, 32, 40, TEXTURE_UI);
            new_tile(35, 576, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(36, 624, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(37, 672, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(38, 720, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(39, 768, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);

            NUMBER_PURPLE = 40;
            // Each colour block is one column of ten 32-pixel cells, so NUMBER_PURPLE covers ids
            // 40 to 49.
            tile_set(NUMBER_PURPLE, 128, 704, 1, 10, 32, TEXTURE_UI);
            // The green base is 50, so the purple block at 40 must end before 50 or the
            // two overlap.
            NUMBER_GREEN = 50;
            tile_set(NUMBER_GREEN, 0, 704, 1, 10, 32, TEXTURE_UI);
            // Red, blue and white repeat the pattern at 60, 70 and 80. With green at x 0, red at
            // 32, blue at 64, white at 96 and purple at 128, the five colours sit in five adjacent
            // 32-pixel columns at y 704, and the ids run without gaps from 40 to 89.
            NUMBER_RED = 60;
            tile_set(NUMBER_RED, 32, 704, 1, 10, 32, TEXTURE_UI);
            NUMBER_BLUE = 70;
            tile_set(NUMBER_BLUE, 64, 704, 1, 10, 32, TEXTURE_UI);
            NUMBER_WHITE = 80;
            tile_set(NUMBER_WHITE, 96, 704, 1, 10, 32, TEXTURE_UI);

            new_tile(96, 800, 288, 96, 96, TEXTURE_UI);
            new_tile(97, 768, 96, 160, 160, TEXTURE_UI);

            new_tile(98, 0, 0, 1, 1, TEXTURE_MOBS);

            new_tile(99, 0, 0, 1, 1, TEXTURE_UI);

            new_tile(100, 256, 448, 32, 32, TEXTURE_TILES);
            new_tile(101, 288, 448, 32, 32, TEXTURE_TILES);
            new_tile(102, 320, 448, 32, 32, TEXTURE_TILES);

            new_tile(103, 224, 448, 32, 32, TEXTURE_TILES);
            new_tile(104, 192, 448, 32, 32, TEXTURE_TILES);
            new_tile(105, 160, 448, 32, 32, TEXTURE_TILES);
            new_tile(106, 128, 448, 32, 32, TEXTURE_TILES);

            new_tile(107, 480, 448, 32, 32, TEXTURE_TILES);
            new_tile(108, 512, 448, 32, 32, TEXTURE_TILES);
            new_tile(109, 512, 384, 32, 32, TEXTURE_TILES);

            new_tile(110, 448, 352, 32, 32, TEXTURE_TILES);

            new_tile(111, 480, 352, 32, 32, TEXTURE_TILES);
            new_tile(112, 512, 352, 32, 32, TEXTURE_TILES);
            new_tile(113, 416, 448, 32, 32, TEXTURE_TILES);
            new_tile(114, 448, 448, 32, 32, TEXTURE_TILES);
            new_tile(115, 816, 426, TILE_SIZE, 60, TEXTURE_UI);
            new_tile(116, 864, 426, TILE_SIZE, 60, TEXTURE_UI);

            new_tile(117, 256, 512, 64, 64, TEXTURE_UI);
            new_tile(118, 320, 512, 64, 64, TEXTURE_UI);
            new_tile(119, 384, 448, 32, 32, TEXTURE_TILES);
            new_tile(121, 160, 512, 32, 32, TEXTURE_TILES);

            new_tile(122, 864, 704, 32, 32, TEXTURE_TILES);
            tile_set(123, 896, 704, 1, 3, 32, TEXTURE_TILES);

            new_tile(126, 160, 256, 32, 32, TEXTURE_UI);
            new_tile(127, 192, 256, 32, 32, TEXTURE_UI);

            new_tile(128, 512, 416, 32, 32, TEXTURE_TILES);
            new_tile(129, 384, 416, 32, 32, TEXTURE_TILES);
            new_tile(130, 416, 416, 32, 32, TEXTURE_TILES);
            new_tile(131, 448, 416, 32, 32, TEXTURE_TILES);
            new_tile(132, 480, 416, 32, 32, TEXTURE_TILES);
            new_tile(133, 256, 416, 32, 32, TEXTURE_TILES);
            new_tile(134, 288, 416, 32, 32, TEXTURE_TILES);
            new_tile(135, 320, 416, 32, 32, TEXTURE_TILES);
            new_tile(136, 352, 416, 32, 32, TEXTURE_TILES);
            new_tile(137, 224, 416, 32, 32, TEXTURE_TILES);
            new_tile(138, 128, 416, 32, 32, TEXTURE_TILES);
            new_tile(139, 160, 416, 32, 32, TEXTURE_TILES);
            new_tile(140, 192, 416, 32, 32, TEXTURE_TILES);
            new_tile(141, 992, 96, 32, 32, TEXTURE_TILES);
            new_tile(142, 416, 128, 32, 32, TEXTURE_TILES);
            new_tile(143, 416, 352, 32, 32, TEXTURE_TILES);
            new_tile(144, 384, 352, 32, 32, TEXTURE_TILES);
            // The count given to animate_tile matches the ids tile_set just made: a 2 by 1 grid
            // gives 145 and 146, so 147 is the next free id.
            tile_set(145, 416, 320, 2, 1, 32, TEXTURE_TILES); animate_tile(145, 2, 250f);
            new_tile(147, 224, 480, 32, 32, TEXTURE_TILES);
            new_tile(148, 384, 320, 32, 32, TEXTURE_TILES);
            new_tile(149, 544, 416, 32, 32, TEXTURE_TILES);

            new_tile(150, 288, 352, 32, 32, TEXTURE_TILES);
            new_tile(151, 320, 352, 32, 32, TEXTURE_TILES);
            new_tile(152, 352, 352, 32, 32, TEXTURE_TILES);
            new_tile(153, 448, 256, 32, 32, TEXTURE_TILES);
            // A 9 by 1 row of 32-pixel cells takes ids 154 to 162, which is why the next
            // registration is 163.
            tile_set(154, 256, 384, 9, 1, 32, TEXTURE_TILES);
            new_tile(163, 576, 288, 32, 32, TEXTURE_TILES);
            tile_set(164, 224, 352, 2, 1, 32, TEXTURE_TILES);
            tile_set(166, 576, 320, 1, 5, 32, TEXTURE_TILES);

            new_tile(171, 288, 192, 32, 32, TEXTURE_TILES);
            new_tile(172, 320, 192, 32, 32, TEXTURE_TILES);
            new_tile(173, 352, 192, 32, 32, TEXTURE_TILES);
            new_tile(174, 384, 192, 32, 32, TEXTURE_TILES);
            new_tile(175, 416, 192, 32, 32, TEXTURE_TILES);

            new_tile(176, 288, 224, 32, 32, TEXTURE_TILES);
            new_tile(177, 320, 224, 32, 32, TEXTURE_TILES);
            new_tile(178, 352, 224, 32, 32, TEXTURE_TILES);
            new_tile(179, 384, 224, 32, 32, TEXTURE_TILES);
            new_tile(180, 416, 224, 32, 32, TEXTURE_TILES);

            // Id 181 uses the same source rectangle as id 34 (480, 336, 32 by 40 on TEXTURE_UI),
            // so both ids draw the same pixels.
            new_tile(181, 480, 336, 32, 40, TEXTURE_UI);
            new_tile(182, 432, 336, 32, 40, TEXTURE_UI);
            new_tile(183, 480, 384, 32, 40, TEXTURE_UI);
            new_tile(184, 432, 384, 32, 40, TEXTURE_UI);
            new_tile(185, 640, 128, 16, 16, TEXTURE_TILES);

            // Another ten-cell column at x 448, y 704 on TEXTURE_UI, laid out like the number
            // colour blocks, taking ids 186 to 195.
            tile_set(186, 448, 704, 1, 10, 32, TEXTURE_UI);

            new_tile(196, 202, 416, 64, 64, TEXTURE_UI);
            new_tile(197, 128, 352, 64, 64, TEXTURE_UI);
            // Id 198 repeats the rectangle of id 163 (576, 288, 32 by 32 on TEXTURE_TILES).
            new_tile(198, 576, 288, 32, 32, TEXTURE_TILES);
            new_tile(199, 0, 448, 544, 64, TEXTURE_UI);
            new_tile(200, 0, 128, 64, 64, TEXTURE_TILES);
            new_tile(201, 64, 128, 32, 32, TEXTURE_TILES);
            new_tile(202, 96, 128, 32, 32, TEXTURE_TILES);
            new_tile(203, 128, 128, 32, 32, TEXTURE_TILES);
            new_tile(204, 64, 160, 32, 32, TEXTURE_TILES);
            new_tile(205, 0, 224, 64, 64, TEXTURE_TILES);
            new_tile(206, 0, 288, 64, 64, TEXTURE_TILES);
            new_tile(207, 0, 352, 64, 64, TEXTURE_TILES);
            new_tile(208, 0, 416, 64, 64, TEXTURE_TILES);
            new_tile(209, 0, 480, 64, 64, TEXTURE_TILES);
            new_tile(210, 0, 224, 16, 16, TEXTURE_TILES);
            new_tile(211, 16, 224, 16, 16, TEXTURE_TILES);
            new_tile(212, 0, 240, 16, 16, TEXTURE_TILES);
            new_tile(213, 16, 240, 16, 16, TEXTURE_TILES);
            new_tile(214, 64, 384, 32, 32, TEXTURE_TILES);

            PARTICLE_FIREBALL = 215;
            // The field is assigned before new_tile so the same value is both the registered id
            // and the name other code uses; PARTICLE_SMOKE follows the same order.
            new_tile(PARTICLE_FIREBALL, 64, 288, 32, 32, TEXTURE_TILES);
            PARTICLE_SMOKE = 216;
            new_tile(PARTICLE_SMOKE, 96, 288, 32, 32, TEXTURE_TILES);

            new_tile(217, 64, 336, 14, 4, TEXTURE_TILES);
            new_tile(218, 80, 336, 14, 4, TEXTURE_TILES);
            new_tile(219, 32, 224, 16, 16, TEXTURE_TILES);
            new_tile(220, 32, 240, 16, 16, TEXTURE_TILES);
            new_tile(221, 48, 224, 16, 16, TEXTURE_TILES);
            new_tile(222, 48, 240, 16, 16, TEXTURE_TILES);
            new_tile(223, 128, 288, 32, 32, TEXTURE_TILES);

            i = 224;
            // Six columns by two rows of 16-pixel cells give twelve ids, 224 to 235, from a 96 by
            // 32 area at x 160, y 288. The eleven names below cover 224 to 234; id 235 gets no
            // name here.
            tile_set(i, 160, 288, 6, 2, 16, TEXTURE_TILES);
            PARTICLE_RED = i;
            PARTICLE_ORANGE = i + 1;
            PARTICLE_YELLOW = i + 2;
            PARTICLE_GREEN = i + 3;
            PARTICLE_BLUE = i + 4;
            PARTICLE_PURPLE = i + 5;
            PARTICLE_WHITE = i + 6;
            PARTICLE_BLACK = i + 7;
            PARTICLE_DARK_GREEN = i + 8;
            PARTICLE_TEAL = i + 9;
            PARTICLE_BROWN = i + 10;

            // A 5 by 1 row takes ids 236 to 240, ending just before 241.
            tile_set(236, 128, 224, 5, 1, 32, TEXTURE_TILES);

            // Id 241 has the same rectangle as id 200 (0, 128, 64 by 64 on TEXTURE_TILES).
            new_tile(241, 0, 128, 64, 64, TEXTURE_TILES);
            new_tile(242, 192, 256, 32, 32, TEXTURE_TILES);
            new_tile(243, 224, 256, 32, 32, TEXTURE_TILES);
            new_tile(244, 288, 256, 64, 64, TEXTURE_TILES);
            new_tile(245, 352, 256, 64, 64, TEXTURE_TILES);
            new_tile(246, 256, 256, 32, 32, TEXTURE_TILES);
            new_tile(247, 96, 384, 32, 32, TEXTURE_TILES);
            new_tile(248, 128, 384, 32, 32, TEXTURE_TILES);
            new_tile(249, 256, 288, 32, 32, TEXTURE_TILES);
            // Three animated strips: 250 to 253 and 254 to 257 with four cells each at 125, and
            // 258 to 259 with two cells at 250. Each animate_tile count equals the strip's cell
            // count.
            tile_set(250, 320, 160, 4, 1, 32, TEXTURE_TILES); animate_tile(250, 4, 125f);
            tile_set(254, 96, 160, 4, 1, 32, TEXTURE_TILES); animate_tile(254, 4, 125f);
            tile_set(258, 256, 160, 2, 1, 32, TEXTURE_TILES); animate_tile(258, 2, 250f);

            new_tile(260, 160, 128, 32, 32, TEXTURE_TILES);
            new_tile(261, 192, 128, 32, 32, TEXTURE_TILES);
            new_tile(262, 224, 128, 32, 32, TEXTURE_TILES);
            new_tile(263, 256, 128, 32, 32, TEXTURE_TILES);
            new_tile(264, 288, 128, 32, 32, TEXTURE_TILES);
            // Id 265 repeats the rectangle of id 262 (224, 128).
            new_tile(265, 224, 128, 32, 32, TEXTURE_TILES);
            new_tile(266, 320, 128, 32, 32, TEXTURE_TILES);
            new_tile(267, 352, 128, 32, 32, TEXTURE_TILES);
            new_tile(268, 384, 128, 32, 32, TEXTURE_TILES);
            new_tile(269, 416, 128, 32, 32, TEXTURE_TILES);
            new_tile(271, 576, 128, 32, 32, TEXTURE_TILES);
            new_tile(272, 448, 192, 32, 32, TEXTURE_TILES);
            // A 3 by 3 grid takes ids 273 to 281; the animated strip at 282 uses 282 to 284, so
            // 285 follows.
            tile_set(273, 480, 192, 3, 3, 32, TEXTURE_TILES);
            tile_set(282, 448, 160, 3, 1, 32, TEXTURE_TILES); animate_tile(282, 3, 250f);
            new_tile(285, 192, 352, 32, 32, TEXTURE_TILES);
            new_tile(286, 544, 160, 32, 32, TEXTURE_TILES);
            new_tile(287, 576, 160, 32, 32, TEXTURE_TILES);
            new_tile(288, 576, 192, 32, 32, TEXTURE_TILES);
            new_tile(289, 96, 320, 32, 32, TEXTURE_TILES);
            new_tile(290, 128, 320, 32, 32, TEXTURE_TILES);
            new_tile(291, 160, 320, 32, 32, TEXTURE_TILES);
            new_tile(292, 192, 320, 32, 32, TEXTURE_TILES);
            new_tile(293, 224, 320, 32, 32, TEXTURE_TILES);
            new_tile(294, 256, 320, 32, 32, TEXTURE_TILES);
            new_tile(295, 288, 320, 32, 32, TEXTURE_TILES);
            new_tile(296, 352, 320, 32, 32, TEXTURE_TILES);
            new_tile(297, 320, 320, 32, 32, TEXTURE_TILES);
            new_tile(298, 928, 192, 32, 32, TEXTURE_TILES);
            new_tile(299, 608, 128, 32, 32, TEXTURE_TILES);

            // From here the grids are packed back to back: 300 with 9 ids leaves 309 free before
            // 310, 310 plus 25 gives 335, 335 plus 25 gives 360, and 360 plus 12 gives 372.
            tile_set(300, 928, 0, 3, 3, 32, TEXTURE_TILES);
            tile_set(310, 864, 96, 5, 5, 32, TEXTURE_TILES);
            tile_set(335, 864, 256, 5, 5, 32, TEXTURE_TILES);
            tile_set(360, 800, 0, 4, 3, 32, TEXTURE_TILES);
            tile_set(372, 832, 128, 1, 2, 32, TEXTURE_TILES);
            // Four cells, 374 to 377, animated with the value 225; the 6 by 3 grid after it then
            // takes 378 to 395.
            tile_set(374, 768, 384, 4, 1, 32, TEXTURE_TILES); animate_tile(374, 4, 225f);
            tile_set(378, 608, 160, 6, 3, 32, TEXTURE_TILES);
            new_tile(396, 864, 96, 32, 32, TEXTURE_TILES);
            tile_set(397, 768, 0, 1, 5, 32, TEXTURE_TILES);
            tile_set(402, 832, 416, 3, 3, 32, TEXTURE_TILES);
            tile_set(411, 928, 416, 3, 3, 32, TEXTURE_TILES);

            // Pairs each cell of the 3 by 3 grid at 402 with the cell nine ids later in the grid
            // at 411. That second grid sits 96 pixels to the right at the same y, so id 402
            // alternates with 411, 403 with 412, and so on up to 410 with 419. This must run after
            // both tile_set calls, so the ids it points at are already registered.
            for (i = 402; i < 411; i++)
            {
                tile[i].fps = 333f;
                // The array has room for four entries, but frames is set to 2, so only frame[0]
                // and frame[1] are filled.
                tile[i].frame = new int[4];
                tile[i].frame[0] = i;
                tile[i].frame[1] = i + 9;
                tile[i].frames = 2;
            }

            // Like 402 and 411, these two 3 by 3 blocks (420 to 428 and 429 to 437) sit 96 pixels
            // apart at the same y, but no frame pairing is set up for them here.
            tile_set(420, 832, 512, 3, 3, 32, TEXTURE_TILES);
            tile_set(429, 928, 512, 3, 3, 32, TEXTURE_TILES);
            tile_set(438, 832, 608, 6, 3, 32, TEXTURE_TILES);
            tile_set(456, 928, 704, 3, 3, 32, TEXTURE_TILES);
            tile_set(465, 448, 128, 2, 1, 32, TEXTURE_TILES);
            new_tile(467, 512, 128, 32, 32, TEXTURE_TILES);
            new_tile(468, 544, 128, 32, 32, TEXTURE_TILES);
            tile_set(469, 608, 256, 6, 3, 32, TEXTURE_TILES);
            // A 2 by 2 grid takes 487 to 490, and the 2 by 1 rows that follow take 491 to 492 and
            // 494 to 495, with 493 registered alone between them.
            tile_set(487, 800, 288, 2, 2, 32, TEXTURE_TILES);
            tile_set(491, 800, 224, 2, 1, 32, TEXTURE_TILES);
            new_tile(493, 992, 256, 32, 32, TEXTURE_TILES);
            tile_set(494, 800, 192, 2, 1, 32, TEXTURE_TILES);
            tile_set(496, 768, 512, 2, 2, 32, TEXTURE_TILES);
            // The two 4 by 3 grids take 500 to 511 and 512 to 523; the next single tiles start at
            // 524.
            tile_set(500, 864, 800, 4, 3, 32, TEXTURE_TILES);
            tile_set(512, 864, 896, 4, 3, 32, TEXTURE_TILES);
            new_tile(524, 800, 160, 32, 32, TEXTURE_TILES);
            new_tile(525, 800, 128, 32, 32, TEXTURE_TILES);
            new_tile(526, 800, 96, 32, 32, TEXTURE_TILES);
            // Five one-column, two-row pieces of 32-pixel cells take ids in pairs, 527 to 536.
            tile_set(527, 480, 288, 1, 2, 32, TEXTURE_TILES);
            tile_set(529, 512, 288, 1, 2, 32, TEXTURE_TILES);
            tile_set(531, 544, 288, 1, 2, 32, TEXTURE_TILES);
            tile_set(533, 544, 352, 1, 2, 32, TEXTURE_TILES);
            tile_set(535, 416, 256, 1, 2, 32, TEXTURE_TILES);
            // Two more 5 by 5 grids follow the same packing: 537 plus 25 gives 562, and 562 plus
            // 12 gives 574.
            tile_set(537, 608, 352, 5, 5, 32, TEXTURE_TILES);
            tile_set(562, 640, 512, 4, 3, 32, TEXTURE_TILES);
            tile_set(574, 640, 608, 4, 3, 32, TEXTURE_TILES);
            tile_set(586, 704, 704, 5, 5, 32, TEXTURE_TILES);
            tile_set(611, 864, 800, 5, 5, 32, TEXTURE_TILES);
            tile_set(636, 768, 864, 3, 3, 32, TEXTURE_TILES);
            new_tile(646, 768, 416, 32, 32, TEXTURE_TILES);
            tile_set(647, 544, 704, 5, 5, 32, TEXTURE_TILES);
            tile_set(672, 672, 864, 3, 3, 32, TEXTURE_TILES);
            tile_set(681, 448, 480, 6, 3, 32, TEXTURE_TILES);
            tile_set(699, 384, 480, 2, 2, 32, TEXTURE_TILES);
            tile_set(703, 576, 32, 6, 3, 32, TEXTURE_TILES);
            tile_set(721, 512, 0, 2, 2, 32, TEXTURE_TILES);
            tile_set(722, 384, 0, 4, 1, 32, TEXTURE_TILES); animate_tile(722, 4, 225f);
            tile_set(726, 480, 864, 5, 5, 32, TEXTURE_TILES);
            tile_set(751, 448, 576, 5, 5, 32, TEXTURE_TILES);
            tile_set(776, 288, 480, 3, 3, 32, TEXTURE_TILES);
            tile_set(785, 448, 736, 3, 3, 32, TEXTURE_TILES);
            // These four grids take their cells from TEXTURE_CHARS rather than TEXTURE_TILES: 794
            // to 811, 812 to 815, 816 to 833 and 834 to 837.
            tile_set(794, 832, 672, 6, 3, 32, TEXTURE_CHARS);
            tile_set(812, 768, 672, 2, 2, 32, TEXTURE_CHARS);
            tile_set(816, 512, 640, 6, 3, 32, TEXTURE_CHARS);
            tile_set(834, 704, 672, 2, 2, 32, TEXTURE_CHARS);
            tile_set(838, 608, 576, 1, 2, 32, TEXTURE_TILES);

            new_tile(839, 0, 192, 64, 32, TEXTURE_UI);
            new_tile(840, 64, 192, 64, 32, TEXTURE_UI);
            new_tile(841, 128, 192, 64, 32, TEXTURE_UI);
            new_tile(842, 32, 64, 16, 4, TEXTURE_UI);
            new_tile(843, 32, 68, 16, 4, TEXTURE_UI);
            new_tile(844, 16, 128, 16, 16, TEXTURE_UI);
            new_tile(845, 0, 128, 16, 16, TEXTURE_UI);
            new_tile(846, 0, 144, 16, 16, TEXTURE_UI);
            new_tile(847, 568, 420, 64, 64, TEXTURE_UI);
            new_tile(848, 616, 336, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(849, 712, 336, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(850, 664, 336, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(851, 296, 576, 64, 64, TEXTURE_UI);
            // These four 3 by 3 grids use 8-pixel cells, so each covers a 24 by 24 area and nine
            // ids: 852, 861, 870 and 879 up to 887, just before 888.
            tile_set(852, 640, 96, 3, 3, 8, TEXTURE_UI);
            tile_set(861, 672, 96, 3, 3, 8, TEXTURE_UI);
            tile_set(870, 672, 128, 3, 3, 8, TEXTURE_UI);
            tile_set(879, 640, 128, 3, 3, 8, TEXTURE_UI);
            new_tile(888, 928, 0, 64, 64, TEXTURE_UI);
            new_tile(889, 992, 0, 32, 32, TEXTURE_UI);
            new_tile(890, 992, 96, 16, 16, TEXTURE_UI);
            new_tile(891, 992, 112, 16, 16, TEXTURE_UI);
            new_tile(892, 992, 128, 16, 16, TEXTURE_UI);
            new_tile(893, 992, 144, 16, 16, TEXTURE_UI);
            new_tile(894, 992, 160, 16, 16, TEXTURE_UI);
            new_tile(895, 0, 400, 34, 22, TEXTURE_UI);
            new_tile(896, 34, 400, 34, 22, TEXTURE_UI);
            new_tile(897, 916, 436, 64, 64, TEXTURE_UI);
            new_tile(899, 72, 392, 16, 16, TEXTURE_UI);
            new_tile(900, 88, 392, 16, 16, TEXTURE_UI);
            new_tile(901, 104, 392, 16, 16, TEXTURE_UI);
            new_tile(902, 72, 408, 16, 16, TEXTURE_UI);
            new_tile(903, 88, 408, 16, 16, TEXTURE_UI);
            new_tile(904, 104, 408, 16, 16, TEXTURE_UI);
            new_tile(905, 728, 432, 32, 32, TEXTURE_UI);
            new_tile(906, 776, 432, 32, 32, TEXTURE_UI);
            new_tile(907, 74, 425, 18, 18, TEXTURE_UI);
            new_tile(908, 912, 384, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(909, 912, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(910, 960, 384, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(911, 960, 336, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(912, 960, 288, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(913, 960, 432, TILE_SIZE, TILE_SIZE, TEXTURE_UI);
            new_tile(914, 0, 516, 152, TILE_SIZE, TEXTURE_UI);
            new_tile(915, 0, 564, 152, TILE_SIZE, TEXTURE_UI);
            new_tile(916, 0, 613, 152, TILE_SIZE, TEXTURE_UI);

            // Id 950 takes a 700 by 400 area from the origin of TEXTURE_SCENE_GRASS.
            new_tile(950, 0, 0, 700, 400, TEXTURE_SCENE_GRASS);

            new_tile(958, 322, 642, 188, 124, TEXTURE_CHARS);

            // A 3 by 4 grid takes 1000 to 1011; the 3 by 1 and 4 by 1 rows after it start on
            // multiples of four, so 1015, 1023, 1027 and 1031 are left unregistered here.
            tile_set(1000, 672, 0, 3, 4, 32, TEXTURE_TILES);
            tile_set(1012, 0, 256, 3, 1, 32, TEXTURE_TILES);
            tile_set(1016, 64, 352, 4, 1, 32, TEXTURE_TILES);
            tile_set(1020, 96, 256, 3, 1, 32, TEXTURE_TILES);
            tile_set(1024, 0, 544, 3, 1, 32, TEXTURE_TILES);
            tile_set(1028, 96, 544, 3, 1, 32, TEXTURE_TILES);

            new_tile(1300, 64, 416, 64, 64, TEXTURE_TILES);
            new_tile(1301, 160, 384, 32, 32, TEXTURE_TILES);
            new_tile(1302, 192, 384, 32, 32, TEXTURE_TILES);
            new_tile(1303, 576, 0, 32, 32, TEXTURE_TILES);
            new_tile(1304, 608, 0, 32, 32, TEXTURE_TILES);
            new_tile(1305, 640, 0, 32, 32, TEXTURE_TILES);
            new_tile(1306, 672, 0, 32, 32, TEXTURE_TILES);
            new_tile(1307, 224, 160, 32, 32, TEXTURE_TILES);

            new_tile(1308, 448, 192, 64, 64, TEXTURE_UI);
            // A row of seven 64-pixel cells takes ids 1309 to 1315.
            tile_set(1309, 96, 64, 7, 1, 64, TEXTURE_TILES);

            new_tile(1323, 768, 224, 224, 64, TEXTURE_UI);

            // The cx and cy values are written straight after new_tile for the same id. Here they
            // are 0 and 63, the left edge and the last pixel row of this 64 by 64 frame.
            new_tile(1324, 96, 64, 64, 64, TEXTURE_TILES);
            tile[1324].cx = 0f;
            tile[1324].cy = 63f;

            // The water scene is split into two ids, rows 1 to 126 and rows 130 to 397, each 698
            // wide starting at x 1.
            new_tile(1325, 1, 1, 698, 126, TEXTURE_SCENE_WATER);
            new_tile(1326, 1, 130, 698, 268, TEXTURE_SCENE_WATER);

            new_tile(1327, 128, 32, 32, 32, TEXTURE_TILES);
            new_tile(1328, 0, 32, 32, 32, TEXTURE_TILES);
            // 1328 gets the same cx 8 and cy 24 that most of the item blocks below receive.
            tile[1328].cx = 8f;
            tile[1328].cy = 24f;
            new_tile(1329, 32, 32, 32, 32, TEXTURE_TILES);
            new_tile(1330, 64, 32, 32, 32, TEXTURE_TILES);
            new_tile(1331, 96, 32, 32, 32, TEXTURE_TILES);
            // A 3 by 2 grid takes ids 1332 to 1337, just before 1338.
            tile_set(1332, 0, 64, 3, 2, 32, TEXTURE_TILES);
            new_tile(1338, 384, 576, 64, 64, TEXTURE_UI);
            // Two 4 by 1 rows from the top of TEXTURE_TILES take 1350 to 1353 and 1354 to 1357.
            tile_set(1350, 0, 0, 4, 1, 32, TEXTURE_TILES);
            tile_set(1354, 128, 0, 4, 1, 32, TEXTURE_TILES);

            ELEM_NUMBERS = 1380;
            // Ten number columns, one per element, each ten 32-pixel cells at y 704. Element
            // counter c starts at id 1380 + 10c and x 160 + 32c; for example counter 3 gives ids
            // 1410 to 1419 at x 256. The loop covers 1380 to 1479.
            for (counter = 0; counter < 10; counter++)
            {
                tile_set(ELEM_NUMBERS + counter * 10, 160 + counter * 32, 704, 1, 10, 32, TEXTURE_UI);
            }

            ELEM_ICONS = 1360;
            // The ten icons sit in one row at y 672, directly above the number columns at y 704,
            // and start at the same x of 160, so icon c lies over number column c. They take ids
            // 1360 to 1369, below ELEM_NUMBERS even though they are registered after it.
            tile_set(ELEM_ICONS, 160, 672, 10, 1, 32, TEXTURE_UI);

            // Ids 1510 and 1511 later repeat the rectangles of 1500 and 1501.
            new_tile(1500, 64, 224, 32, 32, TEXTURE_TILES);
            new_tile(1501, 96, 224, 32, 32, TEXTURE_TILES);
            new_tile(1502, 128, 224, 32, 32, TEXTURE_TILES);
            new_tile(1503, 160, 224, 32, 32, TEXTURE_TILES);
            new_tile(1504, 192, 224, 32, 32, TEXTURE_TILES);
            new_tile(1505, 224, 224, 32, 32, TEXTURE_TILES);
            new_tile(1506, 256, 224, 32, 32, TEXTURE_TILES);
            new_tile(1507, 192, 512, 64, 64, TEXTURE_UI);
            new_tile(1509, 192, 480, 32, 32, TEXTURE_TILES);
            new_tile(1510, 64, 224, 32, 32, TEXTURE_TILES);
            new_tile(1511, 96, 224, 32, 32, TEXTURE_TILES);
            new_tile(1512, 576, 224, 32, 32, TEXTURE_TILES);
            new_tile(1513, 576, 256, 32, 32, TEXTURE_TILES);
            new_tile(1514, 64, 480, 32, 32, TEXTURE_TILES);
            new_tile(1515, 96, 480, 32, 32, TEXTURE_TILES);
            new_tile(1516, 128, 480, 32, 32, TEXTURE_TILES);
            new_tile(1517, 160, 480, 32, 32, TEXTURE_TILES);
            new_tile(1518, 64, 512, 32, 32, TEXTURE_TILES);
            new_tile(1519, 96, 512, 32, 32, TEXTURE_TILES);

            // Each block from here to 1640 is twenty ids. The first 14 come from one row of
            // TEXTURE_TILES and the last 6 from a row of TEXTURE_ITEMS; for 1520 that gives 1520
            // to 1533 and then 1534 to 1539.
            i = 1520;
            tile_set(i, 0, 576, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 0, 6, 1, 32, TEXTURE_ITEMS);
            // The bound is i + span after i has moved to 1534, so counter runs from 1520 to 1553
            // and also reaches the first fourteen ids of the next block. Each later block sets its
            // own ids again, so the blocks must stay in this order for the later values to stand.
            for (counter = 1520; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1540;
            tile_set(i, 0, 608, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 32, 6, 1, 32, TEXTURE_ITEMS);
            for (counter = 1540; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1560;
            tile_set(i, 0, 640, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 64, 6, 1, 32, TEXTURE_ITEMS);
            // This block uses cx 18 and cy 16 instead of 8 and 24. Its loop reaches 1593, but the
            // 1580 block's loop then sets 1580 to 1593 back to 8 and 24, so the 18 and 16 values
            // remain on 1560 to 1579.
            for (counter = 1560; counter < i + span; counter++)
            {
                tile[counter].cx = 18f;
                tile[counter].cy = 16f;
            }

            i = 1580;
            // This block and the next two follow the 1520 pattern, with their TEXTURE_TILES rows
            // at y 800, 832 and 864 and their TEXTURE_ITEMS rows at y 224, 256 and 288.
            tile_set(i, 0, 800, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 224, 6, 1, 32, TEXTURE_ITEMS);
            for (counter = 1580; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1600;
            tile_set(i, 0, 832, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 256, 6, 1, 32, TEXTURE_ITEMS);
            for (counter = 1600; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1620;
            tile_set(i, 0, 864, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 288, 6, 1, 32, TEXTURE_ITEMS);
            for (counter = 1620; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1640;
            tile_set(i, 0, 896, 14, 1, 32, TEXTURE_TILES);
            i += 14;
            tile_set(i, 0, 320, 6, 1, 32, TEXTURE_ITEMS);
            // The 1640 loop reaches 1673, covering ids 1660 to 1673, which are registered again
            // right after it.
            for (counter = 1640; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            // These six blocks pair a TEXTURE_TILES row with a TEXTURE_ITEMS row like the ones
            // above, but no cx or cy is written for them here. Ids 1700 to 1859 are not registered
            // in this method.
            tile_set(1660, 0, 992, 14, 1, 32, TEXTURE_TILES);
            tile_set(1674, 0, 416, 6, 1, 32, TEXTURE_ITEMS);
            tile_set(1680, 0, 960, 14, 1, 32, TEXTURE_TILES);
            tile_set(1694, 0, 384, 6, 1, 32, TEXTURE_ITEMS);
            tile_set(1860, 0, 672, 14, 1, 32, TEXTURE_TILES);
            tile_set(1874, 0, 96, 6, 1, 32, TEXTURE_ITEMS);
            tile_set(1880, 0, 704, 14, 1, 32, TEXTURE_TILES);
            tile_set(1894, 0, 128, 6, 1, 32, TEXTURE_ITEMS);
            tile_set(1900, 0, 736, 14, 1, 32, TEXTURE_TILES);
            tile_set(1914, 0, 160, 6, 1, 32, TEXTURE_ITEMS);
            tile_set(1920, 0, 768, 14, 1, 32, TEXTURE_TILES);
            tile_set(1934, 0, 192, 6, 1, 32, TEXTURE_ITEMS);

            // Each twenty-id block from here takes cells from x 192 on a TEXTURE_ITEMS row, right
            // after the six cells at x 0 to 191 used by the earlier blocks. The rows follow the
            // same order: 1940 uses row 0 like 1520, 1960 row 32 like 1540, and so on, so block b
            // here matches block b minus 420.
            i = 1940;
            tile_set(i, 192, 0, 20, 1, 32, TEXTURE_ITEMS);
            // Here i does not advance before the loop, so i + span is 1960 and the loop covers
            // exactly the twenty ids of this block.
            for (counter = 1940; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1960;
            tile_set(i, 192, 32, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 1960; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 1980;
            tile_set(i, 192, 64, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 1980; counter < i + span; counter++)
            {
                // Like its partner block at 1560, the row at y 64 gets cx 18 and cy 16.
                tile[counter].cx = 18f;
                tile[counter].cy = 16f;
            }

            i = 2000;
            tile_set(i, 192, 224, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 2000; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 2020;
            tile_set(i, 192, 256, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 2020; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 2040;
            tile_set(i, 192, 288, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 2040; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            i = 2060;
            tile_set(i, 192, 320, 20, 1, 32, TEXTURE_ITEMS);
            for (counter = 2060; counter < i + span; counter++)
            {
                tile[counter].cx = 8f;
                tile[counter].cy = 24f;
            }

            // These six blocks use rows 416, 384, 96, 128, 160 and 192, the same rows as the
            // blocks from 1660 to 1920, and get no cx or cy here.
            tile_set(2080, 192, 416, 20, 1, 32, TEXTURE_ITEMS);
            tile_set(2100, 192, 384, 20, 1, 32, TEXTURE_ITEMS);
            tile_set(2120, 192, 96, 20, 1, 32, TEXTURE_ITEMS);
            tile_set(2140, 192, 128, 20, 1, 32, TEXTURE_ITEMS);
            tile_set(2160, 192, 160, 20, 1, 32, TEXTURE_ITEMS);
            tile_set(2180, 192, 192, 20, 1, 32, TEXTURE_ITEMS);

            new_tile(2499, 128, 512, 32, 32, TEXTURE_TILES);
            // The 2500 ids take single 32-pixel cells from the first two rows of TEXTURE_TILES.
            new_tile(2500, 256, 0, 32, 32, TEXTURE_TILES);
            new_tile(2501, 288, 0, 32, 32, TEXTURE_TILES);
            new_tile(2502, 320, 0, 32, 32, TEXTURE_TILES);
            new_tile(2503, 352, 0, 32, 32, TEXTURE_TILES);
            new_tile(2504, 160, 32, 32, 32, TEXTURE_TILES);
            new_tile(2505, 192, 32, 32, 32, TEXTURE_TILES);
            new_tile(2506, 224, 32, 32, 32, TEXTURE_TILES);
            new_tile(2507, 256, 32, 32, 32, TEXTURE_TILES);
            new_tile(2508, 288, 32, 32, 32, TEXTURE_TILES);
            new_tile(2509, 320, 32, 32, 32, TEXTURE_TILES);
            new_tile(2510, 352, 32, 32, 32, TEXTURE_TILES);

            // Elements 1 to 9 each get sixteen 16-pixel effect frames, one sheet row per element,
            // starting at y 880 and moving down by 16. Element 0 gets no effect_tile from this
            // loop. After the loop i = 3144.
            i = 3000;
            // row moves down 16 for each element, so element 1 uses y 880 and element 9 uses y
            // 1008.
            int row = 880;
            for (counter = 1; counter < 10; counter++)
            {
                elem[counter].effect_tile = i;
                tile_set(i, 576, row, 16, 1, 16, TEXTURE_CHARS);
                row += 16;
                i += 16;
            }
            // EFF_TILES is 3144. The 16 by 6 grid of 16-pixel cells after it takes 96 ids, 3144 to
            // 3239.
            EFF_TILES = i;
            tile_set(i, 576, 736, 16, 6, 16, TEXTURE_CHARS);

            // Monster sprites have their own sizes and offsets taken straight from the monster
            // sheet.
            new_tile(3300, 0, 0, 45, 29, TEXTURE_MOBS);
            new_tile(3301, 0, 87, 45, 29, TEXTURE_MOBS);
            new_tile(3302, 0, 59, 58, 28, TEXTURE_MOBS);
            new_tile(3303, 0, 30, 45, 29, TEXTURE_MOBS);
            new_tile(3304, 0, 116, 45, 58, TEXTURE_MOBS);
            new_tile(3305, 0, 174, 55, 58, TEXTURE_MOBS);
            new_tile(3306, 0, 349, 56, 50, TEXTURE_MOBS);
            new_tile(3307, 0, 317, 50, 32, TEXTURE_MOBS);
            new_tile(3308, 0, 280, 37, 37, TEXTURE_MOBS);
            new_tile(3309, 0, 232, 61, TILE_SIZE, TEXTURE_MOBS);
            new_tile(3310, 0, 399, 54, 46, TEXTURE_MOBS);
            new_tile(3311, 0, 445, 26, 46, TEXTURE_MOBS);
            new_tile(3312, 45, 116, 45, 58, TEXTURE_MOBS);
            new_tile(3313, 0, 491, 59, 50, TEXTURE_MOBS);
            new_tile(3314, 0, 541, 43, 46, TEXTURE_MOBS);
            new_tile(3315, 0, 587, 38, 54, TEXTURE_MOBS);
            new_tile(3316, 0, 641, 47, 58, TEXTURE_MOBS);
            new_tile(3317, 0, 699, 42, TILE_SIZE, TEXTURE_MOBS);
            new_tile(3318, 0, 747, 51, 56, TEXTURE_MOBS);
            new_tile(3319, 0, 803, 53, 58, TEXTURE_MOBS);
            new_tile(3320, 0, 861, 43, 58, TEXTURE_MOBS);
            new_tile(3321, 0, 919, 71, 44, TEXTURE_MOBS);
            new_tile(3322, 0, 963, 61, 58, TEXTURE_MOBS);

            new_tile(3323, 320, 0, 54, 52, TEXTURE_MOBS);
            new_tile(3324, 320, 52, 55, 61, TEXTURE_MOBS);
            new_tile(3325, 320, 113, 59, 59, TEXTURE_MOBS);
            new_tile(3326, 320, 172, 34, 56, TEXTURE_MOBS);
            new_tile(3327, 320, 228, 44, 56, TEXTURE_MOBS);
            new_tile(3328, 320, 284, 61, 62, TEXTURE_MOBS);
            new_tile(3329, 320, 346, 59, 62, TEXTURE_MOBS);
            new_tile(3330, 320, 408, 60, 60, TEXTURE_MOBS);
            new_tile(3331, 320, 468, 73, 85, TEXTURE_MOBS);
            new_tile(3332, 320, 553, 75, 85, TEXTURE_MOBS);
            new_tile(3333, 90, 116, 45, 58, TEXTURE_MOBS);
            new_tile(3334, 320, 638, 47, 52, TEXTURE_MOBS);
            new_tile(3335, 320, 690, 61, 49, TEXTURE_MOBS);
            new_tile(3336, 320, 739, 62, 63, TEXTURE_MOBS);
            new_tile(3337, 320, 802, 66, 60, TEXTURE_MOBS);
            new_tile(3338, 320, 862, 64, 74, TEXTURE_MOBS);
            new_tile(3339, 320, 936, 43, 58, TEXTURE_MOBS);

            new_tile(3340, 608, 0, 44, 59, TEXTURE_MOBS);
            new_tile(3341, 608, 59, 60, 54, TEXTURE_MOBS);
            new_tile(3342, 608, 113, 63, 63, TEXTURE_MOBS);
            new_tile(3343, 608, 176, 37, 37, TEXTURE_MOBS);
            new_tile(3344, 382, 739, 62, 63, TEXTURE_MOBS);
            new_tile(3345, 608, 213, 60, 58, TEXTURE_MOBS);
            // Ids 3345 to 3348 are four 60 by 58 frames side by side at x 608, 668, 728 and 788 on
            // one row.
            new_tile(3346, 668, 213, 60, 58, TEXTURE_MOBS);
            new_tile(3347, 728, 213, 60, 58, TEXTURE_MOBS);
            new_tile(3348, 788, 213, 60, 58, TEXTURE_MOBS);
            new_tile(3349, 608, 271, 89, 97, TEXTURE_MOBS);
            new_tile(3350, 608, 610, 56, 65, TEXTURE_MOBS);
            new_tile(3351, 608, 675, 71, 76, TEXTURE_MOBS);
            // Several later ids take the rectangle directly right of an earlier one with the same
            // size. For example, 3352 starts at x 61, where 3309 ends, and 3353 starts at x 37,
            // where 3308 ends.
            new_tile(3352, 61, 232, 61, TILE_SIZE, TEXTURE_MOBS);
            new_tile(3353, 37, 280, 37, 37, TEXTURE_MOBS);
            new_tile(3354, 71, 919, 71, 44, TEXTURE_MOBS);
            new_tile(3355, 608, 496, 58, 59, TEXTURE_MOBS);
            new_tile(3356, 367, 638, 47, 52, TEXTURE_MOBS);
            new_tile(3357, 652, 0, 44, 59, TEXTURE_MOBS);
            new_tile(3358, 608, 753, 64, 64, TEXTURE_MOBS);
            new_tile(3359, 59, 491, 59, 50, TEXTURE_MOBS);
            new_tile(3360, 608, 432, 64, 64, TEXTURE_MOBS);
            new_tile(3361, 51, 747, 51, 56, TEXTURE_MOBS);
            new_tile(3362, 381, 284, 61, 62, TEXTURE_MOBS);
            new_tile(3363, 909, 0, 61, 59, TEXTURE_MOBS);
            new_tile(3364, 608, 368, 64, 64, TEXTURE_MOBS);
            new_tile(3365, 608, 879, 64, TILE_SIZE, TEXTURE_MOBS);
            new_tile(3366, 608, 817, 58, 62, TEXTURE_MOBS);
            new_tile(3367, 608, 927, 71, 68, TEXTURE_MOBS);
            new_tile(3368, 904, 59, 120, 126, TEXTURE_MOBS);
            new_tile(3369, 885, 185, 139, 141, TEXTURE_MOBS);
            new_tile(3370, 375, 0, 81, 93, TEXTURE_MOBS);
            new_tile(3371, 58, 0, 50, 64, TEXTURE_MOBS);
            new_tile(3372, 379, 93, 75, 76, TEXTURE_MOBS);
            new_tile(3373, 228, 412, 86, 95, TEXTURE_MOBS);
            new_tile(3374, 56, 317, 86, 95, TEXTURE_MOBS);
            new_tile(3375, 228, 317, 86, 95, TEXTURE_MOBS);
            new_tile(3376, 142, 317, 86, 95, TEXTURE_MOBS);
            new_tile(3377, 141, 412, 86, 84, TEXTURE_MOBS);
            new_tile(3378, 250, 507, 69, 86, TEXTURE_MOBS);
            new_tile(3379, 181, 507, 69, 86, TEXTURE_MOBS);
            new_tile(3380, 56, 175, TILE_SIZE, 57, TEXTURE_MOBS);
            new_tile(3381, 108, 0, 59, 63, TEXTURE_MOBS);
            new_tile(3382, 167, 0, 59, 60, TEXTURE_MOBS);
            new_tile(3383, 226, 0, 57, 56, TEXTURE_MOBS);
            new_tile(3384, 236, 593, 84, 96, TEXTURE_MOBS);
            new_tile(3385, 152, 593, 84, 96, TEXTURE_MOBS);
            new_tile(3386, 58, 64, 57, 52, TEXTURE_MOBS);
            new_tile(3387, 115, 64, 44, 52, TEXTURE_MOBS);
            new_tile(3388, 104, 176, TILE_SIZE, 57, TEXTURE_MOBS);
            new_tile(3389, 74, 282, TILE_SIZE, 35, TEXTURE_MOBS);
            new_tile(3390, 131, 496, 50, 62, TEXTURE_MOBS);
            new_tile(3391, 167, 60, 53, 56, TEXTURE_MOBS);
            new_tile(3392, 225, 55, 56, 55, TEXTURE_MOBS);
            new_tile(3393, 241, 689, 79, 93, TEXTURE_MOBS);
            new_tile(3394, 231, 223, 89, 94, TEXTURE_MOBS);
            new_tile(3395, 268, 161, 52, 62, TEXTURE_MOBS);
            new_tile(3396, 171, 268, 60, 52, TEXTURE_MOBS);
            new_tile(3397, 206, 166, 62, 57, TEXTURE_MOBS);
            new_tile(3398, 354, 172, 44, 52, TEXTURE_MOBS);
            new_tile(3399, 892, 326, 132, 144, TEXTURE_MOBS);
            new_tile(3400, 284, 0, 36, 54, TEXTURE_MOBS);
            new_tile(3401, 135, 116, 43, 59, TEXTURE_MOBS);
            new_tile(3402, 122, 260, 49, 56, TEXTURE_MOBS);
            new_tile(3403, 43, 541, 43, 52, TEXTURE_MOBS);
            new_tile(3404, 86, 541, 51, 49, TEXTURE_MOBS);
            new_tile(3405, 379, 346, 52, 61, TEXTURE_MOBS);
            new_tile(3406, 274, 111, 46, 49, TEXTURE_MOBS);
            new_tile(3407, 225, 110, 49, 53, TEXTURE_MOBS);
            new_tile(3408, 364, 227, 55, 57, TEXTURE_MOBS);
            new_tile(3409, 398, 174, 50, 50, TEXTURE_MOBS);
            new_tile(3410, 26, 445, 52, 47, TEXTURE_MOBS);
            new_tile(3411, 47, 686, 47, 61, TEXTURE_MOBS);
            new_tile(3412, 38, 592, 60, 50, TEXTURE_MOBS);
            new_tile(3413, 94, 691, 64, 56, TEXTURE_MOBS);
            new_tile(3414, 448, 169, 53, 47, TEXTURE_MOBS);
            new_tile(3415, 281, 55, 39, 52, TEXTURE_MOBS);
            new_tile(3416, 501, 169, 40, 56, TEXTURE_MOBS);
            new_tile(3417, 419, 224, 53, 56, TEXTURE_MOBS);
            new_tile(3418, 472, 225, 39, 53, TEXTURE_MOBS);
            new_tile(3419, 152, 175, 54, 56, TEXTURE_MOBS);
            new_tile(3420, 541, 169, 56, 53, TEXTURE_MOBS);
            new_tile(3421, 511, 225, 45, 53, TEXTURE_MOBS);
            new_tile(3422, 557, 225, 50, 53, TEXTURE_MOBS);
            new_tile(3423, 558, 278, 50, 53, TEXTURE_MOBS);
            new_tile(3424, 697, 271, 82, 84, TEXTURE_MOBS);
            new_tile(3425, 779, 271, 90, 90, TEXTURE_MOBS);
            new_tile(3426, 808, 361, 84, 69, TEXTURE_MOBS);
            new_tile(3427, 744, 361, 64, 74, TEXTURE_MOBS);
            new_tile(3428, 806, 430, 86, 80, TEXTURE_MOBS);
            new_tile(3429, 671, 368, 71, 88, TEXTURE_MOBS);
            new_tile(3430, 443, 284, 53, 62, TEXTURE_MOBS);

            // Large single images and odd sizes from TEXTURE_CHARS, TEXTURE_TILES and TEXTURE_UI,
            // each registered as one id.
            new_tile(3781, 320, 768, 256, 256, TEXTURE_CHARS);
            new_tile(3782, 256, 480, 32, 32, TEXTURE_TILES);
            new_tile(3783, 0, 640, 32, 32, TEXTURE_CHARS);
            new_tile(3784, 192, 512, 64, 64, TEXTURE_TILES);
            new_tile(3785, 0, 724, 300, 300, TEXTURE_CHARS);
            new_tile(3786, 0, 584, 200, TILE_SIZE, TEXTURE_UI);
            new_tile(3787, 704, 0, 32, 32, TEXTURE_TILES);


            // A 3 by 4 grid takes ids 3788 to 3799, ending just before the character loop starts
            // at 3800.
            tile_set(3788, 864, 0, 3, 4, 32, TEXTURE_CHARS);

            // Nine characters, each a 4-row by 3-column grid of 32-pixel frames, 108 ids from 3800
            // to 3907. Each character's x offset steps by 96.
            counter = 3800;
            for (int l = 1; l < 10; l++)
            {
                for (int m = 0; m < 4; m++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        // The id increases with k fastest, then m, then l. For example l = 2, m =
                        // 1, k = 2 gives id 3800 + ((1 * 4) + 1) * 3 + 2 = 3817 at x 2 * 32 + 96 =
                        // 160, y 32.
                        new_tile(counter, k * 32 + (l - 1) * 96, m * 32, 32, 32, TEXTURE_CHARS);
                        counter++;
                    }
                }
            }

            // Ids 3908 to 3919 are skipped. This loop makes three bands of ten characters, 3 times
            // 10 times 4 times 3 = 360 ids from 3920 to 4279, and the bands start at y 128, 256
            // and 384.
            counter = 3920;
            for (int l = 0; l < 3; l++)
            {
                for (int m = 0; m < 10; m++)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            // For l = 1, m = 2, n = 3, k = 1, the id is 3920 + ((1 * 10 + 2) * 4 +
                            // 3) * 3 + 1 = 4074, at x 2 * 96 + 32 = 224 and y 128 + 128 + 96 =
                            // 352.
                            new_tile(counter, m * 96 + k * 32, 128 + l * 128 + n * 32, 32, 32, TEXTURE_CHARS);
                            counter++;
                        }
                    }
                }
            }

            // counter is not reset here, so this extra band of ten characters continues at 4280
            // and ends at 4399. Its rows start at 512 rather than 128 + l*128.
            for (int l = 0; l < 1; l++)
            {
                // l only takes the value 0, so each cell's y is 512 plus 32 times n. The first
                // cell, id 4280, is at x 0, y 512.
                for (int m = 0; m < 10; m++)
                {
                    for (int n = 0; n < 4; n++)
                    {
                        for (int k = 0; k < 3; k++)
                        {
                            new_tile(counter, m * 96 + k * 32, 512 + l * 128 + n * 32, 32, 32, TEXTURE_CHARS);
                            counter++;
                        }
                    }
                }
            }

            // An 8 by 8 grid of 32-pixel cells from a 256 by 256 area at 768, 768 on TEXTURE_CHARS
            // takes ids 5000 to 5063.
            tile_set(5000, 768, 768, 8, 8, 32, TEXTURE_CHARS);

        }
    }
}
