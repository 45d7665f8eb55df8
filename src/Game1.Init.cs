/*
 * Sets up the partial Game1 class: fixed-size game data tables, sizing of the logical screen and
 * the window, the per-frame loop, and helpers for gear values, buff expiry, store links, reviews
 * and the ad table. The constructor chooses fullscreen landscape on mobile or a resizable window
 * on desktop. Initialize then settles GAME_W and GAME_H, which size the back buffer and four
 * render targets. game_loop letterboxes the logical screen into the window each frame and runs a
 * four-stage load, one stage per frame. Only after load_complete becomes -1 does it go on to
 * timers, UI, online work and the current mode's loop; init_ads runs in the last load stage.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;

using Android;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Content;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xamarin.Essentials;
using Plugin.StoreReview;

namespace TalraRio {
	public partial class Game1 : Game {
		/// <summary>
		/// Parallel to input_keyboard_icon by index: both hold 18 entries, so entry n of one
		/// belongs with entry n of the other.
		/// </summary>
		public string[] input_gamepad_label = { "A", "UP", "DO", "LE", "RI", "B", "X", "Y", "L", "R", "L2", "R2", "LS", "RS", "DL", "DR", "DU", "DD"};
		public int[] input_keyboard_icon = { 0, 0, 0, 0, 0, 0, 0, 892, 890, 894, 893, 891, 0, 0, 0, 0, 0, 0 };

		/// <summary>
		/// Every table here is allocated once at a fixed size, so each count is the capacity that
		/// indexes into that table must stay below.
		/// </summary>
		public strpack_struct[] strpack = new strpack_struct[4000];
		public strike_package_struct[] strike_package = new strike_package_struct[50];
		public online_pc_struct[] online_pc = new online_pc_struct[50];
		public settings_struct[] setting = new settings_struct[12];
		public savegame_struct[] savegame = new savegame_struct[6];
		/// <summary>
		/// Two subscripts: the first must stay below 80 and the second below 60.
		/// </summary>
		public path_struct[,] path = new path_struct[80, 60];
		public tile_struct[] tile = new tile_struct[5100];
		public window_struct[] window = new window_struct[20];
		public disp_struct[] disp = new disp_struct[1000];
		public button_struct[] button = new button_struct[500];

		private rvr_struct[] rvr = new rvr_struct[25];
		private cloud_struct[] cloud = new cloud_struct[4];

		private fish_type_struct[] fish_type = new fish_type_struct[10];
		private fish_struct[] fish = new fish_struct[20];
		public material_struct[] material = new material_struct[50];
		public item_type_struct[] item_type = new item_type_struct[100];
		public effect_struct[] effect = new effect_struct[3000];
		public elem_struct[] elem = new elem_struct[10];
		public item_struct[] item = new item_struct[100];
		public slot_struct[] slot = new slot_struct[8];
		public stat_info_struct[] stat_info = new stat_info_struct[12];
		public pc_struct[] pc = new pc_struct[28];
		public npc_struct[] npc = new npc_struct[2200];
		public store_struct[] store = new store_struct[100];
		public cls_struct[] cls = new cls_struct[10];
		public base_tile_struct[] base_tile = new base_tile_struct[100];
		public zone_struct[] zone = new zone_struct[100];
		public mob_group_struct[] mob_group = new mob_group_struct[250];

		public fight_thread_struct[] fight_thread = new fight_thread_struct[500];
		public fight_text_struct[] fight_text = new fight_text_struct[900];
		/// <summary>
		/// Enemies reuse pc_struct, so they share the party members' layout.
		/// </summary>
		public pc_struct[] mob = new pc_struct[200];

		/// <summary>
		/// game_loop ticks this many entries of last_sound each frame, so it must not exceed that
		/// array's length.
		/// </summary>
		public int sounds = 35;
		public string story_dialogue = "";
		public string zone_in_dialogue = "";
		public string debug = "";
		public string error = "";

		public int utimer_party = -1;
		public int utimer_location = -1;
		public int utimer_status = -1;

		/// <summary>
		/// Durations are written as a count times 60; the three utimer values above start at -1.
		/// </summary>
		public int utimer_party_dur = 30 * 60;
		public int utimer_location_dur = 5 * 60;
		public int utimer_status_dur = 10 * 60;
		public int utimer_damage_dur = 20 * 60;
		public int utimer_soon = 60;

		public int fish_button = -1;
		public float thread_wait = 1f;

		public string all_platforms = "";

		public bool show_extras = true;

		public float gs_mobs_per_fight = 4f;
		public float gs_fights_per_rest = 10f;
		public float gs_survive = 7f;
		public float gs_spell_dmg = 1.5f;

		public string last_cloud_guid = "";
		public float darkness_dist = 9f;

		/// <summary>
		/// Thirteen distinct texture ids, from 1 to 13.
		/// </summary>
		public int TEXTURE_TILES = 1;
		public int TEXTURE_SCENE_GRASS = 2;
		public int TEXTURE_CHARS = 3;
		public int TEXTURE_MOBS = 4;
		public int TEXTURE_ITEMS = 5;
		public int TEXTURE_SCENE_DESERT = 6;
		public int TEXTURE_SCENE_UW = 7;
		public int TEXTURE_SCENE_TREES = 8;
		public int TEXTURE_SCENE_SNOW = 9;
		public int TEXTURE_SCENE_HALL = 10;
		public int TEXTURE_SCENE_WATER = 11;
		public int TEXTURE_SCENE_CAVE = 12;
		public int TEXTURE_MAIN = 13;

		/// <summary>
		/// Design resolution. Initialize overwrites both before the render targets are created, and
		/// game_loop uses their ratio to letterbox the view.
		/// </summary>
		public float GAME_W = 1170;
		public float GAME_H = 560;

		public int INPUT_RESET = -2;
		public int INPUT_NONE = -1;
		public int INPUT_MOUSE = 1;
		public int INPUT_KEYBOARD = 2;
		/// <summary>
		/// Starts at INPUT_RESET's value, -2.
		/// </summary>
		public int click_input = -2;

		public int last_mouse_x = -1;
		public int last_mouse_y = -1;
		public bool allow_review = true;

		/// <summary>
		/// Starts at 1, so loading shows before the first full frame. game_loop clears it each
		/// frame past its early returns and sets it back to 1 while a hold toward mode 4 counts
		/// down.
		/// </summary>
		public int busy_loading = 1;
		public string busy_loading_text = "Loading...";
		/// <summary>
		/// While either is above 0, game_loop returns right after handle_files and skips the UI and
		/// the mode loops.
		/// </summary>
		public int que_save = -1;
		public int que_load = -1;

		public string version = "";
		public string version_type = "";
		public string game_key = "";
		public string restore_key = "";
		public string debug_doing = "";

		#region Admin/ad crap
		public int no_ad_restart = 35;
		public int no_ad_target = -1;

		public int ad_restart = 30;
		public int ad_refresh = 35;

		public int target_ad = -1; // bottom ad, set to -1 to prevent updates
		public int ad_seconds = 90;

		public string ad_id_app = "YOUR_AD_APP_ID";
		public string ad_id_unit = "YOUR_AD_UNIT_ID";

		#endregion
		public string update_notes = "";

		public string global_text = "";
		public int flash_equip = -1;
		public int flash_inv = -1;
		public int flash_spell = -1;

		#region controls, vars
		public string get_text_input = "";
		public string get_text_prompt = "";
		public string keyboard_chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ ";
		public string keyboard_text = "";
		public int keyboard_text_length = 15;
		public string keyboard_title = "";
		public string keyboard_details = "";
		public string game_name = "";
		public string game_path = "";
		public string game_id = "";

		public string file_name = "";
		public string file_status = "";

		public int use_online = 1;
		public string server_message = "";
		public string login_message = "";
		public int login_result = -1;
		public string login_key = "";
		public string login_password = "";
		public string login_username = "";
		public string inits = "";
		public string http_response = "";
		public int last_chat_id = -1;
		public int last_msg_id = -1;
		public int last_sp_id = -1;
		public int last_effect_id = -1;
		public int last_float_id = -1;
		public int idle_interval = 90;
		public string import_data = "";
		public string import_code = "";
		public string online_name = "PlayerTalraRio";

		public string http_server = "http://dragonsblade.example";
		public string http_page = "action_game.php";

		// The environment variable TALRARIO_SERVER, when set, replaces the game server's and the
		// cloud's address (e.g. http://127.0.0.1:8080 for the stand-in in stubs/server).
		string server_address(string addr)
		{
			return Environment.GetEnvironmentVariable("TALRARIO_SERVER") ?? addr;
		}
		/// <summary>
		/// A plain object kept for use with lock statements.
		/// </summary>
		public object cloud_lock = new object();
		public string rvr_guild = "";
		public string rvr_area = "";
		public int online_players = 250;
		public string online_text = "";
		public string online_target_key = "";
		public string online_target_name = "";
		public int chats = 250;
		public string chat_reply = "";
		public float chat_scale = 0.5f;
		public string save_key = "";
		public string save_guid = "";
		#endregion

		/// <summary>
		/// Mobile runs fullscreen and landscape in either direction. Desktop gets a resizable
		/// window with a visible mouse. Both use a variable time step, so game_loop receives the
		/// real frame delta.
		/// </summary>
		public Game1() {
			graphics = new GraphicsDeviceManager(this);
			if (IsMobile()) {
				graphics.SupportedOrientations = Microsoft.Xna.Framework.DisplayOrientation.LandscapeLeft | Microsoft.Xna.Framework.DisplayOrientation.LandscapeRight;
				graphics.IsFullScreen = true;
				IsFixedTimeStep = false;
			} else {
				graphics.IsFullScreen = false;
				IsMouseVisible = true;
				Window.AllowUserResizing = true;
				IsFixedTimeStep = false;
			}
			// While the game is inactive, the framework sleeps one second between frames.
			InactiveSleepTime = TimeSpan.FromSeconds(1);
			Activated += ActivateMyGame;
			Deactivated += DeactivateMyGame;
			// Stays false until the Activated event fires; the two handlers below keep it in step
			// with focus.
			GameIsActive = false;
		}

		public bool GameIsActive { get; set; }

		public void ActivateMyGame(object sendet, EventArgs args) {
			Log("Game is ACTIVE");
			GameIsActive = true;
		}

		public void DeactivateMyGame(object sendet, EventArgs args) {
			Log("Game is DE-ACTIVE");
			GameIsActive = false;
		}

		protected override void Initialize() {
			random = new Random();
			TouchPanel.EnabledGestures = GestureType.HorizontalDrag;
			// A GUID without dashes is 32 hex digits; restore_key is its first 10, upper-cased.
			game_key = Guid.NewGuid().ToString().Replace("-", "");
			Log("Initialize() " + game_key);
			restore_key = game_key.Substring(0, 10).ToUpper();
			prepare_arrays();
			var dm = GraphicsDevice.DisplayMode;
			Log("GraphicsDevice.DisplayMode = " + dm.Width + "x" + dm.Height);

			int bw, bh;
			if (IsMobile()) {
				// Example for a 2400x1080 display: fit_h = (int)(1080 * 1170 / 2400) = 526. If 526
				// is not below BASE_H, GAME_H becomes 526.
				if (dm.Width > GAME_W) {
					float fit_h = (int)(dm.Height * (GAME_W / dm.Width));
					if (fit_h < BASE_H) {
						float fit_w = (int)(dm.Width * (GAME_H / dm.Height));
						if (fit_w >= BASE_W) GAME_W = fit_w;
					} else {
						GAME_H = fit_h;
					}
				} else {
					GAME_W = dm.Width;
					GAME_H = dm.Height;
				}
				// The width is then rebuilt from the display's aspect, so the chosen GAME_H
				// decides the width. Continuing the example, 526 * 2400/1080 gives GAME_W 1168.
				if (dm.Height > 0) {
					float ratio = dm.Width / (float)dm.Height;
					float new_w = GAME_H * ratio;
					float new_h = GAME_H;
					string model = DeviceInfo.Model;
					Log("Device model: " + model);
					GAME_W = (int)new_w;
					GAME_H = (int)new_h;
				}
			} else {
				// Desktop always uses a 960x540 logical screen.
				large_screen = true;
				GAME_W = 960;
				GAME_H = 540;
			}

			bw = (int)GAME_W;
			bh = (int)GAME_H;
			Log("Game W/H to " + bw + "x" + bh);

			// Grows the window in whole multiples of the logical size while the next multiple
			// still fits strictly inside the display. A 2560x1440 display gives 1920x1080. A
			// 1920x1080 display stays at 960x540, because 1920 is not below 1920.
			if (!IsMobile()) {
				int nw = bw;
				int nh = bh;
				while (nw < dm.Width && nh < dm.Height) {
					bw = nw;
					bh = nh;
					nw += (int)GAME_W;
					nh += (int)GAME_H;
					Log("Desktop window size to " + bw + "x" + bh);
				}
			}

			graphics.PreferredBackBufferWidth = bw;
			graphics.PreferredBackBufferHeight = bh;
			graphics.ApplyChanges();

			// The render targets stay at the logical size even when the back buffer is a larger
			// multiple; game_loop scales between them.
			baseRenderTarget2D = new RenderTarget2D(GraphicsDevice, (int)GAME_W, (int)GAME_H);
			renderFightBG = new RenderTarget2D(GraphicsDevice, (int)GAME_W, (int)GAME_H);
			renderScratch = new RenderTarget2D(GraphicsDevice, (int)GAME_W, (int)GAME_H);
			renderChat = new RenderTarget2D(GraphicsDevice, (int)GAME_W, (int)GAME_H);

			// Runs last: MonoGame's base.Initialize goes on to LoadContent, which needs the arrays
			// and render targets already built.
			base.Initialize();
		}

		/// <summary>
		/// Adds a non-clickable text panel and one badge button per supported platform to window i.
		/// An override rect with a positive width replaces the computed panel size and position.
		/// </summary>
		public void inject_store_links(int i, Rectangle overrideRect) {
			List<string> platforms = new List<string>();
			if (platform_support_android)   platforms.Add("Android");
			if (platform_support_ios)       platforms.Add("iPhone/iPad");
			if (platform_support_win10)     platforms.Add("Windows 10");

			// With no platform flag set, nothing is added.
			if (platforms.Count <= 0) return; // no platforms??

			kochava_event("Show App Store Links", String.Join(" and ", platforms));

			// Windows of type 1 get an extra paragraph about enabling cloud save.
			var t = "Did you know you can also play on " + String.Join(" and ", platforms) + "?\n\nLoad your cloud save on any device and keep playing wherever you go!";
			if (window[i].type == 1) {
				t = t + "\n\nCheck 'Enable Cloud Save' and when you save at an Inn a copy of that save will be available across your devices.";
			}

			// Default width is twice the badge tile's width plus 30. Height is the wrapped text's
			// height plus 30, plus the badge height, plus 10. The panel's bottom sits 10 above the
			// window's bottom, 10 in from the left.
			var a = tile[915].rect.Width * 2 + 30;
			if (overrideRect.Width > 0) a = overrideRect.Width;
			var ah = (int)(font[1].MeasureString(wrap_text(t, a, 1)).Y + 30 + tile[915].rect.Height + ((2) * 5));
			var r = new Rectangle(10, window[i].wbase.Height - 10 - ah, a, ah);

			// An override rect with a positive width takes over the whole rect, including its
			// position.
			if (overrideRect.Width > 0) r = overrideRect; 

			// The background button stretches tile 12 at half alpha under the full text. A second
			// button on the same rect then draws only the heading, in black.
			var b = add_button(0, 0, ref r, false, 12, t, 1, i);
			button[b].clickable = false;
			button[b].tile_alpha[0] = 0.5f;
			button[b].tile_stretch[0] = true;
			button[b].text_color = (int)Colors.bone;
			button[b].text_align = 0;
			button[b].text_valign = 0;
			button[b].border_style = (int)Colors.b_darkgray;

			t = "Did you know you can also play on " + String.Join(" and ", platforms) + "?";
			b = add_button(0, 0, ref r, false, 0, t, 1, i);
			button[b].clickable = false;
			button[b].text_color = (int)Colors.black;
			button[b].text_align = 0;
			button[b].text_valign = 0;

			// The first badge sits 10 in from the panel's left edge, with its bottom 10 above the
			// panel's bottom.
			var bd = new Rectangle(r.X + 10, r.Y + r.Height - 10 - tile[915].rect.Height, 152, 48);

			if (platform_support_android) {
				var bg = 915;
				b = add_button(25, 0, ref bd, false, bg, "", 1, i);
				button[b].val.sval = "https://control.kochava.com/v1/cpi/click?campaign_id=YOUR_ANDROID_CAMPAIGN_ID&network_id=2820&site_id=none-provided";
				// In type 1 windows, later badges stack upward by badge height plus 4. Elsewhere
				// they step right by badge width plus 10. Order is Android, then iOS, then
				// Windows.
				if (window[i].type == 1) {
					bd.Y = bd.Y - tile[bg].rect.Height - 4;
				} else {
					bd.X = bd.X + tile[bg].rect.Width + 10;
				}
			}

			if (platform_support_ios) {
				var bg = 914;
				b = add_button(25, 0, ref bd, false, bg, "", 1, i);
				button[b].val.sval = "https://control.kochava.com/v1/cpi/click?campaign_id=YOUR_IOS_CAMPAIGN_ID&network_id=2820&site_id=none-provided";
				if (window[i].type == 1) {
					bd.Y = bd.Y - tile[bg].rect.Height - 4;
				} else {
					bd.X = bd.X + tile[bg].rect.Width + 10;
				}
			}

			if (platform_support_win10) {
				var bg = 916;
				b = add_button(25, 0, ref bd, false, bg, "", 1, i);
				button[b].val.sval = "https://www.microsoft.com/store/apps/YOUR_STORE_APP_ID";
				if (window[i].type == 1) {
					bd.Y = bd.Y - tile[bg].rect.Height - 4;
				} else {
					bd.X = bd.X + tile[bg].rect.Width + 10;
				}
			}
		}

		/// <summary>
		/// Asks for a store review at most once. The "reviewed" marker is written before the
		/// request, and load stage 2 reads it back on later launches.
		/// </summary>
		public void RequestReview() {
			if (!allow_review) return;
			Log("RequestReview()");
			WriteStringToDisk("reviewed", "a");
			allow_review = false;
			CrossStoreReview.Current.RequestReview();
		}

		/// <summary>
		/// Runs when buff b on character p ends. When the buff's effect changed stat 4 or stat 7,
		/// the character's stat 8 or stat 9 is rescaled. It takes current over max, recomputes via
		/// update_stats, then multiplies the new max by that ratio.
		/// </summary>
		public void buff_faded(int p, int b) {
			var e = pc[p].buff[b].effect;
			// A character with stat 8 below 1 is left untouched.
			if (pc[p].stat[8] < 1) return; // no hp/mp and didn't get it to begin with. lets not accidentally set negative hp with a bad formula
			if (effect[e].stat[4] != 0) { // if modded hp, update stuff correctly
				var per = pc[p].stat[8] / pc[p].stat_max[8];
				update_stats();
				pc[p].stat[8] = (int)(pc[p].stat_max[8] * per);
				// Only stat 8 gets this floor of 1; stat 9 may end at 0.
				if (pc[p].stat[8] < 1) pc[p].stat[8] = 1; // safety, as noted above of instant death
			}
			if (effect[e].stat[7] != 0) { // if modded mp, update stuff correctly
				var per = pc[p].stat[9] / pc[p].stat_max[9];
				update_stats();
				pc[p].stat[9] = (int)(pc[p].stat_max[9] * per);
			}
		}

		/// <summary>
		/// Of the 8 equipment slots flagged 1 for this item type, the highest-numbered one supplies
		/// the value. Flags on 2 and 5 give slot 5's resist_mod plus 0.01; no flags give 0.01.
		/// </summary>
		public float get_resist_mod(int itype) {
			int i = 0; var f = 0.0f;
			for (i = 0; i < 8; i++) {
				if (item_type[itype].slot[i] == 1) {
					f = slot[i].resist_mod;
				}
			}
			return f + 0.01f;
		}

		/// <summary>
		/// Scales the level's damage by a quarter of elem_power, then never returns less than the
		/// level itself. If get_dmg_lv gives 40 and elem_power is 2: 40*2*0.25+0.01 = 20.01, which
		/// becomes 20 at level 12 and 30 at level 30.
		/// </summary>
		public int get_ds_gear(int lv, float elem_power) {
			float ds = get_dmg_lv(lv);
			ds = ds * elem_power * 0.25f;
			ds = ds + 0.01f;
			if (ds < lv) ds = lv; // ok who made that sword!
			return (int)ds;
		}

		/// <summary>
		/// Raises gval_base(lv, gs_high) to the power gval_spell_pow.
		/// </summary>
		float usable_mod(int lv) {
			return (float)Math.Pow(gval_base(lv, gs_high), gval_spell_pow);
		}

		/// <summary>
		/// A zero-width rect makes the main overload use its computed size and position.
		/// </summary>
		public void inject_store_links(int i) { inject_store_links(i, new Rectangle(0,0,0,0)); } // sloppy optional rect

		/// <summary>
		/// Called every frame with total and delta time in seconds. It rebuilds the letterboxed
		/// view, runs one load stage per frame until loading ends, then drives timers, UI, online
		/// work and the current mode's loop.
		/// </summary>
		public void game_loop(float timeTotal, float timeDelta) {
			ad_on = false;

			float w = base.Window.ClientBounds.Width;
			float h = base.Window.ClientBounds.Height;

			game_view = new Rectangle(0, 0, (int)w, (int)h);
			game_view_set = false;
			game_view_point_clamp = false;

			if (w > 0 && h > 0) {
				var aspect = GAME_W / GAME_H;
				float aspectH = GAME_H / GAME_W;
				// Wider windows get side bars, taller ones get top and bottom bars. For 960x540 in
				// a 1280x1024 window: aspectH 0.5625 < 0.8, so Height = 720 and Y = 152.
				if (aspect < w / h) {
					game_view.Width = (int)(h * aspect);
					game_view.X = (int)(w / 2) - (game_view.Width / 2);
				} else if (aspectH < h / w) {
					game_view.Height = (int)(w * aspectH);
					game_view.Y = (int)(h / 2) - (game_view.Height / 2);
				}

				if (game_view_scale_x == 0) {
					game_view_scale_x = game_view.Width / GAME_W;
					game_view_scale_y = game_view.Height / GAME_H;
					Log("Updated game_view_scale_x = " + game_view_scale_x + ", game_view_scale_y = " + game_view_scale_y + " | ww = " + w + ", hh = " + h);
				} else {
					game_view_scale_x = game_view.Width / GAME_W;
					game_view_scale_y = game_view.Height / GAME_H;
				}

				game_view_set = true;
			}

			// Clamped point sampling is chosen when the scale is within 0.025 of a whole number. A
			// 1920x1080 window gives scale 2, so it is on; scale 1.333 leaves it off.
			float a1 = (int)(game_view_scale_x + 1);
			float a = (int)(game_view_scale_x);
			game_view_point_clamp = a1 - game_view_scale_x < 0.025f || game_view_scale_x - a < 0.025f;

			// Each stage ends by setting the next. Stage 3 sets -1, and until then the return
			// below skips the rest of the frame.
			if (load_complete < 4) {
				if (load_complete == 0) {
					load();
					load_custom();
					reset_party();
					change_mode(1);
					load_complete = 1;
				} else if (load_complete == 1) {
					load_settings();
					// Each of three settings buttons picks between two tiles from its setting's
					// value; a button not found is left alone.
					var i = find_button(8, 1, 1, 0);
					if (i >= 0 && setting[1].val == 1) {
						button[i].tile[0] = 182;
					} else if (i >= 0) {
						button[i].tile[0] = 181;
					}
					i = find_button(8, 0, 1, 0);
					if (i >= 0 && setting[0].val == 1) {
						button[i].tile[0] = 184;
					} else if (i >= 0) {
						button[i].tile[0] = 183;
					}
					i = find_button(8, 7, 1, 0);
					if (i >= 0 && setting[7].val == 1) {
						button[i].tile[0] = 127;
					} else if (i >= 0) {
						button[i].tile[0] = 126;
					}
					load_complete = 2;
				} else if (load_complete == 2) {
					// A stored "a" under "reviewed" keeps RequestReview from asking again.
					if ( ReadStringFromDisk("reviewed") == "a" ) {
					    allow_review = false;
					}
					Log("Allow review = " + allow_review);
                    migrate_legacy_saves();
					slot_load = false;
					// Loads save slots 0 through 5 with second argument 1, skipping the slot
					// numbered cloudsave.
					for (var i = 0; i < 6; i++) {
						if (i != cloudsave) load_game(i, 1);
					}
					load_complete = 3;
				} else if (load_complete == 3) {
					init_ads();
					load_complete = -1;
					var next_mode = 2;
					// Admins open mode 4 instead of mode 2.
					if (admin > 0) next_mode = 4;
					change_mode(next_mode);
					kochava_event("Launch Main Menu", "");
				}
			}

			if (load_complete >= 0) return;

			// Per-sound frame counters stop at 30.
			for (var i = 0; i < sounds; i++) {
				if (last_sound[i] < 30) last_sound[i]++;
			}

			if (cur_music != last_music && setting[0].val == 1) play_music(cur_music);
			// If the framework reports the game does not control media playback while music is on,
			// the music button is pressed to turn it off.
			if (MediaPlayer.GameHasControl == false && setting[0].val == 1) {
				do_button(8, 0, 0, 0, null, 0, -1); // turn it off
			}

			time_total = timeTotal;
			total_ms = (int)(timeTotal * 1000);
			fps = (int)(1 / timeDelta);
			mode.dur += timeDelta;

			handle_files();

			// Queued saves or loads, a pending backup in mode 4, and a pending import in mode 2
			// each take the rest of the frame.
			if (que_save > 0 || que_load > 0) return;
			if (backup_now != 0 && mode.id == 4) { handle_backup_save(); return; }
			if (import_now > 0 && mode.id == 2) { backup_import(); return; }

			busy_loading = 0;

			if (mode.hold > 0) {
				if (mode.hold_id == 4) {
					busy_loading = 1;
				}
				// Once the hold runs out, change_mode runs only if a target mode was set.
				mode.hold -= timeDelta;
				if (mode.hold <= 0 && mode.hold_id != 0) {
					change_mode(mode.hold_id);
				}
			}

			// Modes 4 and 5 clear pop_count for the four party slots before the UI runs.
			if (mode.id == 4 || mode.id == 5) {
				for (var i = 0; i < 4; i++) {
					pc[i].pop_count = 0;
				}
			}

			handle_ui(timeTotal, timeDelta);
			// keyboard_open value 2 is finished right after the UI pass.
			if (keyboard_open == 2) finish_keyboard();
			handle_disp(timeTotal, timeDelta);
			handle_online();

			// Play time counts in modes 4 and 5, for the party and each of the four party slots;
			// fight time counts only in mode 5.
			if (mode.id == 4 || mode.id == 5) {
				party.history.seconds_played += timeDelta;
				if (mode.id == 5) party.history.seconds_fighting += timeDelta;
				for (var i = 0; i < 4; i++) {
					pc[i].history.seconds_played += timeDelta;
					if (mode.id == 5) pc[i].history.seconds_fighting += timeDelta;
				}
			}

			// Mode 4 runs play_loop, 5 fight_loop, 7 fish_loop; other modes get only the UI and
			// online passes above.
			if (mode.id == 4) play_loop(timeTotal, timeDelta);
            else if (mode.id == 5) fight_loop(timeTotal, timeDelta);
            else if (mode.id == 7) fish_loop(timeTotal, timeDelta);

			// Any error text opens a window covering BASE_W by BASE_H that cannot be cancelled.
			// mode.id becomes -1, so none of the mode loops run afterwards.
			if (error.Length > 0) {
				var r = new Rectangle(0, 0, (int)BASE_W, (int)BASE_H);
				var i = add_window(ref r, true, true);
				window[i].can_cancel = false;
				window[i].prompt = "Something went wrong and caused a major error. Please exit and restart.";
                error = "";
				mode.id = -1;
			}
		}

		/// <summary>
		/// Slots 0 through 50 are written here, so the array must allow at least 51 entries. Slots 8 and 9 are left empty.
		/// </summary>
		public void init_ads() {
			// 51 entries, indexes 0 through 50.
			ads = 49 + 2;
			ad = new ad_struct[ads];

			var i = 0;
			// Entries 0 to 3 take the main unit id with empty names; admins get separate ids for
			// them instead.
			ad[i].ad_id = ad_id_unit; ad[i].name = "";
			i = 1;
			ad[i].ad_id = ad_id_unit; ad[i].name = "";
			i = 2;
			ad[i].ad_id = ad_id_unit; ad[i].name = "";
			i = 3;
			ad[i].ad_id = ad_id_unit; ad[i].name = "";

			if (admin > 0) {
				i = 0;
				ad[i].ad_id = "YOUR_TEST_AD_UNIT_ID_0";
				i = 1;
				ad[i].ad_id = "YOUR_TEST_AD_UNIT_ID_1";
				i = 2;
				ad[i].ad_id = "YOUR_TEST_AD_UNIT_ID_1";
				i = 3;
				ad[i].ad_id = "YOUR_TEST_AD_UNIT_ID_1";
			}

			i = 4;
			// Entries 4 to 7 carry text in name, unlike 0 to 3.
			ad[i].ad_id = "http://www.windowsphone.com/en-US/store/publishers?publisherId=Sample+Studio";
			ad[i].name = "View more Windows Phone games by Sample Studio";
			i = 5;
			ad[i].ad_id = "rate";
			ad[i].name = "Enjoying the game? Please let us know what you think by rating it!";
			i = 6;
			ad[i].ad_id = "http://www.facebook.com/pages/Dragons-Blade/YOUR_PAGE_ID";
			ad[i].name = "Follow Dragon's Blade on Facebook for Updates and Community Discussion";
			i = 7;
			ad[i].ad_id = "YOUR_DX_APP_ID";
			ad[i].name = "Remove these ads and enjoy a larger play area: Upgrade to Dragon's Blade DX for just $0.99";

			i = 10;
			// Entries 10 to 50 pair a unit id with a category name; several names repeat.
			ad[i].ad_id = "YOUR_AD_UNIT_ID_10"; ad[i].name = "Technology";
			i = 11;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_11"; ad[i].name = "Hobbies";
			i = 12;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_12"; ad[i].name = "Shopping";
			i = 13;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_13"; ad[i].name = "Automotive";
			i = 14;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_14"; ad[i].name = "Travel";
			i = 15;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_15"; ad[i].name = "Food and Drink";
			i = 16;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_16"; ad[i].name = "Entertainment";
			i = 17;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_17"; ad[i].name = "Business";
			i = 18;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_18"; ad[i].name = "Sports";
			i = 19;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_19"; ad[i].name = "Education";
			i = 20;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_20"; ad[i].name = "News";
			i = 21;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_21"; ad[i].name = "Science";
			i = 22;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_22"; ad[i].name = "Fashion";
			i = 23;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_23"; ad[i].name = "Health";
			i = 24;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_24"; ad[i].name = "Home and Garden";
			i = 25;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_25"; ad[i].name = "Real Estate";
			i = 26;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_26"; ad[i].name = "Family";
			i = 27;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_27"; ad[i].name = "Education";
			i = 28;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_28"; ad[i].name = "Pets";
			i = 29;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_29"; ad[i].name = "Society";
			i = 30;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_30"; ad[i].name = "Law";
			i = 31;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_31"; ad[i].name = "ad 21";
			i = 32;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_32"; ad[i].name = "ad 22";
			i = 33;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_33"; ad[i].name = "ad 23";
			i = 34;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_34"; ad[i].name = "ad 24";
			i = 35;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_35"; ad[i].name = "ad 25";
			i = 36;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_36"; ad[i].name = "ad 26";
			i = 37;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_37"; ad[i].name = "ad 27";
			i = 38;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_38"; ad[i].name = "ad 28";
			i = 39;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_39"; ad[i].name = "ad 29";
			i = 40;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_40"; ad[i].name = "ad 30";
			i = 41;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_41"; ad[i].name = "ad 31";
			i = 42;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_42"; ad[i].name = "ad 32";
			i = 43;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_43"; ad[i].name = "ad 33";
			i = 44;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_44"; ad[i].name = "ad 34";
			i = 45;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_45"; ad[i].name = "ad 35";
			i = 46;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_46"; ad[i].name = "ad 36";
			i = 47;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_47"; ad[i].name = "ad 37";
			i = 48;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_48"; ad[i].name = "ad 38";
			i = 49;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_49"; ad[i].name = "ad 39";
			i = 50;
			ad[i].ad_id = "YOUR_AD_UNIT_ID_50"; ad[i].name = "ad 40";

			// Random.Next excludes its upper bound, so this picks 10 to 50. The bottom target and
			// current ad both start at entry 1.
			cur_test_ad = random.Next(10, ads);
			target_ad = cur_ad = 1;
			no_ad_target = -1;
		}
	}
}
