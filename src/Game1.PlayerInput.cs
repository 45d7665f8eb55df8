/*
 * Per-frame overworld input. It turns keys, taps and queued route nodes into one simulated click,
 * moves the lead hero one step toward that click and collides the step against the tile grid and
 * solid NPCs. It returns the index of an NPC the hero should interact with. Startup defaults for
 * settings, save slots and battle menu columns live here too, along with d-pad navigation between
 * buttons in a window. handle_player_input shares the click fields, path_done, party.route and
 * route_end_npc with find_path and with the route-walking block inside itself.
 */
using System;

using Microsoft.Xna.Framework;

namespace TalraRio {
	public partial class Game1 {
		/// <summary>
		/// Returns 0 unless movement is allowed and an NPC is reached. Otherwise it returns the NPC
		/// index to talk to. Local click_on is a per-frame copy of this.click: 1 means move, 4
		/// means action, 5 means talk. Only 4 and 5 are ever written back to this.click.
		/// </summary>
		private int handle_player_input(float timeDelta) { 
			if (mode.id != 4)
				return 0;
			if (mode.hold > 0f)
				return 0;
			
			bool on_path = true;
			int dir = 0;
			int npc_id = 0;
			int result_event = 0;
			int click_on = this.click;
			int x, y, ok, stop, dis_q = -1;
			int ply_x, ply_y, tile_user, solid_off;
			float approach;
			float magnitude;
			float new_pos_x, new_pos_y;
			float angle;
			Rectangle new_rect;
			vector2 new_pos;
			int bx, by;
			int rx, rt;

			// In d-pad mode (setting 7), an unfocused window drops any click so the hero does not
			// keep walking.
			if (setting[7].val == 1) {
				if (!focused) {
					click_on = this.click = 0;
				}
			}

			// The action button fakes a click 16 scaled pixels from screen centre toward the
			// hero's facing: 0 down, 1 left, 2 right, 3 up. Setting the button to -1 consumes the
			// press so it fires once.
			if (input_button[1] == 1) {
				if (party.vehicle == 2) {
					input_button[1] = -1;
					dismount ();
				} else {
					click_x = (int)(GAME_W / 2f);
					click_y = (int)(GAME_H / 2f);
					click_on = 4;
					click_simulated = true;
					input_button[1] = -1;

					if (pc[0].face == 0) {
						click_y += (int)(16f * camera.zoom);
					} else if (pc[0].face == 3) {
						click_y -= (int)(16f * camera.zoom);
					} else if (pc[0].face == 1) {
						click_x -= (int)(16f * camera.zoom);
					} else if (pc[0].face == 2) {
						click_x += (int)(16f * camera.zoom);
					}
				}
				path_done = false;
			} else if (input_button[3] == 1) {
				click_on = 1;
				click_simulated = true;
				click_x = (int)(GAME_W / 2f);
				click_y = (int)GAME_H;
				path_done = false;
			} else if (input_button[2] == 1) {
				click_on = 1;
				click_simulated = true;
				click_x = (int)(GAME_W / 2f);
				click_y = 0;
				path_done = false;
			} else if (input_button[4] == 1) {
				click_on = 1;
				click_simulated = true;
				click_x = 0;
				click_y = (int)(GAME_H / 2f);
				path_done = false;
			} else if (input_button[5] == 1) {
				click_on = 1;
				click_simulated = true;
				click_x = (int)GAME_W;
				click_y = (int)(GAME_H / 2f);
				path_done = false;
			}
			if (click == 1 || setting[7].val == 1)
				path_done = false;

			// A short tap in touch mode becomes a pathfinding target. The tap's offset from screen
			// centre, as a fraction of half the screen (for example +0.5), is scaled by half the
			// screen divided by zoom and added to init_cam. Half a tile is added so truncation
			// rounds to the nearest tile.
			if (click == 3 && setting[7].val == 0 && click_dur < 0.5f) {
				float cam_i, rel_x;
				cam_i = 1f;
				float dist = GAME_W / 2f / cam_i / camera.zoom;
				rel_x = (click_x - GAME_W / 2f) / (GAME_W / 2f);

				float increment = dist * rel_x;
				float x_unit = init_cam_x + increment;

				cam_i = 1f;
				dist = GAME_H / 2f / cam_i / camera.zoom;
				rel_x = (click_y - GAME_H / 2f) / (GAME_H / 2f);
				increment = dist * rel_x;
				float y_unit = init_cam_y + increment;

				x_unit += FISH_TS / 2f;
				y_unit += FISH_TS / 2f;

				sel_x = (int)(x_unit / FISH_TS);
				sel_y = (int)(y_unit / FISH_TS);

				// The start tile is rounded toward the target's side, so a hero straddling two
				// tiles starts from the one the path leaves through.
				float f_tx = pc [0].loc.X / FISH_TS, f_ty = pc [0].loc.Y / FISH_TS;
				if (sel_y >= f_ty)
					f_ty = (pc [0].loc.Y + FISH_TS - 1f) / FISH_TS; //~ This part is used for making sure the character PC stays inside PC's current spot when it's time to get into the grid system.
				if (sel_x < f_tx)
					f_tx = (pc [0].loc.X + FISH_TS - 1f) / FISH_TS;

				find_path ((int)f_tx, (int)f_ty, sel_x, sel_y, 0);
				x_unit = sel_x * 32 + FISH_TS / 2;
				y_unit = sel_y * 32 + FISH_TS / 2;

				// next_sel throttles the tap marker to one per 0.05 s. Event 1301 is shown when
				// find_path left path_done false and 1302 when a route exists. dis_q keeps the
				// marker index so the marker can be removed if the tap ends up as an interaction.
				if (next_sel <= 0f) {
					if (path_done == false)
						result_event = 1301;
					else
						result_event = 1302;
					next_sel = 0.05f;
					new_rect = new Rectangle ((int)x_unit, (int)y_unit, (int)(FISH_TS / 2 * camera.zoom), (int)(16 * camera.zoom));
					x = add_disp (ref new_rect, result_event, "", 0.75f, 1.25f, 0f);
					disp [x].loc.alpha = 0.9f;
					disp [x].loc.fade = true;
					disp [x].world = true;
					dis_q = x;
				}
			}

			ply_x = ply_y = solid_off = rt = 0;
			rx = -1;
			float speed_pps, speed;

			// Route nodes are walked from the highest active index down to 0, which is the
			// destination. Each frame picks the first unreached node whose successor is reached or
			// inactive. It then aims a fake move click at that node, moving along X before Y.
			if (path_done) { 
				for (ok = 0; ok < 249; ok++) {
					if (party.route [ok].active) {
						// When node 0 is reached the route ends. If it led to an NPC, the hero
						// turns to face it, the NPC's dur_left grows by 2 and a talk click (5) is
						// faked in front of the hero.
						if (ok == 0 && party.route [ok].reached) {
							path_done = false;
							if (route_end_npc > 0) {
								ok = route_end_npc;
								npc [ok].dur_left += 2f;
								if (npc [ok].loc.X < pc [0].loc.X)
									pc [0].face = 1;
								else if (npc [ok].loc.X > pc [0].loc.X)
									pc [0].face = 2;
								else if (npc [ok].loc.Y < pc [0].loc.Y)
									pc [0].face = 3;
								else if (npc [ok].loc.Y > pc [0].loc.Y)
									pc [0].face = 0;
								click_on = 5;
								click_simulated = true;
								click_x = (int)(GAME_W / 2f);
								click_y = (int)(GAME_H / 2f);
								if (pc [0].face == 0) {
									click_y += (int)(16f * camera.zoom);
								} else if (pc [0].face == 3) {
									click_y -= (int)(16f * camera.zoom);
								} else if (pc [0].face == 1) {
									click_x -= (int)(16f * camera.zoom);
								} else if (pc [0].face == 2) {
									click_x += (int)(16f * camera.zoom);
								}
								route_end_npc = 0;
							}
							break;
						}

						if (party.route [ok].reached)
							continue;
						if (party.route [ok + 1].reached == false && party.route [ok + 1].active)
							continue;
						if (party.route [ok].reached == true)
							continue;
						// Standing exactly on the node marks it reached, and the scan steps back
						// one index to pick the next target.
						if (party.route [ok].x == pc [0].loc.X && party.route [ok].y == pc [0].loc.Y) {
							party.route [ok].reached = true;
							ok -= 2;
							if (ok < 0)
								ok = 0;
							continue;
						}

						click_on = 1;
						click_simulated = true;
						click_x = (int)(GAME_W / 2f);
						click_y = (int)(GAME_H / 2f);
						ply_x = party.route [ok].x;
						ply_y = party.route [ok].y;
						rx = ok;
						// rt and solid_off record the sign of travel on each axis. They are used
						// later to clamp an overshoot exactly onto the node.
						if (party.route [ok].x != pc [0].loc.X) {		
							if (pc [0].loc.X > party.route [ok].x) {
								click_x = 0;
								rt = -1;
							}
							if (pc [0].loc.X < party.route [ok].x) {
								click_x = (int)GAME_W;
								rt = 1;
							}
							break;
						}

						if (party.route [ok].y == pc [0].loc.Y)
							break;
						if (pc [0].loc.Y > party.route [ok].y) {
							click_y = 0;
							solid_off = -1;
						}
						if (pc [0].loc.Y < party.route [ok].y) {
							click_y = (int)GAME_H;
							solid_off = 1;
						}
						break;
					} else
						path_done = false;
					break;
				}

			}
			
			// Nothing to do without a real or simulated click.
			if (click_on < 1) { 
				if (this.click < 1)
					return 0;
			}

			//so PC does not get stuck on bottom corners of grid tiles!
			x = (int)((pc [0].loc.X + 20f) / FISH_TS);
			y = (int)((pc [0].loc.Y + 20f) / FISH_TS);
			// Terrain speed comes from the tile under the hero's offset position, and vehicle 2
			// ignores it. The per-frame step is capped at MAX_SPEED.
			if (party.vehicle == 2)
				speed_pps = party.speed_pps * (1f);
			else
				speed_pps = party.speed_pps * grid [x, y].speed_mod;
			speed = timeDelta * speed_pps;
			if (speed > MAX_SPEED)
				speed = MAX_SPEED;
			// The action click probes the next tile: a step under one unit would truncate back into
			// the hero's own tile when facing down or right.
			if (click_on == 4 && speed < 1f)
				speed = 1f;

			new_pos = new vector2 ();
			
			// The angle from screen centre to the click picks one of four facings, and the step is
			// applied on a single axis. Angles 315 to 45 go up, 45 to 135 right, 135 to 225 down
			// and 225 to 315 left.
			angle = get_angle (GAME_W / 2f, GAME_H / 2f, click_x, click_y);
			float my_x = 0.0f, my_y = 0.0f;
			new_pos.x = pc[0].loc.X;
			new_pos.y = pc[0].loc.Y;

			if (angle >= 315f || angle < 45f) {
				pc [0].face = 3;
				my_y = -speed;
			} else if (angle >= 45f && angle < 135f) {
				pc [0].face = 2;
				my_x = speed;
			} else if (angle >= 135f && angle < 225f) {
				pc [0].face = 0;
				my_y = speed;
			} else if (angle >= 225f && angle < 315f) {
				pc [0].face = 1;
				my_x = -speed;
			}

			new_pos.x += my_x;
			new_pos.y += my_y;

			stop = 1;
			new_rect = new Rectangle ((int)new_pos.x, (int)new_pos.y, (int)FISH_TS, (int)FISH_TS);
			new_pos_x = new_pos_y = 0f;

			// The two corners of the moved rectangle on its leading edge are tested. Facing left,
			// that is top-left then bottom-left. Facing down, it is bottom-left then bottom-right.
			// A corner outside the zone counts as blocked.
			for (ok = 0; ok < 2; ok++) {
				if ((ok == 0 && pc [0].face == 1) || (ok == 1 && pc [0].face == 3)) {
					bx = new_rect.X;
					by = new_rect.Y;
				} else if ((ok == 0 && pc [0].face == 0) || (ok == 1 && pc [0].face == 1)) {
					bx = new_rect.X;
					by = new_rect.Y + (int)FISH_TS - 1;				
				} else if ((ok == 0 && pc [0].face == 2) || (ok == 1 && pc [0].face == 0)) {
					bx = new_rect.X + (int)FISH_TS - 1;
					by = new_rect.Y + (int)FISH_TS - 1;
				} else {
					bx = new_rect.X + (int)FISH_TS - 1;
					by = new_rect.Y;
				}
				
				bx = (int)(bx / FISH_TS);
				by = (int)(by / FISH_TS);
				
				x = bx;
				y = by;
				
				tile_user = 1;
				if (bx >= 0 && by >= 0 && bx < zone [party.zone].w && by < zone [party.zone].h) {
					if (party.vehicle == 2) {
						tile_user = 0;
					} else {
						// A tile with connect > 0 shifts the NPC lookup that many tiles further
						// along the facing, so an NPC beyond that tile can be reached.
						if (base_tile[grid [bx, by].base_tile[1]].connect > 0f) {
							if (this.pc [0].face == 1) {
								x -= (int)base_tile [grid [bx, by].base_tile[1]].connect;
							} else if (this.pc [0].face == 2) {
								x += (int)base_tile [grid [bx, by].base_tile[1]].connect;
							} else if (this.pc [0].face == 3) {
								y -= (int)base_tile [grid [bx, by].base_tile[1]].connect;
							} else if (this.pc [0].face == 0) {
								y += (int)base_tile [grid [bx, by].base_tile[1]].connect;
							}
						}
						tile_user = grid[bx, by].solid;

						// Solid, active NPCs block. If the NPC is the route's target and the
						// facing matches face_required (-1 means any), talking starts at once.
						if (grid [x, y].npc > 0 && npc [grid [x, y].npc].solid == 1 && npc [grid [x, y].npc].status != 0) { //some npcs need not halt the player!
							tile_user = 1;
							if (route_end_npc == grid [x, y].npc) {
								if (npc [grid [x, y].npc].face_required == -1 || npc [grid [x, y].npc].face_required == pc [0].face) {
									click_on = 5;
									click_simulated = true;
									on_path = false;
									npc_id = route_end_npc;
									route_end_npc = 0;
								}
							} else if (click_on == 1 || click_on == 4 || click_on == 5) {
								if (npc [grid [x, y].npc].face_required == -1 || npc [grid [x, y].npc].face_required == pc [0].face) {
									// Otherwise an NPC counts as clicked when the click lies close
									// to screen centre. For example, if FISH_TS were 32 at zoom 1,
									// the limit would be 48 px, or 80 px for a shop NPC. Corner 0
									// fills npc_id and corner 1 fills dir.
									approach = npc [grid [x, y].npc].shop > 0 ? FISH_TS : 0f;
									if (get_distance (click_x, click_y, GAME_W / 2f, GAME_H / 2f) < (FISH_TS + approach + FISH_TS / 2) * camera.zoom) {
										on_path = false;
										if (ok == 0) {
											npc_id = grid [x, y].npc;
										} else {
											dir = grid [x, y].npc;
										}
									}
								}
							}
						}
					}
				}
				
				// On a blocked corner the hero is pushed back flush against the tile edge on the
				// moving axis. For example, facing right into column bx, x becomes (bx-1)*FISH_TS.
				if (tile_user == 1) {
					if (pc [0].face == 1) {
						bx += 1;
						new_pos.x = bx * FISH_TS;
					} else if (pc [0].face == 2) {
						bx -= 1;
						new_pos.x = bx * FISH_TS;
					} else if (pc [0].face == 3) {
						by += 1;
						new_pos.y = by * FISH_TS;
					} else if (pc [0].face == 0) {
						by -= 1;
						new_pos.y = by * FISH_TS;
					}
				} else {
					if (ok == 0) {
						stop = 0;
					}
					new_pos_x = new_pos.x;
					new_pos_y = new_pos.y;
					if (pc[0].face == 1 || pc[0].face == 2) {
						new_pos_y = by * FISH_TS;
					}
					if (pc[0].face == 3 || pc[0].face == 0) {
						new_pos_x = bx * FISH_TS;
					}
				} 
				// When exactly one corner is blocked and the snapped free position is under 10 px
				// away on both axes, the hero slides onto it. This lets the hero slip around tile
				// corners.
				if (ok == 1 && stop + tile_user == 1 && Math.Abs (new_pos.x - new_pos_x) < 10 && Math.Abs (new_pos.y - new_pos_y) < 10) { 
					// too close
					new_pos.x = new_pos_x;
					new_pos.y = new_pos_y;
				}
			}

			// Action clicks never move the hero. party.moved accumulates Manhattan distance.
			if (on_path && click_on != 4) {
				magnitude = Math.Abs (pc [0].loc.X - new_pos.x) + Math.Abs (pc [0].loc.Y - new_pos.y);
				if (magnitude > 0f) {
					party.moved += magnitude;
					party.is_moving = true;
				}

				pc [0].loc.X = new_pos.x;
				pc [0].loc.Y = new_pos.y;
				// Following a route node, the position is clamped so a large step cannot pass the
				// node. Landing on it marks the node reached.
				if (rx >= 0) {								
					if(rt > 0) {
						if (pc [0].loc.X >= ply_x)
							pc [0].loc.X = ply_x;

					} else if (rt < 0) {
						if (pc [0].loc.X <= ply_x)
							pc [0].loc.X = ply_x;
					}
					if (solid_off > 0) {
						if (pc [0].loc.Y >= ply_y)
							pc [0].loc.Y = ply_y;

					} else if (solid_off < 0) {
						if (pc [0].loc.Y <= ply_y)
							pc [0].loc.Y = ply_y;
					}

					if (pc [0].loc.X == ply_x && pc [0].loc.Y == ply_y) { //~ arrives at path node
						party.route [rx].reached = true;
					}
				}
			} else {	
				// No move happened, so the tap marker is hidden.
				if (dis_q >= 0) {
					disp [dis_q].active = false;
				}
				if (click_on == 4)
					click_on = 0;
				if (npc_id > 0 || dir > 0) { 

					if (party.vehicle != 2) {
						// A non-talk click is swallowed by setting it to -1 so it does not also
						// trigger other click handling.
						if (click_on == 5) //escape menu trigger so it doesnt open both this individual-level menu and the NPC himself
							path_done = false;
						if (click_on != 5)
							this.click = -1;
						// When both corners hit different NPCs, the nearer one is returned.
						if (npc_id > 0 && dir > 0) {
							magnitude = get_distance (npc [npc_id].loc.X + FISH_TS / 2, npc [npc_id].loc.Y + FISH_TS / 2, pc [0].loc.X + FISH_TS / 2, pc [0].loc.Y + FISH_TS / 2);
							if (magnitude < get_distance (npc [dir].loc.X, npc [dir].loc.Y, pc [0].loc.X, pc [0].loc.Y))
								return npc_id; //closer NPC gets it
							else
								return dir;
						} else
							return npc_id += dir;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Resets global state to startup defaults and builds the settings table, save slots and
		/// battle menu columns. It ends in mode 0, so everything change_mode may read is set first.
		/// </summary>
		private void load() {
			admin = 0;
			game_type = 0; //flips when ready: 0 = release ... 1 = beta
			version = "21.3.09";
			use_online = 1;

			level_cap = 25;
			save_game_version = 10;

			// game_type is set to 0 just above, so beta-only branches here run only if that value
			// changes.
			if (game_type == 1) {
				save_game_version = 10;
				debug_test = 0;
			}

			all_platforms = "Android, iOS, and Windows 10";
			update_notes = "- Now available on Android, iPhone and iPad!";
			update_notes += "\n- Save to the cloud and continue playing on your Android or iOS device.";

			platform_support_win10 = true;
			platform_support_ios = true;
			platform_support_win32 = false;
			
			admin_lv = 20;
			admin_z = 21;
			admin_x = 52;
			admin_y = 7;

			admin_z = 1;
			admin_x = 258;
			admin_y = 322;
			
			http_server = server_address("http://game-server.example");
			if (game_type == 1) {
				version_type = "BETA";
			} else if (game_type == 0) {
				version_type = "Release";
			}

			game_name = "Dragon's Blade: Heroes of Larkwood";
			game_id = "holwp"; //keep it short, because it defines many durable classes of files
			
			que_click [1] = que_click [2] = que_click [3] = 0;
			
			ad_on = ad_showing = false;
			if (admin > 0)
				ad_on = true;
			
			// The ad rectangle is anchored to the bottom-right corner of the game area.
			ad_w = 480;
			ad_h = 80;
			ad_x = (int)GAME_W - ad_w;
			ad_y = (int)GAME_H - ad_h;

			if (game_type == 1) {
				restore_key = "B" + restore_key.Substring (0, 5);
			}

			file_progress = file_err = file_val = file_format = 0;
			this.file_name = "";
			
			this.time_total = 0f;
			this.time_played = 0f;
			this.total_ms = 0;

			this.paused = false;

			this.cur_music = this.last_music = -1;

			this.resized = false;

			this.start_music = -1;
			this.que_save_settings = false;
			this.que_load_settings = false;
			this.request_window = -1;

			this.get_text = false;

			this.focused = false;
			this.settings_loaded = false;
			
			this.path_done = false;

			this.show_chat = 0;

			for (int ok = 0; ok < 20; ok++) {
				reposition_window (ok);
			}

			// Six save slots start empty, and cls entries of -1 mark no class. Slots 3, 4 and 5
			// are the autosave, save-state and cloud slots. The first two get fixed types.
			for (int ok = 0; ok < 6; ok++) {
				savegame [ok].status = 0;
				savegame [ok].type = 0;
				savegame [ok].description = "(empty)";
				savegame [ok].cls = new int[10];
				for (int j = 0; j < 10; j++) {
					savegame [ok].cls [j] = -1;
				}
			}
			this.autosave = 3;
			this.savestate = 4;
			this.cloudsave = 5;
			savegame [this.autosave].type = 1; //must always exist
			savegame [this.savestate].type = 2; //must always exist

			http_response = "";
			http_status = 0;
			show_chat = 0;

			load_tiles ();
			// All 12 settings are blanked before the named ones are filled. Settings 4 and 5 get
			// only a value, and setting 8 stays hidden.
			for (int ok = 0; ok < 12; ok++) {
				setting [ok].val = 0;
				setting [ok].name = "";
				setting [ok].text_on = "";
				setting [ok].text_off = "";
				setting [ok].show = true;
			}

			//to prevent bugs on initialization:
			int id = 0;
			setting [id].val = 1;
			setting [id].name = "Music";
			setting [id].text_on = "Music is ON";
			setting [id].text_off = "Music is OFF";

			id = 1;
			setting [id].val = 1;
			setting [id].name = "Sound Effects";
			setting [id].text_on = "Sound Effects are ON";
			setting [id].text_off = "Sound Effects are OFF";

			id = 2;
			setting [id].val = 0;
			setting [id].name = "Fast Battle Speed";
			setting [id].text_on = "Battle Speed is FAST";
			setting [id].text_off = "Battle Speed is NORMAL";

			id = 6;
			setting [id].val = 0;
			setting [id].name = "Enable Auto Rebuff";
			setting [id].text_on = "Buffs will automatically be recast when they expire (if possible).";
			setting [id].text_off = "Buffs will NOT automatically be recast when they expire.";

			id = 7;
			setting [id].val = 0; //default is 0
			setting [id].name = "Onscreen D-Pad to Move"; //this was touch_test originally!
			setting [id].text_on = "Movement: On-screen D-Pad";
			setting [id].text_off = "Movement: Touch to move";
			// On mobile, setting 7 defaults to the d-pad. handle_player_input reads it to choose
			// between d-pad and tap-to-move.
			if (IsMobile ()) {
				setting [id].val = 1;
			}

			id = 8;
			setting [id].val = 0; // it's not done yet
			setting [id].show = false;

			id = 9;
			setting [id].val = 0; //default is 0
			setting [id].name = "Chat Size";
			setting [id].text_on = "Chat font size is Large";
			setting [id].text_off = "Chat font size is Normal";

			id = 10;
			setting [id].val = 0; //default is 0
			setting [id].name = "Enable Cloud Save";
			setting [id].text_on = "Save games will be copied to the cloud.";
			setting [id].text_off = "Save games will NOT be copied to the cloud.";

			id = 11;
			setting [id].val = 0; //default is 0
			setting [id].name = "Prefer Fullscreen";
			setting [id].text_on = "Debug data will be shown on screen to help identify problems.";
			setting [id].text_off = "Debugging data will not be shown (recommended).";

			id = 4;
			setting[id].val = 1;
			id = 5;
			setting[id].val = 1;

			float menu_width = 136f;
			float x_coord = 0f + GAME_W_PADDING;
			float menu_height = GAME_H - 116f;
			float y = 0f + GAME_H_PADDING;
			fight_colum_1 = new Rectangle ((int)x_coord, (int)y, (int)menu_width, (int)menu_height);
			// Column 2 starts 16 px right of column 1. Column 3 fills the remaining width up to
			// the right padding minus 8.
			fight_colum_2 = new Rectangle (fight_colum_1.X + fight_colum_1.Width + 8 + 8, (int)y + 32, 176, (int)(menu_height) - 64);
			fight_colum_3 = new Rectangle (fight_colum_2.X + fight_colum_2.Width + 4,
				(int)y + 20, (int)(GAME_W) - (int)GAME_W_PADDING - ((fight_colum_2.X + fight_colum_2.Width + 4) + 8),
				(int)(menu_height) - 16);
			if (GAME_W_PADDING > 0f)
				fight_colum_1.X += 16;
			float logo_scaled = 8f;
			// Column 1 is resized to 352 + 24 + 16 = 392 px and centred vertically on its original
			// span. Its top never goes above y = 16.
			int h2 = 352 + (int)logo_scaled * 3 + 16;
			fight_colum_1.Y = fight_colum_1.Y + fight_colum_1.Height / 2 - h2 / 2;
			if (fight_colum_1.Y < 16)
				fight_colum_1.Y = 16;
			fight_colum_1.Height = h2;

			change_mode (0);
		}

		/// <summary>
		/// Moves a window's selected button in the direction of a d-pad press and returns true when
		/// the selection changed. The press is consumed, so one press moves one step.
		/// </summary>
		public bool move_selected_button(int i) {
			if (input_button [4] != 1 && input_button [5] != 1 && input_button [2] != 1 && input_button [3] != 1)
				return false; //only needs to be activated deliberately, any mouse move can change the selected button a lot!
            
			int existing_button_id = window [i].button_list[window [i].selected_button];
			if (existing_button_id < 0 || button[existing_button_id].active == false)
				return false; // no button selected, so the selection can't move
			float angle = 0f;
			float x = button[existing_button_id].rect.X + button[existing_button_id].rect.Width / 2;
			float y = button[existing_button_id].rect.Y;

			// The search starts from the current button's edge in the pressed direction. Up keeps
			// angle 0 and the top-middle point set above.
			if (input_button[4] == 1) { // left key-click (dpad)
				angle = 270f;
				x = button[existing_button_id].rect.X + button[existing_button_id].rect.Width / 2;
				y = button[existing_button_id].rect.Y + button[existing_button_id].rect.Height / 2;
				input_button[4] = -1; // disable the key-click!
			} else if (input_button[5] == 1) { //right key-click (dpad)
				angle = 90f;
				x = button[existing_button_id].rect.X + button[existing_button_id].rect.Width;
				y = button[existing_button_id].rect.Y + button[existing_button_id].rect.Height / 2;
				input_button[5] = -1; // disable the key-click!
			} else if (input_button[3] == 1) { //down button (dpad)
				angle = 180f;
				x = button[existing_button_id].rect.X + button[existing_button_id].rect.Width / 2;
				y = button[existing_button_id].rect.Y + button[existing_button_id].rect.Height;
				input_button[3] = -1; // disable the key-click!
			} else if (input_button[2] == 1) { // up button (dpad)
				input_button[2] = -1; // disable the key-click!
			}
			Rectangle r, r2;
			int my_button_id;
			float dist;

			// Three sweeps with magnitude 0, 0.5 and 1 widen the search from a straight 1 px line
			// into ever wider cones. A button directly in line wins before one off to the side.
			for (float magnitude = 0f; magnitude <= 1f; magnitude += 0.5f) { //0 - 1
				float step = 0;
				while (step < GAME_W) //this just needs to be larger than any window
				{ 
					// Every 8 px along the direction, a probe line perpendicular to travel is
					// built with half-length magnitude*step. For example, at step 16 with
					// magnitude 0.5 it spans 17 px.
					vector2 p_new = get_location (x, y, angle, step); //spot along path that needs to be checked
					dist = magnitude * step;
					if (angle == 270f || angle == 90f)
						r = new Rectangle ((int)p_new.x, ((int)p_new.y) - (int)dist, 1, (int)(dist * 2f + 1f));
					else
						r = new Rectangle (((int)p_new.x) - (int)dist, (int)p_new.y, (int)(dist * 2f + 1f), 1);

					// Probe coordinates wrap across screen edges, so moving past the last button
					// continues from the opposite side.
					if (r.X < 0)
						r.X += (int)GAME_W;
					if (r.X >= GAME_W)
						r.X -= (int)GAME_W;

					if (r.Y < 0)
						r.Y += (int)GAME_H;
					if (r.Y >= GAME_H)
						r.Y -= (int)GAME_H;

					// The first other button in the 500-slot list that is active, clickable,
					// enabled and touched by the probe becomes selected. In window modes other
					// than 0, only type 3 buttons qualify.
					for (int j = 0; j < 500; j++) {
						my_button_id = window [i].button_list[j];
						if (my_button_id >= 0 && button[my_button_id].active == true && button[my_button_id].clickable == true && button[my_button_id].disabled == false) {
							if (window [i].mode == 0 || button[my_button_id].type == 3) {
								if (j != window [i].selected_button) {
									r2 = new Rectangle (button[my_button_id].rect.X, button[my_button_id].rect.Y, button[my_button_id].rect.Width, button[my_button_id].rect.Height);
									if (rect_intersect (r, r2))
									{
										window [i].selected_button = j;
										return true;
									}
								}
							}
						}
					}
					step += 8;
				}
			}
			
			return false;
		}
	}
}
