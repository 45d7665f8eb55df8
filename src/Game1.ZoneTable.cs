/*
 * Fills the 100-slot `zone` table with per-area settings. It runs in three passes whose order
 * matters. First every slot is reset to shared defaults. Then each configured slot overrides only
 * the fields that differ from those defaults; slots 0–27 and 29–50 are touched, while slot 28 and
 * slots 51–99 keep the defaults. Last, each slot's `w` and `h` are clamped to its `size`, so that
 * pass must run after every `size` assignment above it.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace TalraRio
{
	public partial class Game1 : Game
	{
/// <summary>
/// Writes straight into the shared `zone` array and returns nothing, so any code that reads zone
/// fields sees the defaults until this has run.
/// </summary>
private void load_zone_data()
{
	// `ch` is the slot index for the whole method. `i` is reused as the loop counter and then as
	// the index (0–3) into each slot's `enter_face` array.
	int ch, i;

	// zone struct defaults
	for (ch = 0; ch < 100; ch++)
	{
		// `w` and `h` start at MAX_GRID_SIZE so that the final clamp loop cuts them down to the
		// slot's `size` unless a slot sets a smaller width or height itself. For example, slot 2
		// sets only size 32, so its `w` and `h` become 32 whenever MAX_GRID_SIZE exceeds 32.
		zone[ch].w = zone[ch].h = MAX_GRID_SIZE;
		// Slots that never set an exit keep -1 here. Every slot that does set one points at slot 1
		// or slot 39.
		zone[ch].exit.zone = -1;
		zone[ch].solid_default = 1;

		// -2 is both the default and the value slots 11 and 12 assign explicitly, so those two
		// assignments leave the field unchanged.
		zone[ch].music = -2;
		zone[ch].bg_slow = false;
		// Slots 1 and 39 assign zoom = 1 again, which matches this default.
		zone[ch].zoom = 1;
		zone[ch].dock = 0;
		zone[ch].level_min = zone[ch].level_max = 1;
		zone[ch].safe = 0;

		zone[ch].flow = 0;
		zone[ch].dark_tile = 12;
		// `map` ends up with three possible values. It is 1 or 0 where a slot assigns it, and -1
		// for slots that never do, such as 8, 13, 20 or the caves 41–49.
		zone[ch].map = -1;
		// Configured slots overwrite this with another slot's index, for example 0, 10, 17, 22,
		// 29, 33, 40 or 42, or with `ch`/`ch-1` in the Underworld camps.
		zone[ch].death_zone = -1;

		zone[ch].dark = 0;
		zone[ch].airship_x = zone[ch].airship_y = 0;
		zone[ch].name = "";
		zone[ch].clouds = 0;
		zone[ch].fight_bg = "";
	
		zone[ch].map_tile = 0;
		zone[ch].darkness = false;
		
		// A fresh four-element array is allocated per slot, so no two slots share one `enter_face`
		// array. Writing to one town's entries does not change another's.
		zone[ch].enter_face = new Vector2[4];
		for (i = 0; i < 4; i++)
		{
			zone[ch].enter_face[i].X = 0;
			zone[ch].enter_face[i].Y = 0;
		}

	} 


// Each block below starts by setting `ch` and then assigns fields to that slot. A field that is
// not mentioned keeps its default from the loop above.
ch = 0; zone[ch].name = "Larkwood";
zone[ch].clouds = 1;
// `size` is not reset in the defaults loop. The final clamp uses whatever value each slot holds
// here, or already held before this method ran if the slot never sets it.
zone[ch].size = 64;
zone[ch].w = 59;
zone[ch].h = 48;
zone[ch].tile_bg = 396;
zone[ch].music = 1;
// The dock values used in this table are 23, 440, 956 and 957. Slots 10, 12 and 17 share 440.
zone[ch].dock = 23;
// `safe_x`/`safe_y` are not reset in the defaults loop; only some slots (0, 1, 10, 17, 22, 23, 29,
// 33 and the Underworld camps) assign them.
zone[ch].safe_x = 17;
zone[ch].safe_y = 5;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 261;
zone[ch].exit.y = 321;
// The airship position is derived from the exit after the exit is set. For example, exit (261,
// 321) gives airship (263, 321). Reordering these lines would read the previous exit values.
zone[ch].airship_x = zone[ch].exit.x + 2; zone[ch].airship_y = zone[ch].exit.y;
zone[ch].safe = 1;
	zone[ch].map = 1; zone[ch].dark_tile = 119;
		// `enter_face` entries are filled in the order 1, 2, 3, 0. The assignment order does not
		// matter because each one writes its own index.
		i = 1; zone[ch].enter_face[i].X = 56; zone[ch].enter_face[i].Y = 18;
		i = 2; zone[ch].enter_face[i].X = 2; zone[ch].enter_face[i].Y = 24;
		i = 3; zone[ch].enter_face[i].X = 25; zone[ch].enter_face[i].Y = 45;
		i = 0; zone[ch].enter_face[i].X = 24; zone[ch].enter_face[i].Y = 2;

ch = 1 ; zone[ch].name = "Overworld";
	// 3784 + 1 = 3785. Slot 1 is the only slot that sets a nonzero `map_tile`.
	zone[ch].map_tile = 3784 + 1;
	zone[ch].clouds = 2;
// With size equal to MAX_GRID_SIZE, the clamp loop leaves the overworld's `w` and `h` at their
// default.
zone[ch].size = MAX_GRID_SIZE;
zone[ch].tile_bg = 374;
zone[ch].music = 6;
zone[ch].safe_x = 45;
zone[ch].safe_y = 45;
zone[ch].zoom = 1;
zone[ch].map = 1; zone[ch].dark_tile = 119;
ch = 2; zone[ch].name = "Forest Clearing";
zone[ch].clouds = 1;
zone[ch].size = 32;
zone[ch].tile_bg = 396;
zone[ch].music = 2;
zone[ch].solid_default = 0;
// Exit coordinates such as (239, 301) fall outside this slot's own size of 32. They are positions
// in slot 1, the target zone.
zone[ch].exit.zone = 1;
zone[ch].exit.x = 239;
zone[ch].exit.y = 301;
zone[ch].fight_bg = "scene_trees";
zone[ch].level_min = 1;
zone[ch].level_max = 2;
zone[ch].dark_tile = 119;
zone[ch].map = 0;
ch = 3; zone[ch].name = "Tavern Cellar";
zone[ch].size = 32;
zone[ch].tile_bg = 12;
zone[ch].music = 1;
// `death_zone` 0 refers to slot 0, Larkwood.
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].safe = 1;
zone[ch].level_min = 1;
zone[ch].level_max = 1;
zone[ch].map = 1;
ch = 4; zone[ch].name = "Cellar Tunnels";
zone[ch].size = 64;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 1;
zone[ch].level_max = 1;
// `darkness` (bool) and `dark` (int) are separate fields. Slot 39 sets only `dark`, and the cave
// slots set only `darkness`.
zone[ch].map = 1;zone[ch].darkness = true;
ch = 5; zone[ch].name = "Old Larkwood Mines B1";
zone[ch].size = 32;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 2;
zone[ch].level_max = 2;
zone[ch].map = 1;zone[ch].darkness = true;
ch = 6; zone[ch].name = "Old Larkwood Mines B2";
zone[ch].size = 64;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 2;
zone[ch].level_max = 3;
zone[ch].map = 1;zone[ch].darkness = true;
ch = 7; zone[ch].name = "Old Larkwood Mines B3";
zone[ch].size = 64;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 3;
zone[ch].level_max = 3;
zone[ch].map = 1;zone[ch].darkness = true;
ch = 8; zone[ch].name = "Strange Thicket";
zone[ch].clouds = 1;
zone[ch].size = 64;
// The explicit w 38 and h 37 are below this slot's size of 64, so the clamp loop keeps them.
zone[ch].w = 38;
zone[ch].h = 37;
zone[ch].tile_bg = 396;
zone[ch].music = 2;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 285;
zone[ch].exit.y = 280;
zone[ch].fight_bg = "scene_trees";
zone[ch].level_min = 1;
zone[ch].level_max = 2;
zone[ch].dark_tile = 119;
ch = 9; zone[ch].name = "Old Mine Road";
zone[ch].size = 32;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 0;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 1;
zone[ch].level_max = 1;
zone[ch].map = 1;zone[ch].darkness = true;
ch = 10; zone[ch].name = "Brymor";
zone[ch].clouds = 1;
zone[ch].size = 64;
zone[ch].tile_bg = 396;
zone[ch].music = 1;
zone[ch].dock = 440;
zone[ch].safe_x = 7;
zone[ch].safe_y = 4;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 426;
zone[ch].exit.y = 305;
zone[ch].airship_x = zone[ch].exit.x + 2; zone[ch].airship_y = zone[ch].exit.y;
zone[ch].safe = 1;
	// This town points `death_zone` at its own slot index, 10. Slots 17, 22, 29 and 33 follow the
	// same pattern for their towns.
	zone[ch].death_zone = 10;
	zone[ch].map = 1; zone[ch].dark_tile = 119;
		i = 1; zone[ch].enter_face[i].X = 61; zone[ch].enter_face[i].Y = 31;
		i = 2; zone[ch].enter_face[i].X = 2;  zone[ch].enter_face[i].Y = 26;
		i = 3; zone[ch].enter_face[i].X = 29; zone[ch].enter_face[i].Y = 61;
		i = 0; zone[ch].enter_face[i].X = 32; zone[ch].enter_face[i].Y = 2;
ch = 11; zone[ch].name = "Merchant Camp";
zone[ch].clouds = 1;
zone[ch].safe = 1;
zone[ch].size = 16;
zone[ch].tile_bg = 396;
zone[ch].music = -2;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 254;
zone[ch].exit.y = 278;
zone[ch].level_min = 2;
zone[ch].level_max = 3;
zone[ch].dark_tile = 119;
zone[ch].map = 0;
ch = 12; zone[ch].name = "Cabin of Mirgis";
zone[ch].clouds = 1;
zone[ch].safe = 1;
zone[ch].size = 64;
zone[ch].tile_bg = 396;
zone[ch].music = -2;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 470;
zone[ch].exit.y = 307;
zone[ch].death_zone = 10;
	zone[ch].level_min = 3;
	zone[ch].level_max = 4;
	zone[ch].dock = 440;
	zone[ch].dark_tile = 119;
	zone[ch].map = 0;
ch = 13; zone[ch].name = "Tower of the Witch";
// Sizes in this range are fractions of MAX_GRID_SIZE (/2, /4, /8 or /16) rather than fixed numbers
// like 32 or 64.
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 0;
zone[ch].music = 2;
zone[ch].death_zone = 10;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_hall";
zone[ch].level_min = 6;
zone[ch].level_max = 7;
ch = 14; zone[ch].name = "Crypt of the Elves B1";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 10;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 4;
zone[ch].level_max = 5;
zone[ch].darkness = true;
	ch = 15; zone[ch].name = "Crypt of the Elves B2";
	zone[ch].size = MAX_GRID_SIZE/4;
	zone[ch].tile_bg = 12;
	zone[ch].music = 2;
	zone[ch].death_zone = 10;
	zone[ch].solid_default = 0;
	zone[ch].fight_bg = "scene_cave";
	zone[ch].level_min = 5;
	zone[ch].level_max = 6;
	zone[ch].darkness = true;
	ch = 16; zone[ch].name = "Brymorian Mountains";
	zone[ch].size = MAX_GRID_SIZE/2;
	zone[ch].tile_bg = 12;
	zone[ch].music = 2;
	zone[ch].death_zone = 10;
	zone[ch].solid_default = 0;
	zone[ch].fight_bg = "scene_cave";
	zone[ch].level_min = 4;
	zone[ch].level_max = 5;
	zone[ch].map = 0;
ch = 17; zone[ch].name = "Village of Rygoran";
zone[ch].clouds = 1;
zone[ch].size = 64;
zone[ch].w = 42;
zone[ch].h = 40;
zone[ch].tile_bg = 396;
zone[ch].music = 1;
zone[ch].safe_x = 35;
zone[ch].safe_y = 5;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 381;
zone[ch].exit.y = 497;
zone[ch].airship_x = zone[ch].exit.x + 2; zone[ch].airship_y = zone[ch].exit.y;
zone[ch].safe = 1;
	zone[ch].death_zone = 17;
	zone[ch].map = 1; zone[ch].dock = 440; zone[ch].dark_tile = 119;
	i = 1; zone[ch].enter_face[i].X = 37; zone[ch].enter_face[i].Y = 18;
	i = 2; zone[ch].enter_face[i].X = 2; zone[ch].enter_face[i].Y = 13;
	i = 3; zone[ch].enter_face[i].X = 21; zone[ch].enter_face[i].Y = 37;
	i = 0; zone[ch].enter_face[i].X = 21; zone[ch].enter_face[i].Y = 2;

ch = 18; zone[ch].name = "Shrine of Rygoran";
zone[ch].size = 32;
zone[ch].tile_bg = 396;
zone[ch].music = 7;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 310;
zone[ch].exit.y = 443;
zone[ch].safe = 1;
zone[ch].death_zone = 17;
zone[ch].dark_tile = 119;
zone[ch].map = 0;
// Slot 19 repeats slot 18's name and settings but exits to (304, 439) instead of (310, 443).
ch = 19; zone[ch].name = "Shrine of Rygoran";
zone[ch].size = 32;
zone[ch].tile_bg = 396;
zone[ch].music = 7;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 304;
zone[ch].exit.y = 439;
zone[ch].safe = 1;
zone[ch].death_zone = 17;
zone[ch].dark_tile = 119;
zone[ch].map = 0;
ch = 20; zone[ch].name = "Ogre Tunnels";
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 12;
zone[ch].music = 10;
zone[ch].death_zone = 17;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 7;
zone[ch].level_max = 9;
zone[ch].darkness = true;
ch = 21; zone[ch].name = "Lair of Raguld";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 17;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 9;
zone[ch].level_max = 9;
zone[ch].darkness = true;
ch = 22; zone[ch].name = "Stonebrook";
zone[ch].clouds = 1;
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 396;
zone[ch].music = 1;
zone[ch].dock = 956;
zone[ch].safe_x = 7;
zone[ch].safe_y = 7;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 356;
zone[ch].exit.y = 109;
zone[ch].airship_x = zone[ch].exit.x + 2; zone[ch].airship_y = zone[ch].exit.y;
zone[ch].safe = 1;
zone[ch].death_zone = 22;
zone[ch].map = 1;
	i = 1; zone[ch].enter_face[i].X = 60; zone[ch].enter_face[i].Y = 30;
	i = 2; zone[ch].enter_face[i].X = 3; zone[ch].enter_face[i].Y = 33;
	i = 3; zone[ch].enter_face[i].X = 33; zone[ch].enter_face[i].Y = 60;
	i = 0; zone[ch].enter_face[i].X = 30; zone[ch].enter_face[i].Y = 3;

ch = 23; zone[ch].name = "Stonebrook B1";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 1;
zone[ch].dock = 957;
zone[ch].safe_x = 7;
zone[ch].safe_y = 4;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 355;
zone[ch].exit.y = 115;
zone[ch].safe = 1;
zone[ch].death_zone = 22;
zone[ch].map = 0;
ch = 24; zone[ch].name = "Forest Grove";
zone[ch].clouds = 1;
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 396;
zone[ch].music = 2;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_trees";
zone[ch].level_min = 11;
zone[ch].level_max = 12;
zone[ch].map = 0;
ch = 25; zone[ch].name = "Stonebrook Mountains";
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 22;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 11;
zone[ch].level_max = 12;
zone[ch].map = 0;
ch = 26; zone[ch].name = "Ancient Dwarf Keep";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 12;
zone[ch].music = 10;
zone[ch].death_zone = 22;
// 1 is also the default for `solid_default`. Slots 26, 27, 30–32, 35 and 36 assign it explicitly
// anyway.
zone[ch].solid_default = 1;
zone[ch].fight_bg = "scene_hall";
zone[ch].level_min = 12;
zone[ch].level_max = 14;
zone[ch].darkness = true;
	ch = 27; zone[ch].name = "Dwarf Keep B2";
	zone[ch].size = MAX_GRID_SIZE/4;
	zone[ch].tile_bg = 12;
	zone[ch].music = 10;
	zone[ch].death_zone = 22;
	zone[ch].solid_default = 1;
	zone[ch].fight_bg = "scene_hall";
	zone[ch].level_min = 12;
	zone[ch].level_max = 14;
	zone[ch].darkness = true;
// Slot 28 is skipped, so it keeps every default and is clamped against whatever `size` it already
// holds.
ch = 29; zone[ch].name = "Gargutan";
zone[ch].clouds = 1;
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 433;
zone[ch].music = 1;
zone[ch].safe_x = 12;
zone[ch].safe_y = 26;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 241;
zone[ch].exit.y = 487;
// Here the offset goes on y instead of x: exit (241, 487) gives airship (241, 489).
zone[ch].airship_x = zone[ch].exit.x; zone[ch].airship_y = zone[ch].exit.y + 2;
zone[ch].safe = 1;
	zone[ch].death_zone = 29;
	zone[ch].map = 1;
		i = 1; zone[ch].enter_face[i].X = 61; zone[ch].enter_face[i].Y = 32;
		i = 2; zone[ch].enter_face[i].X = 2;  zone[ch].enter_face[i].Y = 32;
		i = 3; zone[ch].enter_face[i].X = 32; zone[ch].enter_face[i].Y = 61;
		i = 0; zone[ch].enter_face[i].X = 32; zone[ch].enter_face[i].Y = 2;
ch = 30; zone[ch].name = "Ruins of Azaa";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 12;
zone[ch].music = 10;
zone[ch].death_zone = 29;
zone[ch].solid_default = 1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 12;
zone[ch].level_max = 14;
zone[ch].darkness = true;
ch= 31; zone[ch].name = "Ruins of Buza";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 12;
zone[ch].music = 10;
zone[ch].death_zone = 29;
zone[ch].solid_default = 1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 12;
zone[ch].level_max = 14;
zone[ch].darkness = true;
ch= 32; zone[ch].name = "Ruins of Cazu";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 12;
zone[ch].music = 10;
zone[ch].death_zone = 29;
zone[ch].solid_default = 1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 12;
zone[ch].level_max = 14;
zone[ch].darkness = true;
ch = 33; zone[ch].name = "Cragshore";
zone[ch].clouds = 1;
zone[ch].size = MAX_GRID_SIZE/8;
// The clamp loop keeps w 44 and h 36 only if neither exceeds MAX_GRID_SIZE/8; otherwise it lowers
// them to that size.
zone[ch].w = 44; zone[ch].h = 36;
zone[ch].tile_bg = 396;
zone[ch].music = 1;
zone[ch].safe_x = 24;
zone[ch].safe_y = 30;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 1;
zone[ch].exit.x = 49;
zone[ch].exit.y = 184;
// This is the only slot that offsets the airship negatively: exit (49, 184) gives airship (47,
// 184).
zone[ch].airship_x = zone[ch].exit.x - 2; zone[ch].airship_y = zone[ch].exit.y;
zone[ch].safe = 1;
	zone[ch].death_zone = 33;
	zone[ch].map = 1;
		i = 1; zone[ch].enter_face[i].X = 41; zone[ch].enter_face[i].Y = 16;
		i = 2; zone[ch].enter_face[i].X = 2; zone[ch].enter_face[i].Y = 14;
		i = 3; zone[ch].enter_face[i].X = 12; zone[ch].enter_face[i].Y = 33;
		i = 0; zone[ch].enter_face[i].X = 18; zone[ch].enter_face[i].Y = 2;
ch = 34; zone[ch].name = "Tower of Titans";
zone[ch].size = MAX_GRID_SIZE/4;
zone[ch].tile_bg = 396;
zone[ch].music = 10;
zone[ch].death_zone = 29;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_hall";
zone[ch].level_min = 17;
zone[ch].level_max = 18;
// Slot 34 is the only tower floor that sets an exit. Floors 35 and 36 keep exit.zone -1.
zone[ch].exit.zone = 1; zone[ch].exit.x = 210; zone[ch].exit.y = 444;
	ch = 35; zone[ch].name = "Tower of Titans F2";
	zone[ch].size = MAX_GRID_SIZE/4;
	zone[ch].tile_bg = 12;
	zone[ch].music = 10;
	zone[ch].death_zone = 29;
	zone[ch].solid_default = 1;
	zone[ch].fight_bg = "scene_hall";
	zone[ch].level_min = 18;
	zone[ch].level_max = 19;
	ch = 36; zone[ch].name = "Tower of Titans F3";
	zone[ch].size = MAX_GRID_SIZE/8;
	zone[ch].tile_bg = 12;
	zone[ch].music = 10;
	zone[ch].death_zone = 29;
	zone[ch].solid_default = 1;
	zone[ch].fight_bg = "scene_hall";
	zone[ch].level_min = 19;
	zone[ch].level_max = 20;
ch = 37; zone[ch].name = "Forest Grove";
zone[ch].clouds = 1;
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 396;
	zone[ch].death_zone = 29;
zone[ch].music = 2;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_trees";
zone[ch].level_min = 16;
zone[ch].level_max = 18;
zone[ch].map = 0;
ch = 38; zone[ch].name = "Mountain Caverns";
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 29;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 16;
zone[ch].level_max = 18;
zone[ch].map = 0;
zone[ch].darkness = true;
ch = 39; zone[ch].name = "Underworld";
zone[ch].size = MAX_GRID_SIZE;
zone[ch].tile_bg = 722;
zone[ch].music = 11;
zone[ch].zoom = 1;
// The Underworld sets no exit, and its `death_zone` points back to slot 0.
zone[ch].death_zone = 0;
zone[ch].fight_bg = "scene_uw";
zone[ch].dark = 1;
ch = 40; zone[ch].name = "Sharkuk Camp";
zone[ch].safe = 1;
zone[ch].size = MAX_GRID_SIZE/16;
// 762 + 1 = 763, the same `tile_bg` that slot 50 assigns as a plain number.
zone[ch].tile_bg = 762 + 1;
zone[ch].music = 11;
zone[ch].solid_default = 0;
// Underworld camps exit into slot 39, so these coordinates lie in the Underworld map rather than
// the overworld.
zone[ch].exit.zone = 39;
zone[ch].exit.x = 343;
zone[ch].exit.y = 319;
// Slots 41 and 50 have the same death_zone, read as an area index.
zone[ch].death_zone = 40;
// This camp's safe point and level range 21–25 are repeated in the other Underworld camps (42, 44,
// 46, 48), which use safe point (18, 18).
zone[ch].safe_x = 21;
zone[ch].safe_y = 22;
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;
ch = 41; zone[ch].name = "Rocktooth Caverns";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 40;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 21;
zone[ch].level_max = 21;
zone[ch].darkness = true;
ch = 42; zone[ch].name = "Taruk Camp";
zone[ch].safe = 1;
zone[ch].size = MAX_GRID_SIZE/16;
zone[ch].tile_bg = 762 + 1;
zone[ch].music = 11;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 39;
zone[ch].exit.x = 320;
zone[ch].exit.y = 279;
zone[ch].death_zone = 42;
zone[ch].safe_x = 18;
zone[ch].safe_y = 18;
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;
ch = 43; zone[ch].name = "Glimmershell Grotto";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = 42;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 22;
zone[ch].level_max = 22;
zone[ch].darkness = true;
ch = 44; zone[ch].name = "Darsuk Camp";
zone[ch].safe = 1;
zone[ch].size = 32;
zone[ch].tile_bg = 762 + 1;
zone[ch].music = 11;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 39;
zone[ch].exit.x = 195;
zone[ch].exit.y = 237;
// Using `ch` makes `death_zone` equal the slot's own index, here 44. The cave in the next slot
// uses `ch-1` to reach the same value.
zone[ch].death_zone = ch;
zone[ch].safe_x = 18;
zone[ch].safe_y = 18;
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;
ch = 45; zone[ch].name = "Razorspine Den";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
// `ch-1` here is 44, the camp slot just above. The pattern only holds while each camp is followed
// directly by its cave.
zone[ch].death_zone = ch-1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 23;
zone[ch].level_max = 23;
zone[ch].darkness = true;
ch = 46; zone[ch].name = "Raksuk Camp";
zone[ch].safe = 1;
zone[ch].size = 32;
zone[ch].tile_bg = 762 + 1;
zone[ch].music = 11;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 39;
zone[ch].exit.x = 157;
zone[ch].exit.y = 294;
zone[ch].death_zone = ch;
zone[ch].safe_x = 18;
zone[ch].safe_y = 18;
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;
ch = 47; zone[ch].name = "Bloodpaw Tunnels";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = ch-1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 24;
zone[ch].level_max = 24;
zone[ch].darkness = true;
ch = 48; zone[ch].name = "Zazuk Camp";
zone[ch].safe = 1;
zone[ch].size = 32;
zone[ch].tile_bg = 762 + 1;
zone[ch].music = 11;
zone[ch].solid_default = 0;
zone[ch].exit.zone = 39;
zone[ch].exit.x = 201;
zone[ch].exit.y = 175;
zone[ch].death_zone = ch;
zone[ch].safe_x = 18;
zone[ch].safe_y = 18;
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;
ch = 49; zone[ch].name = "Lair of the Claw";
zone[ch].size = MAX_GRID_SIZE/8;
zone[ch].tile_bg = 12;
zone[ch].music = 2;
zone[ch].death_zone = ch-1;
zone[ch].fight_bg = "scene_cave";
zone[ch].level_min = 23;
zone[ch].level_max = 23;
zone[ch].darkness = true;
ch = 50; zone[ch].name = "Underworld Grove";
zone[ch].size = MAX_GRID_SIZE/2;
zone[ch].tile_bg = 763;
// Slot 50 shares `death_zone` 40 with slots 40 and 41, even though it follows camp 48.
zone[ch].death_zone = 40;
zone[ch].music = 2;
zone[ch].solid_default = 0;
zone[ch].fight_bg = "scene_uw";
zone[ch].level_min = 21;
zone[ch].level_max = 25;
zone[ch].map = 0;


// Runs after all slot-specific assignments so that it sees every `size` and explicit `w`/`h`. It
// covers all 100 slots, including the unconfigured ones.
for (ch = 0; ch < 100; ch++)
{
	// The clamp only ever lowers values. A `w` or `h` already at or below `size` is kept, for
	// example slot 0's w 59 against size 64.
	if (zone[ch].w > zone[ch].size) zone[ch].w = zone[ch].size;
	if (zone[ch].h > zone[ch].size) zone[ch].h = zone[ch].size;
}
}

}
}
