/*
 * Draws one frame of the game. It clears the screen, opens a point-sampled sprite batch and draws
 * the scene for the current mode id. It then walks the window table from index 0 up to 19, drawing
 * each active window's dimming overlay, frame, typed-out text or prompt, extra content and buttons
 * with their borders, labels, tile layers, text and keyboard cues. After the windows come the
 * screen-space display objects, touch controls, file status bars, flash and mode fades, busy text
 * and an ad box, and then the batch ends. draw_window_content picks extra content by window type,
 * and draw_party draws member boxes with bars and buffs and stores each box centre back on the
 * member.
 */
using System;
using Android.Content;
using Android.OS;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Android.Content.PM;
using Android.Views;
using Color = Microsoft.Xna.Framework.Color;

namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The batch opened below stays open through every helper called here and is ended once at
        /// the end, so helpers must draw into it rather than begin their own; the title branch is
        /// the one place that ends and reopens it.
        /// </summary>
        private void render()
		{
			// pres counts buttons drawn this frame, last_active holds the topmost focused window
			// or -1, and blackout holds the highest window that hides everything beneath it.
			int i, j, l, pres = 0, last_active = -1, tile_id, blackout, text_size;
            float alpha, x, y, width, height, cross, cross_y, ax, ay, ol, opacity, opacity2, putrede_x, putrede_y, scale, size;
            string text = "";
            Rectangle rr;

			// Menu, Help, Game Over, Loading
			if (mode.id == 7)
				GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.CornflowerBlue);
			else
				GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

			// Nothing past the clear is drawn unless load_complete is -1 and the game is unpaused.
			if (load_complete == -1 && paused == false) {
				blackout = 0;
				// Keeps the highest index among windows 1 to 18 that either asks for blackout or
				// is a bordered window at least BASE_W by BASE_H that has finished opening
				// (progress 1 or more); later matches overwrite earlier ones, and 0 means no
				// window covers the screen.
				for (i = 1; i < 19; i++) {
					if (window[i].active && window[i].visible) {
						if (window[i].blackout || (window[i].show_border && window[i].wbase.Width >= BASE_W && window[i].wbase.Height >= BASE_H && window[i].progress >= 1)) {
							blackout = i;
						}
					}
				}

				// Deferred mode draws in call order, so each later call lands on top; PointClamp
				// keeps scaled tiles sharp-edged.
				spriteBatch.Begin (SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, null);



				// RENDER -> WORLD MODE

				if (mode.id == 4) {
					// The world scene is skipped while a covering window hides it anyway.
					if (blackout == 0)
						draw_play ();

					// The chat pane shows here only when chat is on and not expanded (chat_expand
					// under 1).
					if (blackout == 0 && show_chat == 1 && chat_expand < 1) {
						if (chat != null) {
							if (mode.id == 4 || mode.id == 5) {
								draw_tile (12, chat_box.X, chat_box.Y, chat_box.Width, chat_box.Height, 0.65f, 0, 0f, 1f);
								// Takes the bottom chat_box-sized slice of the chat render target,
								// moved by offset_chat_y; e.g. a 600 px tall target, a 200 px box
								// and offset 0 sample rows 400 to 599.
								spriteBatch.Draw (renderChat, chat_box, new Rectangle (0, renderChat.Height - chat_box.Height + offset_chat_y, chat_box.Width, chat_box.Height), Microsoft.Xna.Framework.Color.White, 0f, new Vector2 (0f, 0f), SpriteEffects.None, 1);
							}
						}
					}
                } else if (mode.id == 7) {


					if (blackout == 0) {
						// Unlike mode 4, the chat pane here does not depend on chat_expand.
						draw_fish ();
						if (show_chat == 1) {
							if (chat != null) {
								draw_tile (12, chat_box.X, chat_box.Y, chat_box.Width, chat_box.Height, 0.65f, 0, 0f, 1f);
								spriteBatch.Draw (renderChat, chat_box, new Rectangle (0, renderChat.Height - chat_box.Height + offset_chat_y, chat_box.Width, chat_box.Height), Microsoft.Xna.Framework.Color.White, 0f, new Vector2 (0f, 0f), SpriteEffects.None, 1);
							}
						}
					}
				} else if (mode.id == 5) {
					if (blackout == 0)
						draw_fight ();
				} else if (mode.id == 6) {

				} else if (mode.id == 3) { // Store

					tile_id = 30;

				} else if (mode.id == 2) { // Title
					// The title image is drawn with the default sampler instead of PointClamp, so
					// the batch is ended and restarted around it and then reopened with PointClamp
					// for the windows that follow.
					spriteBatch.End ();
					spriteBatch.Begin (SpriteSortMode.Deferred, null, null, null, null, null, null);
					tile_id = 31;
					// Placed by its centre at mid-screen, with the flag argument at 1 as in the
					// other centred draws here.
					draw_tile (tile_id, GAME_W / 2, GAME_H / 2, GAME_W, GAME_H, 1f, 1, 0, 1);
					spriteBatch.End ();
					spriteBatch.Begin (SpriteSortMode.Deferred, null, SamplerState.PointClamp, null, null, null, null);
				}
				
				// Render -> WINDOWS
				pres = 0;
				last_active = -1;
				// Finds the highest-index active, focused window among 1 to 18; it decides which
				// keyboard cursor spins and whether the touch pad shows.
				for (i = 19 - 1; i >= 0; i--) {
					if (window [i].active && i > 0 && i < 19 && window [i].focus) {
						last_active = i;
						break;
					}
				}
				// Windows draw from 0 upward so higher indexes land on top, and those below
				// blackout are skipped; slots 0 and 19 get no frame but still draw text and
				// buttons. The pass stops at once while createFightBG is set.
				for (i = 0; i < 20; i++) {
					if (createFightBG)
						break;

					if (window [i].active && blackout <= i) {
						
						// Draw Window && Controls (Buttons and possibly more)
						if (i > 0 && i < 19 && window[i].visible) {
							if (window [i].show_border || window [i].blackout) {

								// Only a focused window dims the screen behind it: half its open
								// progress normally, full progress for blackout windows, and fully
								// opaque during a mode hold; e.g. a plain focused window at
								// progress 0.6 dims at 0.3.
								if (window[i].focus) {
									alpha = 0.5f * window [i].progress;
									if (window [i].blackout) {
										alpha = 1.00f * window[i].progress;
										if (mode.hold > 0) {
											alpha = 1;
										}
                                    }
                                    draw_tile(12, 0f, 0f, GAME_W, GAME_H, alpha, 0, 0f, 1);
								}

								// Window body
								x = window[i].rect.X;
								y = window[i].rect.Y;
								width = window[i].rect.Width;
								height = window[i].rect.Height;
								if (window[i].show_border) {
									// Frame alpha is open progress times the window's own alpha,
									// so the frame fades in as it opens.
									draw_window ((int)x, (int)y, (int)width, (int)height, window[i].fill_bg, window[i].progress * window[i].alpha, window[i].fill_alpha, window[i].progress, window[i].show_title, window[i].title, window[i].can_cancel);
								}
							}
						}


						// Text Segments
						if (window [i].mode == 1 && window [i].text_segments > 0) {
							// The text area is the window rect inset 4 px per side, pushed down by
							// up to 32 px, scaled by progress, when a title is shown.
							rr = new Rectangle (window [i].rect.X + 4, window [i].rect.Y + 4, window [i].rect.Width - 8, window [i].rect.Height - 8);
							if (window [i].show_title) {
								rr.Y += (int)(32f * window [i].progress);
							}

							// Type-out effect
							text = "";
							// While mode_dur is not negative it counts elapsed time and one
							// character is revealed per 0.05; val3 records the index of the last
							// shown character. E.g. mode_dur 0.2 gives a limit of 4, so the loop
							// breaks at j = 3 with four characters. Reaching the last character
							// without hitting the limit sets mode_dur to -1, so later frames take
							// the full-string branch.
							if (window [i].mode_dur >= 0) {
								for (j = 0; j < window [i].seg [window [i].text_segment].sval.Length; j++) {
									text += window [i].seg [window [i].text_segment].sval.Substring (j, 1);
									window [i].seg [window [i].text_segment].val3 = j;
									if (j + 1 >= window [i].mode_dur / 0.05f) {
										break;
									}
									if (j >= window [i].seg [window [i].text_segment].sval.Length - 1) {
										window [i].mode_dur = -1;
									}
								}
							} else {
								text = window [i].seg [window [i].text_segment].sval;
							}

							draw_text (text, rr, 0, 0, window[i].progress, 2, 0, window[i].progress, true);
						}

						// Prompt
						if (window [i].mode == 0 && window [i].prompt.Length > 0) {
							// The prompt inset grows with progress, and while the window opens the
							// box is scaled by progress and re-centred so it grows from the
							// middle; e.g. a 200 px window at progress 0.5 gives width 196, scaled
							// to 98, moved right by 100 - 49 = 51.
							rr = new Rectangle ((int)(window [i].rect.X + 4f * window [i].progress), (int)(window [i].rect.Y + 4f * window [i].progress), (int)(window [i].rect.Width - 8f * window [i].progress), (int)(window [i].rect.Height - 8f * window [i].progress));

							if (window [i].show_title) {
								rr.Y += (int)(32f * window [i].progress);
							}
							if (window [i].progress != 1) {
								rr.Width = (int)(rr.Width * window [i].progress);
								rr.Height = (int)(rr.Height * window [i].progress);
								rr.X = (int)(rr.X + ((float)window [i].rect.Width / 2 - (float)rr.Width / 2));
								rr.Y = (int)(rr.Y + ((float)window [i].rect.Height / 2 - (float)rr.Height / 2));
							}
							draw_text (window [i].prompt, rr, 1, 0, window [i].progress, 1, 0, window [i].progress, true);
						}

						// Extra content such as party boxes or the map is drawn only while the
						// window status is 0.
						if (window [i].status == 0) {
							draw_window_content (i);
						}

						// Buttons
						for (j = 0; j < 500; j++) {
							l = window [i].button_list [j];
							if (l >= 0 && button [l].active) {
								if (window [i].mode == 0 || button [l].type == 3) {
									pres++;

									cross = cross_y = 0f;
									opacity = window [i].progress;
									// putrede_x and putrede_y are the button's scale factors, 1 at
									// rest; cross and cross_y are the offsets used while the
									// window opens.
									putrede_x = putrede_y = 1;

                                    // click enlarges the button
                                    if (button[l].click_dur > 0)
                                    {
                                        // A click grows the button by half of click_dur / 0.25;
                                        // e.g. click_dur 0.25 makes it 1.5 times as large, and it
                                        // shrinks back as click_dur falls.
                                        putrede_x += (button[l].click_dur / 0.25f) / 2;
                                        putrede_y = putrede_x;
                                    }

                                    // Buttons in status 1 or -1 fade by their own progress instead
                                    // of the window's.
                                    if (button [l].status == 1 || button [l].status == - 1) {
										opacity = button [l].progress;
									}
									// While the window opens, each button is pulled toward the
									// window centre by (1 - progress) of its offset from it and
									// scaled by progress; e.g. a 40 px button at x 160 in a 200 px
									// window has offset 160 - 80 = 80, so at progress 0.5 it moves
									// 40 px left.
									if (window [i].progress != 1) {
										x = button [l].rect.X - (window [i].rect.Width / 2f - button [l].rect.Width / 2f);
										cross -= x * (1 - window [i].progress);
										y = button [l].rect.Y - (window [i].rect.Height / 2f - button [l].rect.Height / 2f);
										cross_y -= y * (1 - window [i].progress);
										putrede_x = putrede_x * window[i].progress;
										putrede_y = putrede_y * window[i].progress;
                                    }

									// Disabled buttons draw at a quarter of the opacity and a
									// negative optional_show drops it to zero; the text check
									// below still tests opacity, not opacity2.
									if (button [l].disabled) {
										opacity2 = opacity * 0.25f;
                                    } else if (button[l].optional_show < 0)
                                    {
                                        opacity2 = 0;
                                    } else
                                    {
                                        opacity2 = opacity;
                                    }
                                    // ax, ay is the button centre on screen; every decoration
                                    // below is placed around it, so the click enlargement grows
                                    // evenly from the centre.
                                    ax = window[i].rect.X + (button[l].rect.X + cross + button [l].rect.Width / 2f);
									ay = window [i].rect.Y + (button [l].rect.Y + cross_y + button [l].rect.Height / 2f);
                                    
									// Borders
									if (button [l].border_style == 2 || button [l].border_style == 1) { // Line, Clear
										width = button [l].rect.Width * putrede_x;
                                        height = button [l].rect.Height * putrede_y;
                                        ol = button[l].border_style == 1 ? 1 : 0;
										draw_tile (13, ax - width / 2, ay - height / 2 - 1, width, 1, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (13, ax - width / 2, ay - height / 2 + height, width, 1, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (13, ax - width / 2 - 1, ay - height / 2 - ol, 1, height + ol * 2, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (13, ax - width / 2 + width, ay - height / 2 - ol, 1, height + ol * 2, opacity2, 0, 0f, button [l].border_color, 1f);
									} else if (button[l].border_style == 3 || button[l].border_style == 4) { // Highlight, Flipped
										width = button [l].rect.Width * putrede_x;
										height = button [l].rect.Height * putrede_y;
										// The frame sits 1 px outside the button at half opacity;
										// style 3 has dark top and left edges with light bottom
										// and right, and style 4 swaps them.
										draw_tile (13, ax - width / 2 - 1, ay - height / 2 - 1, width + 2, 1, opacity2 * 0.5f, 0, 0f, button [l].border_style == 3 ? Color.Black : Color.White, 1f);
										draw_tile (13, ax - width / 2 - 1, ay - height / 2 + height, width + 2, 1, opacity2 * 0.5f, 0, 0f, button [l].border_style == 3 ? Color.White : Color.Black, 1f);
										draw_tile (13, ax - width / 2 - 1, ay - height / 2 - 1, 1, height + 2, opacity2 * 0.5f, 0, 0f, button [l].border_style == 3 ? Color.Black : Color.White, 1f);
										draw_tile (13, ax - width / 2 + width, ay - height / 2 - 1, 1, height + 2, opacity2 * 0.5f, 0, 0f, button [l].border_style == 3 ? Color.White : Color.Black, 1f);
									} else if (button [l].border_style == 5) { // With Corners
										width = button [l].rect.Width * putrede_x;
                                        height = button [l].rect.Height * putrede_y;
                                        // Style 5 is a nine-slice frame from tiles 852 to 860 in
                                        // row order with 8 px pieces outside the button; corners
                                        // and edges are drawn but not the centre slot 856.
                                        ol = 8f;
										draw_tile (852, ax - width / 2 - ol, ay - height / 2 - ol, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (854, ax + width / 2, ay - height / 2 - ol, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (858, ax - width / 2 - ol, ay + height / 2, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (860, ax + width / 2, ay + height / 2, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (853, ax - width / 2, ay - height / 2 - ol, width, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (859, ax - width / 2, ay - height / 2 + height, width, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (855, ax - width / 2 - ol, ay - height / 2, ol, height, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (857, ax - width / 2 + width, ay - height / 2, ol, height, opacity2, 0, 0f, button [l].border_color, 1f);
									}

									// Border Labels
									if (button [l].border_label != null) {
										// Label frames use the same nine-slice layout from base
										// 861 for style 5 buttons and 870 otherwise, with offsets
										// 0 to 8 in row order, and here the centre (+4) is filled.
										int lab_tile = 861;
										if (button [l].border_style != 5) {
											lab_tile = 870;
										}

										ol = 8f;
										// The label is 0.75 of the button width; if that
										// is under 100 px, the button width minus 32 is used
										// instead.
										width = (int)(button[l].rect.Width * 0.75f);
                                        if (width < 100) {
											width = button [l].rect.Width - 32f;
                                        }
                                        width *= putrede_x;
										// additive is half the scaled button height plus 16 plus
										// half the boost, which at rest puts the label's lower
										// frame edge right on the button's top edge; e.g. a 40 px
										// button with no boost lifts the label centre 20 + 16 = 36
										// px above the button centre.
										height = (16f + button [l].border_label_height_boost) * putrede_y;
										float additive = button [l].rect.Height * putrede_y / 2 + (16f + button [l].border_label_height_boost / 2) * putrede_y;
										draw_tile (lab_tile, ax - width / 2 - ol, ay - height / 2 - ol - additive, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (lab_tile + 2, ax + width / 2, ay - height / 2 - ol - additive, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (lab_tile + 6, ax - width / 2 - ol, ay + height / 2 - additive, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (lab_tile + 8, ax + width / 2, ay + height / 2 - additive, ol, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (lab_tile + 1, ax - width / 2, ay - height / 2 - ol - additive, width, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										draw_tile (lab_tile + 7, ax - width / 2, ay - height / 2 + height - additive, width, ol, opacity2, 0, 0f, button [l].border_color, 1f);
										// The fill, sides, text and icon need a positive height; a
										// boost of -16 or less leaves only the corners and top and
										// bottom edges.
										if (height > 0) {
											draw_tile (lab_tile + 4, ax - width / 2, ay - height / 2 - additive, width, height, opacity2, 0, 0f, button [l].border_color, 1f);
											draw_tile (lab_tile + 3, ax - width / 2 - ol, ay - height / 2 - additive, ol, height, opacity2, 0, 0f, button [l].border_color, 1f);
											draw_tile (lab_tile + 5, ax - width / 2 + width, ay - height / 2 - additive, ol, height, opacity2, 0, 0f, button [l].border_color, 1f);
											// The text rect pads the label by 10 px all round and
											// is raised 1 px.
											rr = new Rectangle ((int)(ax - width / 2) - 10, (int)(ay - height / 2 - additive) - 10 - 1, (int)width + (10 * 2), (int)height + (10 * 2));
											draw_text (button [l].border_label, rr, 1, 1, opacity2 * 0.75f, 0, 0, window [i].progress, true);

											if (button[l].border_label_icon > 0 && window[i].status == 0) {
                                                // The icon takes its tile's height, capped at the
                                                // label height, and its centred draw lines its left
                                                // edge up with the label's left edge.
                                                int shrink = tile[button[l].border_label_icon].rect.Height;
                                                if (shrink > height)
                                                    shrink = (int)height;
												draw_tile(button[l].border_label_icon, ax - width / 2 + shrink / 2, ay - height / 2 - additive + shrink / 2, shrink, shrink, 1f, 1, 0f, 1f);
                                            }
										}
									}

									// Tile effect
									for (int k = 0; k < button [l].layers; k++) {
										tile_id = button [l].tile [k];
										if (tile_id > 0) {
											size = button [l].tile_size [k];
											if (button [l].tile_stretch [k]) {
												width = tile [tile_id].rect.Width * putrede_x * (button[l].rect.Width / (float)tile [tile_id].rect.Width);
                                                height = tile[tile_id].rect.Height * putrede_y * (button[l].rect.Height / (float)tile[tile_id].rect.Height);
                                            } else {
												if (tile [tile_id].rect.Width > tile [tile_id].rect.Height) {
													scale = button[l].rect.Width / (float)tile [tile_id].rect.Width;
                                                } else {
													scale = button[l].rect.Height / (float)tile [tile_id].rect.Height;
                                                }
												width = tile [tile_id].rect.Width * putrede_x * scale;
												height = tile [tile_id].rect.Height * putrede_y * scale;
											}
											width *= size;
											height *= size;
											draw_tile (tile_id, ax, ay, width, height, opacity2 * button [l].tile_alpha [k], 1, 0f, 1f);
                                        }
										// Elements are sized to the scaled button rect times
										// tile_size and faded by the layer alpha.
										if (button[l].tile_elem[k] > 0) {
											size = button[l].tile_size[k];
											if (tile_id > 0) {
												width = button[l].rect.Width * putrede_x;
                                                height = button[l].rect.Height * putrede_y;
                                            } else {
												width = button[l].rect.Width * putrede_x;
                                                height = button[l].rect.Height * putrede_y;
                                            }
											width *= size;
											height *= size;
											draw_elem (button [l].tile_elem [k], ax, ay, width, height, opacity2 * button [l].tile_alpha [k], 0);
                                        }
									}

                                    // Text
                                    if (button[l].text != null && button[l].text.Length > 0 && opacity > 0)
                                    {
                                        // Text is inset 4 px per side; near the peak of a click
                                        // (click_dur / 0.25 over 0.9) a text size below 2 steps up
                                        // by one.
                                        text = button [l].text;
                                        width = button [l].rect.Width * putrede_x - 8;
                                        height = button [l].rect.Height * putrede_y;
                                        text_size = button [l].text_size;
                                        if (button [l].click_dur > 0 && text_size < 2)
                                        {
											if (button [l].click_dur / 0.25f > 0.9f) {
												text_size++;
                                            }
										}
										rr = new Rectangle ((int)(ax - width / 2), (int)(ay - height / 2), (int)width, (int)height);
										draw_text (text, rr, button [l].text_align, button [l].text_valign, opacity2, text_size, button [l].text_color, window [i].progress, true);
                                    }


									// Fight log and party render buttons hand their scaled rect to
									// the fight drawers, only while the window status is 0.
									if (button[l].type == Game1.BTN_FIGHT_LOG_RENDER) {
                                        if (window[i].status == 0) {
                                            width = button[l].rect.Width * putrede_x;
                                            height = button[l].rect.Height * putrede_y;
                                            rr = new Rectangle((int)(ax - width / 2), (int)(ay - height / 2), (int)width, (int)height);
                                            draw_fight_log(ref rr);
                                        }
									} else if (button[l].type == Game1.BTN_FIGHT_PARTY_RENDER) {
                                        if (window[i].status == 0) {
                                            width = button[l].rect.Width* putrede_x;
                                            height = button[l].rect.Height* putrede_y;
                                            rr = new Rectangle((int)(ax - width / 2), (int)(ay - height / 2), (int)width, (int)height);
                                            draw_fight_party_boxes(ref rr);
                                        }
                                    }


									// Keyboard Selected Icon
									if (click_input == INPUT_KEYBOARD && button[l].key_shortcut >= 0) { // keyboard
										if (window [i].status == 0) {
											width = button [l].rect.Width * putrede_x;
                                            height = button [l].rect.Height * putrede_y;
											// input_keyboard_icon maps key_shortcut to a 16x16
											// tile drawn centred on the middle of the button's
											// bottom edge.
											draw_tile (input_keyboard_icon [button [l].key_shortcut], ax, ay + height / 2, 16f, 16f, opacity2, 1, opacity, 1f);
                                        }
									}

									// Keyboard Selected
									if (click_input == INPUT_KEYBOARD && i > 0 && i < 19 && window [i].selected_button == j && window [i].status == 0 && button [l].clickable) { // keyboard
										// The selection cursor turns by -(total_ms / 10 % 360)
										// only on the topmost focused window; on others it stays
										// still.
										tile_id = 197;
										if (last_active == i || (last_active == -1 && i == 0)) {
											ol = -(this.total_ms / 10 % 360);
                                        } else {
											ol = 0;
                                        }
										draw_tile (tile_id, ax, ay, tile [tile_id].rect.Width, tile [tile_id].rect.Height, 0.5f, 1, ol, 1f);
                                    }


								}
							}
						}
					}
				}
				

				// Render Objects
	            if (!createFightBG) {
		            // Objects with world false are screen overlays: drawn centred at loc.cur,
		            // scaled by loc.scale, faded by alpha times alpha_mod and rotated by show_rot,
		            // skipping any still waiting for a thread or held. Their text uses the
		            // unscaled rect around the same centre.
		            for (i = 0; i < disp_limit; i++)
		            {
			            if (disp[i].active && disp[i].world == false && disp[i].waiting_for_thread_to_start == 0 && disp[i].loc.hold <= 0)
			            {
			            	tile_id = disp[i].tile;
				            draw_tile(tile_id, disp[i].loc.cur.x, disp[i].loc.cur.y, disp[i].loc.rect.Width * disp[i].loc.scale, disp[i].loc.rect.Height * disp[i].loc.scale, disp[i].loc.alpha * disp[i].loc.alpha_mod, 1, disp[i].loc.show_rot, 1f);
				            if (disp[i].text != null && disp[i].text.Length > 0)
				            {
					            x = disp[i].loc.cur.x - disp[i].loc.rect.Width / 2;
					            y = disp[i].loc.cur.y - disp[i].loc.rect.Height / 2;
					            rr = new Rectangle((int)x, (int)y, disp[i].loc.rect.Width, disp[i].loc.rect.Height);
					            draw_text(disp[i].text, rr, 1, 1, disp[i].loc.alpha * disp[i].loc.alpha_mod, 0, disp[i].text_color, 1f, true);
				            }
			            }
		            }
	            }

				// Create touch control button
				if (mode.id == 4 && !createFightBG && mode.hold <= 0) {
					// The touch pad and action button show only with no focused window, setting 7
					// at 1 and a mobile device.
					if (last_active == -1) {
						if (setting[7].val == 1 && IsMobile()) {
							// Opacity falls as dpad_dur grows: 0.75 at 0, 0.5 at 1, and clamped to
							// 0.25 from 2 up; e.g. dpad_dur 3 gives 0.25 - 0.25 = 0 before the
							// clamp.
							opacity = 0.25f + ((1f - dpad_dur / 2f) * 0.5f); // 0.25 .. 0.75
							if (opacity < 0.25f) {
								opacity = 0.25f;
                            }
							// The pad brightens by 1.5 while any of input buttons 2 to 5 is held;
							// the action button dims to 0.75 of it while input 1 is held.
							draw_tile(97, c_dpad_x - c_size / 2f, c_dpad_y - c_size / 2f, c_size, c_size, ((input_button[5] == 1 || input_button[3] == 1 || input_button[4] == 1 || input_button[2] == 1) ? opacity * 1.5f : opacity), 0, 0, 1f);
							draw_tile(96, c_action_x - c_size_action / 2f, c_action_y - c_size_action / 2f, c_size_action, c_size_action, (input_button[1] >= 1 ? opacity * 0.75f : opacity), 0, 0, 1f);
						}
					}
				}


				// Loading saved game info
				if ((que_load > 0 && load_preview == 0) || que_save > 0) {
					// A 40 px band across the middle, over a 0.4 dim, shows file_status while a
					// save or a non-preview load is queued.
					rr = new Rectangle(0, (int)(GAME_H / 2 - 20), (int)GAME_W, 40);
					draw_tile(12, 0, 0, GAME_W, GAME_H, 0.4f, 0, 0, 1f);
					draw_tile(12, rr.X, rr.Y, rr.Width, rr.Height, 0.75f, 0, 0, 1f);
					draw_text(file_status, rr, 1, 1, 1, 1, 1, 1f, true);
				}

				if (backup_now > 1 || import_now > 0) {
					// The same band and dim show file_status while backup_now is over 1 or an
					// import runs.
					rr = new Rectangle(0, (int)(GAME_H / 2 - 20), (int)GAME_W, 40);
					draw_tile(12, 0, 0, GAME_W, GAME_H, 0.4f, 0, 0, 1f);
					draw_tile(12, rr.X, rr.Y, rr.Width, rr.Height, 0.75f, 0, 0, 1f);
					draw_text(file_status, rr, 1, 1, 1, 1, 1, 1f, true);

				}

				// Screen flash
				if (flash_dur > 0) {
					// flash_dur is used directly as alpha, so a flash starting at 1 fades out as
					// its duration runs down.
					opacity = flash_dur / 1f;
					draw_tile((int)flash_tile, 0, 0, GAME_W, GAME_H, opacity, 0, 0, 1f);
				}
				// During a mode hold, fade_in darkens by 1 - dur until dur reaches 1, and
				// fade_out, when hold_id is not 0, darkens as hold drops below 1; e.g. hold 0.3
				// gives alpha 0.7.
				if (mode.hold > 0 && !createFightBG) {
					if (mode.fade_in && mode.dur < 1f) {
						draw_tile(12, 0, 0, GAME_W, GAME_H, (1f - mode.dur / 1f), 0, 0, 1);
					}
					if (mode.fade_out && mode.hold < 1f && mode.hold_id != 0) {
						draw_tile(12, 0, 0, GAME_W, GAME_H, (1f - mode.hold / 1f), 0, 0, 1);
					}
				}
				if (busy_loading > 0 && !createFightBG) {
                    rr = new Rectangle(50, 50, (int)GAME_W, (int)GAME_H);
					// The busy text fades with the same hold value at half strength, e.g. 0.5 at
					// hold 0.
					draw_text(busy_loading_text, rr, 0, 0, (1f - mode.hold / 1f) * 0.5f, 1, 5, 1f, true);
				}

				if (ad_on && !createFightBG) {
					// The ad placeholder fills the ad rect with a dim box and centred text.
					rr = new Rectangle(ad_x, ad_y, ad_w, ad_h);
					draw_tile(12, rr.X, rr.Y, rr.Width, rr.Height, 0.75f, 0, 0, 1);
					draw_text("Advertisement Loading...\n(click the Help button to remove this ad)", rr, 1, 1, 1, 0, 8, 1f, true);
				}

				// Ends the batch opened at the start and flushes all deferred draws.
				spriteBatch.End();
			}
		} // -----------------------------------------------------------------

	    /// <summary>
	    /// Types 51 and 52 put the party row 90 px above the bottom of wbase; type 57 passes a
	    /// negative y, which draw_party reads as rect.Y + 80; type 61 draws the map only at status
	    /// 0, and type 12 draws the chat window.
	    /// </summary>
	    void draw_window_content(int win)
	    {
		    if (window[win].type == 51) {
			    draw_party(window[win].wbase.Y + window[win].wbase.Height - 80 - 10, -1);
		    } else if (window [win].type == 52) {
			    draw_party(window[win].wbase.Y + window[win].wbase.Height - 80 - 10, -1);
		    } else if (window [win].type == 57) {
				draw_party(-(window[win].rect.Y + 80), -1);
            } else if(window[win].type == 61 && window[win].status == 0) {
				draw_map();
			} else if (window [win].type == 12) {
				draw_chat_window();
			}
	    }

	    /// <summary>
	    /// Draws 120 px wide boxes for members 0 to 3, or only member limit_pc when it is 0 or
	    /// more. A negative y_start puts every box on row -y_start; 0 uses each member's
	    /// game_view_rect at half alpha; a positive value uses focused_view_rect.
	    /// </summary>
	    void draw_party(int y_start, int limit_pc) {
		    float alpha, x, y, width, scale, gap, buff_x, offset_y, pres;
		    int i, j, k, tile_id;
		    int box_x, box_h;
		    box_x = 120;
		    box_h = 80;
		    gap = 8f;
		    // The start x centres four boxes; e.g. on a 640 px screen 320 - (240 + 12) = 68.
		    x = GAME_W / 2 - (box_x * 2 + (gap + gap / 2));
		    y = y_start;
		    if (y_start == 0 && mode.id == 4) {
				y = GAME_H - box_h - gap;
			}
		    // A single member gets a taller 96 px box starting at x 0.
		    if (limit_pc >= 0) {
			    x = 0;
			    box_h = 96;
			    j = k = limit_pc;
		    } else {
			    j = 0;
			    k = 3;
		    }
		    for (i = j; i <= k; i++) {
				alpha = 1;
				if (y_start < 0) {
				    y = -y_start;
				} else {
					if (y_start != 0) {
						x = pc[i].focused_view_rect.X;
						y = pc[i].focused_view_rect.Y;
                    } else {
						x = pc[i].game_view_rect.X;
						y = pc[i].game_view_rect.Y;
						alpha = 0.5f;
                    }
                }

                // Backing box
                tile_id = 12;
                draw_tile(27, x, y, box_x, box_h, alpha, 0, 0f, 1f);
			    
				// The box centre is stored before the contents are drawn; e.g. a box at (68, 400)
				// gives (128, 440).
				pc[i].box_x = (int)(x + box_x / 2);
				pc[i].box_y = (int)(y + box_h / 2);

				// Render: profile/class picture
				tile_id = cls[pc[i].cls].tile;
				alpha = 0.75f;
				if (pc[i].stat[8] < 1) {
					tile_id = 201; // dead
				}
				draw_tile(tile_id, x, y, Game1.FISH_TS, Game1.FISH_TS, alpha, 0, 0f, 1f);

				// Render: XP bar
				width = 83 * (pc[i].stat[11] / pc[i].stat_base[11]);
				tile_id = 220;
				draw_tile(tile_id, (x + 34), (y + 27), width, 3, alpha, 0, 0f, 1f);

				// Render: HP bar
				width = 83 * (pc[i].stat[8] / pc[i].stat_max[8]);
				tile_id = 12;
				tile_id = 210;
				draw_tile(tile_id, (x + 34), (y + 3), width, 12, alpha, 0, 0f, 1f);

				// The FP bar needs a positive max, so a member without FP shows no bar and no
				// division by a zero max happens.
				if (pc[i].stat_max[9] > 0) {
					// Render: FP bar
					width = 83 * (pc[i].stat[9] / pc[i].stat_max[9]);
					tile_id = 12;
					tile_id = 213;
					draw_tile(tile_id, (x + 34), (y + 17), width, 8, alpha, 0, 0f, 1f);
                }

			    // Render: Buffs
			    offset_y = y + 34;
                scale = 16;
				buff_x = x;
				for (j = 0; j < 10; j++) {
					// Only buffs with at least 1 unit left show. Under each is one 4 px pip per
					// whole unit, up to 7 pips, each 0.15 fainter than the one above.
					if (pc[i].buff[j].dur >= 1f) {
						alpha = 1;
						tile_id = pc[i].buff[j].tile;
						draw_tile(tile_id, buff_x, offset_y, scale, scale, alpha, 0, 0f, 1f);
						pres = 28f;
						for (float l = 0; l < pc[i].buff[j].dur && pres >= 4; l++) {
							// Bad buffs draw their pips with tile 843, others with 842.
							draw_tile(pc[i].buff[j].bad ? 843 : 842, buff_x, offset_y + scale + l * 4 + 1, 16, 4, alpha, 0, 0f, 1f);
							pres -= 4;
							alpha -= 0.15f;
						}
						// The next icon starts one pixel short of the tile's width, so
						// neighbouring icons overlap by 1 px.
						buff_x += tile[tile_id].rect.Width - 1;
					}
					
				}
				
				// With a negative y_start this steps to the next box slot; otherwise x is reset
				// from the member's rect on the next pass.
				x += box_x + gap;
		    }
	    }
	}
}
