/*
 * Declares the constants and instance fields of Game1, a MonoGame/XNA Game subclass built against
 * Android and Xamarin.Essentials, and defines no methods. The constants give names to ids, states,
 * limits and tuning values. The fields hold the running game's graphics, audio, input, fight,
 * chat, network, file, save and ad state. Private fields are still reachable from every part of
 * the partial class, so these fields act as one shared state. Constants of different families are
 * plain ints whose values often collide (SLOT_CHOOSE and SLOT_PRIMARY are both 0), so a value's
 * family comes from its name, never from its number.
 */
using Plugin.StoreReview;

using System;
using Android.Content;

using Xamarin.Essentials;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


using Android.App;
using System.Net.Http;
using Android.Runtime;



namespace TalraRio
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// These are capacity limits. Because they are const, the compiler copies each value into
		/// every place that reads it, so changing one means rebuilding everything that uses it. A
		/// table sized from one of them holds indices 0 to the value minus 1; for example,
		/// MAX_PARTY 7 gives slots 0 to 6.
		/// </summary>
		public const int MAX_PARTY = 					7;
		public const int MAX_MEMBER = 					4;
		public const int MAX_ENEMY = 					20;
		public const int MAX_PC = 						27;
		public const int MAX_THREAD = 					500;
		/// <summary>
		/// GRID_TILE_SIZE (32) is a different size from TILE_SIZE (48) further down, so the two
		/// cannot be swapped for each other in size or position arithmetic.
		/// </summary>
		public const int GRID_TILE_SIZE =				32;
		public const float MAX_SPEED = 					28f;
		public const int MAX_CHAT = 					200;
		public const int MAX_SP = 						50;
		public const int MAX_ONLINE_PC =				50;
		/// <summary>
		/// LIGHT_UP, LIGHT_RIGHT, LIGHT_DOWN and LIGHT_LEFT are distinct powers of two, so they can
		/// be ORed into one int and tested with &amp;. For example, LIGHT_UP | LIGHT_LEFT is 9, and
		/// 9 &amp; LIGHT_DOWN is 0. LIGHT_NONE is 0, which means no bit is set.
		/// </summary>
		public const int LIGHT_NONE =					0;
		public const int LIGHT_UP =						1;
		public const int LIGHT_RIGHT =					2;
		public const int LIGHT_DOWN =					4;
		public const int LIGHT_LEFT =					8;
		public const int MAX_STR = 						4000;
		/// <summary>
		/// MAX_GRID_SIZE and GRID_LAYERS are only numbers. The grid field further down stays null
		/// until it is allocated, and its real dimensions come from that allocation.
		/// </summary>
		public const int MAX_GRID_SIZE = 				512;
		public const int GRID_LAYERS = 					3;
		public const int MAX_ZONE =						100;
		public const int MAX_NPC = 						2200;
		public const int MAX_ZONE_NPC = 				250;
		public const int MAX_BASE_TILE =				100;
		public const int MAX_MATERIAL =					50;
		public const int MAX_MOB = 						200;
		public const int MAX_ITEM =						100;
		public const int MAX_EFFECT =					3000;
		public const int MAX_BUFF =						10;
		/// <summary>
		/// STATUS_DEAD is negative, STATUS_ALIVE is 0 and STATUS_DEATH is 1. So status &lt; 0
		/// matches only STATUS_DEAD, status &gt; 0 matches only STATUS_DEATH, and a zeroed status
		/// reads as alive.
		/// </summary>
		public const int STATUS_DEAD = 					-1;
		public const int STATUS_ALIVE = 				0;
		public const int STATUS_DEATH = 				1;
		public const float FIGHT_TRANSITION = 			2f;
		/// <summary>
		/// None of the cast kinds is 0, so an int left at its default matches none of them.
		/// </summary>
		public const int CAST_MAGIC_MISSILE =			1;
		public const int CAST_PROJECTILE = 				2;
		public const int CAST_EXPLODE = 				3;
		public const int CAST_COMET = 					4;
		public const int CAST_BURST = 					5;
		public const int MAX_MOB_GROUP = 				250;
		public const int MAX_GROUP_LIST = 				15;
		/// <summary>
		/// Damage result codes start at 1. HEAL_CRIT reuses 1, the same value as DMG_MELEE_CRIT, so
		/// a stored code can only be read correctly by a reader that already knows whether it came
		/// from damage or healing.
		/// </summary>
		public const int DMG_MELEE_CRIT = 				1;
		public const int DMG_FAIL =						2;
		public const int DMG_BLOCK = 					3;
		public const int DMG_MISS =						4;
		public const int DMG_DODGE =					5;
		public const int DMG_SPELL_CRIT =				6;
		public const int HEAL_CRIT =					1;
		/// <summary>
		/// FIGHT_STARTUP is -1, and the other fight ids here run 0 to 7 and then 15 to 17. The
		/// values 8 to 14 and 18 have no name here. Further down, FIGHT_CHEST takes 19 and
		/// FIGHT_WAIT takes 20, so a new FIGHT_ int must avoid all of these, because equal ints
		/// cannot be told apart.
		/// </summary>
		public const int FIGHT_STARTUP = 				-1;
		public const int FIGHT_INTRO = 					0;
		public const int FIGHT_INTRO_MESSAGE =			1;
		public const int FIGHT_NEW_ROUND =				2;
		public const int FIGHT_MEMBER =					3;
		public const int FIGHT_GET_TARGET =				4;
		public const int FIGHT_NEXT_MEMBER =			5;
		public const int FIGHT_PRE_ACTION =				6;
		public const int FIGHT_ACTION = 				7;
		public const int FIGHT_END =					15;
		public const int FIGHT_END_RUN =				16;
		public const int FIGHT_END_GAMEOVER =			17;
		public mode_struct mode;
		/// <summary>
		/// BOSS_NONE is 0, so a zeroed value means no boss. BOSS_MINI, BOSS and BOSS_MAJOR rise
		/// from 1 to 3, so numeric comparisons such as &gt;= BOSS take in the major value as well.
		/// </summary>
		public const int BOSS_NONE =					0;
		public const int BOSS_MINI =					1;
		public const int BOSS =							2;
		public const int BOSS_MAJOR =					3;
		/// <summary>
		/// fishing and water are private, but C# makes private members visible in every part of a
		/// partial class. Any part of Game1 can use them; code outside Game1 cannot.
		/// </summary>
		private fishing_struct fishing;
		private water_struct water;
		public party_struct party;
		public effect_request_struct effect_request;
		public camera_struct camera;
		public fight_struct fight;
		public const int FIGHT_WAIT =					20;
		public const int MAX_FIGHT_TEXT =				900;
		/// <summary>
		/// Fight actions run from 1 to 7 with nothing at 0, so an action field still at its default
		/// matches no action.
		/// </summary>
		public const int ACTION_ATTACK =				1;
		public const int ACTION_USE =					2;
		public const int ACTION_MAGIC =					3;
		public const int ACTION_RUN =					4;
		public const int ACTION_USE_EQUIP =				5;
		public const int ACTION_DEFEND =				6;
		public const int ACTION_NOTHING =				7;
		/// <summary>
		/// Layout ids run from 0 to 11 without gaps. LAYOUT_SINGLE is 0, so it is what a zeroed
		/// layout field holds.
		/// </summary>
		public const int LAYOUT_SINGLE = 				0;
		public const int LAYOUT_3 =						1;
		public const int LAYOUT_5 =						2;
		public const int LAYOUT_5b =					3;
		public const int LAYOUT_WALL =					4;
		public const int LAYOUT_SINGLE_TOP =			5;
		public const int LAYOUT_PATH =					6;
		public const int LAYOUT_FLOOR =					7;
		public const int LAYOUT_COUNTER =				8;
		public const int LAYOUT_BED =					9;
		public const int LAYOUT_CLIFF =					10;
		public const int LAYOUT_CLIFF_TOP =				11;
		/// <summary>
		/// OPEN_ALL is 0, so a zeroed value selects it, not OPEN_NONE (1).
		/// </summary>
		public const	int	OPEN_ALL = 					0;
		public const	int	OPEN_NONE = 					1;
		public const	int	OPEN_CENTER = 				2;
		public const	int	OPEN_CORNERS = 				3;
		public const int MAX_NPC_TILE =					2;
		public const	int	MAX_NPC_ITEMS =				4;
		public const int MAX_NPC_REWARD =				2;
		public const int MAX_USE_NPC = 					3;
		/// <summary>
		/// Key ids run from 1 to 19 with no key at 0. MAX_INPUT_BUTTON (20) is one past the
		/// highest, so an array of that length can be indexed directly by any KEY_ value, and index
		/// 0 is left unused.
		/// </summary>
		public const int KEY_A =						1;
		public const int KEY_UP =						2;
		public const int KEY_DOWN =						3;
		public const int KEY_LEFT =						4;
		public const int KEY_RIGHT =					5;
		public const int KEY_B =						6;
		public const int KEY_X =						7;
		public const int KEY_Y =						8;
		public const int KEY_L =						9;
		public const int KEY_R =						10;
		public const int KEY_L2 =						11;
		public const int KEY_R2 =						12;
		public const int KEY_L_STICK =					13;
		public const int KEY_R_STICK =					14;
		public const int KEY_D_LEFT =					15;
		public const int KEY_D_RIGHT =					16;
		public const int KEY_D_UP =						17;
		public const int KEY_D_DOWN =					18;
		public const int KEY_KB_FULLSCREEN =			19;
		public const int MAX_INPUT_BUTTON = 			20;
		/// <summary>
		/// Resource ids start at 7, not 0. Only 7, 8 and 9 are named.
		/// </summary>
		public const int RES_ORE = 						7;
		public const int RES_WOOD =						8;
		public const int RES_HIDE =						9;
		/// <summary>
		/// NPC_TRIGGER_TALK is 0 and NPC_STATUS_OFF is 0, so a zeroed npc record reads as
		/// talk-triggered and off.
		/// </summary>
		public const	int	NPC_TRIGGER_TALK = 			0;
		public const	int	NPC_TRIGGER_STEP = 			1;
		public const	int	NPC_STATUS_OFF = 				0;
		public const	int	NPC_STATUS_LOCKED = 			1;
		public const	int	NPC_STATUS_ON = 				2;
		public const	int	NPC_STATUS_REWARD = 			3;
		public const	int	NPC_STATUS_USED = 				4;
		public const int FIGHT_CHEST =					19;
		/// <summary>
		/// FACE_NONE is -1, outside the 0 to 3 range of the real facings, so it cannot be used as
		/// an index. The numeric order is down, left, right, up, which is not a clockwise sequence.
		/// </summary>
		public const int FACE_NONE = -1;
		public const int FACE_DOWN =					0;
		public const int FACE_LEFT =					1;
		public const int FACE_RIGHT =					2;
		public const int FACE_UP =						3;
		/// <summary>
		/// Class ids run from 0 to 9, and MAX_CLS (10) is their count, so a per-class array of that
		/// length has exactly one slot per class.
		/// </summary>
		public const int CLS_MELEE =					0;
		public const int CLS_KNIGHT =					1;
		public const int CLS_BLACK =					2;
		public const int CLS_CRUSADER =					3;
		public const int CLS_THIEF =					4;
		public const int CLS_BARB =						5;
		public const int CLS_WARDEN =					6;
		public const int CLS_BISHOP =					7;
		public const int CLS_WIZARD =					8;
		public const int CLS_MYSTIC =					9;
		public const int MAX_CLS =						10;
		/// <summary>
		/// SHOP_NONE and REST_SHORT are 0, so a zeroed shop is none and a zeroed rest kind is
		/// short.
		/// </summary>
		public const int SHOP_NONE = 0;
		public const	int	SHOP_INN = 					1;
		public const	int	SHOP_STORE = 				2;
		public const int SHOP_ALCH =					3;
		public const	int	REST_SHORT = 0;
		public const	int	REST_LONG = 1;
		public const int MAX_LEVEL =					50;
		public const int MAX_ITEM_TYPE =				100;
		public const int MAX_INV =						90;
		public const int MAX_STORE_INV =				40;
		public const int MAX_STORE = 					100;
		public const int MAX_SPELL = 					8;
		/// <summary>
		/// Equipment slot indices run from 0 to 7, with MAX_SLOT (8) as their count. SLOT_CHOOSE to
		/// SLOT_COULDSAVE further down share the prefix, and their values 0 to 3 overlap
		/// SLOT_PRIMARY to SLOT_WRIST.
		/// </summary>
		public const	int	SLOT_PRIMARY =				0;
		public const	int	SLOT_SECONDARY =			1;
		public const	int	SLOT_CHEST =				2;
		public const	int	SLOT_WRIST =				3;
		public const	int	SLOT_HEAD =					4;
		public const	int	SLOT_FINGER =				5;
		public const	int	SLOT_EAR =					6;
		public const	int	SLOT_NECK =					7;
		public const	int	MAX_SLOT =					8;
		/// <summary>
		/// Stat indices run from 0 to 11, with MAX_STAT (12) as their count. STAT_HP, STAT_MP,
		/// STAT_LV and STAT_EXP sit in the same index space as STAT_DMG to STAT_WIS, so a loop from
		/// 0 to MAX_STAT visits them too.
		/// </summary>
		public const int STAT_DMG =						0;
		public const int STAT_DEF = 					1;
		public const int STAT_STR =						2;
		public const int STAT_AGL = 					3;
		public const int STAT_VIT = 					4;
		public const int STAT_SPI =						5;
		public const int STAT_FOC =						6;
		public const int STAT_WIS = 					7;
		public const int STAT_HP =						8;
		public const int STAT_MP =						9;
		public const int STAT_LV =						10;
		public const int STAT_EXP =						11;
		public const int MAX_STAT =						12;
		/// <summary>
		/// USE_NONE is 0, so a zeroed use field means none. The other use kinds take 1 to 5.
		/// </summary>
		public const int USE_NONE =						0;
		public const int USE_PROC =						1;
		public const int USE_INNATE =					2;
		public const int USE_CLICK_CHARGE =				3;
		public const int USE_CLICK_UNLIMITED =			4;
		public const int USE_LEARN =					5;
		/// <summary>
		/// Treasure codes are all negative, from -1 to -7. A sign test alone separates them from
		/// zero or any positive number.
		/// </summary>
		public const int TREASURE_WEAPON =				-1;
		public const int TREASURE_ARMOR =				-2;
		public const int TREASURE_GEAR =				-3;
		public const int TREASURE_SPELL =				-4;
		public const int TREASURE_ACC =					-5;
		public const int TREASURE_ANY =					-6;
		public const int TREASURE_ITEM =				-7;
		public const int WHEN_ANY = 					0;
		public const int WHEN_SAFE =					1;
		public const int WHEN_BATTLE =					2;
		/// <summary>
		/// TARGET_NONE is -1, outside the 0 to 4 range of the other target kinds. Using it as an
		/// array index would throw IndexOutOfRangeException.
		/// </summary>
		public const int TARGET_NONE =					-1;
		public const int TARGET_SELF =					0;
		public const int TARGET_FRIEND =				1;
		public const int TARGET_FRIENDS =				2;
		public const int TARGET_ENEMY =					3;
		public const int TARGET_ENEMIES =				4;
		/// <summary>
		/// CREATION_NONE is 0. CREATION_ANY (4) is the highest value in the family.
		/// </summary>
		public const int CREATION_NONE =				0;
		public const int CREATION_PRE =					1;
		public const int CREATION_POST =				2;
		public const int CREATION_LEARN =				3;
		public const int CREATION_ANY =					4;
		/// <summary>
		/// SOURCE_ and DO_SOURCE_ are separate families that overlap in value. SOURCE_EQUIP is 1,
		/// but DO_SOURCE_EQUIP is 2, and 1 in the DO_SOURCE_ family is DO_SOURCE_CAST. Swapping one
		/// prefix for the other changes the meaning without any error.
		/// </summary>
		public const int DO_SOURCE_NONE =				-1;
		public const int DO_SOURCE_INV =				0;
		public const int DO_SOURCE_CAST =				1;
		public const int DO_SOURCE_EQUIP =				2;
		public const int DO_SOURCE_EQUIPPING =			3;
		public const int MAX_CLOUD =					4;
		public const int	MAX_RVR = 					25;
		/// <summary>
		/// EFF_INSTANT and EFF_DURATION (0 and 1) have the same numbers as EFF_TYPE_DD and
		/// EFF_TYPE_GUARD, so comparing a value from one family with the other gives wrong matches.
		/// </summary>
		public const int EFF_INSTANT =					0;
		public const int EFF_DURATION =					1;
		public const int DO_EFFECT =					0;
		public const int DO_LEARN =						1;
		public const int DO_EQUIP =						2;
		public const int SOURCE_INV =					0;
		public const int SOURCE_EQUIP =					1;
		public const int SOURCE_BUY =					2;
		public const int SOURCE_SELL =					3;
		public const int SOURCE_SPELL =					4;
		public const int SOURCE_BUFF =					5;
		/// <summary>
		/// The weight factors step down from 1 to 0 in quarters: heavy 1, medium-heavy 0.75, medium
		/// 0.5, medium-light 0.25, light 0.
		/// </summary>
		public const float WEIGHT_HEAVY = 				1f;
		public const float WEIGHT_MED_HVY =				0.75f;
		public const float WEIGHT_MEDIUM =				0.5f;
		public const float WEIGHT_MED_LGT =				0.25f;
		public const float WEIGHT_LIGHT = 				0f;
		/// <summary>
		/// DW_1 and DW_2 add up to exactly 1. For example, weighting two values of 100 by them
		/// gives 65 + 35 = 100.
		/// </summary>
		public const float DW_1 = 						0.65f;
		public const float DW_2 = 						0.35f;
		/// <summary>
		/// The item category ids are 0 to 3. ITEM_TEMP is a separate true const at 6, unlike the
		/// ITEM_ names further down, which are mutable fields.
		/// </summary>
		public const int IT_NONE =						0;
		public const int IT_WEAPON =					1;
		public const int IT_ARMOR = 					2;
		public const int IT_ACC =						3;
		public const int ITEM_TEMP =					6;
		public const int VEHICLE_NONE =					0;
		public const int VEHICLE_BOAT =					1;
		public const int VEHICLE_AIR =					2;
		/// <summary>
		/// Element ids run from 0 to 9, and MAX_ELEM (10) is their count. ELEM_NONE is 0, so a
		/// zeroed element means none.
		/// </summary>
		public const int ELEM_NONE =					0;
		public const int ELEM_ICE =						1;
		public const int ELEM_EARTH =					2;
		public const int ELEM_AIR =						3;
		public const int ELEM_LIGHT =					4;
		public const int ELEM_DARK =					5;
		public const int ELEM_NATURE =					6;
		public const int ELEM_FIRE =					7;
		public const int ELEM_LIGHTNING =				8;
		public const int ELEM_POISON =					9;
		public const int MAX_ELEM =						10;
		/// <summary>
		/// The effect kinds run from -1 (EFF_TYPE_SPECIAL) to 18. Because -1 is included, an
		/// EFF_TYPE_ value cannot index an array directly without an offset or a check.
		/// </summary>
		public const int EFF_TYPE_SPECIAL =				-1;
		public const int EFF_TYPE_DD =					0;
		public const int EFF_TYPE_GUARD =				1;
		public const int EFF_TYPE_DOT =					2;
		public const int EFF_TYPE_BUFF =				3;
		public const int EFF_TYPE_DEBUFF =				4;
		public const int EFF_TYPE_DRAIN_HP =			5;
		public const int EFF_TYPE_DRAIN_MP =			6;
		public const int EFF_TYPE_HEAL =				7;
		public const int EFF_TYPE_REVIVE =				8;
		public const int EFF_TYPE_MOT =					9;
		public const int EFF_TYPE_MANA =				10;
		public const int EFF_TYPE_HOT =					11;
		public const int EFF_TYPE_ELIXIR =				12;
		public const int EFF_TYPE_CURE =				13;
		public const int EFF_TYPE_SLEEP =				14;
		public const int EFF_TYPE_CONFUSE =				15;
		public const int EFF_TYPE_PARALYZE =			16;
		public const int EFF_TYPE_INVIS =				17;
		public const int EFF_TYPE_STINK =				18;
		/// <summary>
		/// MAX_WATER_WIDTH by MAX_WATER_HEIGHT gives a 26 by 15 area, 390 positions in all. FISH_TS
		/// is the float 32, the same number as GRID_TILE_SIZE but typed for float arithmetic.
		/// </summary>
		public const int MAX_FISH =						20;
		public const float FISH_TS =					32f;
		public const int MAX_WATER_WIDTH =				26;
		public const int MAX_WATER_HEIGHT =				15;
		public const int MAX_FISH_TYPE =				10;
		/// <summary>
		/// FISHING_NEW is -1 and FISHING_NOTHING is 0, so a zeroed state reads as nothing, not new.
		/// The outcome states caught, lost, broke and snag take 5 to 8.
		/// </summary>
		public const int FISHING_NEW =					-1;
		public const int FISHING_NOTHING =				0;
		public const int FISHING_POWERING =				1;
		public const int FISHING_CASTING =				2;
		public const int FISHING_REELING =				3;
		public const int FISHING_FISH_ON =				4;
		public const int FISHING_FISH_CAUGHT =			5;
		public const int FISHING_FISH_LOST =			6;
		public const int FISHING_FISH_BROKE =			7;
		public const int FISHING_FISH_SNAG =			8;
		public const int	MAX_EFF_TYPE =				17;
		/// <summary>
		/// The music ids run from 0 to 11, and MUSIC_SILENCE is -2. The value -1 has no name, so it
		/// matches no track and is not silence either.
		/// </summary>
		public const int MUSIC_SILENCE =				-2;
		public const int MUSIC_TITLE =					0;
		public const int MUSIC_TOWN =					1;
		public const int MUSIC_DUNGEON =				2;
		public const int MUSIC_FIGHT =					3;
		public const int MUSIC_FANFARE =				4;
		public const int MUSIC_DEATH =					5;
		public const int MUSIC_WORLD =					6;
		public const int MUSIC_DUNGEON_LITE =			7;
		public const int MUSIC_FLIGHT =					8;
		public const int MUSIC_BOSS=					9;
		public const int MUSIC_DUNGEON_2 =				10;
		public const int MUSIC_UW =						11;
		/// <summary>
		/// The confirm kinds run from 0 to 6 without gaps. CONFIRM_DROP is 0, so it is what an
		/// unset confirm field holds.
		/// </summary>
		public const int CONFIRM_DROP =					0;
		public const int CONFIRM_SAVE =					1;
		public const int CONFIRM_MAIN =					2;
		public const int CONFIRM_DELETE =				3;
		public const int CONFIRM_EXIT =					4;
		public const int CONFIRM_ONLINE =				5;
		public const int CONFIRM_SS =					6;
		/// <summary>
		/// SAVES_SAVE and SAVES_LOAD are 0 and 1. MAX_SAVE (6) is a separate count and is not part
		/// of that pair.
		/// </summary>
		public const int SAVES_SAVE =					0;
		public const int SAVES_LOAD = 					1;
		public const int MAX_SAVE =						6;
		/// <summary>
		/// The window ids 50 to 64 sit above the range of WT_NONE to WT_LIST (0 to 16) further
		/// down, so no id in one block equals an id in the other.
		/// </summary>
		public const int WT_NPC =						50;
		public const int WT_INV =						51;
		public const int WT_STATUS =					52;
		public const int WT_BUY =						53;
		public const int WT_SELL =						54;
		public const int WT_SAVES =						55;
		public const int WT_REST =						56;
		public const int WT_TARGET =					57;
		public const int WT_FIGHT =						58;
		public const int WT_SPELLBOOK =					59;
		public const int WT_START_FIGHT =				60;
		public const int WT_MAP =						61;
		public const int WT_TINKER =					62;
		public const int WT_MANAGE =					63;
		public const int WT_ITEM =						64;
		// The same window types under the names that open_window uses.
		public const int WT_INVENTORY =				WT_INV;
		/// <summary>
		/// These aliases have the same values as the names they copy. A switch therefore cannot
		/// list both WT_INV and WT_INVENTORY as cases, because C# rejects duplicate case labels.
		/// </summary>
		public const int WT_CHAR_VIEW =				WT_STATUS;
		public const int WT_SHOP =						WT_BUY;
		public const int WT_INVENTORY_VIEW_ONLY =		WT_SELL;
		public const int WT_FILE_SAVE =				WT_SAVES;
		public const int WT_SPELL_TARGET =				WT_SPELLBOOK;
		/// <summary>
		/// The button ids 50 to 127 start just above BTN_EXIT (49) and above the 0 to 36 range of
		/// BTN_NONE to BTN_RESUME_SAVE_STATE further down. Every BTN_ value is distinct across all
		/// these blocks, and new ones must keep that.
		/// </summary>
		public const int BTN_PC_SELECTED =				50;
		public const int BTN_PC_CLS = 					51;
		public const int BTN_PC_DESCRIPTION =			52;
		public const int BTN_PC_RENAME =				53;
		public const int BTN_PC_NAME =					54;
		public const int BTN_START_NEW =				55;
		public const int BTN_PC_CLS_NAME =				56;
		public const int BTN_INV =						57;
		public const int BTN_ITEM_DROP =				58;
		public const int BTN_ITEM_USE =					59;
		public const int BTN_ITEM_BUY =					60;
		public const int BTN_ITEM_SELL =				61;
		public const int BTN_ITEM_EQUIP =				62;
		public const int BTN_CONFIRM =					63;
		public const int BTN_ITEM_LEARN =				64;
		public const int BTN_ITEM_UNEQUIP =				65;
		public const int BTN_TARGET =					66;
		public const int BTN_OPEN_BUY =					67;
		public const int BTN_OPEN_SELL =				68;
		public const int BTN_REST =						69;
		public const int BTN_OPEN_SAVE =				70;
		public const int BTN_INV_BUY =					71;
		public const int BTN_INV_SELL =					72;
		public const int BTN_SAVE_NOW =					73;
		public const int BTN_LOAD_NOW =					74;
		public const int BTN_REST_NOW =					75;
		public const int BTN_STATUS =					76;
		public const int BTN_INV_OPEN =					77;
		public const int BTN_BUFF =						78;
		public const int BTN_EQUIP =					79;
		public const int BTN_SPELL =					80;
		public const int BTN_NOTICE =					81;
		public const int BTN_FIGHT_START =				82;
		public const int BTN_FIGHT_BACK =				83;
		public const int BTN_FIGHT_ATTACK =				84;
		public const int BTN_FIGHT_RUN =				85;
		public const int BTN_FIGHT_USE =				86;
		public const int BTN_FIGHT_MAGIC =				87;
		public const int BTN_FIGHT_DEFEND =				88;
		public const int BTN_FIGHT_NOTHING =			89;
		public const int BTN_FIGHT_TARGET =				90;
		public const int BTN_CANCEL_FIGHT_TARGET =		91;
		public const int BTN_SPELL_CAST =				92;
		public const int BTN_SPELL_REMOVE =				93;
		public const int BTN_SPELL_FORGET =				94;
		public const int BTN_FIGHT_PAUSE =				95;
		public const int BTN_FIGHT_AUTO =				96;
		public const int BTN_FIGHT_OK =					97;
		public const int BTN_FIGHT_RESTART =			98;
		public const int BTN_SET_LEADER =				99;
		public const int BTN_MAP =						100;
		public const int BTN_DISMOUNT =					101;
		public const int BTN_LOOT =						102;
		public const int BTN_EQUIP_PC =					103;
		public const int BTN_GOLD =						104;
		public const int BTN_SORT =						105;
		public const int BTN_OPEN_TINKER =				106;
		public const int BTN_TINKER_EQUIP =				107;
		public const int BTN_TINKER_INV =				108;
		public const int BTN_UPGRADE =					109;
		public const int BTN_OPEN_MANAGE =				110;
		public const int BTN_MANAGE_MOVE =				111;
		public const int BTN_MANAGE_DELETE =			112;
		public const int BTN_MANAGE_PC =				113;
		public const int BTN_PC_DELETE =				114;
		public const int BTN_PC_MOVE =					115;
		public const int BTN_PC_CREATE =				116;
		public const int BTN_LOG =						117;
		public const int BTN_FISH_ACTION =				118;
		public const int BTN_FISH_OK =					119;
		public const int BTN_FISH_END =					120;
		public const int BTN_FISH_START =				121;
		public const int BTN_TOGGLE_OPTIONAL_SHOW =		122;
		public const int BTN_FIGHT_CAST =				123;
		public const int BTN_FIGHT_MEMBER_RESET =		124;
		public const int BTN_FIGHT_LOG =				125;
		public const int BTN_FIGHT_LOG_RENDER =			126;
		public const int	BTN_FIGHT_PARTY_RENDER =	127;
		/// <summary>
		/// The fight options start at 1, so a fight_opt still at 0 matches none of them.
		/// </summary>
		public const int FIGHT_OPT_DEFAULT =			1;
		public const int FIGHT_OPT_SPELLS =				2;
		public const int FIGHT_OPT_LOG =				3;
		/// <summary>
		/// These fight fields all start at the C# defaults of 0, false or null until assigned.
		/// fight_order is an array and stays null until it is allocated, so indexing it earlier
		/// throws NullReferenceException.
		/// </summary>
		public int fight_mode;
		public int fight_pc;
		public int fight_win;
		public int fight_opt;
		public Rectangle fight_log_rect;
		public float pop_delay;
		public float pop_y;
		public int tiles_per_fight;
		public float fight_transitioning;
		public int fight_targeting;
		public int[] fight_order;
		public int cur_thread;
		public int next_thread;
		public float fight_waiting;
		public float next_fight_particle;
		public bool fight_paused;
		public int next_disp_pair;
		public float thread_time;
		public int fight_ended;
		public int fight_round;
		public int fight_inc;
		public int fight_out;
		/// <summary>
		/// FLASH_DUR, SHAKE_DUR and SWING_DUR are consts. flash_dur further down is a separate
		/// mutable field whose name differs only in case, and C# treats the two as different
		/// members.
		/// </summary>
		public const	float	FLASH_DUR = 				0.3f;
		public const	float	SHAKE_DUR = 				0.33f;
		public const	float	SWING_DUR = 				0.3f;
		public int fight_text_start;
		public int admin_lv;
		public float dpad_dur;
		/// <summary>
		/// These four flags start false and are independent of the platform string further down,
		/// which is a compile-time const.
		/// </summary>
		public bool platform_support_win10;
		public bool platform_support_android;
		public bool platform_support_ios;
		public bool platform_support_win32;
		public int show_extras_key;
		public bool large_screen;
		/// <summary>
		/// Rectangle is a value type, so these three columns and fight_log_rect start as the
		/// all-zero rectangle at (0,0) with size 0 until assigned.
		/// </summary>
		public Rectangle fight_colum_1;
		public Rectangle fight_colum_2;
		public Rectangle fight_colum_3;
		private item_struct			blank_item;
		/// <summary>
		/// chat is a private array that stays null until allocated. MAX_CHAT (200) is available as
		/// a matching capacity.
		/// </summary>
		private chat_struct[] chat;
		public fight_thread_struct ft_temp;
		public fight_thread_struct ft_use;
		/// <summary>
		/// These tuning floats are declared several to a line, and none has an initializer, so each
		/// is 0f until assigned. Dividing by one before then gives infinity or NaN, not an
		/// exception, because float division in C# does not throw.
		/// </summary>
		public float		gs_min,			gs_low,			gs_med,			gs_high;
		public float		gs_dodge_naked,	gs_dodge_low,	gs_dodge_med,	gs_dodge_high;
		public float		start_stat_mod,	start_stat_minimum,				stat_per_level;
		public float		gs_dpl,			gs_dpl_from_stats,				gs_dpl_from_gear,	gs_dpl_from_buffs;
		public float		gs_class_mod_total;
		public float		gs_weight_max,	gs_weight_decay;
		public float		gs_rounds_per_fight,			gs_turns_per_fight;
		public float		gs_spell_cost;
		public float		gs_mob_mod,		gs_mob_mod_dmg, gs_mob_mod_hp;
		public float		gs_chance_ds;
		public float		gs_fights_per_death;
		public float		gs_double;
		public float		gs_mobs_per_fight_spread;
		public float		gs_extra_increase;
		public float		gs_def_per_dmg;
		public float		gval_spell_pow;
		public float	gval_fights_per_lv_base;
		public float	gval_fights_per_lv_inc;
		public float		gs_wpn_dmg_start;
		public float		gs_mat_mod_start;
		public float		gs_stat_base_average;
		/// <summary>
		/// ELEM_ICONS, the NUMBER_, PARTICLE_ and NPC_VEHICLE_ names look like constants but are
		/// mutable int fields. They start at 0, can change at run time, and cannot be used as
		/// switch case labels, which must be constants.
		/// </summary>
		public int						ELEM_ICONS;
		public int				ELEM_NUMBERS,		EFF_TILES,	NUMBER_GREEN,	NUMBER_RED,		NUMBER_BLUE,	NUMBER_WHITE,	NUMBER_PURPLE;
		public int				PARTICLE_FIREBALL,	PARTICLE_SMOKE;
		public int				PARTICLE_RED, PARTICLE_ORANGE, PARTICLE_YELLOW, PARTICLE_GREEN, PARTICLE_BLUE, PARTICLE_PURPLE, PARTICLE_WHITE, PARTICLE_BLACK, PARTICLE_DARK_GREEN, PARTICLE_TEAL, PARTICLE_BROWN;
		public int						NPC_VEHICLE_BOAT,	NPC_VEHICLE_AIR;
		/// <summary>
		/// grid, npc_list and the other arrays in this block are null until allocated. Nothing in
		/// their declarations ties their sizes to the MAX_ constants.
		/// </summary>
		public grid_struct[,]			grid;
		public int[]			npc_list;
		/// <summary>
		/// The hold_ values are five separate ints with no grouping type, so any code that changes
		/// one of them has to keep the rest consistent with it.
		/// </summary>
		public int						hold_zone,	hold_x,		hold_y,		hold_npc,	hold_vehicle;
		public int						resting;
		public int						last_member;
		public int[]			input_button;
		public bool						click_simulated;
		public float										flash_dur,	flash_tile;
		public int						text_packs;
		public string[]			text_pack,	text_unpack;
		public int[]			e_dmg;
		public float[]			fight_speed;
		public int						utimer_damage;
		public int						sel_x,		sel_y;
		public float															next_sel;
		public int										route_end_npc;
		public bool										slot_load;
		/// <summary>
		/// The ITEM_ names are instance fields, not constants. Until they are assigned, they all
		/// hold 0, so they compare equal to one another and to IT_NONE, and a lookup made before
		/// they are set cannot tell item kinds apart.
		/// </summary>
		public int				ITEM_STACK,		ITEM_OBJECT,	ITEM_FISH,		ITEM_POTION,	ITEM_SCROLL,	ITEM_BOOK,		ITEM_SHIELD,	ITEM_HELMET,	ITEM_NECKLACE,	ITEM_EARRINGS,	ITEM_WRIST,		ITEM_PLATE_ARMOR,	ITEM_CLOTH_ARMOR,	ITEM_LEATHER_ARMOR,	ITEM_CHAIN_ARMOR,	ITEM_SCALE_ARMOR,	ITEM_LONGSWORD,		ITEM_DAGGER,	ITEM_BATTLEAXE,	ITEM_STAFF,		ITEM_SPEAR,		ITEM_SHORTSWORD,	ITEM_NOWEAPON,	ITEM_RING;
		public int						fish_win;
		public int									FISH_SHORE;
		public float									FISH_X,	FISH_Y;

		/// <summary>
		/// Both strings are const and compiled into every use. platform is always "android" in this
		/// build.
		/// </summary>
		public const string DEFAULT_NAMESPACE = 		"obneria";
		public const string platform = 					"android";
		public IAsyncResult kbResult;

		/// <summary>
		/// SpriteBatch, SoundEffect, Effect and Texture2D objects hold graphics or audio resources
		/// and are IDisposable. Replacing one without disposing it keeps its resource alive until
		/// it is collected.
		/// </summary>
		public GraphicsDeviceManager graphics;
		public SpriteBatch spriteBatch;
		public SoundEffect[] snd;
		public SoundEffect music;
		public SoundEffectInstance	music_loop;
		public Effect					shaderGrayscale;
		public Texture2D[] texture;

		/// <summary>
		/// RenderTarget2D is also IDisposable. A render target that gets replaced, for example when
		/// the screen size changes, holds its graphics memory until Dispose is called on it.
		/// </summary>
		public RenderTarget2D	baseRenderTarget2D;
		public RenderTarget2D	renderFightBG;
		public RenderTarget2D	renderScratch;
		public RenderTarget2D	renderChat;
		public bool createFightBG;
		/// <summary>
		/// random is one shared System.Random instance. System.Random is not thread-safe, so
		/// calling it from more than one thread at once can corrupt its state.
		/// </summary>
		public System.Random random;
		public SpriteFont[] font;
		/// <summary>
		/// game_view starts as an empty rectangle, and both of its flags start false until
		/// assigned.
		/// </summary>
		public Rectangle game_view;
		public bool game_view_point_clamp;
		public bool game_view_set;
		public float game_view_scale_x;
		public float game_view_scale_y;

		/// <summary>
		/// TILE_SIZE (48) differs from GRID_TILE_SIZE (32). MAX_TILE (5100) is a separate count
		/// limit.
		/// </summary>
		public const int TILE_SIZE = 48;
		public const int MAX_TILE = 5100;
		public int session;

		public int admin;
		public int admin_x,admin_y,admin_z;
		public int load_complete;
		public bool paused;
		/// <summary>
		/// total_ms is an int, while time_total and time_played are floats. A float has 24 bits of
		/// precision, so once it passes 16,777,216 it can no longer grow in steps of 1.
		/// </summary>
		public int total_ms;
		public float time_total;
		public float time_played;
		public bool settings_loaded;
		public int fps;
		public int game_type;
		public bool focused;
		private int fight_focused;
		public int disp_limit;
		public int disp_count;
		public bool settings_checked;
		/// <summary>
		/// HTTP_FAIL is -1, apart from the 0 to 3 progress values, so http_status &lt; 0 is a
		/// failure test on its own, and the other values rise as a request moves on.
		/// </summary>
		public const int HTTP_NONE = 0;
		public const int HTTP_SENT = 1;
		public const int HTTP_READING = 2;
		public const int HTTP_DONE = 3;
		public const int HTTP_FAIL = -1;
		public int http_status;
		public int http_response_sent,http_response_recd;
		public int http_bytes_recd;
		public int http_last_time;
		public int http_client_code;
		/// <summary>
		/// The button tile ids are 11 and then 15 to 19. Numbers 12 to 14 have no name here.
		/// </summary>
		public const int TILE_BUTTON_TAN = 11;
		public const int TILE_BUTTON_RED = 15;
		public const int TILE_BUTTON_GREEN = 16;
		public const int TILE_BUTTON_BLUE = 17;
		public const int TILE_BUTTON_GRAY = 18;
		public const int TILE_BUTTON_ORANGE = 19;
		/// <summary>
		/// GT_RELEASE is 0, so game_type at its default of 0 equals GT_RELEASE. GT_PC_NAME further
		/// down shares the GT_ prefix and the value 0.
		/// </summary>
		public const int GT_RELEASE = 0;
		public const int GT_TEST = 1;
		/// <summary>
		/// The text size ids run from 0 to 2, and TEXT_SIZES (3) is their count.
		/// </summary>
		public const int TEXT_SIZE_SMALL = 0;
		public const int TEXT_SIZE_MEDIUM = 1;
		public const int TEXT_SIZE_LARGE = 2;
		public const int TEXT_SIZES = 3;
		/// <summary>
		/// PATH_W by PATH_H gives 80 × 60 = 4,800 path cells. MAX_ROUTE (250) is a separate cap.
		/// </summary>
		public const int PATH_W = 80;
		public const int PATH_H = 60;
		public const int MAX_ROUTE = 250;

		/// <summary>
		/// The setting indices run from 0 to 11. MAX_SETTING (12), declared below after FULL_TOUCH,
		/// HIGHEST_SPEED and the BLOCK_ values, is their count.
		/// </summary>
		public const int SETTING_MUSIC = 			0;
		public const int SETTING_SOUND =			1;
		public const int SETTING_BATTLE_SPEED =	2;
		public const int SETTING_OSC =				3;
		public const int SETTING_ASK_OSC =			4;
		public const int SETTING_TUTORIAL =		5;
		public const int SETTING_REBUFF =			6;
		public const int SETTING_DPAD =			7;
		public const int SETTING_MESSAGE_ID =		8;
		public const int SETTING_CHAT_SIZE =		9;
		public const int SETTING_BACKUP =			10;
		public const int SETTING_FULLSCREEN =		11;
		public const int FULL_TOUCH =				1;	// setting[SETTING_DPAD]: the on-screen pad
		public const int HIGHEST_SPEED =			1;	// setting[SETTING_BATTLE_SPEED]: fast battles
		public const int BLOCK_NONE =				0;	// path cells: open; above BLOCK_HARD an npc id + 1
		public const int BLOCK_HARD =				1;
		public const int MAX_SETTING =				12;
		/// <summary>
		/// FILE_NOTHING is -1, and progress runs from 0 to 8 in start, doing and done triples:
		/// creating takes 0 to 2, writing 3 to 5 and reading 6 to 8. The FILE_ERR_ codes reuse 1 to
		/// 3, which in that range mean FILE_CREATING, FILE_CREATED and FILE_START_WRITING. Errors
		/// therefore belong in file_err and progress in file_progress.
		/// </summary>
		public const int FILE_NOTHING =			-1;
		public const int FILE_START_CREATING =		0;
		public const int FILE_CREATING =			1;
		public const int FILE_CREATED =			2;
		public const int FILE_START_WRITING =		3;
		public const int FILE_WRITING =			4;
		public const int FILE_WRITTEN =			5;
		public const int FILE_START_READING =		6;
		public const int FILE_READING =			7;
		public const int FILE_READ =				8;
		public const int FILE_ERR_CREATING =		1;
		public const int FILE_ERR_WRITING =		2;
		public const int FILE_ERR_READING =		3;
		/// <summary>
		/// FILE_FORMAT_SETTINGS is 0, so a file_format at its default selects settings.
		/// </summary>
		public const int FILE_FORMAT_SETTINGS =	0;
		public const int FILE_FORMAT_SAVEGAME =	1;
		/// <summary>
		/// SAVE_UNCHECKED is 0, so a slot that has not yet been examined reads as unchecked, not as
		/// empty.
		/// </summary>
		public const int SAVE_UNCHECKED =			0;
		public const int SAVE_CHECKING =			1;
		public const int SAVE_EMPTY =				2;
		public const int SAVE_FULL =				3;
		public const int SLOT_CHOOSE =				0;
		public const int SLOT_AUTOSAVE =			1;
		public const int SLOT_SAVESTATE =			2;
		public const int SLOT_COULDSAVE =			3;
		/// <summary>
		/// SOUND_CHANNELS is 5, with MUSIC_CHANNEL at index 0 of the range 0 to 4, which leaves 1
		/// to 4 for other sounds. MAX_SOUND_QUE (4) is a separate limit.
		/// </summary>
		public const int SOUND_CHANNELS =			5;
		public const int MAX_SOUND_QUE =			4;
		public const int MUSIC_CHANNEL =			0;
		public const int DYNAMIC_TILE =			99;
		/// <summary>
		/// KEY_LEN (30) is three times SHORT_KEY_LEN (10).
		/// </summary>
		public const int KEY_LEN =					30;
		public const int SHORT_KEY_LEN =			10;
		/// <summary>
		/// The mode ids run from 0 to 7. MODE_NOTHING is 0, so an unset mode reads as nothing.
		/// </summary>
		public const int MODE_NOTHING = 			0;
		public const int MODE_STARTUP =			1;
		public const int MODE_MAIN =				2;
		public const int MODE_NEW =				3;
		public const int MODE_PLAY =				4;
		public const int MODE_FIGHT =				5;
		public const int MODE_STORY =				6;
		public const int MODE_FISH =				7;
		// The same mode ids under the names that change_mode and its callers use.
		public const int gs_credits =				MODE_STARTUP;
		/// <summary>
		/// These gs_ names are const ints and equal the MODE_ ids. They share only the prefix with
		/// the gs_ tuning floats above, such as gs_min, which are mutable fields.
		/// </summary>
		public const int gs_login =				MODE_MAIN;
		public const int gs_chatty =				MODE_NEW;
		public const int gs_map =					MODE_PLAY;
		public const int gs_fight =				MODE_FIGHT;
		public const int gs_default_selection_menu = MODE_STORY;
		public const int gs_leaderboard =			MODE_FISH;
		/// <summary>
		/// The sound ids run from 0 to 29 without gaps, so an array of 30 sounds has one slot per
		/// id.
		/// </summary>
		public const int SND_BUTTON =				0;
		public const int SND_TEXT =				1;
		public const int SND_UNLOCK =				2;
		public const int SND_ITEM =				3;
		public const int SND_COINS =				4;
		public const int SND_BREAK_BARREL =		5;
		public const int SND_EXPLODE =				6;
		public const int SND_DOOR =				7;
		public const int SND_RUN =					8;
		public const int SND_ENCOUNTER =			9;
		public const int SND_EQUIP =				10;
		public const int SND_CRIT =				11;
		public const int SND_CAST =				12;
		public const int SND_MOB_ATTACK =			13;
		public const int SND_PLAYER_ATTACK =		14;
		public const int SND_MOB_HIT =				15;
		public const int SND_PLAYER_HIT =			16;
		public const int SND_SPELL_GOOD =			17;
		public const int SND_REST =				18;
		public const int SND_PORTAL =				19;
		public const int SND_SPELL_BAD =			20;
		public const int SND_BLOCK =				21;
		public const int SND_MISS =				22;
		public const int SND_SPELL_GOOD_INSTANT =	23;
		public const int SND_SPELL_BAD_AE =		24;
		public const int SND_SPELL_BAD_INSTANT =	25;
		public const int SND_LEVELUP =				26;
		public const int SND_DISCOVER =			27;
		public const int SND_PUSH =				28;
		public const int SND_STAIRS =				29;
		/// <summary>
		/// MAX_BUTTON (500), MAX_WINDOW (20) and MAX_DISP (1000) are capacity limits. disp_limit
		/// and disp_count further down are mutable counters kept separately from them.
		/// </summary>
		public const int MAX_BUTTON_LAYER =		5;
		public const int MAX_TILE_FRAME =			4;
		public const int MAX_BUTTON =				500;
		public const int MAX_WINDOW =				20;
		public const int MAX_DISP =				1000;
		/// <summary>
		/// ALIGN_ and VALIGN_ both use 0, 1 and 2 for start, center and end. A horizontal value
		/// passed where a vertical one is expected stays in range and raises no error.
		/// </summary>
		public const int ALIGN_LEFT =				0;
		public const int ALIGN_CENTER =			1;
		public const int ALIGN_RIGHT =				2;
		public const int VALIGN_TOP =				0;
		public const int VALIGN_CENTER =			1;
		public const int VALIGN_BOTTOM =			2;
		/// <summary>
		/// TRANSITION_TIME_WINDOW (0.2) is one fifth of TRANSITION_TIME (1).
		/// </summary>
		public const float TRANSITION_TIME =		1f;
		public const float TRANSITION_TIME_WINDOW=	0.2f;
		/// <summary>
		/// The text colour ids run from 0 to 8, and TEXT_COLORS (9) is their count.
		/// </summary>
		public const int TEXT_WHITE =				0;
		public const int TEXT_YELLOW =				1;
		public const int TEXT_ORANGE =				2;
		public const int TEXT_RED =				3;
		public const int TEXT_PURPLE =				4;
		public const int TEXT_BLUE =				5;
		public const int TEXT_GREEN =				6;
		public const int TEXT_BLACK =				7;
		public const int TEXT_GRAY =				8;
		public const int TEXT_COLORS = 			9;
		/// <summary>
		/// WINMODE_NONE is 0, so a zeroed window mode means no text mode.
		/// </summary>
		public const int WINMODE_TEXT =			1;
		public const int WINMODE_NONE =			0;
		public const int MAX_WIN_SEGMENT =			10;
		/// <summary>
		/// Both the BUTTON_ and WIN_ families use +1 and -1 around a done value of 0, so the two
		/// can be compared by number even though they are separate families.
		/// </summary>
		public const int BUTTON_DONE =				0;
		public const int BUTTON_CLOSING =			-1;
		public const int BUTTON_OPENING =			1;
		public const float BUTTON_CLICK_DUR =		0.25f;
		public const int WIN_OPEN =				1;
		public const int WIN_DONE =				0;
		public const int WIN_CLOSING =				-1;
		/// <summary>
		/// TEXTURE_UI is a field, not a constant. It takes slot 0, the one of the 14 slots of
		/// MAX_TEXTURES that the other textures (1 to 13) leave free.
		/// </summary>
		public int TEXTURE_UI = 0;
		public const int MAX_TEXTURES =			14;
		public const int GT_PC_NAME =			0;
		/// <summary>
		/// These window ids run from 0 to 16. WT_NONE is 0, so an unset window type means no
		/// window.
		/// </summary>
		public const int WT_NONE =				0;
		public const int WT_SETTINGS =			1;
		public const int WT_PP =				2;
		public const int WT_ABOUT =			3;
		public const int WT_NEW_GAME =			4;
		public const int WT_ENTER_TEXT =		5;
		public const int WT_STORY =			6;
		public const int WT_CREDITS =			7;
		public const int WT_LOAD =				8;
		public const int WT_SAVING =			9;
		public const int WT_NOTES =			10;
		public const int WT_CONFIRM =			11;
		public const int WT_CHAT =				12;
		public const int WT_PLAYER =			13;
		public const int WT_HELP =				14;
		public const int WT_IMPORT =			15;
		public const int WT_LIST =				16;
		/// <summary>
		/// These button ids run from 0 to 36 without gaps. BTN_NONE is 0.
		/// </summary>
		public const int BTN_NONE =		0;
		public const int BTN_OK =			1;
		public const int BTN_CANCEL =		2;
		public const int BTN_SEGMENT =		3;
		public const int BTN_SETTINGS =	4;
		public const int BTN_PLAY =		5;
		public const int BTN_HELP =		6;
		public const int BTN_MAIN =		7;
		public const int BTN_SETTING_TOGGLE = 8;
		public const int BTN_SETTING_SAVE =	9;
		public const int BTN_LOAD_LIST = 10;
		public const int BTN_LOAD_GAME = 11;
		public const int BTN_NEW_GAME = 12;
		public const int BTN_INPUT_DONE = 13;
		public const int BTN_TEST = 14;
		public const int BTN_ABOUT = 15;
		public const int BTN_CREDITS = 16;
		public const int BTN_NOTES = 17;
		public const int BTN_CONFIRM_ONLINE = 18;
		public const int BTN_CHAT = 19;
		public const int BTN_CHAT_SEND = 20;
		public const int BTN_CHAT_TOGGLE = 21;
		public const int BTN_CHAT_SCROLL = 22;
		public const int BTN_HUD = 23;
		public const int BTN_MARKETPLACE = 24;
		public const int BTN_URL = 25;
		public const int BTN_REVIEW = 26;
		public const int BTN_SERVER_OK = 27;
		public const int BTN_SAVE_STATE = 28;
		public const int BTN_BACKUP_IMPORT = 29;
		public const int BTN_BACKUP_IMPORT_CODE = 30;
		public const int BTN_GET_LIST = 31;
		public const int BTN_ONLINE_PC = 32;
		public const int BTN_ACTIVE_TEXT_INPUT = 33;
		public const int BTN_TEXT_CHAR = 34;
		public const int BTN_TEXT_DONE = 35;
		public const int BTN_RESUME_SAVE_STATE = 36;
		/// <summary>
		/// The border ids start at 1, so a zeroed border value matches no border style.
		/// </summary>
		public const int BORDER_SHARP = 		1;
		public const int BORDER_ROUNDED = 		2;
		public const int BORDER_INDENT = 		3;
		public const int BORDER_RAISED = 		4;
		public const int BORDER_SMALL_WINDOW = 5;
		public const int BTN_EXIT =				49;

		/// <summary>
		/// BASE_W by BASE_H is 800 by 480, an aspect ratio of 5:3. The padding fields below start
		/// at 0f.
		/// </summary>
		public const float BASE_W =				800f;
		public const float BASE_H =				480f;
		public float GAME_W_PADDING;
		public float GAME_H_PADDING;

		public int INPUT_TOUCH;
		public int mouse_change_count;

		/// <summary>
		/// The on-screen control sizes and positions are floats that start at 0f until assigned.
		/// </summary>
		public float c_size;
		public float c_size_action;
		public float c_dpad_x;
		public float c_dpad_y;
		public float c_action_x;
		public float c_action_y;
		public bool ad_on;
		public bool ad_showing;
		public int ad_x;
		public int ad_y;
		public int ad_w;
		public int ad_h;

		public int restart_ads;
		public int ad_requested;
		public int cur_test_ad = 0;
		public int test_cats = 0;
		public int no_ad=0;
		public int ad_refresh_new = 0;
		public int test_ads;
		public int ad_dur;
		public int cur_ad;
		public int ads;
		/// <summary>
		/// ad is an array that stays null until allocated, and the ad counters above all start at
		/// 0.
		/// </summary>
		public ad_struct[] ad;

		public float zoned_in_dur;
		public int level_cap;
		public int save_game_version;
		public int ft_count;
		/// <summary>
		/// fight_texture is the only field here given a nonzero starting value.
		/// </summary>
		public int fight_texture = 97;

		public int ftext_count;
		public int rvr_online;
		public float rvr_pct;
		public int rvr_guild_id;
		public int my_guild_id;
		public int my_guild_rank;
		public string my_guild;
		public int[] last_sound;
		public int debug_test;
		public int chat_yscroll;
		public int chat_already_drawn;
		public int chat_x;
		public int chat_y;
		public int chat_w;
		public int chat_h;
		public int chat_expand;
		public int chat_scroll;
		public int button_count;
		public int window_count;
		public bool path_done;
		public bool get_text;
		public int get_text_val;
		public int get_text_type;
		public float click_dur;
		public int click;
		public int click_x;
		public int click_y;
		public int bytes_recd;
		public int client_code;
		public int init_cam_x;
		public int init_cam_y;
		/// <summary>
		/// que_click, sound_que and last_sound are arrays that stay null until allocated, and the
		/// int counters around them start at 0.
		/// </summary>
		public int[] que_click;
		public int que_click_x;
		public int que_click_y;
		public int topmost_selected_button;
		public int autosave;
		public int savestate;
		public int cloudsave;
		public int[] sound_que;
		public int cur_music;
		public int start_music;
		public int last_music;
		public int battle_notice;
		public bool back_pressed;
		public bool keyboard_chars_lowercase;
		/// <summary>
		/// KBD_NONE is 0, so a keyboard_type at its default means no keyboard purpose.
		/// </summary>
		public const int KBD_NONE = 0;
		public const int KBD_CHAT = 1;
		public const int KBD_LOGIN = 2;
		public const int KBD_PASSWORD = 3;
		public const int KBD_NAME = 4;
		public const int KBD_IMPORT = 5;
		public int keyboard_open;
		public int keyboard_type;
		public int keyboard_val;
		public int keyboard_val2;

		/// <summary>
		/// file_progress starts at 0, which is FILE_START_CREATING, not FILE_NOTHING (-1).
		/// </summary>
		public int file_progress;
		public int file_err;
		public int file_val;
		public int file_format;

		public int edited;

		public int online_text_sent;
		public int online_target;
		public bool resized;

		public bool que_save_settings;
		public bool que_load_settings;

		public int request_window;
		public int file_slot;
		public int load_preview;
		public int cycle_ads;
		public int server_message_id;
		public int last_player_refresh;
		public int cur_player_refresh;
		public int last_send_dur;
		public int last_recd_dur;
		public int online_x;
		public int online_y;
		public int connect_timeouts;
		public int connect_failures;
		public int waiting_for_login;
		public int logging_in;
		public int logged_in;
		public int was_online;
		public int online_request;
		public int online_interval;
		public int idle_time;
		public int import_now;
		public int import_received;

		/// <summary>
		/// MAX_HTTP_REQ and MAX_BACKUP_STRING have no access modifier, so they are private to Game1
		/// but still visible across all its partial parts.
		/// </summary>
		const int MAX_HTTP_REQ = 20;
		const int MAX_BACKUP_STRING = 30;

		/// <summary>
		/// http_req stays null until allocated, and nothing in its declaration ties its length to
		/// MAX_HTTP_REQ.
		/// </summary>
		public http_req_struct[] http_req;
		public string backup64;
		public string backupDesc64;
		public string cloud_result;

		public bool cloud_complete;
		public int backup_now;
		public int backup_received;

		/// <summary>
		/// CHAT_ZONE is a private const with the value -1, outside the non-negative range of array
		/// indices.
		/// </summary>
		const int CHAT_ZONE =	-1;

		public int ecast_sent;
		public int ecast_id;
		public int ecast_mod;
		public int ecast_target;
		public int force_load_update;
		public int dc_count;

		public int offset_chat_y;
		public int show_chat;
		public int chat_roof;

		public Rectangle chat_box;

		public int next_save=0;
		/// <summary>
		/// last_str has no access modifier, so it is private by the C# default, unlike most fields
		/// here, which are public.
		/// </summary>
		int last_str;
	}
}
