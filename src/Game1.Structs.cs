using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Net.Http;
using Plugin.StoreReview; // For StoreReviewService

#if ANDROID
using Xamarin.Essentials;
using Android.OS;
using Android.Content;
#endif

namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        public struct vector2
        {
            public float x;
            public float y;
        }
        public struct vector3
        {
            public float x;
            public float y;
            public float z;
        }
        public struct vector4
        {
            public float x;
            public float y;
            public float z;
            public float u;
        }
        public struct val_struct
        {
            public int val1;
            public int val2;
            public int val3;
            public int val4;
            public string sval;
        }
        public struct savegame_struct
        {
            public int status; // 0 = doesn't exist, 1 = exists
            public string description;
            public int type; // 0 = Character, 1 = Full Party, 2 = Partial Party
            public int[] cls;
        }
        public struct settings_struct
        {
            public int val; // Current setting of this value
            public string name;
            public string text_on; // 
            public string text_off; // What text changes on or off when changing settings?
            public bool show; // Show if "on"?
        }
        public struct http_req_struct
        {
            public int code;
            public int time; // How many seconds since this request
            public string text;
            public int active;
        }
        public struct history_struct
        {
            public float seconds_played;
            public float seconds_fighting;
            public int battles;
            public int battles_flee;
            public int battles_win;
            public int battles_lost;
            public int total_damage;
            public int total_heal;
            public int best_round_damage;
            public int best_round_heal;
        }
        public struct zone_struct
        {
            public int tile_bg;
            public int clouds;
            public float flow;
            public int dark;
            public bool bg_slow;
            public string name;
            public int music;
            public int w;
            public int h;
            public int safe_x;
            public int safe_y;
            public int safe;
            public int death_zone;
            public int solid_default; // Default solid value for these tiles, if they aren't in the solid layer
            public port_struct exit;
            public float zoom;
            public string fight_bg;
            public int size;
            public int dock;
            public int level_min;
            public int level_max;
            public int airship_x;
            public int airship_y;
            public int map_tile;
            public int map;
            public int dark_tile;
            public bool darkness;
            public Vector2[] enter_face;
        }
        public struct port_struct
        {
            public int zone;
            public int x;
            public int y;
            public int npc;
        }
        public struct npc_struct
        {
            public bool active;
            public int name_str;
            public Rectangle rect;
            public Vector2 loc;
            public Vector2 target;
            public int zone;
            public int x;
            public int y;
            public int r;
            public float dur_left;
            public float dur_moving;
            public int face;
            public int grid_x;
            public int grid_y;
            public int solid;
            public float speed_pps;
            public int[] tile;
            public int[] tile_used;
            public Vector2[] tile_offset;
            public int text_str;
            public int trigger_type;
            public int status_default;
            public int status;
            public int status_after_use;
            public int status_after_unlock;
            public int used_sound;
            public int[] locked;
            public int[] locked_num;
            public int locked_text_str;
            public int unlock_text_str;
            public int text_used_str;
            public int[] on_use_npc;
            public int[] on_use_npc_status;
            public int reward_gold;
            public int reward_exp;
            public item_struct[] reward;
            public int text_reward_str;
            public int status_after_reward;
            public port_struct port;
            public int shop;
            public int shop_inv;
            public int inn_cost;
            public int shop_name_str;
            public int breakable;
            public int explode;
            public bool reset_on_zone;
            public int face_required;
            public bool push;
            public int pushing;
            public int finished_sound;
            public int solid_after_use;
            public int default_solid;
            public int fight_premade;
            public int text_ended_str;
            public int event_unlock;
            public int event_used;
            public int reach;
            public int ignore;
            public bool notice;
            public int cast;
        }
        public struct window_struct
        {
            public bool active;
            public int type; // Type of window to use
            public Rectangle rect, wbase;
            public bool centered;
            public float alpha;
            public bool show_border;
            public bool can_cancel;
            public bool focus;
            public bool show_title;
            public int title_color;
            public float dur;
            public float progress;
            public int status; // Should match WIN_NONE list
            public float open_dur;
            public float fill_alpha;
            public int mode; // 1 = Fullscreen, other variable to change in the future?
            public float mode_dur;

            public int text_segment; // For timed transitions/boxes within same window
            public int text_segments;
            public int[] button_list; // Max 15 buttons on a window?

            public string title; // What value to use for the title, depending on window type
            public string prompt; // What can user select? (Yes/no), (Exit/Save/Cancel), (Item name), etc
            public val_struct val;
            public val_struct[] seg; // Seg's will usually have text strings
            public int selected_button;
            public bool blackout; // Black out the rest of the screen before showing this window?
            public bool visible;
            public int fill_bg;
        }
        public struct tile_struct
        {
            public bool active;
            public Rectangle rect;
            public float cx;
            public float cy;
            public int texture;
            public int frames;
            public int[] frame;
            public float fps;
        }
        public struct mob_group_struct
        {
            public int level; // Mob reference level for this group (+/- some random offset)
            public float extra; // NOT USED
            public int zone; // Always overridden numerically by the map tile itself? No, not anymore
            public int x1;
            public int y1;
            public int x2;
            public int y2;
            public int[] list; // On enter this tile, pick a random monster out of up to 5 options
            public int[] chance; // [0] = /100 chance of a fight. [1-4] = Relative chance of each mob (or nothing)
        }
        public struct mode_struct
        {
            public int id;
            public float dur; // Mode to next mode
            public int hold_id;
            public float hold; // How long to hold before going to next mode
            public bool fade_in;
            public bool fade_out;
        }
        public struct water_struct
        {
            public int tile;
            public int[,] grid;
        }
        public struct rvr_struct
        {
            public int active;
            public string name;
            public string guild;
            public float pct; // "Rareness"
            public int guild_id;
        }
        public struct stat_info_struct
        {
            public string name;
            public string abb;
            public string description;
            public string pre_name;
            public bool core;
            public int bar_tile;
        }
        public struct online_pc_struct
        {
            public int active;
            public string title;
            public int status;
            public int zone;
            public string name;
            public string key; // Session ID
            public int leader; // Online references to sub-party online ID #
            public int moving;
            public float x;
            public float y;
            public int z;
            public int level;
            public int face;
            public int vehicle;
            public string guild;
            public int[] cls; // Airborne/Elemental player classes
            public int[] hp;
            public int[] mp;
        }
        private struct fish_struct
        {
            public int active;
            public vector2 cur;
            public float speed_pps;
            public vector2 dest;
            public vector2 mouth; // For checking baits
            public float holding;
            public float weight;
            public int tile;
            public int dir; // 0 = Up, 1 = Right, 2 = Down, 3 = Left
            public float mod_size; // How elemental the bait is that it's currently attracted to
            public float moving;
            public int type; // index of current fish_type
            public float next_bubble;
            public float bait_check; // How long until next checking for better bait?
            public float pulling;
            public float last_pull;
        }
        public struct fishing_struct
        {
            public int use_bobber; // Control bobber movement w/analog
            public int use_hook; // Control hook movement w/analog
            public vector2 bobber;
            public vector2 hook;
            public int action; // 0 = Waiting for bite, 1 = Bobber sinking, 2 = Ready to reel
            public int fish; // Which fish is hooked
            public float powering;
            public int do_action;
            public float cast_power;
            public float gravity; // How fast to sink bobber
            public float reeling;
            public float last_snag;
            public int snagged;
            public float weight_max;
            public float breaking;
            public float reel_pow;
            public float reel_rot;
        }
        public struct fish_type_struct
        {
            public int active;
            public string name;
            public int tile;
            public float avg_weight; // In pounds
            public int rarity;
            public int outline;
        }
        public struct party_struct
        {
            public int gold;
            public int leader; // Online reference of who's sub-party leader is (-1 None)
            public int zone;
            public int engaged_npc; // NPC that has us engaged in a fight, too!
            public float speed_pps;
            public float moving_dur;
            public bool is_moving;
            public int last_npc;
            public float next_fight; // When > zero On_Tile random encounter check starts counting down for next fight
            public float next_round; // When > zero battle animations, etc start counting down for next action
            public float moved; // How long have we moved?
            public int vehicle; // Are we on a vehicle? Use this for which image to display
            public int tile; // Set to zero for NPC partners! 1 = Boat (land only, returns party to previous land tile), does NOT require bridge tiles anymore
            public int boat_x;
            public int boat_y;
            public int boat_z;
            public int air_x; // Airship location (party's)
            public int air_y;
            public int air_z;
            public int[] has_map; // Have we visited n zone at least once? Don't show map unless we have
            public item_struct[] inv;
            public history_struct history;
            public route_struct[] route;
        }
        public struct fight_thread_struct
        {
            public bool active;
            public string text;
            public int action;
            public float wait_time;
            public int waiting_for_disp_to_end; // Action# waiting for this to end before continuing with actions
            public int will_trigger_disp_when_started; // fight_thread# to activate when this action begins
            public int source; // Player ref (0-3 for player party) for battle message refs
            public string source_name;
            public int target; // If > 0 mobs start making a fake_names array for these mob action calcs to use in these msgs
            public string target_name;
            public int cast_effect; // Which buff to cast (-2 = Mob uses innate ability, did not cast innate this round, -1 = None)
            public float effect_mod; // Multiply by innate or spell cast value for scaling
            public int proc; // Which spell to cast (-2 = Mob uses innate ability, cast innate during this round, -1 = None)
            public int use_item; // Item# to remove from Party class inv, and to display item used in this action
            public int use_equip; // For human players' equipment mystery
            public float[] damage;
            public float[] damage_mod;
            public float heal;
            public float mana; // + or - (regen)
            public float mana_loss;
            public int rez; // 1 = revive dead player
            public int damage_special; // 1 = No element "showtime", 2 = Too many mods "showtime", etc
            public int heal_special;
            public float dmg_fraction;
            public float target_x;
            public float target_y; // Where are we attacking?
            public float offset_x;
            public float offset_y; // How far away from target
            public float swinging; // Direction we are swinging/launching... arrow for now
            public int sound;
            public int end_fight;
            public int wait_press; // Does user have to press X before continuing?
            public int looting; // Display history window? (Same as Wait press, looting†)
        }
        public struct item_type_struct
        {
            public bool active;
            public string name; // Name of item in-menus (effect value will define whether to say HP or mana)
            public float weight;
            public int type; // 0 = Weapon, 1 
            public int[] slot; // 1 = Head, 2 = Body, 3 = Feet, 4 = Legs, 5 = Shield, 6 = Brace, 7 = Led, 8 = Main AI?
            public int lv_min;
            public int lv_max;
            public int tile; // Tile graphic used in inventory
            public int tile_21; // Tile graphic used in 4 slots of a single party member window
            public bool no_material; // No material is visible (or bracelet is metal-friendly)
            public float[] stat;
            public bool gear;
            public int stack; // Cannot stack if zero
            public float value;
            public Vector2 held;
            public bool show_effect;
            public int upgrade_ore;
            public int upgrade_wood;
            public int upgrade_hide;
            public name_string[] name_lv; // 4 different names for each level of upgrade
        }
        public struct item_struct
        {
            public int num; // Refers to item_type_struct global var reference#
            public string name;
            public int item_type; // 0 = Weapon, 1 = Head, 2 = Body, 3 = Feet, 4 = Legs, 5 = Shield, 6 = Brace, 7 = Led, 8 = Main AI, 9 = Party bags
            public int material; // 1 = Diamond, 2 = Gold, 3 = Metal, 4 = Wood, 5 = Cloth
            public int effect; // 0-30 represent element type (0 = None), 99 = All Stat Adjust (like Ring of Value), etc?
            public int use_type; // 0 = Not usable, 1 = Usable only by specific class (SP% bonus), 2 = Universally usable
            public int tile;
            public int item_id; // Unique ID of this item instance, no two things in a game may ever have the same ID
            public int value;
            public string description;
            public float[] stat; // Stat[30] should holder NEGATIVE of elemental adjustment (Desert/Light = Light resist of 20)
            public int elem;
            public float elem_power; // Put these in the stat[] array?
            public int unused1; // Gold spent on this item (for use or upgrade)
            public int unused2; // What was here and deleted by mistake?
            public int unused3;
            public int unused4;
        }
        public struct name_string
        {
            public string name;
        }
        public struct material_struct
        {
            public string name; // Name for metal gear
            public string name_cloth; // Name for cloth gear
            public string rank;
            public string spell;
            public float mod; // %, so 20 would be +20% or 1.2x
            public int tile;
            public int level;
            public float rarity;
        }
        public struct route_struct
        {
            public int x;
            public int y;
            public bool reached;
            public bool active; // Display on mini-map?
        }
        public struct path_struct
        {
            public int parent_x;
            public int parent_y;
            public int f;
            public int g;
            public int h;
            public int check;
            public int solid;
            public int routed;
            public float speed;
        }
        public struct grid_struct
        {
/*
                tile		The graphic tile to show at this grid location
                solid		do not allow movement to this space (0 = Pass, 1 = No Pass, 2 = No Pass if mobs_only, 3 = Show up, 4 = Show right, 5 = Show down, 6 = Show left)
                npc		npc dialogue that required movement to this grid, for setting NPC direction after moving, or after dialogue moving back to this grid
                base_tile		old tile to reset back to, for animations or changes to world (but still need grids to be walked on rather than overlap spacing)
                elevation	Flat = 0, Under something = 1, Under empty space (open to sky) = 2
                raw		Raw tile for storing unused details, relative to what tile is using it
                light	Calculated at game start and refreshed when changing lights, moving lights, placing/removing lights
*/
            public int[] tile; // Tileset index ... [0] = Bg_Tile, 1 - 10 = Layers, 10 - 20 = Fg_Tile
            public int solid;
            public int npc;
            public int[] base_tile;
            public int elevation;
            public float speed_mod; // Percent speed through this tile
            public float light; // Light percent
            public int[] raw; // Raw tile index for storing player or npc info on what tiles change (for switches, treasure chests, etc)
        }
        public struct strike_package_struct
        {
            public int active;
            public int npc_id; // This should more or less re-trigger the original subroutine for this unique existing NPC
            public int npc_status; // The status of the NPC we want to use for this package message?
            public int port_x;
            public int port_y;
            public int port_z; // Zone or grid for cutscene triggers?
            public int port_vehicle; // Which reserved tile index do we want to use?
            public int item_id;
            public int item_num;
            public int treasure_type; // 0 = Restore?,1 = Gear,2 = Upg/Mats,3 = Bags,4 = Items,5 = Bag
            public int treasure_level;
            public int treasure_elem;
            public int treasure_eff;
            public int eff_type; // 0-10 buffs, -1-5 statuses
            public int eff_level;
            public int eff_elem;
            public string fight;
            public string custom_mob; // World editor defines a unique mob name to add this encounter to the fightlist database manually, for a strike thread
            public string text;
            public int save;
            public int restore;
        }
        public struct strpack_struct
        {
            public string text;
            public int active;
        }
        public struct slot_struct
        {
            public string name;
            public float mod;
            public float resist_mod;
        }
        public struct store_struct
        {
            public int level;
            public item_struct[] inv;
            public int[] cost;
        }
        public struct pc_struct
        {
            public int active;
            public string name; // Player/mob's first name(s[])
            public int cls;
            public int level;
            public Rectangle rect;
            public Vector2 loc; // Player display coordinates, from x/y grid values of player
            public int cast_chance;
            public int face;
            public int tile;
            public int innate;
            public int innate_chance;
            public float innate_mod;
            public battle_struct battle;
            public history_struct history;
            public float mod_hp;
            public float mod_dmg; // 1 by default, short_str_buff stat causes taking more physical damage with short or no weapon?
            public int elem; // Display, meaningless value
            public float extra_dmg;
            public int extra_elem; // For weapon element altering effects on players, or light/dark damage mods the game could use after getting combined outcome stats from class, gear
            public float rating;
            public int box_x;
            public int box_y;
            public item_struct[] equip; // Items referenced by inv[# - Not held by players, meaning the item isn't possessed.
            public float[] stat; // Stat values updated by function as needed
            public float[] stat_max; // Stat max values updated by function as needed... Damage = 0, Defense = 1, Heal = 2, Water = 3, Desert = 4, Wood = 5, Earth = 6, Light = 7, Dark = 8, Metal = 9, Evil = 10, Divine = 11, Bless = 12, Condemn = 13, Stone = 14
            public float[] stat_base; // HP, SP, Skill, ATK, MAT, DEF, MDE, Speed, Agility, Luck, Evade, STL
            public float[] stat_extra; // Stat values updated by equipment functions or buffs, max'd along with other two sets of stats
            public int[] spell; // Official spells
            public buff_struct[] buff;
            public int[] faded; // Cannot tell if another member is fainted without this
            public int[] faded_caster; // For stat_depletion over time, damage cannot effect other players until a reorg()
            public Rectangle game_view_rect;
            public Rectangle focused_view_rect;
            public Rectangle fight_view_rect; // Only updated for human players of the appropriate orientation
            public int pop_count; // Update this with getting hit?
        }
        public struct loc_struct
        {
            public Rectangle rect;
            public float dur; // How long to show (~Infinite)
            public float expires;
            public float hold; // How long to hold after reaching destination
            public float alpha;
            public float alpha_mod; // 1 = Moving from 0% to 100% alpha, -1 = Moving from 100% to 0% alpha?
            public float fade_dur;
            public float fade_in_dur;
            public float speed_pps;
            public float speed_increase;
            public float move_angle;
            public float show_rot;
            public float spin_ps;
            public float scale;
            public float scale_target;
            public float scale_ps; // Scale per second
            public bool showing_rot;
            public bool fade;
            public bool fade_in;
            public float floor;
            public vector2 cur;
            public vector2 move;
            public vector2 acc;
            public float turn_ps;
            public bool targeted;
            public bool end_target;
            public vector2 target;
        }
    }
}
