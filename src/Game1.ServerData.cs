/*
 * Turns the server's "|-|"-delimited poll response into game state and UI, and builds the query
 * string for the next poll. update_http_string reports the current position: the last chat,
 * strike-package, floating-label and message ids, the zone and player details. read_server_update
 * checks the reply, then sends each tagged record to the roster, chat, guild-area or package
 * handlers. parse_gs_data handles the package subtypes and in turn calls update_player_window. The
 * last_* ids and http_last_time set while parsing are read back by update_http_string on the next
 * call, so each reply moves the cursor the following request sends.
 */
using System;
using System.Net.Http;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.Net.NetworkInformation;
using Plugin.StoreReview;
using Microsoft.Xna.Framework.Input;
using Android.Content;

using Xamarin.Essentials;

namespace TalraRio
{
	public partial class Game1 : Microsoft.Xna.Framework.Game
	{
		/// <summary>
		/// Returns 0 with no state change when the reply has error markup, lacks the game marker,
		/// or does not echo this client's code; otherwise returns 1. Segment 0 holds the server
		/// time, segments 1 and 2 are skipped, and from segment 3 on each segment longer than one
		/// character is a record whose "|"-separated fields begin with a tag.
		/// </summary>
		public int read_server_update(string resp)
		{
			int i, j, k, PC, ival;
			string[] g;
			string str;
			string p_key = "", from_key = "", target_key = "", time_str = "", from_name = "";
			string from_guild_name = "", from_rvr_area = "", from_guild_rank = "";
			// Captured before any PC record clears the target, so a selection that survives a
			// roster refresh can be put back.
			string prev_target_key = online_target_key;
			int n, color, color2, color3;
			int guild_id = 0, from_id = 0;
			int p, q, t;
			Microsoft.Xna.Framework.Rectangle r;

			// Checked before the marker tests so that server error output shows a notice instead
			// of being dropped without a word.
			if (resp.Contains("Warning</b>:") || resp.Contains("error<"))
			{
				show_notice("Error", "An error occurred.", 1);
				return 0;
			}

			if (!resp.Contains("|-|_SERVER_talrario")) return 0;
			// The reply must carry this client's code between delimiters: with http_client_code
			// 42, "|-|CC_42|-|" must appear somewhere in it.
			if (!resp.Contains("|-|CC_" + http_client_code.ToString() + "|-|")) return 0;

			http_status = 3;
			// Raised to at least 2 here, but segment 0 overwrites it inside the loop whenever that
			// segment is present.
			if (http_last_time <= 1) http_last_time = 2;

			string[] z1 = new string[] { "|-|" };
			string[] z2 = new string[] { "|" };
			string[] z3 = new string[] { "_" };

			string[] z12 = new string[] { ";" };

			// RemoveEmptyEntries drops empty pieces, so segment indexes count only non-empty
			// segments.
			string[] content = resp.Split(z1, StringSplitOptions.RemoveEmptyEntries);

			PC = j = 0;

			// Ordinal of the current record among the used segments; the first record gets 0 and
			// the value goes to parse_gs_data.
			int M = -1;

			foreach (string x in content)
			{
				// The first segment must be an integer or Convert.ToInt32 throws.
				if (j == 0) http_last_time = Convert.ToInt32(x);

				if (j > 2)
				{
					if (x.Length > 1)
					{
						M++;

						i = 0;
						// StringSplitOptions.None keeps empty fields, so each field stays at a
						// fixed index inside its record.
						g = x.Split(z2, StringSplitOptions.None);

						// Tests that check i fire at a single field position; the others run again
						// for every field in the record.
						foreach (string z in g)
						{
							// Limited to field 1, so each GS record's package is parsed once.
							if (g[0] == "GS" && i == 1) //package
							{
								parse_gs_data(g[1], M);
							}

							// Layout: g[1] flag, g[2..7] own and rival guild data, g[8] percent
							// times 100 (50 becomes 0.5f), g[9] entry count, then four fields per
							// entry from g[10]; entry 2 reads g[18] to g[21].
							if (g[0] == "RVR")
							{
								rvr_online = Convert.ToInt32(g[1]);
								if (rvr_online > 0)
								{
									my_guild = unpack_text(g[2]);
									my_guild_id = Convert.ToInt32(g[3]);
									my_guild_rank = Convert.ToInt32(g[4]);
									rvr_area = unpack_text(g[5]);
									rvr_guild = unpack_text(g[6]);
									rvr_guild_id = Convert.ToInt32(g[7]);
									n = Convert.ToInt32(g[8]);
									rvr_pct = n / 100f;
									ival = Convert.ToInt32(g[9]);

									q = 10;

									// All 25 slots are written each time: entries past ival are
									// made inactive so a shorter list clears older ones, and
									// counts above 25 are cut off.
									for (k = 0; k < 25; k++)
									{
										if (k < ival)
										{
											rvr[k].active = 1;
											n = Convert.ToInt32(g[q + k * 4]);
											rvr[k].pct = n / 100f;
											rvr[k].guild = g[q + k * 4 + 1];
											rvr[k].guild_id = Convert.ToInt32(g[q + k * 4 + 2]);
											rvr[k].name = g[q + k * 4 + 3];
										}
										else
										{
											rvr[k].active = 0;
										}
									}

									q = 0;
								}
							}

							if (g[0] == "NAME" && g[1].Length > 0)
							{
								// Settings are saved only when the name really changes, not on
								// every poll.
								if (online_name != g[1])
								{
									online_name = g[1];
									save_settings();
								}
								else online_name = g[1];
							}

							// Each field after the tag is parsed and also appended to inits, with
							// "|" between entries; inits is never reset here.
							if (g[0] == "INIT" && i > 0)
							{
								if (inits.Length > 1) inits += "|";
								inits += z;
								parse_init_data(z);
							}

							if (i == 0 && g[0] == "PC") //new pc listing
							{
								// Only the first PC record in a reply clears all 50 roster slots
								// and the target; later PC records add to that fresh list.
								if (PC == 0)
								{
									for (k = 0; k < 50; k++) online_pc[k].active = 0;
									online_target_key = "";
									online_target = 0;
									online_target_name = "";
								}

								// Only records with exactly 18 fields are used; others are skipped
								// and are not counted in PC.
								if (g.Count<string>() == 18)
								{
									update_online_pc(g[1], g[2], g[3], Convert.ToInt32(g[4]), Convert.ToInt32(g[5]), Convert.ToInt32(g[6]), Convert.ToInt32(g[7]), Convert.ToInt32(g[8]), Convert.ToInt32(g[9]), g[10], g[11], g[12], Convert.ToInt32(g[13]), Convert.ToInt32(g[14]), Convert.ToInt32(g[15]), Convert.ToInt32(g[16]), g[17]);

									// Restores the earlier target when its key is in the new
									// roster; otherwise the target stays cleared.
									if (prev_target_key.Length > 1 && g[1] == prev_target_key)
									{
										online_target_key = prev_target_key;
										online_target = 1;
										online_target_name = g[2];
									}

									PC++;
								}
							}

							// Clears the roster without needing any PC record, so the server can
							// report an empty area.
							if (g[0] == "PC0") //reset pc listing
							{
								for (k = 0; k < 50; k++) online_pc[k].active = 0;
								online_target_key = "";
								online_target = 0;
								online_target_name = "";
							}

							// Version and block notices are acted on once, at field 0, and only
							// while show_chat is 1.
							if (i == 0)
							{
								if (g[0] == "OLD")
								{
									if (show_chat == 1)
									{
										do_button(18, 0, 0, 0, "", -1, -1);

										r = new Microsoft.Xna.Framework.Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 520, 312);
										j = add_window(ref r, true, true, -1, "", null);
										window[j].prompt = "A newer version of the game is available in the marketplace. You must have the most recent version to play online.\n\n";
										window[j].prompt += "Your version: v" + version + " " + version_type + "\n";
										window[j].prompt += "Newest version: v" + g[2] + " " + version_type + "\n";
										window[j].prompt += "\nPlease update your game by visiting the marketplace.";

										q = 16;
										r = new Microsoft.Xna.Framework.Rectangle(window[j].wbase.Width - tile[q].rect.Width - 10, window[j].wbase.Height - tile[q].rect.Height - 10, 0, 0);
										p = add_button(24, 0, ref r, false, q, "Update", 1, j);
										// g[1] is stored on the Update button; g[2] is the version
										// number shown to the player.
										button[p].val.sval = g[1];

										q = 15;
										r = new Microsoft.Xna.Framework.Rectangle(10, window[j].wbase.Height - tile[q].rect.Height - 10, 0, 0);
										p = add_button(1, 0, ref r, false, q, "Close", 1, j);
									}
								}
								else if (g[0] == "NOPLAY")
								{
									if (show_chat == 1)
									{ 
										do_button(18, 0, 0, 0, "", -1, -1);

										r = new Microsoft.Xna.Framework.Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 520, 312);
										j = add_window(ref r, true, true, -1, "", null);
										window[j].prompt = g[1];

										q = 11;
										r = new Microsoft.Xna.Framework.Rectangle(window[j].wbase.Width - tile[q].rect.Width - 10, window[j].wbase.Height - tile[q].rect.Height - 10, 0, 0);
										p = add_button(1, 0, ref r, false, q, "OK", 1, j);
									}
								}
							}

							// CHAT fields: 1 is parsed, 2 becomes last_chat_id and is sent back as
							// _lc, 3 holds the messages split by ";" with each message's fields
							// split by "_".
							if (g[0] == "CHAT")
							{
								if (i == 1)
								{
									ival = Convert.ToInt32(z);
								}
								if (i == 2)
								{
									//last chat_id
									ival = Convert.ToInt32(z);
									last_chat_id = ival;
								}
								if (i == 3)
								{
									//chat
									str = "";

									string[] chunks = z.Split(z12, StringSplitOptions.None);

									string txt = "";
									int type = 0;

									foreach (string c in chunks)
									{
										string[] c2 = c.Split(z3, StringSplitOptions.None);

										txt = "";
										// Only colors, type, text and the field counter are reset
										// for each message; fields 4 to 15 (apart from the text)
										// keep the previous message's values when a message has
										// fewer fields.
										type = color = color2 = color3 = t = 0;


										foreach (string c3 in c2)
										{
											if (t == 0)
											{
												color = Convert.ToInt32(c3);
											}
											if (t == 1)
											{
												color2 = Convert.ToInt32(c3);
											}
											if (t == 2)
											{
												color3 = Convert.ToInt32(c3);
											}
											if (t == 3)
											{
												type = Convert.ToInt32(c3);
											}
											if (t == 4)
											{
												guild_id = Convert.ToInt32(c3);
											}
											if (t == 5)
											{
												p_key = c3;
											}
											if (t == 6)
											{
												str = c3;
											}
											if (t == 7)
											{
												from_key = c3;
											}
											if (t == 8)
											{
												target_key = c3;
											}
											if (t == 9)
											{
												time_str = unpack_text(c3);
											}
											if (t == 10)
											{
												txt = unpack_text(c3);
											}
											if (t == 11)
											{
												from_name = unpack_text(c3);
											}
											if (t == 12)
											{
												from_id = Convert.ToInt32(c3);
											}
											if (t == 13)
											{
												from_guild_name = unpack_text(c3);
											}
											if (t == 14)
											{
												from_rvr_area = unpack_text(c3);
											}
											if (t == 15)
											{
												from_guild_rank = unpack_text(c3);
											}
											t++;
										}

										// The three integers are the RGB channels; XNA's integer
										// Color constructor clamps each channel to 0–255.
										add_chat(new Color(color, color2, color3), type, from_id, guild_id, p_key, str, from_name, from_guild_name, from_rvr_area, from_guild_rank, from_key, target_key, time_str, txt);
									}
								}
							}

							i++;
						}
					}
				}

