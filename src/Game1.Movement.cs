/*
 * Helpers of the game class for angles and distances, grid pathfinding, input polling and a pool
 * of animated display items. Angles are in degrees with 0 pointing up the screen, 90 right and 180
 * down: get_angle produces them and get_location turns one back into a position. Each frame,
 * handle_disp runs update_loc on every active disp slot below disp_limit; add_disp claims a free
 * slot and raises that limit, and clear_disp empties the pool. find_path searches a window of the
 * zone grid centred on the start tile and writes party.route. get_input picks one active input
 * type and turns it into click state and input_button values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace TalraRio
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Straight-line (Euclidean) distance between two points, worked in double before the
		/// square root.
		/// </summary>
		private float get_distance(float x, float y, float x2, float y2)
		{
			double dx, dy;

			dx = (x2 - x) * (x2 - x);
			dy = (y2 - y) * (y2 - y);

			return (float)System.Math.Sqrt(dx + dy);
		}

		/// <summary>
		/// Signed turn in degrees from current to target, going the short way round. For example,
		/// current 10 and target 350 gives -(10 + 10) = -20, while current 10 and target 185 gives
		/// 175.
		/// </summary>
		private float get_move_angle(float target, float current)
		{
			float dir = 0;

			if (current >= 0 && current < 180)
			{
				if (target >= 0 && target < 180)
					dir = target - current;
				else
				{
					if (current + 180 > target)
						dir = target - current;
					else
						dir = -(current + (360 - target));
				}
			}
			else
			{
				if (target >= 180)
				{
					if (current < target)
						dir = target - current;
					else
					{
						dir = -(current - target);
					}
				}
				else
				{
					if (current - 180 < target)
						dir = -(current - target);
					else
						dir = 360 - current + target;
				}
			}
			return dir;
		}

		/// <summary>
		/// Stores the parameters of a file operation in the shared file_ fields and clears file_err
		/// for the new operation.
		/// </summary>
		private void begin_file(string f_name, int f_format, int f_progress, int f_val)
		{
			file_name = f_name;
			file_format = f_format;
			file_val = f_val;
			file_progress = f_progress;
			file_err = 0;
		}

		/// <summary>
		/// Plays the sound straight away rather than queuing it.
		/// </summary>
		private void que_sound(int s)
		{
			play_sound(s);
		}

		/// <summary>
		/// Strict overlap test, so rectangles that only share an edge do not count: (0,0,10,10) and
		/// (10,0,5,5) fail because 10 &gt; 10 is false.
		/// </summary>
		private bool rect_intersect(Rectangle rect, Rectangle rect2)
		{
			return (rect.X < rect2.X + rect2.Width && rect.X + rect.Width > rect2.X && rect.Y < rect2.Y + rect2.Height && rect.Y + rect.Height > rect2.Y);
		}

		/// <summary>
		/// Atan2 is given (dx, -dy), so a point straight above gives 0 and a point to the right
		/// gives 90, which matches get_location. The result is folded from (-180, 180] into [0,
		/// 360).
		/// </summary>
		private float get_angle(float x1, float y1, float x2, float y2)
		{
			float angle = MathHelper.ToDegrees((float)System.Math.Atan2(x2 - x1, -(y2 - y1)));

			if (angle < 0)
			{
				angle = 360.0f + angle;
			}

			if (angle >= 360.0f)
			{
				angle -= 360.0f;
			}

			return angle;
		}

		/// <summary>
		/// Moves distance units from (x, y) along a heading from get_angle. The heading is shifted
		/// by -90 so that cos and sin, which measure from the +x axis, line up with 0 meaning up.
		/// For example, angle 90 becomes 0, giving x + distance with y unchanged.
		/// </summary>
		private vector2 get_location(float x, float y, float angle, float distance)
		{
			vector2 v;
			float mad;

			mad = angle;

			if (mad < 0) mad += 360;
			if (mad > 359) mad -= 360;

			mad -= 90;

			if (mad < 0) mad += 360;
			if (mad > 359) mad -= 360;

			v.x = x + (float)(System.Math.Cos(MathHelper.ToRadians(mad)) * distance);
			v.y = y + (float)(System.Math.Sin(MathHelper.ToRadians(mad)) * distance);
			return v;
		}

		/// <summary>
		/// Returns the first inactive disp index. When every slot is active it returns MAX_DISP,
		/// one past the last index, so a caller has to compare against MAX_DISP before indexing.
		/// </summary>
		private int get_free_disp()
		{
			int d;

			d = 0;

			for (d = 0; d < MAX_DISP; d++)
			{
				if (disp[d].active == false)
					return d;
			}

			return d;
		}

		/// <summary>
		/// Grid search (A*-style) from tile (sx, sy) to the destination tile within a window of the
		/// zone centred on the start. Costs are 10 per normal tile, 3 on speed tiles and 17 on slow
		/// tiles, with a Manhattan heuristic of 10 per tile. On success it sets path_done and fills
		/// party.route goal first; otherwise party.route is left alone.
		/// </summary>
		private void find_path(int sx, int sy, int dest_x, int dest_y, int npc_id)
		{
			int x, y, i, j, p, r, step;
			int start_x, start_y, center_x, center_y, next_x, next_y;
			float dif, dif2;
			float best_c;
			float best_full;
			float best_found_x, best_found_y;
			float size_x, size_y;

			// keep the destination inside the zone
			if (dest_x >= zone[party.zone].w - 2)
				dest_x = zone[party.zone].w - 2;
			if (dest_x <= 1)
				dest_x = 1;
			if (dest_y >= zone[party.zone].h - 2)
				dest_y = zone[party.zone].h - 2;
			if (dest_y <= 1)
				dest_y = 1;

			// The window covers the visible tiles at the target zoom plus a margin of 10. For
			// example, a quotient of 30.4 gives 30 + 10 = 40 tiles. Odd sizes are rounded up to
			// even so the start tile falls exactly at the centre cell.
			size_x = (int)(GAME_W / (FISH_TS * camera.zoom_target)) + 10;
			size_y = (int)(GAME_H / (FISH_TS * camera.zoom_target)) + 10;

			if ((int)size_x % 2 != 0) size_x++;
			if ((int)size_y % 2 != 0) size_y++;
			if (size_x > 80) size_x = 80;
			if (size_y > 80) size_y = 60;
			// start_x and start_y map window cells to zone tiles: window cell (i, j) is zone tile
			// (start_x + i, start_y + j).
			start_x = (int)(sx - size_x / 2);
			start_y = (int)(sy - size_y / 2);

			route_end_npc = 0;

			path_done = false;

			for (j = 0; j < size_y; j++)
			{
				for (i = 0; i < size_x; i++)
				{
					path[i, j].parent_x = -1;
					path[i, j].parent_y = -1;

					path[i, j].solid = BLOCK_HARD;
					path[i, j].check = 0;

					path[i, j].routed = -1;

					// Cells outside the zone interior stay BLOCK_HARD, so the search cannot leave
					// the map.
					if ((start_x + i >= 1 && start_x + i < zone[party.zone].w - 1 && start_y + j >= 1 && start_y + j < zone[party.zone].h - 1))
					{
						path[i, j].solid = grid[start_x + i, start_y + j].solid;

						if (party.vehicle == 2)
							path[i, j].solid = BLOCK_NONE;

						path[i, j].speed = grid[start_x + i, start_y + j].speed_mod;

						// A solid or port-bearing NPC that is alive marks its cell as its index +
						// 1. The later NPC test depends on these marks being above BLOCK_HARD, and
						// it recovers the NPC with solid - 1. Vehicle 2 skips both this and tile
						// solidity.
						if (grid[start_x + i, start_y + j].npc > 0 && party.vehicle != 2)
						{
							if (npc[grid[start_x + i, start_y + j].npc].solid > 0 || npc[grid[start_x + i, start_y + j].npc].port.zone >= 0)
							{
								if (npc[grid[start_x + i, start_y + j].npc].status != SScreen.STATUS_DEAD)
								{
									path[i, j].solid = grid[start_x + i, start_y + j].npc + 1;
								}
							}
						}

					}

					path[i, j].f = path[i, j].g = path[i, j].h = 0;
				}
			}

			// The start tile is always the centre cell, and the route walk back ends there.
			center_x = next_x = (int)(size_x / 2);
			center_y = next_y = (int)(size_y / 2);

			path[center_x, center_y].check = 1;

			// p and r are the destination converted into window cells.
			p = dest_x - start_x;
			r = dest_y - start_y;

			x = y = -1;
			best_found_x = -1;
			best_found_y = -1;

			if (p < 0 || r < 0 || p >= 80 || r >= 60)
			{
				// destination is outside the load screen area, so we didn't load the pathing stuff... 
				return;
			}

			if (path[p, r].solid > BLOCK_HARD)  
			{
				// destination is inside an NPC - such as a shopkeeper

				// set the actual destination as the npc_id instead, so we only consider paths near that npc
				int dest_npc_id = path[p, r].solid - 1;

				// shopkeepers have this stuff, so the shopkeeper can get to their desk before you do and not look silly
				// (of course, this only works if you're not stopped... ) but that should generally be the case
				if (npc[dest_npc_id].shop != 0)
				{
					// For a shopkeeper, the goal first moves one tile toward the first neighbour
					// whose layer-1 base tile has connect set, checking below, above, right and
					// left in that order. It then moves one more tile in the direction set by the
					// NPC's face_required.
					if (base_tile[grid[dest_x, dest_y + 1].base_tile[1]].connect > 0)
						dest_y = dest_y + 1;
					else if (base_tile[grid[dest_x, dest_y - 1].base_tile[1]].connect > 0)
						dest_y = dest_y - 1;
					else if (base_tile[grid[dest_x + 1, dest_y].base_tile[1]].connect > 0)
						dest_x = dest_x + 1;
					else if (base_tile[grid[dest_x - 1, dest_y].base_tile[1]].connect > 0)
						dest_x = dest_x - 1;
				}

				route_end_npc = dest_npc_id;

				if (npc[route_end_npc].face_required == SScreen.FACE_UP)
					dest_y = dest_y - 1;
				else if (npc[route_end_npc].face_required == SScreen.FACE_DOWN)
					dest_y = dest_y + 1;
				else if (npc[route_end_npc].face_required == SScreen.FACE_LEFT)
					dest_x = dest_x - 1;
				else if (npc[route_end_npc].face_required == SScreen.FACE_RIGHT)
					dest_x = dest_x + 1;

				// The goal has moved, so recompute its window-relative coordinates and check them
				// against the window again before indexing.
				p = dest_x - start_x;
				r = dest_y - start_y;

				if (p < 0 || r < 0 || p >= 80 || r >= 60)
					return;

				path[p, r].solid = BLOCK_NONE;  //give temporary extra space here for the final dest
			}

			// start with the starting square and keep checking adjacent squares until we're done

			while (true)
			{
				x = next_x;
				y = next_y;

				// Only the four orthogonal neighbours are expanded, because of i == 0 || j == 0
				// without both being 0. The window's outer ring is never entered.
				for (j = -1; j < 2; j++)
				{
					for (i = -1; i < 2; i++)
					{
						if (i == 0 || j == 0)
						{
							if (!(i == 0 && j == 0))
							{
								next_x = x + i;
								next_y = y + j;

								if (next_x > 0 && next_x < size_x - 1 && next_y > 0 && next_y < size_y - 1)
								{
									// Any blocked cell, including one holding an NPC, is marked
									// CHECK_BAD and never opened.
									if (path[next_x, next_y].solid > BLOCK_NONE)
									{
										path[next_x, next_y].check = SScreen.CHECK_BAD;
									}
									else
									{
										if (path[next_x, next_y].check <= SScreen.CHECK_OPEN)
										{
											// Calculate movement cost (g)
											if (path[next_x, next_y].speed > 1 && party.vehicle != SScreen.VEHICLE_BOAT)
												best_c = 3 + path[x, y].g;       // move cost for speed boost = 3
											else if (path[next_x, next_y].speed < 1 && party.vehicle != SScreen.VEHICLE_BOAT)
												best_c = 17 + path[x, y].g;      // move cost for speed bad = 17
											else
												best_c = 10 + path[x, y].g;     // normal move cost = 10

											// Calculate h value (how close it gets us to the destination point)
											dif = System.Math.Abs(p - next_x) * 10 + System.Math.Abs(r - next_y) * 10;
											best_full = best_c + dif;

											dif2 = System.Math.Abs(sx - (next_x + start_x)) + System.Math.Abs(sy - (next_y + start_y));

											// This keeps the smallest h seen so far. When two
											// cells tie on h, the one with the smaller Manhattan
											// distance from the start wins.
											if (dif <= best_found_x || best_found_x == -1)
											{
												if (dif < best_found_x || dif2 < best_found_y || best_found_x == -1)
												{
													best_found_x = dif;
													best_found_y = dif2;
												}
											}

											// An already open cell is re-parented only when the
											// new total f is strictly lower.
											if (path[next_x, next_y].check == SScreen.CHECK_OPEN)
											{
												if (best_full < path[next_x, next_y].f)
												{
													path[next_x, next_y].parent_x = x;
													path[next_x, next_y].parent_y = y;
													path[next_x, next_y].g = (int)best_c;
													path[next_x, next_y].h = (int)dif;
													path[next_x, next_y].f = (int)best_full;
												}
											}
											else
											{
												// previously unchecked
												path[next_x, next_y].g = (int)best_c;
												path[next_x, next_y].h = (int)dif;
												path[next_x, next_y].f = (int)best_full;
												path[next_x, next_y].parent_x = x;
												path[next_x, next_y].parent_y = y;

												path[next_x, next_y].check = SScreen.CHECK_OPEN;
											}

										}
									}
								}
							}
						}
					}
				}



				path[x, y].check = SScreen.CHECK_CLOSE;

				best_c = 0;
				next_x = next_y = -1;

				// loop through the path, looking for something we haven't checked
				for (j = 0; j < size_y; j++)
				{
					for (i = 0; i < size_x; i++)
					{
						if (path[i, j].check == SScreen.CHECK_OPEN)
						{
							if (path[i, j].f > 0 && path[i, j].solid == BLOCK_NONE)
							{
								if (path[i, j].f < best_c || best_c == 0)
								{
									best_c = path[i, j].f;

									next_x = i;
									next_y = j;
								}
							}
						}

					}
				}


				// while we haven't made it to our destination, and continue to find squares
				if ((best_c == 0 || (x == p && y == r)))
					break;
			}


			// The loop only ends on the goal cell if a route reached it.
			if (!(x != p || y != r))
			{
				// we had a route

				// count the steps back to the centre; a route that does not fit the route array is not used
				i = 0;
				next_x = x;
				next_y = y;
				while (!(next_x == center_x && next_y == center_y))
				{
					j = path[next_x, next_y].parent_x;
					next_y = path[next_x, next_y].parent_y;
					next_x = j;
					i++;
				}

				if (i >= 250)
					return;

				// party.route is replaced even when npc_id is nonzero. In that case only routed
				// and the reached flag of the final entry are written.
				party.route = new route_struct[250];

				for (step = 0; step < 250; step++)
				{
					if (npc_id == 0)
						party.route[step].active = false;
				}

				step = 0;

				path_done = true;

				// Walk parents from the goal back to the centre. party.route is therefore filled
				// goal first, start last. Routes over 250 steps were turned away above.
				while (true)
				{
					// routed records each cell's step index, counting from the goal.
					path[x, y].routed = step;

					if (npc_id == 0)
					{
						party.route[step].active = true;
						party.route[step].reached = false;
						// Tiles are turned into world pixels at 32 per tile. For example, zone
						// tile 12 becomes 384.
						party.route[step].x = (start_x + x) * 32;
						party.route[step].y = (start_y + y) * 32;
					}

					if (x == center_x && y == center_y)
					{
						// The last entry written, which is the start tile, is the one marked
						// reached.
						party.route[step].reached = true;

						// found our route
						return;
					}
					else
					{
						// work backwards down parent_x and parent_y from our destination
						p = path[x, y].parent_x;
						r = path[x, y].parent_y;

						x = p;
						y = r;
					}

					step++;
				}

			}
		}

		/// <summary>
		/// Returns a random integer within amount ± amount·spread, keeping the sign of amount and
		/// never returning 0 when amount is nonzero. For example, amount -10 with spread 0.2 gives
		/// low 8 and high 12, then a pick from 8–12 that is negated. Amount 0.3 with spread 0
		/// rounds to 0 and is raised to 1.
		/// </summary>
		private int get_spread_result(float amount, float spread)
		{
			float f;
			int low, high;

			f = System.Math.Abs(amount);

			low = (int)(f - (f * spread));
			high = (int)(f + (f * spread));

			if (low < 0)
				low = 0;

			if (high < 0)
				high = 0;

			// random.Next() is never negative, so the modulo yields 0..(high - low) inclusive.
			int result = low + (random.Next() % (System.Math.Abs(high - low) + 1));

			if (amount < 0)
				result *= -1;

			if (result < 1 && amount > 0)
				result = 1;

			if (result > -1 && amount < 0)
				result = -1;

			return result;
		}

		/// <summary>
		/// Interns text into strpack and returns its index. Index 0 is returned for null, empty, or
		/// when no slot is left, and slots are searched from 1.
		/// </summary>
		public int add_strpack(string text)
		{
			if (text == null)
				return 0;

			if (text == "")
				return 0;

			for (int x = 1; x < MAX_STR; x++)
			{
				if (strpack[x].active == 1)
				{
					if (strpack[x].text == text)
					{
						return x;
					}
				}

				// The scan returns at the first inactive slot, so only active entries before the
				// first gap are compared for a match.
				if (strpack[x].active == 0)
				{
					strpack[x].text = text;
					strpack[x].active = 1;

					last_str = x;
					return x;
				}
			}

			return 0;
		}

		/// <summary>
		/// Polls keyboard, mouse and touch once. It settles which input type is active, then
		/// updates click (0 idle, 1 just pressed, 2 held, 3 released for one poll, -1 waiting for
		/// release), click_x and click_y in game-view coordinates, and the input_button entries.
		/// </summary>
		public void get_input()
		{
			// Direction buttons are rebuilt from scratch on every poll. An entry holding -1 is
			// left as it is.
			if (input_button[SScreen.BUTTON_UP] != -1)
				input_button[SScreen.BUTTON_UP] = 0;

			if (input_button[SScreen.BUTTON_DOWN] != -1)
				input_button[SScreen.BUTTON_DOWN] = 0;

			if (input_button[SScreen.BUTTON_LEFT] != -1)
				input_button[SScreen.BUTTON_LEFT] = 0;

			if (input_button[SScreen.BUTTON_RIGHT] != -1)
				input_button[SScreen.BUTTON_RIGHT] = 0;

			//#hmm  this is kind of hacky code to fix the ad problem
			// keyboard while FISH.NET is changing focus will get confused..
			if (GameIsActive == false)
				return;

			KeyboardState k;
			Microsoft.Xna.Framework.Input.MouseState m;
			TouchCollection t;

			k = Keyboard.GetState();
			m = Mouse.GetState();
			t = TouchPanel.GetState();

			// A reset request, a mode active for under 0.1 s, or a mode hold clears the input type
			// and every button, BUTTONS + 1 entries in all.
			if (click_input == INPUT_RESET || mode.dur < 0.1f || mode.hold > 0)
			{
				click_input = INPUT_NONE;

				for (int btn = 0; btn < SScreen.BUTTONS + 1; btn++)
				{
					input_button[btn] = 0;
				}
			}
			else
			{
				// we've already selected an input type..
				if (IsMobile())
				{
					// don't check for new input types since we're mobile

					if (click_input != INPUT_TOUCH)
					{
						Log("get_input() - input = TOUCH (mobile)");
					}

					click_input = INPUT_TOUCH;

					for (int btn = 0; btn < SScreen.BUTTONS + 1; btn++)
					{
						input_button[btn] = 0;
					}
				}
				else
				{
					// maybe we should reset our active input type?  

					if (click_input != INPUT_TOUCH)
					{
						if (t.Count > 0 || TouchPanel.IsGestureAvailable)
						{
							click_input = INPUT_TOUCH;
							Log("get_input() - input = TOUCH");

							for (int btn = 0; btn < SScreen.BUTTONS + 1; btn++)
							{
								input_button[btn] = 0;
							}
						}
					}
					if (click_input != INPUT_MOUSE)
					{
						// Simulated clicks and a disabled A button stop a mouse move from taking
						// over the input type.
						if (click_simulated == false)
						{
							if (input_button[SScreen.BUTTON_A] != SScreen.BUTTON_DISABLED)
							{
								if (m.X != last_mouse_x || m.Y != last_mouse_y || m.LeftButton == ButtonState.Pressed || m.LeftButton == ButtonState.Pressed)
								{
									click_input = INPUT_MOUSE;
									Log("get_input() - input = MOUSE");

									for (int btn = 0; btn < SScreen.BUTTONS + 1; btn++)
									{
										input_button[btn] = 0;
									}
								}
							}
						}
					}
					if (click_input != INPUT_KEYBOARD)
					{
						if (k.GetPressedKeyCount() > 0)
						{
							click_input = INPUT_KEYBOARD;
							Log("get_input() - input = KEYBOARD");

							for (int btn = 0; btn < SScreen.BUTTONS + 1; btn++)
							{
								input_button[btn] = 0;
							}
						}
					}
				}
			}

			// The last mouse position is kept so that the next poll can detect movement.
			last_mouse_x = m.X;
			last_mouse_y = m.Y;

			click_simulated = false;


			// A release (3) lasts for exactly one poll before returning to idle.
			if (click == 3)
			{
				click = 0;
			}

			// since they may have switched input from touch to keyboard, we don't check for touch/KBD/Mouse in the following code
			// that  is done above

			if (click_input == INPUT_MOUSE)
			{
				if (base.IsMouseVisible)
				{
					click_x = m.X;
					click_y = m.Y;

					// Mouse click states: 0 becomes 1 on press, 1 becomes 2 while held, and a
					// release turns any positive state into 3 and -1 into 0.
					if (m.LeftButton == ButtonState.Pressed && click == 1 && click != -1)
					{
						click = 2;
					}
					else if (m.LeftButton == ButtonState.Pressed && click == 0 && click != -1)
					{
						click = 1;
					}
					else if (m.LeftButton != ButtonState.Pressed)
					{
						if (click == -1)
						{
							click = 0;
						}
						else if (click > 0)
						{
							click = 3;
						}
					}

					// Convert click_x and click_y based on the game view bounding rectangle.. this converts actual screen coordinates to our virtual game view coordinates
					click_x -= game_view.X;
					click_y -= game_view.Y;

					click_x = (int)(click_x / game_view_scale_x);
					click_y = (int)(click_y / game_view_scale_y);
				}
			}

			// Queued gestures are read and discarded; touch state comes only from the touch
			// collection.
			while (TouchPanel.IsGestureAvailable)
				TouchPanel.ReadGesture();

			if (click_input == INPUT_TOUCH)
			{
				// Convert raw coordinates to game viewport.. Set click(_x,_y) to game coordinates
				if (click != -1)
				{
					click = 0;
				}

				int button_found = 0;
				int clear_button_a = 0;
				// Read multitouch inputs?
				foreach (var touchLocation in t)
				{
					if (touchLocation.State == TouchLocationState.Moved && click != -1)
					{
						click_x = (int)touchLocation.Position.X;
						click_y = (int)touchLocation.Position.Y;

						if (click != -1)
						{
							click = 2;
						}
					}
					else if (touchLocation.State == TouchLocationState.Pressed && click != -1)
					{
						click_x = (int)touchLocation.Position.X;
						click_y = (int)touchLocation.Position.Y;

						click = 1;

						Log("get_input() - touch click at raw " + click_x + "," + click_y);

					}
					else if (touchLocation.State == TouchLocationState.Released)
					{
						click_x = (int)touchLocation.Position.X;
						click_y = (int)touchLocation.Position.Y;

						if (click == -1)
						{
							click = 0;
						}
						else
							click = 3;
					}

					click_x -= game_view.X;
					click_y -= game_view.Y;

					click_x = (int)(click_x / game_view_scale_x);
					click_y = (int)(click_y / game_view_scale_y);

					if (click == 1)
					{
						Log("get_input() - touch click translated to " + click_x + "," + click_y);
					}

					// In full-touch map mode, a touch on the virtual d-pad square picks a
					// direction by its angle from the pad centre. For example, a touch straight
					// below the centre gives 180, which is down. A touch on the action square
					// drives BUTTON_A.
					if (setting[7].val == FULL_TOUCH)
					{
						if (mode.id == SScreen.MODE_MAP)
						{
							if (!focused)
							{
								if (click == 1 || click == 2 || click == 3)
								{
									Rectangle touch_rect = new Rectangle(click_x, click_y, 1, 1);

									if (touch_rect.Intersects(new Rectangle((int)(c_dpad_x - c_size / 2), (int)(c_dpad_y - c_size / 2), (int)c_size, (int)c_size)))
									{
										button_found = 1;
										float c_angle = get_angle(c_dpad_x, c_dpad_y, click_x, click_y);

										if (c_angle >= 45f && c_angle < 135f)
										{
											input_button[SScreen.BUTTON_RIGHT] = 1;
										}
										else if (c_angle >= 135 && c_angle < 225)
										{
											input_button[SScreen.BUTTON_DOWN] = 1;
										}
										else if (c_angle >= 225 && c_angle < 315)
										{
											input_button[SScreen.BUTTON_LEFT] = 1;
										}
										else
										{
											input_button[SScreen.BUTTON_UP] = 1;
										}


									}
									else if (touch_rect.Intersects(new Rectangle((int)(c_action_x - c_size_action / 2), (int)(c_action_y - c_size_action / 2), (int)c_size_action, (int)c_size_action)))
									{
										button_found = 1;
										clear_button_a = 1;

										if (click == 1)
										{
											input_button[SScreen.BUTTON_A] = 1;    // push up to start
										}
										else if (click == 2)
										{
											input_button[SScreen.BUTTON_A] = 2;   // is held down
										}
										else
										{
											input_button[SScreen.BUTTON_A] = -1;     // was released
										}
									}
								}
							}
						}
					}
				}

				// BUTTON_A is cleared on every touch poll unless the action square was touched.
				if (clear_button_a == 0)
				{
					input_button[SScreen.BUTTON_A] = 0;
				}
				// A touch that hit a virtual control does not also count as a tap on the game
				// view.
				if (button_found == 1)
				{
					if (click != -1)
						click = 0;
				}
			}

			// moved down here since we switch input type if they just moved mouse
			bool any_key = false;
			if (click_input == INPUT_KEYBOARD)
			{
				int[] dir = new int[] { SScreen.BUTTON_LEFT, SScreen.BUTTON_RIGHT, SScreen.BUTTON_UP, SScreen.BUTTON_DOWN };
				Keys[] k_dir = new Keys[] { Keys.Left, Keys.Right, Keys.Up, Keys.Down };
				Keys[] w_dir = new Keys[] { Keys.A, Keys.D, Keys.W, Keys.S };

				for (int d = 0; d < 4; d++)
				{
					// Arrow keys and WASD both drive directions. A disabled direction stays
					// disabled while its key is held and goes back to 0 only once the key is up.
					if ((k.IsKeyDown(k_dir[d]) || k.IsKeyDown(w_dir[d])) == true)
					{
						any_key = true;
						if (input_button[dir[d]] != SScreen.BUTTON_DISABLED)
							input_button[dir[d]] = 1;
					}
					else
					{
						if (input_button[dir[d]] == SScreen.BUTTON_DISABLED)
							input_button[dir[d]] = 0;
					}
				}

				int[] cur_k = new int[] { SScreen.BUTTON_A, SScreen.BUTTON_ITEMS, SScreen.BUTTON_ESC, SScreen.BUTTON_EQUIP, SScreen.BUTTON_FIGHT_BACK, SScreen.BUTTON_FIGHT_MAGIC, SScreen.BUTTON_STATUS, SScreen.BUTTON_SAVE };
				Keys[] k_cur = new Keys[] { Keys.Enter, Keys.I, Keys.Back, Keys.M, Keys.O, Keys.L, Keys.C, Keys.OemPlus };

				// Action keys go 0 to 1 on the first poll down, then to -1 while still held, and
				// back to 0 on release. A press therefore reports 1 for only one poll.
				for (int c = 0; c < cur_k.Length; c++)
				{
					if ((k.IsKeyDown(k_cur[c])) && input_button[cur_k[c]] == 0)
					{
						any_key = true;
						input_button[cur_k[c]] = 1;
					}
					else if (k.IsKeyDown(k_cur[c]) && input_button[cur_k[c]] == 1)
					{
						any_key = true;
						input_button[cur_k[c]] = -1;
					}
					else if (!k.IsKeyDown(k_cur[c]) && input_button[cur_k[c]] == -1)
					{
						input_button[cur_k[c]] = 0;
					}
				}

				if (!any_key)
				{
					click = 0;
				}

				// show_extras_key latches F1, so holding F1 toggles show_extras only once until
				// the key is released.
				if (admin > 0)
				{
					if (show_extras_key != 0)
					{
						if (!k.IsKeyDown(Keys.F1))
							show_extras_key = 0;
					}
					else
					{
						if (show_extras_key == 0)
						{
							if (k.IsKeyDown(Keys.F1))
							{
								show_extras = !show_extras;
								show_extras_key = 1;
								Log("SHOW EXTRAS: " + show_extras);
							}
						}
					}
				}
			}

			// BUTTON_A is freed from -1 once the BUTTON_A2 key is not down.
			if (k.IsKeyDown(SScreen.BUTTON_A2) == false && input_button[SScreen.BUTTON_A] == -1)
			{
				input_button[SScreen.BUTTON_A] = 0;
				if (click_input == INPUT_KEYBOARD)
					click = 0;
			}

			// back_pressed forces BUTTON_ESC to 1 on every poll while it stays set.
			if (back_pressed == true)
			{
				Log("Back pressed");
				input_button[SScreen.BUTTON_ESC] = 1;
			}

		}

		/// <summary>
		/// Advances every active display item for one frame, frees those that have finished, and
		/// lowers disp_limit to just past the last active slot. Time steps are capped at 0.5 s. A
		/// paused fight freezes everything while in fight mode.
		/// </summary>
		private void handle_disp(float timeTotal, float timeDelta)
		{
			int x, y, start_disp, last_active, tile_id;

			if (timeDelta > 0.5f)
				timeDelta = 0.5f;

			if (fight_paused)
			{
				if (mode.id == SScreen.MODE_FIGHT)
				{
					return;
				}
			}

			disp_count = 0;
			last_active = 0;

			start_disp = 0;

			// disp_limit is re-read on each pass, so a trail piece added at a higher slot during
			// this loop is also advanced in the same frame.
			for (x = start_disp; x < disp_limit; x++)
			{
				if (disp[x].active == true)
				{
					disp_count++;

					// Items waiting for a fight thread are counted and keep disp_limit, but do not
					// advance.
					if (disp[x].waiting_for_thread_to_start > 0)
					{
						last_active = x;
						continue;
					}


					disp[x].active = update_loc(ref disp[x].loc, timeTotal, timeDelta);

					if (disp[x].active == false)
					{
						// When an item finishes, it releases the first active fight thread waiting
						// on the same token, and only that one.
						if (disp[x].will_trigger_thread_when_done > 0)
						{
							for (y = 0; y < SScreen.MAX_FIGHT_THREADS; y++)
							{
								if (fight_thread[y].active)
								{
									if (fight_thread[y].waiting_for_disp_to_end > 0)
									{
										if (fight_thread[y].waiting_for_disp_to_end == disp[x].will_trigger_thread_when_done)
										{
											fight_thread[y].waiting_for_disp_to_end = 0;
											break;
										}
									}
								}
							}
						}

						disp[x].active = false;
					}
					else
					{
						last_active = x;

						if (disp[x].loc.hold == 0)
						{
							// A queued sound plays once, on the first update after any hold, and
							// is then cleared.
							if (disp[x].sound >= 0)
							{
								que_sound(disp[x].sound);
								disp[x].sound = -1;
							}

							if (disp[x].trail > 0)
							{
								disp[x].last_trail += timeDelta;

								// A trail piece is spawned each time the item travels one tile,
								// with a floor of 0.025 s between pieces. For example, speed_pps
								// of 10·FISH_TS gives a piece every 0.1 s.
								float fps = (1 / (disp[x].loc.speed_pps / FISH_TS));
								if (fps < 0.025f)
									fps = 0.025f;

								if (disp[x].last_trail > (fps) && disp[x].loc.speed_pps > 0)
								{
									disp[x].last_trail = 0;

									tile_id = disp[x].trail;

									Rectangle r = new Rectangle((int)disp[x].loc.cur.x, (int)disp[x].loc.cur.y, tile[tile_id].rect.Width, tile[tile_id].rect.Height);

									// The trail piece expires after 0.35 s. The
									// returned slot is used as is; when every slot is busy it is
									// 0.
									y = add_disp(ref r, tile_id, "", 0.35f, disp[x].loc.scale, disp[x].loc.scale);

									disp[y].world = disp[x].world;
									disp[y].loc.showing_rot = true;
									// Each trail piece gets a random spin of -350 to 349 degrees
									// per second.
									disp[y].loc.spin_ps = -350 + (random.Next() % 700);
									disp[y].loc.alpha = disp[x].trail_alpha * (disp[x].loc.alpha_mod * disp[x].loc.alpha);
									disp[y].loc.fade_in = false;
								}
							}
						}
					}
				}
			}

			// last_active starts at 0, so the limit never drops below 1.
			disp_limit = last_active + 1;
		}

		/// <summary>
		/// Advances one loc by timeDelta and returns false when it has expired or reached its
		/// target with end_target set. During a hold it only counts down; otherwise it moves,
		/// applies physics, scales, rotates and sets alpha_mod, and advances dur last.
		/// </summary>
		private bool update_loc(ref loc_struct loc, float timeTotal, float timeDelta)
		{
			// At the highest game speed fights run 1.5× faster. This is applied before the 0.5 s
			// cap, so the cap still holds.
			if (setting[SScreen.NSTG_GAME_SPEED].val == HIGHEST_SPEED)
			{
				if (mode.id == SScreen.MODE_FIGHT)
				{
					timeDelta *= 1.5f;
				}
			}

			if (timeDelta > 0.5f)
				timeDelta = 0.5f;

			// Time past the end of a hold is added to dur. For example, hold 0.05 with a delta of
			// 0.1 adds 0.05 to dur. The loc does not move on that frame.
			if (loc.hold > 0)
			{
				loc.hold -= timeDelta;
				if (loc.hold < 0)
				{
					loc.dur += -loc.hold;
					loc.hold = 0;
				}
				return true;
			}

			// expires 0 means the loc never expires.
			if (loc.expires > 0 && loc.dur >= loc.expires)
				return false;

			if (loc.speed_increase != 0)
			{
				loc.speed_pps += loc.speed_increase * timeDelta;
			}

			float dist, two_way_angle;
			vector2 v;

			if (loc.targeted)
			{
				dist = get_distance(loc.cur.x, loc.cur.y, loc.target.x, loc.target.y);

				// Reaching within one rect width of the target ends targeting.
				if (dist < loc.rect.Width)
				{
					loc.targeted = false;
					if (loc.end_target)
					{
						return false;
					}
				}
				else
				{
					// calculate angle of our target
					float dest_angle = get_angle(loc.cur.x, loc.cur.y, loc.target.x, loc.target.y);

					if (dist < loc.rect.Width + 50)
					{
						// snap to it
						loc.move_angle = dest_angle;
					}
					else
					{
						// keep the current angle within 0..360 before turning

						if (loc.move_angle >= 360)
						{
							// The angle is folded into range through an int cast, which drops its
							// fractional part.
							loc.move_angle = (int)loc.move_angle % 360;
						}

						if (loc.move_angle < 0)
						{
							loc.move_angle = 360 - ((int)-loc.move_angle % 360);
						}

						// The turn per frame is turn_ps scaled by this frame's travel as a
						// fraction of the remaining distance, capped at 1. For example, speed 200
						// with delta 0.05 covers 10 px; against a distance of 100 that is 0.1, and
						// with turn_ps 45 the turn is 4.5 degrees. The turn direction comes from
						// the sign of turn_ps alone.
						two_way_angle = (loc.speed_pps * timeDelta) / (dist * 1);
						if (two_way_angle > 1)
							two_way_angle = 1;
						else if (two_way_angle < 0)
							two_way_angle = 0;

						two_way_angle = loc.turn_ps * two_way_angle;

						// If the turn would pass dest_angle in the direction of turning, the angle
						// snaps to it.
						if ((loc.move_angle + two_way_angle < dest_angle && loc.turn_ps < 0) || (loc.move_angle + two_way_angle > dest_angle && loc.turn_ps > 0))
						{
							loc.move_angle = dest_angle;
						}
						else
						{
							loc.move_angle += two_way_angle;
						}
					}
				}
			}

			if (loc.speed_pps != 0)
			{
				v = get_location(loc.cur.x, loc.cur.y, loc.move_angle, loc.speed_pps * timeDelta);
				loc.cur.x = v.x;
				loc.cur.y = v.y;
			}

			// Independent of the heading, velocity move is integrated from acc and then moves the
			// position. two_way_angle is reused as scratch for the y step.
			loc.move.x += loc.acc.x * timeDelta;
			loc.move.y += loc.acc.y * timeDelta;

			loc.cur.x += loc.move.x * timeDelta;

			two_way_angle = loc.move.y * timeDelta;

			loc.cur.y += two_way_angle;

			// Moving downward past a nonzero floor lands the loc: it clamps to the floor and stops
			// all motion and spin.
			if (two_way_angle > 0 && loc.cur.y > loc.floor && loc.floor != 0)
			{
				loc.cur.y = loc.floor;
				loc.speed_pps = 0;
				loc.move.x = loc.move.y = loc.acc.x = loc.acc.y = 0;
				loc.spin_ps = loc.show_rot = 0;
			}

			// scale steps by scale_ps and is clamped at scale_target. The sign of scale_ps, set in
			// add_disp, decides the direction.
			if (loc.scale_target != loc.scale)
			{
				if (loc.scale_target > loc.scale)
				{
					loc.scale += loc.scale_ps * timeDelta;
					if (loc.scale >= loc.scale_target)
						loc.scale = loc.scale_target;
				}
				else
				{
					loc.scale += (loc.scale_ps * timeDelta);
					if (loc.scale <= loc.scale_target)
						loc.scale = loc.scale_target;
				}
			}

			if (loc.showing_rot)
			{
				loc.show_rot += loc.spin_ps * timeDelta;
			}
			else
			{
				loc.show_rot = loc.move_angle;
			}

			// alpha_mod is rebuilt on every update, so fades do not carry over between frames.
			loc.alpha_mod = 1;

			if (loc.fade_in)
			{
				// Fade-in gives dur / fade_in_dur, capped at 1. For example, dur 0.25 with
				// fade_in_dur 0.5 gives 0.5. On the first update dur is 0, so alpha_mod is 0.
				two_way_angle = loc.fade_in_dur - loc.dur;

				if (two_way_angle <= loc.fade_in_dur)
				{
					loc.alpha_mod = (loc.dur) / loc.fade_in_dur;
				}

				if (loc.alpha_mod > 1.0f)
				{
					loc.alpha_mod = 1.0f;
				}
			}

			if (loc.fade && loc.expires > 0)
			{
				// During the last fade_dur seconds, alpha drops toward 0; this overrides the
				// fade-in value. For example, expires 2, fade_dur 1 and dur 1.5 give 0.5.
				two_way_angle = loc.expires - loc.dur;

				if (two_way_angle < loc.fade_dur)
				{
					loc.alpha_mod = (two_way_angle) / loc.fade_dur;
				}

				if (loc.alpha_mod < 0)
				{
					loc.alpha_mod = 0;
				}
			}

			loc.dur += timeDelta;

			return true;
		}


		/// <summary>
		/// Claims the first free disp slot and resets every field to defaults: fade in over 0.5 s,
		/// fade out over the final second, turn 45 degrees per second, and ending on reaching the
		/// target. It returns the slot, or 0 when none is free.
		/// </summary>
		private int add_disp(ref Rectangle rect, int t, string text, float expires, float scale_start, float scale_end)
		{
			int free = -1, x;

			for (x = 0; x < MAX_DISP; x++)
			{
				if (disp[x].active == false)
				{
					free = x;
					break;
				}
			}

			if (free < 0)
				return 0;

			disp[free].active = true;
			disp[free].loc.rect.Width = rect.Width;
			disp[free].loc.rect.Height = rect.Height;

			// The stored rect is offset by half its size from the given point, while cur stays at
			// the point itself.
			disp[free].loc.rect.X = rect.X - (disp[free].loc.rect.Width / 2);
			disp[free].loc.rect.Y = rect.Y + (disp[free].loc.rect.Height / 2);

			disp[free].tile = t;

			disp[free].text = "";
			if (text != null)
				disp[free].text += text;

			disp[free].text_color = SScreen.DISP_DMG;

			disp[free].loc.acc.x = 0;
			disp[free].loc.acc.y = 0;
			disp[free].loc.move.x = 0;
			disp[free].loc.move.y = 0;

			disp[free].loc.cur.x = rect.X;
			disp[free].loc.cur.y = rect.Y;

			disp[free].loc.alpha = 1.0f;
			disp[free].loc.alpha_mod = 0.0f;

			disp[free].loc.dur = 0;
			disp[free].loc.expires = expires;

			disp[free].loc.fade = true;
			disp[free].loc.fade_dur = 1;

			disp[free].loc.fade_in = true;
			disp[free].loc.fade_in_dur = 0.5f;

			disp[free].loc.hold = 0;
			disp[free].loc.move_angle = 0;
			disp[free].loc.showing_rot = false;
			disp[free].loc.show_rot = 0;
			disp[free].loc.speed_increase = 0;
			disp[free].loc.speed_pps = 0;
			disp[free].loc.spin_ps = 0;
			disp[free].world = false;
			disp[free].loc.floor = 0;

			disp[free].sound = -1;
			disp[free].loc.scale = scale_start;
			disp[free].loc.scale_target = scale_end;
			disp[free].trail = 0;
			disp[free].last_trail = 0;
			disp[free].trail_alpha = 1;

			disp[free].waiting_for_thread_to_start = 0;

			disp[free].loc.turn_ps = 45;

			disp[free].loc.targeted = false;

			disp[free].loc.end_target = true;

			disp[free].will_trigger_thread_when_done = 0;
			float g_cd;

			// The scale change is spread evenly over the lifetime, or over one second when expires
			// is 0. For example, going from 1 to 2 with expires 0.5 gives 2 per second.
			if (disp[free].loc.expires == 0)
				g_cd = 1;
			else
				g_cd = disp[free].loc.expires;

			disp[free].loc.scale_ps = (disp[free].loc.scale_target - disp[free].loc.scale) / g_cd;

			// Raising disp_limit makes handle_disp reach the new slot.
			if (free + 1 > disp_limit)
				disp_limit = free + 1;

			return free;
		}

		/// <summary>
		/// Deactivates every slot and sets disp_limit to 0, so handle_disp scans nothing until
		/// add_disp raises it again.
		/// </summary>
		private void clear_disp()
		{
			for (int x = 0; x < MAX_DISP; x++)
			{
				disp[x].active = false;
			}

			disp_limit = 0;
		}
	}
}
