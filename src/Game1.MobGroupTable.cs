/*
 * Fills the shared mob_group table with hand-written spawn groups. Each group ties a zone and a
 * rectangle given by x1, y1, x2 and y2 to a level and to two parallel 15-slot arrays: list holds
 * monster type numbers and chance holds one value per type. load_mob_groups first resets all 250
 * entries, setting every list slot to -1 and every chance to 0, and then overwrites groups 0
 * through 81 one block at a time. Each block fills only a prefix of its arrays, so the reset has
 * to run first. Rectangles within one zone often nest or overlap, so several groups can cover the
 * same point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace TalraRio
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Rebuilds the table on every call. The reset loop allocates new list and chance arrays
		/// for all 250 entries, so arrays kept from an earlier call are no longer the ones stored
		/// in the table. The mob_group array must hold at least 250 entries, or the loop throws
		/// IndexOutOfRangeException. No block below writes group 29 or groups 82 through 249. Those
		/// groups keep level 0 and an all -1 list, and their zone and rectangle fields keep
		/// whatever values they held before the call.
		/// </summary>
		void load_mob_groups()
		{
			
			// mg is the group being written and i is the slot within that group's arrays. Every
			// block reuses both, so each block must set mg and reset i before it writes any slot.
			int mg, i;
			
			
				// The bound of 250 fixes how many groups exist, and every group index written
				// below must stay under it. Only extra, level, list and chance are reset here.
				// Zone and the four rectangle bounds are left as they were, and each filled block
				// sets them itself.
				for(mg = 0; mg < 250; mg ++)
				{
				
					// extra is cleared to 0.0f here and no block below assigns it, so every group
					// leaves this method with extra equal to 0.0f.
					mob_group[mg].extra = 0.0f;
					mob_group[mg].level = 0;
					
					// Fifteen slots is the capacity of each group's table. The longest filled
					// lists, in groups 44 and 45, use eight slots (0 through 7). A block that
					// pushed i past 14 would throw IndexOutOfRangeException.
					mob_group[mg].list = new int [15];
					mob_group[mg].chance = new int [15];
					
					// Blocks below write only slots 0 up to their last i, so every slot after a
					// group's final entry keeps list -1 and chance 0. A block that starts at i = 1
					// also leaves slot 0 with these values.
					for(i = 0; i < 15; i ++)
					{
						mob_group[mg].list[i] = -1;
						mob_group[mg].chance[i] = 0;
					}
				}
			
				// Every block follows the same shape. It sets mg, then zone, level and the four
				// rectangle bounds, then writes list and chance pairs with i counting up from its
				// start value. In each filled group the chance values fall from slot to slot, and
				// the last written slot has chance 0. Group 0 is the shortest form: type 20 with
				// 50, then type 21 with 0, leaving slots 2 to 14 at -1 and 0.
				mg = 0;
				mob_group[mg].zone = 4;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 13;
				mob_group[mg].y1 = 6;
				mob_group[mg].x2 = 37;
				mob_group[mg].y2 = 36;
				i = 0;
				mob_group[mg].list[i] = 20;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 21;
				mob_group[mg].chance[i] = 0;
				
				// Group 1 is a wide zone 1 rectangle, x 221..317 and y 263..334, with types 20,
				// 21, 22 and 23 at chances 85, 70, 35 and 0, so slots 4 to 14 stay at -1 and 0.
				// Groups 2, 3 and 9 lie wholly inside this rectangle. For example, the point x
				// 260, y 315 falls in both group 1 and group 2.
				mg = 1;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 221;
				mob_group[mg].y1 = 263;
				mob_group[mg].x2 = 317;
				mob_group[mg].y2 = 334;
				i = 0;
				mob_group[mg].list[i] = 20;
				mob_group[mg].chance[i] = 85;
				i ++;
				mob_group[mg].list[i] = 21;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 22;
				mob_group[mg].chance[i] = 35;
				i ++;
				mob_group[mg].list[i] = 23;
				mob_group[mg].chance[i] = 0;
			
				// Group 2 is the small x 256..275, y 310..327 patch inside group 1. It keeps only
				// types 20, 21 and 22, with lower chances (60, 20, 0) than group 1 gives the same
				// types.
				mg = 2;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 256;
				mob_group[mg].y1 = 310;
				mob_group[mg].x2 = 275;
				mob_group[mg].y2 = 327;
				i = 0;
				mob_group[mg].list[i] = 20;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 21;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 22;
				mob_group[mg].chance[i] = 0;
				
				// Group 3 covers the x 283..317, y 263..294 corner of group 1. It uses types 23,
				// 25 and 26 instead of group 1's types 20 to 23.
				mg = 3;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 283;
				mob_group[mg].y1 = 263;
				mob_group[mg].x2 = 317;
				mob_group[mg].y2 = 294;
				// Writing starts at slot 1, so slot 0 keeps list -1 and chance 0 from the reset,
				// and the three entries sit in slots 1 to 3. Groups 14 and 21 start the same way.
				i = 1;
				mob_group[mg].list[i] = 23;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 25;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 26;
				mob_group[mg].chance[i] = 0;

				// Groups 4 to 8 and group 10 each give a different zone one rectangle starting at
				// 0, 0, spanning 0..128 on both axes (0..100 for group 10). Across groups 5, 6 and
				// 7 the level rises from 2 to 3 while the type ranges overlap: 26 to 28, then 27,
				// 28 and 32, then 28 to 30 with 32.
				mg = 4;
				mob_group[mg].zone = 2;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 22;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 23;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 25;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 26;
				mob_group[mg].chance[i] = 0;
				
				mg = 5;
				mob_group[mg].zone = 5;
				mob_group[mg].level = 2;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 26;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 27;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 28;
				mob_group[mg].chance[i] = 0;
				
				mg = 6;
				mob_group[mg].zone = 6;
				mob_group[mg].level = 2;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 27;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 28;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 32;
				mob_group[mg].chance[i] = 0;
				
				mg = 7;
				mob_group[mg].zone = 7;
				mob_group[mg].level = 3;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 28;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 29;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 32;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 30;
				mob_group[mg].chance[i] = 0;
				
				// Group 8 repeats group 3's table, types 23, 25 and 26 with chances 80, 40 and 0.
				// It starts at slot 0, however, and covers zone 8's whole 0..128 square.
				mg = 8;
				mob_group[mg].zone = 8;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 23;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 25;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 26;
				mob_group[mg].chance[i] = 0;
				
				// Group 9 (x 233..286, y 267..288) sits inside group 1 and also overlaps group 3
				// on x 283..286, y 267..288, so three groups cover those points.
				mg = 9;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 233;
				mob_group[mg].y1 = 267;
				mob_group[mg].x2 = 286;
				mob_group[mg].y2 = 288;
				i = 0;
				mob_group[mg].list[i] = 25;
				mob_group[mg].chance[i] = 55;
				i ++;
				mob_group[mg].list[i] = 26;
				mob_group[mg].chance[i] = 10;
				i ++;
				mob_group[mg].list[i] = 27;
				mob_group[mg].chance[i] = 0;
				
				mg = 10;
				mob_group[mg].zone = 9;
				mob_group[mg].level = 1;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 100;
				mob_group[mg].y2 = 100;
				i = 0;
				mob_group[mg].list[i] = 21;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 22;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 23;
				mob_group[mg].chance[i] = 0;
				
				// Group 11 is the outer level 4 rectangle in this part of zone 1, x 366..508 and y
				// 243..356. Group 12 lies inside it and group 13 lies inside group 12, so a point
				// such as x 420, y 300 is covered by all three.
				mg = 11;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 366;
				mob_group[mg].y1 = 243;
				mob_group[mg].x2 = 508;
				mob_group[mg].y2 = 356;
				i = 0;
				mob_group[mg].list[i] = 33;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				// Group 12 lists the same four types as group 11 but with lower chances: 60, 30,
				// 15 and 0, against group 11's 80, 60, 25 and 0.
				mg = 12;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 384;
				mob_group[mg].y1 = 284;
				mob_group[mg].x2 = 481;
				mob_group[mg].y2 = 340;
				i = 0;
				mob_group[mg].list[i] = 33;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 30;
				i ++;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 15;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				// Group 13 lists type 34 before type 33 and leaves out type 35, so its order
				// differs from groups 11 and 12.
				mg = 13;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 416;
				mob_group[mg].y1 = 292;
				mob_group[mg].x2 = 437;
				mob_group[mg].y2 = 319;
				i = 0;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 33;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				// Group 14's y2 of 242 ends one row before group 11's y1 of 243, so the two touch
				// without sharing points. It fills slots 1 to 3 only, leaving slot 0 at -1.
				mg = 14;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 400;
				mob_group[mg].y1 = 200;
				mob_group[mg].x2 = 481;
				mob_group[mg].y2 = 242;
				i = 1;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 35;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				// Groups 15 and 16 are level 5 and reach past group 11's edge. Group 15 shares x
				// 452..491, y 328..356 with group 11, and group 16 shares x 423..508, y 352..356
				// with it. Groups 15 and 16 also overlap each other on x 452..491, y 352..364.
				mg = 15;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 5;
				mob_group[mg].x1 = 452;
				mob_group[mg].y1 = 328;
				mob_group[mg].x2 = 491;
				mob_group[mg].y2 = 364;
				i = 0;
				mob_group[mg].list[i] = 43;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 44;
				mob_group[mg].chance[i] = 0;
				
				mg = 16;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 5;
				mob_group[mg].x1 = 423;
				mob_group[mg].y1 = 352;
				mob_group[mg].x2 = 509;
				mob_group[mg].y2 = 410;
				i = 0;
				mob_group[mg].list[i] = 43;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 44;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 45;
				mob_group[mg].chance[i] = 0;
				
				// Zone 14 has two groups. Group 17 covers the whole 0..200 square at level 4.
				// Group 18 covers its x 42..200, y 80..200 part at level 5, with a five-type list
				// that extends group 17's types 37 to 39 with types 40 and 41.
				mg = 17;
				mob_group[mg].zone = 14;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 200;
				mob_group[mg].y2 = 200;
				i = 0;
				mob_group[mg].list[i] = 37;
				mob_group[mg].chance[i] = 45;
				i ++;
				mob_group[mg].list[i] = 38;
				mob_group[mg].chance[i] = 15;
				i ++;
				mob_group[mg].list[i] = 39;
				mob_group[mg].chance[i] = 0;
				
				mg = 18;
				mob_group[mg].zone = 14;
				mob_group[mg].level = 5;
				mob_group[mg].x1 = 42;
				mob_group[mg].y1 = 80;
				mob_group[mg].x2 = 200;
				mob_group[mg].y2 = 200;
				i = 0;
				mob_group[mg].list[i] = 37;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 38;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 39;
				mob_group[mg].chance[i] = 30;
				i ++;
				mob_group[mg].list[i] = 40;
				mob_group[mg].chance[i] = 10;
				i ++;
				mob_group[mg].list[i] = 41;
				mob_group[mg].chance[i] = 0;
				
				// Group 19 gives zone 15 types 39 to 41, the last three types of group 18's list,
				// with chances 70, 25 and 0.
				mg = 19;
				mob_group[mg].zone = 15;
				mob_group[mg].level = 5;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 200;
				mob_group[mg].y2 = 200;
				i = 0;
				mob_group[mg].list[i] = 39;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 40;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 41;
				mob_group[mg].chance[i] = 0;
				
				// Zone 13 is split between group 20 (the 0..64 square) and group 21 (x 64..127, y
				// 16..111). The two share the column x 64 for y 16..64. Group 21 starts at slot 1
				// and leaves out type 45.
				mg = 20;
				mob_group[mg].zone = 13;
				mob_group[mg].level = 6;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 45;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 46;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 47;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 48;
				mob_group[mg].chance[i] = 0;
				
				mg = 21;
				mob_group[mg].zone = 13;
				mob_group[mg].level = 6;
				mob_group[mg].x1 = 64;
				mob_group[mg].y1 = 16;
				mob_group[mg].x2 = 127;
				mob_group[mg].y2 = 111;
				i = 1;
				mob_group[mg].list[i] = 46;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 47;
				mob_group[mg].chance[i] = 45;
				i ++;
				mob_group[mg].list[i] = 48;
				mob_group[mg].chance[i] = 0;
				
				// Zone 16 pairs this 0..300 level 4 group with level 5 group 23 at x 64..96, y
				// 0..63, which lies wholly inside it. Group 23 repeats group 16's table: types 43,
				// 44 and 45 with 75, 50 and 0.
				mg = 22;
				mob_group[mg].zone = 16;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 300;
				mob_group[mg].y2 = 300;
				i = 0;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				mg = 23;
				mob_group[mg].zone = 16;
				mob_group[mg].level = 5;
				mob_group[mg].x1 = 64;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 96;
				mob_group[mg].y2 = 63;
				i = 0;
				mob_group[mg].list[i] = 43;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 44;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 45;
				mob_group[mg].chance[i] = 0;
				
				// Groups 24 and 25 are small zone 1 rectangles, spanning 8 by 9 and 11 by 17 in
				// coordinate differences. Both copy group 11's table exactly: types 33 to 36 with
				// 80, 60, 25 and 0.
				mg = 24;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 268;
				mob_group[mg].y1 = 211;
				mob_group[mg].x2 = 276;
				mob_group[mg].y2 = 220;
				i = 0;
				mob_group[mg].list[i] = 33;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				mg = 25;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 4;
				mob_group[mg].x1 = 387;
				mob_group[mg].y1 = 201;
				mob_group[mg].x2 = 398;
				mob_group[mg].y2 = 218;
				i = 0;
				mob_group[mg].list[i] = 33;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 34;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 35;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 36;
				mob_group[mg].chance[i] = 0;
				
				// Groups 26, 27, 28, 30 and 31 are all level 7 in
				// zone 1, and their rectangles partly overlap. For example, group 27 covers y
				// 411..440 and group 28 covers y 390..440, with both starting at x 306.
				mg = 26;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 7;
				mob_group[mg].x1 = 306;
				mob_group[mg].y1 = 438;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 511;
				// Group 26 uses a four-type table, types 50 to 53 with 75, 50, 25 and 0. Groups
				// 27, 28, 30 and 31 share a five-type table that adds type 54 and uses chances 80,
				// 60, 40, 20 and 0.
				i = 0;
				mob_group[mg].list[i] = 50;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 51;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 52;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 53;
				mob_group[mg].chance[i] = 0;
				
				// Group 27's band, y 411..440 across x 306..511, also overlaps group 30 on x
				// 437..482, y 411..421 and group 31 on x 445..511, y 422..440.
				mg = 27;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 7;
				mob_group[mg].x1 = 306;
				mob_group[mg].y1 = 411;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 440;
				i = 0;
				mob_group[mg].list[i] = 50;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 51;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 52;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 53;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 54;
				mob_group[mg].chance[i] = 0;
				
				// Group 28 ends at x 436 and group 30 starts at x 437, so along x they touch
				// without sharing points.
				mg = 28;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 7;
				mob_group[mg].x1 = 306;
				mob_group[mg].y1 = 390;
				mob_group[mg].x2 = 436;
				mob_group[mg].y2 = 440;
				i = 0;
				mob_group[mg].list[i] = 50;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 51;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 52;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 53;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 54;
				mob_group[mg].chance[i] = 0;
				
				mg = 30;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 7;
				mob_group[mg].x1 = 437;
				mob_group[mg].y1 = 408;
				mob_group[mg].x2 = 482;
				mob_group[mg].y2 = 421;
				i = 0;
				mob_group[mg].list[i] = 50;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 51;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 52;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 53;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 54;
				mob_group[mg].chance[i] = 0;

				// Group 31 overlaps group 26 on x 445..511, y 438..511. For y 438..440, the points
				// on x 445..511 are covered by groups 26, 27 and 31 together.
				mg = 31;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 7;
				mob_group[mg].x1 = 445;
				mob_group[mg].y1 = 422;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 511;
				i = 0;
				mob_group[mg].list[i] = 50;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 51;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 52;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 53;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 54;
				mob_group[mg].chance[i] = 0;
				
				// Groups 32 through 35 share one level 10 monster table but
				// use different rectangles in zone 1.
				mg = 32;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 10;
				// Group 32's x2 of 304 ends one column before groups 33 and 34 start at x 305.
				// Group 35's y2 of 334 ends two rows above group 32's y1 of 336.
				mob_group[mg].x1 = 183;
				mob_group[mg].y1 = 336;
				mob_group[mg].x2 = 304;
				mob_group[mg].y2 = 448;
				i = 0;
				mob_group[mg].list[i] = 59;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 60;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 61;
				mob_group[mg].chance[i] = 0;
				
				// Group 33 (x 305..338, y 376..414) overlaps level 7 group 28 on x 306..338, y
				// 390..414. Group 34 (x 305..325, y 415..430) overlaps both groups 27 and 28 on x
				// 306..325, y 415..430, so level 10 and level 7 groups cover the same points
				// there.
				mg = 33;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 10;
				mob_group[mg].x1 = 305;
				mob_group[mg].y1 = 376;
				mob_group[mg].x2 = 338;
				mob_group[mg].y2 = 414;
				i = 0;
				mob_group[mg].list[i] = 59;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 60;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 61;
				mob_group[mg].chance[i] = 0;
				
				mg = 34;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 10;
				mob_group[mg].x1 = 305;
				mob_group[mg].y1 = 415;
				mob_group[mg].x2 = 325;
				mob_group[mg].y2 = 430;
				i = 0;
				mob_group[mg].list[i] = 59;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 60;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 61;
				mob_group[mg].chance[i] = 0;
				
				mg = 35;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 10;
				mob_group[mg].x1 = 175;
				mob_group[mg].y1 = 302;
				mob_group[mg].x2 = 218;
				mob_group[mg].y2 = 334;
				i = 0;
				mob_group[mg].list[i] = 59;
				mob_group[mg].chance[i] = 70;
				i ++;
				mob_group[mg].list[i] = 60;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 61;
				mob_group[mg].chance[i] = 0;
				
				// Group 36 gives zone 21 the level 10 table of groups 32 to 35 with one more type,
				// 62, and chances raised to 80, 60, 40 and 0.
				mg = 36;
				mob_group[mg].zone = 21;
				mob_group[mg].level = 10;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 59;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 60;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 61;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 62;
				mob_group[mg].chance[i] = 0;
				
				// Zone 20 is split into two bands that meet without overlap: group 37 at y 0..157
				// (level 8) and group 38 at y 158..255 (level 9). Group 38 leaves out type 54 and
				// shifts its chances to 75, 50, 25 and 0.
				mg = 37;
				mob_group[mg].zone = 20;
				mob_group[mg].level = 8;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 157;
				i = 0;
				mob_group[mg].list[i] = 54;
				mob_group[mg].chance[i] = 80;
				i ++;
				mob_group[mg].list[i] = 55;
				mob_group[mg].chance[i] = 60;
				i ++;
				mob_group[mg].list[i] = 56;
				mob_group[mg].chance[i] = 40;
				i ++;
				mob_group[mg].list[i] = 57;
				mob_group[mg].chance[i] = 20;
				i ++;
				mob_group[mg].list[i] = 58;
				mob_group[mg].chance[i] = 0;
				
				mg = 38;
				mob_group[mg].zone = 20;
				mob_group[mg].level = 9;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 158;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 55;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 56;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 57;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 58;
				mob_group[mg].chance[i] = 0;
				
				// Groups 39 and 40 each fill a whole 0..128 zone with a four-type table at 75, 50,
				// 25 and 0. Zone 27 gets level 14 with types 82 to 85, and zone 26 gets level 13
				// with types 78 to 81.
				mg = 39;
				mob_group[mg].zone = 27;
				mob_group[mg].level = 14;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 82;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 83;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 84;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 85;
				mob_group[mg].chance[i] = 0;

				mg = 40;
				mob_group[mg].zone = 26;
				mob_group[mg].level = 13;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 128;
				mob_group[mg].y2 = 128;
				i = 0;
				mob_group[mg].list[i] = 78;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 79;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 80;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 81;
				mob_group[mg].chance[i] = 0;
				
				// Groups 41, 42 and 43 tile the upper right of zone 1. Group 42 takes y 0..70 for
				// x 338..511. Below it, from y 71, group 41 takes x 276..430 and group 43 takes x
				// 431..511. Group 41 is level 11 with types 70 to 73, and groups 42 and 43 are
				// level 12 with types 74 to 77.
				mg = 41;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 11;
				mob_group[mg].x1 = 276;
				mob_group[mg].y1 = 71;
				mob_group[mg].x2 = 430;
				mob_group[mg].y2 = 167;
				i = 0;
				mob_group[mg].list[i] = 70;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 71;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 72;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 73;
				mob_group[mg].chance[i] = 0;
				
				mg = 42;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 12;
				mob_group[mg].x1 = 338;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 70;
				i = 0;
				mob_group[mg].list[i] = 74;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 75;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 76;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 77;
				mob_group[mg].chance[i] = 0;
				
				mg = 43;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 12;
				mob_group[mg].x1 = 431;
				mob_group[mg].y1 = 71;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 169;
				i = 0;
				mob_group[mg].list[i] = 74;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 75;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 76;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 77;
				mob_group[mg].chance[i] = 0;
				
				// Groups 44 and 45 give zones 24 and 25 identical eight-entry lists that join the
				// 74..77 and 70..73 tables. The chances fall by 12 or 13 per slot, from 87 down to
				// 0. These are the longest lists in the table, using slots 0 to 7 of 15.
				mg = 44;
				mob_group[mg].zone = 24;
				mob_group[mg].level = 12;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 256;
				mob_group[mg].y2 = 256;
				i = 0;
				mob_group[mg].list[i] = 74;
				mob_group[mg].chance[i] = 87;
				i ++;
				mob_group[mg].list[i] = 75;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 76;
				mob_group[mg].chance[i] = 62;
				i ++;
				mob_group[mg].list[i] = 77;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 70;
				mob_group[mg].chance[i] = 37;
				i ++;
				mob_group[mg].list[i] = 71;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 72;
				mob_group[mg].chance[i] = 12;
				i ++;
				mob_group[mg].list[i] = 73;
				mob_group[mg].chance[i] = 0;
				
				mg = 45;
				mob_group[mg].zone = 25;
				mob_group[mg].level = 12;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 256;
				mob_group[mg].y2 = 256;
				i = 0;
				mob_group[mg].list[i] = 74;
				mob_group[mg].chance[i] = 87;
				i ++;
				mob_group[mg].list[i] = 75;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 76;
				mob_group[mg].chance[i] = 62;
				i ++;
				mob_group[mg].list[i] = 77;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 70;
				mob_group[mg].chance[i] = 37;
				i ++;
				mob_group[mg].list[i] = 71;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 72;
				mob_group[mg].chance[i] = 12;
				i ++;
				mob_group[mg].list[i] = 73;
				mob_group[mg].chance[i] = 0;
				
				// Groups 46, 47 and 48 are all level 15 in zone 1 and are
				// stacked along y: 432..511, 377..431 and 352..379. The last two overlap on y
				// 377..379.
				mg = 46;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 432;
				mob_group[mg].x2 = 265;
				mob_group[mg].y2 = 511;
				// Groups 46 and 47 share a five-type list, 88, 116, 90, 117 and 109, in which type
				// 117 has chance 2 just before the closing 0.
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 116;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 24;
				i ++;
				mob_group[mg].list[i] = 117;
				mob_group[mg].chance[i] = 2;
				i ++;
				mob_group[mg].list[i] = 109;
				mob_group[mg].chance[i] = 0;
				
				mg = 47;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 377;
				mob_group[mg].x2 = 248;
				mob_group[mg].y2 = 431;
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 116;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 24;
				i ++;
				mob_group[mg].list[i] = 117;
				mob_group[mg].chance[i] = 2;
				i ++;
				mob_group[mg].list[i] = 109;
				mob_group[mg].chance[i] = 0;
				
				mg = 48;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 352;
				mob_group[mg].x2 = 227;
				mob_group[mg].y2 = 379;
				// Group 48 stops after type 117, which takes the closing chance of 0 here instead
				// of 2. Its list therefore has four entries and no type 109.
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 116;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 24;
				i ++;
				mob_group[mg].list[i] = 117;
				mob_group[mg].chance[i] = 0;
				
				// Group 49 (x 0..175, y 320..351) sits between group 71, which ends at y 319, and
				// group 48, which starts at y 352. Its list ends with type 88, the type that leads
				// groups 46 to 48.
				mg = 49;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 16;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 320;
				mob_group[mg].x2 = 175;
				mob_group[mg].y2 = 351;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 0;
			
				// Group 50 (x 80..222, y 112..258) contains all of level 17 group 52 (x 88..172, y
				// 112..166). It also overlaps level 30 group 56 on x 80..107, y 112..169.
				mg = 50;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 16;
				mob_group[mg].x1 = 80;
				mob_group[mg].y1 = 112;
				mob_group[mg].x2 = 222;
				mob_group[mg].y2 = 258;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 0;
				
				// Groups 51 and 52 share the level 17 table: types 96, 88 and 99 with 66, 33 and
				// 0.
				mg = 51;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 17;
				mob_group[mg].x1 = 15;
				mob_group[mg].y1 = 174;
				mob_group[mg].x2 = 59;
				mob_group[mg].y2 = 258;
				i = 0;
				mob_group[mg].list[i] = 96;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 99;
				mob_group[mg].chance[i] = 0;
				
				mg = 52;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 17;
				mob_group[mg].x1 = 88;
				mob_group[mg].y1 = 112;
				mob_group[mg].x2 = 172;
				mob_group[mg].y2 = 166;
				i = 0;
				mob_group[mg].list[i] = 96;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 99;
				mob_group[mg].chance[i] = 0;
				
				// Groups 53 and 54 are level 18 strips along the top right of zone 1. Both lie
				// inside level 12 group 42 (x 338..511, y 0..70), and they overlap each other on
				// the row y 34 for x 424..511.
				mg = 53;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 18;
				mob_group[mg].x1 = 387;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 34;
				i = 0;
				mob_group[mg].list[i] = 100;
				mob_group[mg].chance[i] = 67;
				i ++;
				mob_group[mg].list[i] = 101;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 102;
				mob_group[mg].chance[i] = 2;
				i ++;
				mob_group[mg].list[i] = 110;
				mob_group[mg].chance[i] = 0;
				
				mg = 54;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 18;
				mob_group[mg].x1 = 424;
				mob_group[mg].y1 = 34;
				mob_group[mg].x2 = 511;
				mob_group[mg].y2 = 46;
				i = 0;
				mob_group[mg].list[i] = 100;
				mob_group[mg].chance[i] = 67;
				i ++;
				mob_group[mg].list[i] = 101;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 102;
				mob_group[mg].chance[i] = 2;
				i ++;
				mob_group[mg].list[i] = 110;
				mob_group[mg].chance[i] = 0;
				
				// Groups 55, 56 and 57 share a level 30 table: types 111 and 112 with 50 and 0.
				// Group 55 covers x 0..275, y 0..110. Group 56 starts at y 112, two rows under
				// group 55's y2, and group 57 starts at x 278, three columns right of group 55's
				// x2.
				mg = 55;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 30;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 275;
				mob_group[mg].y2 = 110;
				i = 0;
				mob_group[mg].list[i] = 111;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 112;
				mob_group[mg].chance[i] = 0;
				
				mg = 56;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 30;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 112;
				mob_group[mg].x2 = 107;
				mob_group[mg].y2 = 169;
				i = 0;
				mob_group[mg].list[i] = 111;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 112;
				mob_group[mg].chance[i] = 0;
				
				mg = 57;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 30;
				mob_group[mg].x1 = 278;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 322;
				mob_group[mg].y2 = 52;
				i = 0;
				mob_group[mg].list[i] = 111;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 112;
				mob_group[mg].chance[i] = 0;
				
				// Zone 38 is cut into three full-width level 15 bands, y 0..63, 64..191 and
				// 192..255. Each band has its own table: types 88 to 91, 92 to 95 and 96 to 99.
				mg = 58;
				mob_group[mg].zone = 38;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 63;
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 89;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 24;
				i ++;
				mob_group[mg].list[i] = 91;
				mob_group[mg].chance[i] = 0;
				
				mg = 59;
				mob_group[mg].zone = 38;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 64;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 191;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 95;
				mob_group[mg].chance[i] = 0;
				
				mg = 60;
				mob_group[mg].zone = 38;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 192;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 96;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 97;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 98;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 99;
				mob_group[mg].chance[i] = 0;
				
				// Zone 37 uses the same three-band layout with bands y 0..95, 96..191 and
				// 192..255, and levels rising 16, 17, 18. The first two bands reuse zone 38's
				// middle and lower tables, and the third uses types 100 to 102 with 66, 33 and 0.
				mg = 61;
				mob_group[mg].zone = 37;
				mob_group[mg].level = 16;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 95;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 95;
				mob_group[mg].chance[i] = 0;
				
				mg = 62;
				mob_group[mg].zone = 37;
				mob_group[mg].level = 17;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 96;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 191;
				i = 0;
				mob_group[mg].list[i] = 96;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 97;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 98;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 99;
				mob_group[mg].chance[i] = 0;
				
				mg = 63;
				mob_group[mg].zone = 37;
				mob_group[mg].level = 18;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 192;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 100;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 101;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 102;
				mob_group[mg].chance[i] = 0;
				
				// Groups 64, 65 and 66 each fill a whole 0..255 zone (zones 30, 31 and 32) at
				// level 15. They use zone 38's three band tables, in the same order.
				mg = 64;
				mob_group[mg].zone = 30;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 89;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 24;
				i ++;
				mob_group[mg].list[i] = 91;
				mob_group[mg].chance[i] = 0;
				
				mg = 65;
				mob_group[mg].zone = 31;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 95;
				mob_group[mg].chance[i] = 0;
				
				mg = 66;
				mob_group[mg].zone = 32;
				mob_group[mg].level = 15;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 96;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 97;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 98;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 99;
				mob_group[mg].chance[i] = 0;
				
				// Group 67 covers zone 34 only from x 28 to 255, so x 0..27 of that zone lies
				// outside its rectangle. Its list closes with type 113.
				mg = 67;
				mob_group[mg].zone = 34;
				mob_group[mg].level = 19;
				mob_group[mg].x1 = 28;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 103;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 104;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 105;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 113;
				mob_group[mg].chance[i] = 0;
				
				// Groups 68 and 69 give zones 35 and 36 the same level 20 table: types 106, 107,
				// 108 and 114 with 75, 50, 25 and 0.
				mg = 68;
				mob_group[mg].zone = 35;
				mob_group[mg].level = 20;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 106;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 107;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 108;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 114;
				mob_group[mg].chance[i] = 0;
				
				mg = 69;
				mob_group[mg].zone = 36;
				mob_group[mg].level = 20;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 255;
				mob_group[mg].y2 = 255;
				i = 0;
				mob_group[mg].list[i] = 106;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 107;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 108;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 114;
				mob_group[mg].chance[i] = 0;
				
				// Group 70 (x 101..229, y 423..465) crosses the y 431/432 boundary between groups
				// 47 and 46, so it lies over both. It has a two-entry list: type 88 with 33 and
				// type 90 with 0.
				mg = 70;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 16;
				mob_group[mg].x1 = 101;
				mob_group[mg].y1 = 423;
				mob_group[mg].x2 = 229;
				mob_group[mg].y2 = 465;
				i = 0;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 33;
				i ++;
				mob_group[mg].list[i] = 90;
				mob_group[mg].chance[i] = 0;
				
				// Group 71 repeats group 49's table (types 92, 93, 94 and 88) in the band directly
				// above it, y 259..319.
				mg = 71;
				mob_group[mg].zone = 1;
				mob_group[mg].level = 16;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 259;
				mob_group[mg].x2 = 174;
				mob_group[mg].y2 = 319;
				i = 0;
				mob_group[mg].list[i] = 92;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 93;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 94;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 88;
				mob_group[mg].chance[i] = 0;
				
				// Zone 39 holds several level 21 to 25 rectangles. These are groups 72,
				// 74, 78, 76 and 80. Each has a matching
				// small 0..64 group in another zone that uses the same monster types in a
				// different order.
				mg = 72;
				mob_group[mg].zone = 39;
				mob_group[mg].level = 21;
				mob_group[mg].x1 = 206;
				mob_group[mg].y1 = 292;
				mob_group[mg].x2 = 357;
				mob_group[mg].y2 = 351;
				i = 0;
				mob_group[mg].list[i] = 119;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 120;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 121;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 122;
				mob_group[mg].chance[i] = 0;
				
				// Group 73 is the zone 41 partner of group 72. It keeps types 119 to 122 in the
				// same order, appends type 123, and raises the chances to 84, 66, 50 and 25 before
				// the closing 0.
				mg = 73;
				mob_group[mg].zone = 41;
				mob_group[mg].level = 21;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 119;
				mob_group[mg].chance[i] = 84;
				i ++;
				mob_group[mg].list[i] = 120;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 121;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 122;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 123;
				mob_group[mg].chance[i] = 0;
				
				// Group 74 (y 214..291) ends one row above group 72 (y 292..351). Their x ranges
				// overlap on 235..357, so the two stack without sharing points.
				mg = 74;
				mob_group[mg].zone = 39;
				mob_group[mg].level = 22;
				mob_group[mg].x1 = 235;
				mob_group[mg].y1 = 214;
				mob_group[mg].x2 = 369;
				mob_group[mg].y2 = 291;
				i = 0;
				mob_group[mg].list[i] = 124;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 125;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 126;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 127;
				mob_group[mg].chance[i] = 0;
				
				mg = 75;
				mob_group[mg].zone = 43;
				mob_group[mg].level = 22;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 124;
				mob_group[mg].chance[i] = 84;
				i ++;
				mob_group[mg].list[i] = 125;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 126;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 127;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 128;
				mob_group[mg].chance[i] = 0;
				
				// The blocks here run out of index order, 78 then 77 then 76, which changes
				// nothing because each block names its own mg. Group 78 (x 167..205) ends one
				// column left of group 72's x1 of 206, and it overlaps group 76 on x 167..174, y
				// 224..310.
				mg = 78;
				mob_group[mg].zone = 39;
				mob_group[mg].level = 23;
				mob_group[mg].x1 = 167;
				mob_group[mg].y1 = 224;
				mob_group[mg].x2 = 205;
				mob_group[mg].y2 = 326;
				i = 0;
				mob_group[mg].list[i] = 129;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 130;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 132;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 131;
				mob_group[mg].chance[i] = 0;
				
				// Group 77 in zone 45 keeps group 78's order, 129, 130, 132 and 131, and appends
				// type 133.
				mg = 77;
				mob_group[mg].zone = 45;
				mob_group[mg].level = 23;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 129;
				mob_group[mg].chance[i] = 84;
				i ++;
				mob_group[mg].list[i] = 130;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 132;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 131;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 133;
				mob_group[mg].chance[i] = 0;
				
				mg = 76;
				mob_group[mg].zone = 39;
				mob_group[mg].level = 24;
				mob_group[mg].x1 = 109;
				mob_group[mg].y1 = 204;
				mob_group[mg].x2 = 174;
				mob_group[mg].y2 = 310;
				i = 0;
				mob_group[mg].list[i] = 134;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 135;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 136;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 137;
				mob_group[mg].chance[i] = 0;
				
				// Group 79 reorders group 76's types to 134, 136, 137 and 135 and appends type
				// 138, so type 135 moves from the second slot to the fourth.
				mg = 79;
				mob_group[mg].zone = 47;
				mob_group[mg].level = 24;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 134;
				mob_group[mg].chance[i] = 84;
				i ++;
				mob_group[mg].list[i] = 136;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 137;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 135;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 138;
				mob_group[mg].chance[i] = 0;
				
				// Group 80 (x 185..350, y 96..191) lies above groups 72 and 74 in zone 39 and does
				// not reach them, since group 74 starts at y 214.
				mg = 80;
				mob_group[mg].zone = 39;
				mob_group[mg].level = 25;
				mob_group[mg].x1 = 185;
				mob_group[mg].y1 = 96;
				mob_group[mg].x2 = 350;
				mob_group[mg].y2 = 191;
				i = 0;
				mob_group[mg].list[i] = 139;
				mob_group[mg].chance[i] = 75;
				i ++;
				mob_group[mg].list[i] = 140;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 141;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 142;
				mob_group[mg].chance[i] = 0;
				
				// Group 81 is the last group filled. It reorders group 80's types to 139, 141, 142
				// and 140 and appends type 143. Every index from 82 to 249 stays at its reset
				// values.
				mg = 81;
				mob_group[mg].zone = 49;
				mob_group[mg].level = 25;
				mob_group[mg].x1 = 0;
				mob_group[mg].y1 = 0;
				mob_group[mg].x2 = 64;
				mob_group[mg].y2 = 64;
				i = 0;
				mob_group[mg].list[i] = 139;
				mob_group[mg].chance[i] = 84;
				i ++;
				mob_group[mg].list[i] = 141;
				mob_group[mg].chance[i] = 66;
				i ++;
				mob_group[mg].list[i] = 142;
				mob_group[mg].chance[i] = 50;
				i ++;
				mob_group[mg].list[i] = 140;
				mob_group[mg].chance[i] = 25;
				i ++;
				mob_group[mg].list[i] = 143;
				mob_group[mg].chance[i] = 0;
			
		}
	}
}