				j++;

			}

			// Sent back as _ut: a reply that starts with "120" makes the next request send 121.
			http_last_time++;

			return 1;
		}

		/// <summary>
		/// The client code, version, game type letter (p, t or u), keys, name and save key are
		/// always sent. Chat cursors are sent only with chat on and in map, fighting or
		/// party-change mode. Zone is -1 outside map and fighting.
		/// </summary>
		public string update_http_string()
		{
			string r = "";
			string type = "";

			if (game_type == (int)types.PLAY_GAME) type = "p";
			else if (game_type == (int)types.TURNY18) type = "t";
			else type = "u";

			r = "_ut=" + http_last_time.ToString() + "&_cc=" + http_client_code.ToString();
			r += "&_v=" + version + "&_vt=" + type;
			r += "&_k=" + game_key + "&_g=" + game_id;

			r += "&_n=" + online_name; //player name
			r += "&_sk=" + save_key;
			r += "&_m=1"; //onlinemobile
			if (show_chat == 1)
			{
				if (mode.id == (int)game_mode.MAP ||
						mode.id == (int)game_mode.FIGHTING ||
						mode.id == (int)game_mode.CHANGING_PARTY)
				{
					r += "&_lc=" + last_chat_id.ToString();


					// A chat id of -1 adds the extra _dn flag.
					if (last_chat_id == -1)
					{
						r += "&_dn=dn:spdm";
					}

					// Strike-package and floating-label cursors are held back during fights, so
					// those packages are not requested mid-battle.
					if (mode.id != (int)game_mode.FIGHTING)
					{
						r += "&_ls=" + last_sp_id.ToString();
						r += "&_lf=" + last_float_id.ToString();
					}
					r += "&_lm=" + last_msg_id.ToString();
				}
			}

			if (mode.id == (int)game_mode.MAP || mode.id == (int)game_mode.FIGHTING)
			{
				r += "&_z=" + party.zone.ToString();
			}
			else r += "&_z=-1";


			return r;
		}

		/// <summary>
		/// Resets the player's guild and contested-area fields and sets rvr_online to 1. If
		/// show_chat is already 1 it is turned off and the online view window opens; otherwise the
		/// age and conduct terms go into a confirm dialog with id 5.
		/// </summary>
		void start_online()
		{
			rvr_online = 1;

			my_guild = "";
			my_guild_id = 0;
			my_guild_rank = 0;
			rvr_area = "";
			rvr_guild = "";
			rvr_guild_id = 0;
			rvr_pct = 0;

			if (show_chat == 1)
			{
				show_chat = 0;
				open_sys_window((int)types.SYS_VIEW_ONLINE, 0);
			}
			else
			{
				open_confirm(5, 0, 0, 0, "Online play will allow you to chat with others. Chat is a privilege and you must be at least 13 years of age to join. Profanity, harassment, inappropriate behavior, backup code sharing, and cheating in any way is not allowed. By clicking Yes you agree to these terms.");
			}
		}

		/// <summary>
		/// Fills the first slot whose active flag is not 1; when all 50 are full the entry is
		/// dropped. data holds 12 ";"-separated values, three per member: member 2's class, hp and
		/// mp come from g[6], g[7] and g[8].
		/// </summary>
		public void update_online_pc(string k, string n, string t, int z, int lv, int x, int y, int face, int s, string data, string pdata, string notice, int on_now, int moving, int leader, int veh, string guild)
		{
			int l, i;
			string[] g;
			string[] z12 = new string[] { ";" };

			for (l = 0; l < 50; l++)
			{
				// The search stops at the first inactive slot, so this relies on callers filling
				// slots in order after a clear.
				if (online_pc[l].active != 1) break;
			}

			if (l >= 50) return;

			clear_online_pc(l);

			online_pc[l].active = 1;
			online_pc[l].name = n;
			online_pc[l].title = t;
			online_pc[l].key = k;
			online_pc[l].x = x;
			online_pc[l].y = y;
			online_pc[l].z = z;
			online_pc[l].level = lv;
			online_pc[l].face = face;
			online_pc[l].status = s;
			online_pc[l].leader = leader;
			online_pc[l].moving = moving;
			online_pc[l].vehicle = veh;
			online_pc[l].guild = guild;

			if (data != null)
			{
				// A non-empty data string with fewer than 12 fields throws on the index.
				if (data.Length > 1)
				{
					g = data.Split(z12, StringSplitOptions.None);

					for (i = 0; i < 4; i++)
					{
						online_pc[l].cls[i] = Convert.ToInt32(g[i * 3]);
						online_pc[l].hp[i] = Convert.ToInt32(g[i * 3 + 1]);
						online_pc[l].mp[i] = Convert.ToInt32(g[i * 3 + 2]);
					}
				}
			}

			// Entries from other zones, and the player's own entry unless admin is at least 1, are
			// stored but marked inactive, so the next call reuses that slot.
			if (z != party.zone) online_pc[l].active = 0;

			if (admin < 1 && online_pc[l].key == game_key) online_pc[l].active = 0; //hide own character
		}

		/// <summary>
		/// s[0] picks the package kind and the remaining ";" fields depend on that kind; unknown
		/// kinds are ignored.
		/// </summary>
		public void parse_gs_data(string gs, int count) //package
		{
			//we make package of data from server into game strings
			int i, j, k, n, PC, z1, z2, l;
			string str = "", g = gs;
			string[] s;
			string[] delim = new string[] { ";" };
			Microsoft.Xna.Framework.Rectangle dest;


			s = g.Split(delim, StringSplitOptions.None);

			switch(s[0])
			{ 
				case "label":
					int sz = Convert.ToInt32(s[1]);
					break;
				case "float":
					if(s[1] != null)
					{
						//floating labels
						z1 = Convert.ToInt32(s[1]);
						z2 = Convert.ToInt32(s[2]);
						l = Convert.ToInt32(s[3]);
						// Stored so update_http_string sends it as _lf and the server can move on
						// past this label.
						last_float_id = Convert.ToInt32(s[4]); 
						str = unpack_text(s[5]);
					}
					break;
				case "pcd":
					if(s[1] != null)
					{
						update_player_window(s[1], g);
					}
					break;
				case "sp":
					if(s[1] != null)
					{
						// The id advances even if no strike slot is free below, so a package that
						// arrives with all 50 slots in use is lost.
						last_sp_id = Convert.ToInt32(s[1]);
						if (mode.id != (int)game_mode.MAP || mode.hold > 0) //announce to player in chat version of the message if they are not on the map
						{
							add_chat(Color.HotPink, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Your claim will be received as soon as you are out of battle." );
						}
						
						//add strike package
						for (i = 0; i < 50; i++)
						{
							if (strike_package[i].active == 0)
							{
								strike_package[i].npc_id = Convert.ToInt32(s[2]);
								strike_package[i].npc_status = Convert.ToInt32(s[3]);
								strike_package[i].port_x = Convert.ToInt32(s[4]);
								strike_package[i].port_y = Convert.ToInt32(s[5]);
								strike_package[i].port_z = Convert.ToInt32(s[6]);
								strike_package[i].port_vehicle = Convert.ToInt32(s[7]);
								strike_package[i].item_id = Convert.ToInt32(s[8]);
								strike_package[i].item_num = Convert.ToInt32(s[9]);
								strike_package[i].treasure_type = Convert.ToInt32(s[10]);
								strike_package[i].treasure_level = Convert.ToInt32(s[11]);
								strike_package[i].treasure_elem = Convert.ToInt32(s[12]);
								strike_package[i].treasure_eff = Convert.ToInt32(s[13]);
								strike_package[i].eff_elem = Convert.ToInt32(s[14]);
								strike_package[i].eff_type = Convert.ToInt32(s[15]);
								strike_package[i].eff_level = Convert.ToInt32(s[16]);
								strike_package[i].fight = s[17];
								strike_package[i].text = s[18];
								strike_package[i].save = Convert.ToInt32(s[19]);
								strike_package[i].restore = Convert.ToInt32(s[20]);
								strike_package[i].custom_mob = s[21];
								strike_package[i].active = 1;
								break;
							}
						} 
					}
					break;

				// Opens a window the player cannot cancel. s[2] is the title and s[3] the body.
				// s[4..6] and s[7..9] each give a button label, a side caption and an optional
				// string value. A field of one character or less counts as absent.
				case "msg":
					if(s[1] != null)
					{
						last_msg_id = Convert.ToInt32(s[1]);
						add_chat(Color.Yellow, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "A server message has been sent to you...");
						dest = new Microsoft.Xna.Framework.Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 520, 360);
						i = add_window(ref dest, true, true, -1, "", null);
						window[i].can_cancel = false;

						//title
						if (s[2].Length > 1)
						{
							window[i].title = s[2];
							window[i].show_title = true;
						}

						//text
						window[i].prompt = s[3];

						//button 1 (b1)
						z2 = 11;
						// With neither button label present, a plain OK button closes the window.
						if (s[4].Length < 2 && s[7].Length < 2)
						{
							dest = new Microsoft.Xna.Framework.Rectangle(window[i].wbase.Width - tile[z2].rect.Width - 10, window[i].wbase.Height - tile[z2].rect.Height - 10, 0, 0);
							PC = add_button(1, 0, ref dest, false, z2, "OK", 1, i);
						}
						else
						{ 
							z1 = window[i].wbase.Height - tile[z2].rect.Height - 10;
							// The s[7] button takes the bottom row and moves z1 up one row, so the
							// s[4] button sits above it; both carry last_msg_id in val2 and use
							// tile 19 when a string value is given.
							if (s[7].Length > 1)
							{
								dest = new Microsoft.Xna.Framework.Rectangle(10, z1, 0, 0);
								PC = add_button(27, 1, ref dest, false, z2, s[7], 1, i);
								button[PC].val.val2 = last_msg_id;
								if (s[9].Length > 1)
								{
									button[PC].val.sval = s[9];
									button[PC].tile[0] = 19;
								}
								if (s[8].Length > 1)
								{
									dest = new Microsoft.Xna.Framework.Rectangle(20 + tile[z2].rect.Width, z1, window[i].wbase.Width - tile[z2].rect.Width - 50, tile[z2].rect.Height);
									PC = add_button(0, 0, ref dest, false, 0, s[8], 0, i);
									button[PC].text_align = 0;
								}
								z1 -= tile[z2].rect.Height + 10;
							}
							if (s[4].Length > 1)
							{
								dest = new Microsoft.Xna.Framework.Rectangle(10, z1, 0, 0);
								PC = add_button(27, 0, ref dest, false, z2, s[4], 1, i);
								button[PC].val.val2 = last_msg_id;
								if (s[6].Length > 1)
								{
									button[PC].val.sval = s[6];
									button[PC].tile[0] = 19;
								}
								if (s[5].Length > 1)
								{
									dest = new Microsoft.Xna.Framework.Rectangle(20 + tile[z2].rect.Width, z1, window[i].wbase.Width - tile[z2].rect.Width - 50, tile[z2].rect.Height);
									PC = add_button(0, 0, ref dest, false, 0, s[5], 0, i);
									button[PC].text_align = 0;
								}
							}
						}
					}
					break;

				// j is 0 when no list window exists (build one), 1 when one exists but is
				// unfilled, and 2 when val1 is already 1. Because val1 is set to 1 after filling,
				// later list packages do not refill that window.
				case "list":
					j = 0;
					k = find_window((int)WND.CLASSES_SCR);
					if (k >= 0)
					{
						j = 1;
						if (window[k].val.val1 == 1) j = 2;
					}
					if (j == 0)
					{
						dest = new Microsoft.Xna.Framework.Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 800, 480);
						k = add_window(ref dest, false, true, -1, "", null);
						window[k].title = s[2];
						window[k].show_title = true;
						window[k].type = (int)WND.CLASSES_SCR;
						window[k].val.val1 = 0;
						//close
						z2 = 11;
						dest = new Microsoft.Xna.Framework.Rectangle(window[k].wbase.Width - tile[z2].rect.Width - 10, window[k].wbase.Height - tile[z2].rect.Height - 10, 0, 0);
						PC = add_button(1, 0, ref dest, false, z2, "Done", 1, k);
						j = 1;
					}
					if (j == 1)
					{
						string g2 = "";
						window[k].title = s[2];

						//data format
						int pg = Convert.ToInt32(s[3]);
						int disabled = Convert.ToInt32(s[4]);
						window[k].prompt = "";
						n = Convert.ToInt32(s[6]);
						int lst = Convert.ToInt32(s[7]);
						g2 = s[8];
						int tile_size = Convert.ToInt32(s[9]);
						int spacing = 2;
						int total_w = 0;
						for (i = 0; i < n; i++)
						{
							total_w += Convert.ToInt32(s[10 + i]);
						}
						// Centers the table in the 800-wide window. Three 200-wide columns give
						// (600 + 4) / 2 = 302, so x_offset = 98; the halving is integer division.
						int x_offset = (int)(400f - (total_w + (spacing * (n - 1))) / 2);
						int y = 32 + spacing;
						int col = 0; int row = 0;
						if (g2.Length > 1)
						{
							//top header
							dest = new Microsoft.Xna.Framework.Rectangle(32, y, 736, 50);
							PC = add_button(0, 0, ref dest, false, 0, g2, 1, k);
							//make label
							button[PC].clickable = false;
							button[PC].text_align = 0;
							row += 50;
						}
						// Cells start after the widths and take 10 fields each, row by row: with n
						// = 3, row 1 column 0 starts at 13 + 30 = 43.
						int t = 10 + n;
						for (i = 0; i < lst; i++)
						{
							col = 0;
							for (j = 0; j < n; j++)
							{
								int col_w = Convert.ToInt32(s[10 + j]);
								g2 = s[t];
								int col_font = Convert.ToInt32(s[t + 1]);
								int col_color = Convert.ToInt32(s[t+2]);
								int col_tile = Convert.ToInt32(s[t+3]);
								int col_tile_alpha = Convert.ToInt32(s[t+4]); //percent from 0-100
								float col_A; 
								col_A = col_tile_alpha / 100f;
								int col_frame = Convert.ToInt32(s[t+5]);
								int col_frame_alpha = Convert.ToInt32(s[t+6]);
								float col_F;
								col_F = col_frame_alpha / 100f;
								int req_sty = Convert.ToInt32(s[t + 7]);
								int req_num = Convert.ToInt32(s[t + 8]);
								string req_str = s[t + 9]; //do not convert to int, it's a string
								int tile_type = 1;
								// A frame above 0 adds a square icon of the cell height and moves
								// the text button right by that height.
								if (col_frame > 0) tile_type = 2;
								dest = new Microsoft.Xna.Framework.Rectangle(x_offset + col, y + row, col_w, tile_size);
								if (tile_type > 1)
								{
									//make tile
									dest = new Microsoft.Xna.Framework.Rectangle(x_offset + col, y + row, tile_size, tile_size);
									PC = add_button(0, 0, ref dest, false, col_tile, "", 2, k);
									button[PC].clickable = false;
									button[PC].tile_stretch[0] = true;
									button[PC].tile_alpha[0] = col_A;
									button[PC].tile[1] = col_frame;
									if (col_frame_alpha > 0) button[PC].tile_alpha[1] = col_F;
									dest = new Microsoft.Xna.Framework.Rectangle(x_offset + col + tile_size, y + row, col_w - tile_size, tile_size);
									// A requirement type above 0 turns the cell into a clickable
									// button of that type, carrying the number and string.
									if (req_sty > 0)
									{
										button[PC].type = req_sty;
										button[PC].val.val1 = req_num;
										button[PC].val.sval = req_str;
										button[PC].clickable = true;
									}
								}
								PC = add_button(0, 0, ref dest, false, col_tile, g2, 1, k); //PC is button counter
								button[PC].text_size = col_font;
								button[PC].text_color = col_color;
								button[PC].clickable = false;
								button[PC].tile_stretch[0] = true; //fit tiles to rect.width
								button[PC].tile_alpha[0] = col_A;
								button[PC].text_align = 0;
								if (req_sty > 0)
								{
									button[PC].type = req_sty; 
									button[PC].val.val1 = req_num; 
									button[PC].val.sval = req_str; 
									button[PC].clickable = true;
								}
								col += col_w + spacing;
								t += 10;
							}
							row += tile_size + spacing; //new row here
						}

						//list paging buttons; skip to first, previous, next, skip to last
						if (disabled > 1)
						{
							//First
							z2 = 10;
							col = 17;
							dest = new Microsoft.Xna.Framework.Rectangle(z2, window[k].wbase.Height - tile[col].rect.Height - 10, tile[col].rect.Height, tile[col].rect.Height);
							PC = add_button(BTN_GET_LIST, 0, ref dest, false, col, "<<", 1, k);
							button[PC].val.sval = s[1];
							button[PC].tile_stretch[0] = true;
							z2 += tile[col].rect.Height + 10;

							//Previous
							col = 16;
							dest = new Microsoft.Xna.Framework.Rectangle(z2, window[k].wbase.Height - tile[col].rect.Height - 10, tile[col].rect.Height, tile[col].rect.Height);
							PC = add_button(BTN_GET_LIST, pg - 2, ref dest, false, col, "<", 1, k);
							button[PC].val.sval = s[1];
							button[PC].tile_stretch[0] = true;
							z2 += tile[col].rect.Height + 10;

							//Label
							col = 16;
							g2 = s[5] + "\n(Page "+pg+" of "+disabled+")";
							dest = new Microsoft.Xna.Framework.Rectangle(z2, window[k].wbase.Height - tile[col].rect.Height - 10, tile[col].rect.Height * 4, tile[col].rect.Height);
							PC = add_button(0, 0, ref dest, false, 0, g2, 1, k);
							button[PC].clickable = false;
							z2 += tile[col].rect.Height * 4 + 10;

							//Next
							col = 16;
							dest = new Microsoft.Xna.Framework.Rectangle(z2, window[k].wbase.Height - tile[col].rect.Height - 10, tile[col].rect.Height, tile[col].rect.Height);
							PC = add_button(BTN_GET_LIST, pg, ref dest, false, col, ">", 1, k);
							button[PC].val.sval = s[1];
							button[PC].tile_stretch[0] = true;
							z2 += tile[col].rect.Height + 10;

							//Last
							col = 17;
							dest = new Microsoft.Xna.Framework.Rectangle(z2, window[k].wbase.Height - tile[col].rect.Height - 10, tile[col].rect.Height, tile[col].rect.Height);
							PC = add_button(BTN_GET_LIST, disabled - 1, ref dest, false, col, ">>", 1, k);
							button[PC].val.sval = s[1];
							button[PC].tile_stretch[0] = true;
							z2 += tile[col].rect.Height + 10;

						}
						window[k].val.val1 = 1;
					}
					break; 
				default:
					break;
			}
		}

		/// <summary>
		/// Only acts if a player window is open and its sval matches pkey. data is the whole
		/// package string, so fields are read from index 2 onward, and at least 68 fields are
		/// needed. Every call adds new caption buttons to the window.
		/// </summary>
		public void update_player_window(string pkey, string data)
		{
			int i, j, z1, z2, k;
			string prompt = "";
			string[] z12 = new string[] { ";" };
			Microsoft.Xna.Framework.Rectangle dest;

			i = find_window((int)WND.PLAYER);

			if (i >= 0)
			{
				if (window[i].val.sval == pkey)
				{
					window[i].prompt = "";

					string[] x = data.Split(z12, StringSplitOptions.None);

					z1 = 36;

					//[2]
					prompt = x[2];
					if (prompt.Length > 1)
					{
						dest = new Microsoft.Xna.Framework.Rectangle(10, z1 - 35, window[i].wbase.Width - 20, 64);
						k = add_button(0, 0, ref dest, false, 0, prompt, 1, i);
						button[k].text_color = (int)F.GRN;
						button[k].text_align = 0;
						button[k].text_valign = 0;
						button[k].clickable = false;
					}

					//[3]
					prompt = x[3];
					if (prompt.Length > 1)
					{
						dest = new Microsoft.Xna.Framework.Rectangle(10, z1 - 35, window[i].wbase.Width - 20, 64);
						k = add_button(0, 0, ref dest, false, 0, unpack_text(prompt), 1, i);
						button[k].text_color = (int)F.RED;
						button[k].text_align = 2;
						button[k].text_valign = 0;
						button[k].clickable = false;
					}

					//[4]
					prompt = x[4];
					if (prompt.Length > 1)
					{
						dest = new Microsoft.Xna.Framework.Rectangle(10, z1, window[i].wbase.Width - 20, 64);
						k = add_button(0, 0, ref dest, false, 0, unpack_text(prompt), 1, i); //do not remove unpack_text :)
						button[k].text_color = (int)F.GRN;
						button[k].text_align = 0;
						button[k].text_valign = 0;
						button[k].clickable = false;
					}

					//[5]
					prompt = x[5];
					dest = new Microsoft.Xna.Framework.Rectangle(10, z1, window[i].wbase.Width - 20, 64);
					// z1 is reused as the zone index, where -1 means not in game, and is reset to
					// 68 for the member rows.
					z1 = Convert.ToInt32(prompt);
					if (z1 == -1) prompt = "(not playing TalraRio)";
					else prompt = zone[z1].name;
					k = add_button(0, 0, ref dest, false, 0, prompt, 1, i);
					button[k].text_color = (int)F.GRN;
					button[k].text_align = 2;
					button[k].text_valign = 0;
					button[k].clickable = false;

					z1 = 68;

					// Each of the four members gets a class icon from x[6 + k*3], name and level
					// from x[20 + k*11] and x[21 + k*11], and up to five entries after that;
					// member 1 uses x[9], x[31], x[32] and x[33..37].
					for (k = 0; k < 4; k++)
					{
						dest = new Microsoft.Xna.Framework.Rectangle(10, z1, 0, 0);
						j = add_button(0, 0, ref dest, false, cls[Convert.ToInt32(x[6 + k * 3])].tile, "", 1, i);
						button[j].clickable = false;

						prompt = x[20 + k * 11] + ", Lv " + x[21 + k * 11] + " " + cls[Convert.ToInt32(x[6 + k * 3])].name;
						dest = new Microsoft.Xna.Framework.Rectangle(52, z1 - 4, window[i].wbase.Width - 52, 64);
						j = add_button(0, 0, ref dest, false, 0, unpack_text(prompt), 1, i);

						button[j].text_color = (int)F.BLU;
						button[j].text_align = 0;
						button[j].text_valign = 0;
						button[j].clickable = false;

						prompt = "";
						int p;
						for (p = 0; p < 5; p++)
						{
							if (x[22 + p + k * 11] != "(none)")
							{
								if (prompt.Length > 1) prompt += ", ";
								prompt += x[22 + p + k * 11];
							}
						}
						dest.Y += 22;
						j = add_button(0, 0, ref dest, false, 0, unpack_text(prompt), 1, i);
						button[j].text_color = (int)F.GRN;
						button[j].text_align = 0;
						button[j].text_valign = 0;
						button[j].text_size = 0;
						button[j].clickable = false;

						z1 += 64;
					}

					// The footer joins the battle count x[64], the tag x[66] and the quoted x[65],
					// where tag and quote need more than two characters.
					prompt = "BATTLES: " + x[64];
					if (x[66].Length > 2)
					{
						prompt += "\nXBOX Gamertag: " + x[66];
					}
					if (x[65].Length > 2)
					{
						prompt += "\n'" + x[65] + "'";
					}

					if (prompt.Length > 1)
					{
						dest = new Microsoft.Xna.Framework.Rectangle(160, window[i].wbase.Height - 90, window[i].wbase.Width - 320, 90);
						j = add_button(0, 0, ref dest, false, 0, unpack_text(prompt), 1, i);
						button[j].text_color = (int)F.YEL;
						button[j].text_align = 0;
						button[j].text_valign = 0;
						button[j].text_size = 0;
						button[j].clickable = false;
					}

					window[i].title = x[67];
					if(find_button((int)BTN.MESSAGE, 100,0,0) == -1) //required to stop doubling a message button
					{
						z2 = 16; //send a DM button
						dest = new Microsoft.Xna.Framework.Rectangle(10, window[i].wbase.Height - tile[z2].rect.Height - 10, 0, 0);
						j = add_button((int)BTN.MESSAGE, 100, ref dest, false, z2, "Message", 1, i);
						button[j].val.sval = ".t " + window[i].title + " ";
					}
				}
			}
		}


	}
}
