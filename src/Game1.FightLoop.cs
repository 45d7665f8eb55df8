using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Per-frame driver of the battle screen, dispatched on fight_mode: -1 sets up, 0 waits out
		/// the intro, 2 starts a round, 5 walks the party, 3 and 4 build target-picking UI, 6 plans
		/// the round and queues fight threads, 7 plays them, 15/16/17 settle win, flee or defeat,
		/// and 20 idles waiting for a button.
		/// </summary>
		private void fight_loop(float timeTotal, float timeDelta)
		{
			int num2 = 27;
			Rectangle rectangle = new Rectangle();
			string str1 = "";
			string str2 = "";
			// Clamp the step so a long stall (app resumed, slow frame) moves fighters and timers
			// by at most half a second.
			if ((double) timeDelta > 0.5)
				timeDelta = 0.5f;
			if (this.fight_paused)
				return;
			int num19 = 1;
			// Particle timer: when it has run out it restarts at 0.25 s; it then counts down and
			// is pinned to exactly zero, and the frame where it reads zero is the only one that
			// spawns particles. So particles appear about four times a second.
			if (next_fight_particle <= 0.0)
				this.next_fight_particle = 0.25f;
			this.next_fight_particle -= timeDelta;
			if (next_fight_particle <= 0.0)
				this.next_fight_particle = 0.0f;
			// Input slot 6 pressed while waiting on a target pick triggers the back button;
			// setting it to -1 marks the press as consumed so it does not fire again next frame.
			if (this.input_button[6] == 1 && this.fight_mode == 20 && this.find_button(Game1.BTN_FIGHT_BACK) >= 0)
			{
				this.do_button(Game1.BTN_FIGHT_BACK, 0, 0, 0, win: this.fight_win);
				this.input_button[6] = -1;
			}
			if (this.fight_mode == -1)
			{
				this.battle_notice = 1;
				this.fight_ended = 0;
				this.pc[0].face = 2;
				this.next_fight_particle = 0.0f;
				this.next_disp_pair = 1;
				this.fight_text_start = 0;
				this.fight_round = this.fight_inc = this.fight_out = 0;
				// Fight threads from a previous battle are switched off so none of them replays in
				// this encounter.
				for (int index3 = 0; index3 < 500; ++index3)
					this.fight_thread[index3].active = false;
				// Slots 0-3 are the party and 7-26 are enemies; slots 4-6 are skipped by every
				// battle loop here. Only enemies have stat 8 refilled to its maximum, so the party
				// enters with whatever it carried in.
				for (int index4 = 0; index4 < 27; ++index4)
				{
					this.pc[index4].battle.guarded = -1;
					this.pc[index4].battle.shaking = this.pc[index4].battle.flashing = this.pc[index4].battle.swinging = this.pc[index4].battle.dur = 0.0f;
					this.pc[index4].battle.action_name = "";
					this.pc[index4].battle.action_ready = 0;
					if (index4 >= 7)
						this.pc[index4].stat[8] = this.pc[index4].stat_max[8];
				}
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int index6;
				this.fight_win = index6 = this.add_window(ref rectangle, false, true, 1, "");
				this.window[index6].can_cancel = false;
				this.window[index6].visible = false;
				this.window[index6].open_dur = 0.0f;
				this.window[index6].progress = 1f;
				this.window[index6].type = 58;
				this.create_fight_log_button(3, index6);
				if (this.fight.mobs > 1)
					this.add_fight_text(1, 0, "You've encountered " + this.fight.name + " and friends!");
				else
					this.add_fight_text(1, 0, this.fight.name + " approaches!");
				if (this.fight.ambush == 1)
					this.add_fight_text(3, 0, "...It's an ambush!");
				else if (this.fight.ambush == 2)
					this.add_fight_text(6, 0, "...The element of surprise is on your side!");
				this.fight_mode = 0;
			}
			// Doubled delta used only for movement when setting 2 is on; particle and flash timers
			// keep the real delta.
			double timeDelta1 = (double) timeDelta;
			if (this.setting[2].val == 1)
				timeDelta1 *= 2.0;
			int num24 = 0;
			for (int index7 = 0; index7 < 27; ++index7)
			{
				if (this.pc[index7].active == 1 && (index7 < 4 || index7 >= 7))
				{
					this.pc[index7].battle.dur += timeDelta;
					if (pc[index7].battle.flashing > 0.0)
						this.pc[index7].battle.flashing -= timeDelta;
					if (pc[index7].battle.shaking > 0.0)
						this.pc[index7].battle.shaking -= timeDelta;
					if (pc[index7].battle.swinging > 0.0)
						this.pc[index7].battle.swinging -= timeDelta;
					if (pc[index7].battle.last_bounce > 0.0)
						this.pc[index7].battle.last_bounce -= timeDelta;
					else
						this.pc[index7].battle.next_bounce = this.pc[index7].battle.last_bounce = 0.0f;
					// The loop below ticks per-fighter timers, spawns particles, and steps
					// movement toward target for every active fighter.
					if (next_fight_particle == 0.0)
					{
						// Enemies emit particles from their element and extra element; the extra
						// element spawns lower, at the sprite's bottom edge, smaller (9 instead of
						// 12) and slower (4-7 instead of 15-29).
						if (index7 >= 4 && this.pc[index7].stat[8] > 0.0)
						{
							float width = tile[pc[index7].tile].rect.Width;
							float height = tile[pc[index7].tile].rect.Height;
							for (int index8 = 0; index8 < 2; ++index8)
							{
								int index9 = 0;
								int num27 = 15 + this.random.Next() % 15;
								float num28;
								float num29 = num28 = 12f;
								// Modulo by a quarter of the sprite height; a tile shorter than 4
								// pixels would make this a division by zero.
								float num30 = (float) (pc[index7].battle.current.Y + (double) (this.random.Next() % (int) ((double) height / 4.0)) + 4.0);
								if (index8 == 0 && this.pc[index7].elem > 0)
									index9 = this.elem[this.pc[index7].elem].particle;
								else if (index8 == 1 && this.pc[index7].extra_elem > 0)
								{
									index9 = this.elem[this.pc[index7].extra_elem].particle;
									num30 = this.pc[index7].battle.current.Y + height;
									num27 = 4 + this.random.Next() % 4;
									num29 = num28 = 9f;
								}
								if (index9 > 0)
								{
									// Horizontal spawn falls in the middle 80% of the sprite: for
									// width 40 that is X+4 up to X+35.
									float num32 = (float) (pc[index7].battle.current.X + (double) width * 0.100000001490116 + this.random.Next() % (int)((double)width * 0.800000011920929));
									rectangle = new Rectangle((int) num32, (int) num30, (int) num28, (int) num29);
									int index10 = this.add_disp(ref rectangle, index9, "", 2f, 2f, 2f);
									if (index10 >= 0)
									{
										this.disp[index10].world = true;
										this.disp[index10].loc.speed_pps = num27;
										this.disp[index10].loc.move_angle = 0.0f;
										this.disp[index10].loc.spin_ps = -800 + this.random.Next() % 1600;
										this.disp[index10].loc.showing_rot = true;
										this.disp[index10].loc.alpha = 0.35f;
										this.disp[index10].loc.fade_in = true;
										this.disp[index10].loc.fade_in_dur = 1f;
									}
								}
							}
						}
						else if (index7 < 4 && this.pc[index7].stat[8] > 0.0)
						{
							for (int index11 = 0; index11 < 2; ++index11)
							{
								int index12 = -1;
								float num33;
								float num34;
								float num35;
								float num36;
								// Two hand slots: the first particle uses equip 1 if present, else
								// 0, and the second uses the other one, so a single weapon still
								// produces two particles from the same item but at different
								// positions.
								if (index11 == 0)
								{
									if (this.pc[index7].equip[1].num > 0)
										index12 = 1;
									else if (this.pc[index7].equip[0].num > 0)
										index12 = 0;
									num33 = (float) (pc[index7].battle.current.X + 12.0 + 20.0);
									num34 = (float) (pc[index7].battle.current.Y + 17.0);
								}
								else
								{
									if (this.pc[index7].equip[1].num > 0)
										index12 = 0;
									else if (this.pc[index7].equip[0].num > 0)
										index12 = 1;
									num33 = (float) (pc[index7].battle.current.X + 14.0 + 12.0);
									num34 = (float) (pc[index7].battle.current.Y + 30.0);
								}
								num36 = num35 = 8f;
								// Only items whose item_type has type 1 and that carry an element
								// give off particles.
								if (index12 >= 0 && this.pc[index7].equip[index12].num > 0 && this.pc[index7].equip[index12].elem > 0 && this.item_type[this.pc[index7].equip[index12].item_type].type == 1)
								{
									int particle = this.elem[this.pc[index7].equip[index12].elem].particle;
									rectangle = new Rectangle((int) num33, (int) num34, (int) num36, (int) num35);
									int index13 = this.add_disp(ref rectangle, particle, "", 2f, 2f, 2f);
									if (index13 >= 0)
									{
										this.disp[index13].world = true;
										this.disp[index13].loc.speed_pps = 15 + this.random.Next() % 15;
										this.disp[index13].loc.move_angle = 0.0f;
										this.disp[index13].loc.spin_ps = -800 + this.random.Next() % 1600;
										this.disp[index13].loc.showing_rot = true;
										this.disp[index13].loc.alpha = 0.35f;
										this.disp[index13].loc.fade_in = true;
										this.disp[index13].loc.fade_in_dur = 1f;
									}
								}
							}
						}
					}
					// A fighter with stat 8 below 1 is snapped back to its anchor so it never
					// keeps moving.
					if (this.pc[index7].stat[8] < 1.0)
					{
						this.pc[index7].battle.current.X = this.pc[index7].battle.target.X = this.pc[index7].battle.anchor.X;
						this.pc[index7].battle.current.Y = this.pc[index7].battle.target.Y = this.pc[index7].battle.anchor.Y;
					}
					if (pc[index7].battle.current.X != (double) this.pc[index7].battle.target.X || pc[index7].battle.target.Y != (double) this.pc[index7].battle.current.Y)
					{
						this.pc[index7].battle.busy = true;
						float num40 = this.get_distance(this.pc[index7].battle.current.X, this.pc[index7].battle.current.Y, this.pc[index7].battle.target.X, this.pc[index7].battle.target.Y);
						float num41 = 0.3f;
						// Speed is distance/0.3 per second, so each frame covers the same fraction
						// of the remaining gap (an ease-out); the floor of 1 pixel stops it from
						// crawling forever. E.g. 90 px away at 1/60 s gives 5 px this frame.
						float num42 = num40 / num41 * (float) timeDelta1;
						float num43 = 1f;
						if ((double) num42 < (double) num43)
							num42 = num43;
						float angle = this.get_angle(this.pc[index7].battle.current.X, this.pc[index7].battle.current.Y, this.pc[index7].battle.target.X, this.pc[index7].battle.target.Y);
						Game1.vector2 location = this.get_location(this.pc[index7].battle.current.X, this.pc[index7].battle.current.Y, angle, num42);
						this.pc[index7].battle.current.X = location.x;
						this.pc[index7].battle.current.Y = location.y;
						// Snap once closer than one pixel so current equals target exactly and
						// busy can clear.
						if ((double) num40 < (double) num43)
						{
							this.pc[index7].battle.current.X = this.pc[index7].battle.target.X;
							this.pc[index7].battle.current.Y = this.pc[index7].battle.target.Y;
						}
					}
					else
						this.pc[index7].battle.busy = false;
				}
				// This counter just mirrors the loop index, so the break fires after slot 26.
				++num24;
				if (num24 >= 27)
					break;
			}
			if (this.fight_mode == 0)
			{
				// Intro wait of 3.5 s (1.75 s in fast mode) before the first round; the round also
				// waits for every fighter to stop moving.
				float num44 = 3.5f;
				if (this.setting[2].val == 1)
					num44 /= 2f;
				if (mode.dur < (double) num44)
					return;
				int num45 = 0;
				for (int index = 0; index < num2; ++index)
				{
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && this.pc[index].battle.busy)
						num45 = 1;
				}
				if (num45 == 0)
				{
					// Ambush or surprise opens an OK dialog; the BTN_FIGHT_START handler is what
					// continues the battle from mode 1.
					if (this.fight.ambush == 2 || this.fight.ambush == 1)
					{
						this.fight_mode = 1;
						int index14 = 11;
						string str4;
						if (this.fight.ambush == 1)
							str4 = "You've been ambushed!";
						else
							str4 = "You catch your enemies off guard and gain first strike!";
						this.add_fight_text(1, 0, str4);
						float num46 = GAME_W * 0.7f;
						rectangle = new Rectangle((int) (GAME_W / 2.0 - (double) num46 / 2.0), 150, (int) num46, this.tile[index14].rect.Height + 40);
						int index15 = this.add_window(ref rectangle, false, true, -1, "");
						this.window[index15].can_cancel = false;
						rectangle = new Rectangle(this.window[index15].wbase.Width / 2, this.window[index15].wbase.Height / 2, this.window[index15].wbase.Width - (this.tile[index14].rect.Width + 20) * 2, this.tile[index14].rect.Height);
						this.add_button(0, 0, ref rectangle, true, 0, str4, 0, index15);
						rectangle = new Rectangle(this.window[index15].wbase.Width - this.tile[index14].rect.Width - 20, this.window[index15].wbase.Height - this.tile[index14].rect.Height - 20, 0, 0);
						this.add_button(Game1.BTN_FIGHT_START, 0, ref rectangle, false, index14, "OK", 1, index15);
					}
					else
						this.fight_mode = 2;
				}
			}
			else if (this.fight_mode == 2)
			{
				this.fight_opt = 1;
				// With admin set, rest(0) runs at the start of every round.
				if (this.admin > 0)
					this.rest(0);
				// Display items still waiting on a fight thread are left over from the last round
				// and are removed here.
				for (int index = 0; index < Game1.MAX_DISP; ++index)
				{
					if (this.disp[index].waiting_for_thread_to_start > 0 && this.disp[index].active)
						this.disp[index].active = false;
				}
				++this.fight_round;
				this.fight_pc = -1;
				int num49 = 0;
				int num50 = 0;
				int num51 = 0;
				// Count living enemies first; with only one or two left they are re-centred in
				// column 3, and the two-enemy split is 20 px each side of centre, using num50
				// (living enemies seen so far) to pick left or right.
				for (int index = 0; index < num2; ++index)
				{
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && index >= 7 && this.pc[index].stat[8] > 0.0)
						++num51;
				}
				for (int index16 = 0; index16 < num2; ++index16)
				{
					this.pc[index16].battle.guarded = -1;
					if (this.pc[index16].active == 1 && (index16 < 4 || index16 >= 7))
					{
						this.pc[index16].battle.action_ready = 0;
						if (index16 >= 7 && num51 == 1)
						{
							this.pc[index16].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 - this.tile[this.pc[index16].tile].rect.Width * 2 / 2;
							this.pc[index16].battle.anchor.Y = this.fight_colum_3.Y + this.fight_colum_3.Height / 2 - this.tile[this.pc[index16].tile].rect.Height * 2 / 2;
						}
						else if (index16 >= 7 && num51 == 2)
						{
							this.pc[index16].battle.anchor.Y = this.fight_colum_3.Y + this.fight_colum_3.Height / 2 - this.tile[this.pc[index16].tile].rect.Height * 2 / 2;
							if (num50 == 0)
								this.pc[index16].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 - 20 - this.tile[this.pc[index16].tile].rect.Width * 2;
							else if (num50 == 1)
								this.pc[index16].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 + 20;
						}
						this.pc[index16].battle.target.X = this.pc[index16].battle.anchor.X;
						this.pc[index16].battle.target.Y = this.pc[index16].battle.anchor.Y;
						if (index16 < 4)
						{
							this.pc[index16].face = 2;
							if (this.pc[index16].stat[8] > 0.0)
								++num49;
							this.pc[index16].battle.action = 0;
						}
						else if (index16 >= 7 && this.pc[index16].stat[8] > 0.0)
							++num50;
					}
					this.pc[index16].battle.shaking = this.pc[index16].battle.flashing = this.pc[index16].battle.swinging = this.pc[index16].battle.last_bounce = this.pc[index16].battle.next_bounce = 0.0f;
				}
				// Round outcome: no living party member means defeat (17), no living enemy means
				// victory (15), otherwise go to party turns (5).
				if (num49 == 0)
					this.fight_mode = 17;
				else if (num50 == 0)
					this.fight_mode = 15;
				else
					this.fight_mode = 5;
				// An enemy ambush skips the party's choices for this one round; clearing it to 0
				// means it applies only once.
				if (this.fight.ambush == 1)
				{
					this.fight.ambush = 0;
					this.fight_mode = 6;
				}
				else if (this.fight_round == 1)
				{
					// In the first round each living, awake party member of class 4 has a 50%
					// chance to queue a Sneak Attack on slot 7. The first success turns ambush 2
					// into 4 and anything else into 3; since mode 6 skips enemy actions when
					// ambush is 2 or more, enemies then lose their first turn.
					int num53 = 0;
					for (int index17 = 0; index17 < 4; ++index17)
					{
						if (this.pc[index17].active == 1 && this.pc[index17].stat[8] > 0.0 && this.sleeping(index17) == 0 && this.pc[index17].cls == 4)
						{
							num49 = this.random.Next() % 100 + 1;
							if (num49 <= 50 && this.admin == 0)
							{
								if (num53 == 0)
								{
									if (this.fight.ambush == 2)
										this.fight.ambush = 4;
									else
										this.fight.ambush = 3;
								}
								this.pc[index17].battle.action_ready = 1;
								this.pc[index17].battle.action_name = "Sneak Attack\n";
								this.pc[index17].battle.action_target = 7;
								this.pc[index17].battle.action = 1;
								this.fight_mode = 6;
								++num53;
							}
						}
					}
				}
			}
			else if (this.fight_mode == 5)
			{
				// Find the next living party member after fight_pc who is awake, and hand them the
				// turn UI (mode 3). Confused members get a random attack and sleeping ones action
				// 7 along the way; if nobody is left, move on to enemy planning (mode 6).
				int fightPc = this.fight_pc;
				for (int index18 = fightPc + 1; index18 < 4; ++index18)
				{
					if (this.pc[index18].stat[8] > 0.0)
					{
						int num54 = this.sleeping(index18);
						if (num54 == 0)
						{
							this.fight_pc = index18;
							this.fight_mode = 3;
							break;
						}
						if (num54 == 2)
						{
							int index19 = 0;
							do
							{
								// The random retry is capped at 1000 tries; if it runs out,
								// the last pick stands even if that slot is dead or inactive.
								this.pc[index18].battle.action_target = this.random.Next() % 27;
								++index19;
							}
							while (index19 < 1000 && (this.pc[this.pc[index18].battle.action_target].active == 0 || this.pc[this.pc[index18].battle.action_target].stat[8] < 1.0));
							this.pc[index18].battle.action = 1;
							this.pc[index18].battle.action_name = "CONFUSED\n";
							this.pc[index18].battle.action_ready = 1;
							this.pc[index18].battle.action_val = 0;
						}
						else
						{
							this.pc[index18].battle.action_ready = 1;
							this.pc[index18].battle.action = 7;
						}
					}
				}
				if (fightPc == this.fight_pc)
					this.fight_mode = 6;
			}
			else if (this.fight_mode == 4)
			{
				// Builds the enemy-pick screen for the action already chosen. If there is only one
				// living enemy, its button is pressed right away and no prompt is shown.
				this.fight_targeting = this.pc[this.fight_pc].battle.action;
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int index20;
				this.fight_win = index20 = this.add_window(ref rectangle, false, true, 1, "");
				this.window[index20].can_cancel = false;
				this.window[index20].visible = false;
				this.window[index20].open_dur = 0.0f;
				this.window[index20].progress = 1f;
				this.window[index20].type = 58;
				int num55 = -1;
				int num56 = 0;
				int num57 = 0;
				for (int index22 = 0; index22 < num2; ++index22)
				{
					if (this.pc[index22].active == 1 && (index22 < 4 || index22 >= 7) && index22 >= 7 && this.pc[index22].stat[8] > 0.0)
					{
						rectangle = new Rectangle((int) this.pc[index22].battle.anchor.X, (int) this.pc[index22].battle.anchor.Y, this.tile[this.pc[index22].tile].rect.Width * 2, this.tile[this.pc[index22].tile].rect.Height * 2 + (int) this.pc[index22].battle.rise * 2);
						num57 = this.add_button(90, index22, ref rectangle, false, win: this.fight_win);
						this.button[num57].clickable = true;
						++num56;
					}
				}
				if (num56 == 1)
					this.do_button(this.button[num57].type, this.button[num57].val.val1, this.button[num57].val.val2, this.button[num57].val.val3, "", this.fight_win, num57);
				else
				{
					this.pc[this.fight_pc].battle.target.X = (float) (pc[0].battle.anchor.X + 48.0);
					this.pc[this.fight_pc].battle.target.Y = this.pc[this.fight_pc].battle.anchor.Y;
					int index14 = this.fight_win;
					str1 = "Choose an Enemy Target";
					int num58 = 0;
					if (this.pc[this.fight_pc].battle.action == 2)
					{
						// The effect shown in the prompt comes from the item for action 2,
						// straight from action_val for action 5, and from the spell slot for
						// action 3.
						num58 = party.inv[pc[fight_pc].battle.action_val].effect;
						str1 = str1 + " for < " + this.strpack[this.effect[num58].name_str].text + " >";
					}
					else if (this.pc[this.fight_pc].battle.action == 5)
					{
						num58 = this.pc[this.fight_pc].battle.action_val;
						str1 = str1 + " for < " + this.strpack[this.effect[num58].name_str].text + " >";
					}
					else if (this.pc[this.fight_pc].battle.action == 3)
					{
						num58 = this.pc[this.fight_pc].spell[this.pc[this.fight_pc].battle.action_val];
						str1 = str1 + " for < " + this.strpack[this.effect[num58].name_str].text + " >";
					}
					rectangle = new Rectangle(0, (int) GAME_H - 64, (int) GAME_W, 40);
					int num59 = this.add_button(0, 0, ref rectangle, false, 12, str1, 1, this.fight_win);
					this.button[num59].text_color = 1;
					this.button[num59].tile_stretch[0] = true;
					this.button[num59].tile_alpha[0] = 0.65f;
					this.button[num59].clickable = false;
					int index16 = 15;
					rectangle = new Rectangle(this.window[index14].wbase.Width - this.tile[index16].rect.Width - 10, this.window[index14].wbase.Height - this.tile[index16].rect.Height - 10, 0, 0);
					this.add_button(Game1.BTN_CANCEL_FIGHT_TARGET, 0, ref rectangle, false, index16, "Cancel", 1, this.fight_win);
					// num55 is never changed from -1, so no button is preselected.
					if (num55 >= 0)
						this.window[this.fight_win].selected_button = num55;
					this.fight_mode = 20;
				}
			}
			else if (this.fight_mode == 3)
			{
				this.fight_targeting = 1;
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int index23;
				this.fight_win = index23 = this.add_window(ref rectangle, false, true, 1, "");
				this.window[index23].can_cancel = false;
				this.window[index23].visible = false;
				this.window[index23].open_dur = 0.0f;
				this.window[index23].progress = 1f;
				this.window[index23].type = 58;
				int fightPc = this.fight_pc;
				this.pc[fightPc].battle.action_ready = 0;
				int num62 = -1;
				for (int index24 = 0; index24 < num2; ++index24)
				{
					if (this.pc[index24].active == 1 && (index24 < 4 || index24 >= 7))
					{
						this.pc[index24].battle.target.X = this.pc[index24].battle.anchor.X;
						this.pc[index24].battle.target.Y = this.pc[index24].battle.anchor.Y;
						if (index24 < 4)
						{
							if (this.pc[index24].stat[8] > 0.0 && num62 == -1)
								num62 = index24;
						}
						else if (index24 >= 7 && this.pc[index24].stat[8] > 0.0)
						{
							rectangle = new Rectangle((int) this.pc[index24].battle.anchor.X, (int) this.pc[index24].battle.anchor.Y, this.tile[this.pc[index24].tile].rect.Width * 2, this.tile[this.pc[index24].tile].rect.Height * 2 + (int) this.pc[index24].battle.rise * 2);
							int num63 = this.add_button(90, index24, ref rectangle, false, win: this.fight_win);
							this.button[num63].clickable = true;
						}
					}
				}
				// Step the acting member forward in column 2 so it is clear whose turn it is.
				this.pc[fightPc].battle.target.X = this.fight_colum_2.X + this.fight_colum_2.Width - 64 - 32;
				this.pc[fightPc].battle.target.Y = this.pc[fightPc].battle.anchor.Y;
				this.create_fight_turn_ui(num62);
				this.fight_opt = 1;
				this.fight_mode = 20;
			}
			else if (this.fight_mode == 6)
			{
				// The edit check runs only in round 1 and every seventh round after that, and only
				// when chat is shown.
				if (this.show_chat == 1 && (this.fight_round == 1 || this.fight_round % 7 == 0))
					this.check_edit();
				this.fight_pc = -1;
				for (int index = 0; index < 27; ++index)
				{
					if (this.pc[index].active == 1 && (index < 4 || index >= 7))
					{
						this.pc[index].battle.target.X = this.pc[index].battle.anchor.X;
						this.pc[index].battle.target.Y = this.pc[index].battle.anchor.Y;
					}
				}
				this.create_layout();
				for (int index25 = 0; index25 < num2; ++index25)
				{
					if (index25 >= 7 && this.pc[index25].active == 1)
					{
						int num67 = this.sleeping(index25);
						// Enemies do nothing while sleeping or while ambush is 2 or more
						// (surprise, or a sneak attack just happened).
						if (this.fight.ambush >= 2 || num67 == 1)
						{
							this.pc[index25].battle.action_ready = 0;
						}
						else if (num67 == 2)
						{
							int index26 = 0;
							int num69;
							do
							{
								num69 = this.random.Next() % 27;
								++index26;
							}
							while (index26 < 1000 && (this.pc[num69].active == 0 || this.pc[num69].stat[8] < 1.0));
							this.pc[index25].battle.action = 1;
							this.pc[index25].battle.action_target = num69;
							this.pc[index25].battle.action_ready = 1;
						}
						else
						{
							this.pc[index25].battle.action_ready = 1;
							int index27 = 0;
							int num72;
							do
							{
								// Weighted pick among the four party slots from a roll of 1-1600.
								// The boundary at 1000 chooses between slots 0 and 1, then 533
								// and 200: slot 2 covers 200-532 (about 21%) and slot 3 covers
								// 1-199 (about 12%).
								int num73 = this.random.Next() % 1600 + 1;
								if (num73 >= 1000)
									num72 = 0;
								else if (num73 >= 533)
									num72 = 1;
								else if (num73 >= 200)
									num72 = 2;
								else
									num72 = 3;
								++index27;
							}
							while (index27 < 1000 && (this.pc[num72].stat[8] < 1.0 || this.pc[num72].active == 0));
							this.pc[index25].battle.action = 1;
							this.pc[index25].battle.action_target = num72;
							// An enemy with a spell in slot 0 casts with cast_chance percent.
							// Harmful spells aim at a living party member, or at 4 when the effect
							// targets 4; helpful ones aim at 27 when the effect targets 2, at
							// itself when it targets 0, or else at a living enemy.
							if (this.pc[index25].spell[0] > 0)
							{
								int castChance = this.pc[index25].cast_chance;
								if (this.random.Next() % 100 + 1 <= castChance)
								{
									int index28 = 0;
									int index29;
									do
									{
										index29 = this.random.Next() % 8;
										++index28;
									}
									while (index28 < 1000 && this.pc[index25].spell[index29] < 1);
									this.pc[index25].battle.action = 3;
									this.pc[index25].battle.action_val = index29;
									if (this.effect[this.pc[index25].spell[index29]].bad)
									{
										int num74 = 0;
										int index31;
										do
										{
											index31 = this.random.Next() % 4;
											++num74;
										}
										while (num74 < 1000 && this.pc[index31].stat[8] < 1.0);
										if (this.effect[this.pc[index25].spell[index29]].target == 4)
											this.pc[index25].battle.action_target = 4;
										else
											this.pc[index25].battle.action_target = index31;
									}
									else
									{
										int index32 = 0;
										int num75 = 0;
										while (true)
										{
											index32 = this.random.Next() % 27;
											++num75;
											if (num75 < 1000)
											{
												if (index32 < 7)
													continue;
												if (index32 >= 27)
													continue;
											}
											if (num75 >= 1000 || !(this.pc[index32].stat[8] < 1.0) && this.pc[index32].active != 0)
												break;
										}
										if (this.effect[this.pc[index25].spell[index29]].target == 2)
											this.pc[index25].battle.action_target = 27;
										else if (this.effect[this.pc[index25].spell[index29]].target == 0)
											this.pc[index25].battle.action_target = index25;
										else
											this.pc[index25].battle.action_target = index32;
									}
								}
							}
						}
					}
				}
				for (int index = 0; index < 27; ++index)
				{
					this.fight_speed[index] = 0.0f;
					this.fight_order[index] = -1;
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && this.pc[index].active == 1)
					{
						// Each fighter's speed is stat 3 spread by 15%, with a floor of 1 so every
						// active fighter gets a place in the order.
						this.fight_speed[index] = this.get_spread_result(this.pc[index].stat[3], 0.15f);
						if (this.fight_speed[index] < 1.0)
							this.fight_speed[index] = 1f;
					}
				}
				// Build the turn order by repeated picks of the highest remaining speed. Each
				// candidate is passed over 19% of the time, so slower fighters can sometimes go
				// first. -2 means someone is still left but all were passed over this pass, so it
				// tries again; -1 means everyone is placed.
				int num76 = 0;
				while (true)
				{
					int index34 = -1;
					float num77 = 0.0f;
					for (int index35 = 0; index35 < 27; ++index35)
					{
						if (this.fight_speed[index35] > 0.0 && index34 == -1)
							index34 = -2;
						if (this.fight_speed[index35] > (double) num77 && this.random.Next() % 100 + 1 >= 20)
						{
							num77 = this.fight_speed[index35];
							index34 = index35;
						}
					}
					if (index34 >= 0)
					{
						this.fight_order[num76] = index34;
						++num76;
						this.fight_speed[index34] = 0.0f;
					}
					else if (index34 != -2)
						break;
				}
				for (int index36 = 0; index36 < 500; ++index36)
					this.fight_thread[index36].active = false;
				this.next_thread = 0;
				this.clear_fight_thread();
				this.ft_use.wait_time = 0.25f;
				this.next_thread = this.insert_fight_thread(this.next_thread);
				string str5 = "Battle begins! ";
				if (this.fight_round > 1)
					str5 = "Round " + this.fight_round.ToString() + " begins! ";
				this.add_fight_text(0, 0, str5);
				// Ongoing buffs fire at the start of the round before any action. Sleep and
				// confusion end with chance 100 minus (mod*100-10)%, with that second number held
				// to 10-100: mod 0.6 keeps the effect 50% of the time.
				for (int index37 = 0; index37 < 27; ++index37)
				{
					if (this.pc[index37].stat[8] > 0.0 && this.pc[index37].active == 1 && (index37 < 4 || index37 >= 7))
					{
						for (int index38 = 0; index38 < 10; ++index38)
						{
							if (pc[index37].buff[index38].dur > 0.0)
							{
								this.clear_fight_thread();
								this.ft_use.wait_time = 0.0f;
								this.ft_use.target = this.ft_use.source = index37;
								this.next_thread = this.insert_fight_thread(this.next_thread);
								this.cur_thread = this.next_thread - 1;
								this.cast(pc[index37].buff[index38].effect, -1, index37, this.pc[index37].buff[index38].mod, true);
								if (effect[pc[index37].buff[index38].effect].sleep > 0.0 || effect[pc[index37].buff[index38].effect].confuse > 0.0)
								{
									int num79 = (int) (this.pc[index37].buff[index38].mod * 100f - 10f);
									if (num79 < 10)
										num79 = 10;
									if (num79 > 100)
										num79 = 100;
									if (this.random.Next() % 100 + 1 > num79)
									{
										this.pc[index37].buff[index38].dur = 0.0f;
										if (effect[pc[index37].buff[index38].effect].sleep > 0.0)
											this.add_fight_text(2, 0, this.pc[index37].name + " wakes up!");
										else
											this.add_fight_text(2, 0, this.pc[index37].name + " is no longer confused!");
									}
								}
							}
						}
					}
				}
				// Each ready fighter who is alive and not on action 6 or 7 gets two threads in
				// turn order: a 0.25 s step-out, then the action with its log text and cast
				// effect.
				for (int index39 = 0; index39 < 27; ++index39)
				{
					if (this.fight_order[index39] >= 0 && !(this.pc[this.fight_order[index39]].stat[8] < 1.0) && this.pc[this.fight_order[index39]].battle.action != 6 && this.pc[this.fight_order[index39]].battle.action != 7 && this.pc[this.fight_order[index39]].battle.action_ready == 1)
					{
						this.clear_fight_thread();
						this.ft_use.target = this.ft_use.source = this.fight_order[index39];
						if (this.fight_order[index39] < 4)
							this.ft_use.target_x = (float) (pc[0].battle.anchor.X + 48.0);
						this.ft_use.wait_time = 0.25f;
						this.next_thread = this.insert_fight_thread(this.next_thread);
						this.clear_fight_thread();
						this.ft_use.wait_time = 0.0f;
						this.ft_use.source = this.fight_order[index39];
						this.ft_use.target = this.pc[this.fight_order[index39]].battle.action_target;
						this.ft_use.action = this.pc[this.fight_order[index39]].battle.action;
						this.ft_use.text = this.pc[this.fight_order[index39]].name;
						if (this.pc[this.fight_order[index39]].battle.action == 1)
							this.ft_use.text += " attacks! ";
						else if (this.pc[this.fight_order[index39]].battle.action == 4)
							this.ft_use.text += " looks for an escape... ";
						else if (this.pc[this.fight_order[index39]].battle.action == 2)
						{
							string text2 = this.ft_use.text;
							string str7 = text2 + " uses " + this.party.inv[this.pc[this.fight_order[index39]].battle.action_val].name + "... ";
							this.ft_use.text = str7;
							this.ft_use.cast_effect = this.party.inv[this.pc[this.fight_order[index39]].battle.action_val].effect;
						}
						else if (this.pc[this.fight_order[index39]].battle.action == 5)
						{
							string text3 = this.ft_use.text;
							string str8 = text3 + " channels " + this.strpack[this.effect[this.pc[this.fight_order[index39]].battle.action_val].name_str].text + "! ";
							this.ft_use.text = str8;
							int actionVal = this.pc[this.fight_order[index39]].battle.action_val;
							this.ft_use.cast_effect = actionVal;
						}
						else if (this.pc[this.fight_order[index39]].battle.action == 3)
						{
							string text4 = this.ft_use.text;
							string str9 = text4 + " casts " + this.strpack[this.effect[this.pc[this.fight_order[index39]].spell[this.pc[this.fight_order[index39]].battle.action_val]].name_str].text + "! ";
							this.ft_use.text = str9;
							this.ft_use.cast_effect = this.pc[this.fight_order[index39]].spell[this.pc[this.fight_order[index39]].battle.action_val];
						}
						this.next_thread = this.insert_fight_thread(this.next_thread);
					}
				}
				// A trailing 1 s wait thread gives the round a pause before it ends; cur_thread -1
				// lets fight_action_loop start from the first thread.
				this.clear_fight_thread();
				this.ft_use.wait_time = 1f;
				this.next_thread = this.insert_fight_thread(this.next_thread);
				this.cur_thread = -1;
				this.fight_waiting = 0.0f;
				this.fight_paused = false;
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int index40;
				this.fight_win = index40 = this.add_window(ref rectangle, false, true, 1, "");
				this.window[index40].can_cancel = false;
				this.window[index40].visible = false;
				this.window[index40].open_dur = 0.0f;
				this.window[index40].progress = 1f;
				this.window[index40].type = 58;
				this.create_fight_log_button(6, index40);
				int num81 = 17;
				rectangle = new Rectangle((int) (GAME_W - (double) this.tile[num81].rect.Width - 10.0), (int) (GAME_H - 10.0 - tile[num81].rect.Height), 0, 0);
				this.add_button(Game1.BTN_FIGHT_PAUSE, 0, ref rectangle, false, num81, "Pause", 1, index40);
				this.fight_mode = 7;
			}
			else if (this.fight_mode == 7)
			{
				this.fight_action_loop(timeDelta);
			}
			else if (this.fight_mode == 15 || this.fight_mode == 16 || this.fight_mode == 17)
			{
				int index = this.find_button(Game1.BTN_FIGHT_OK);
				if (index >= 0)
					this.begin_closing_button(index);
				int num84 = this.find_button(Game1.BTN_LOOT, -1);
				if (num84 >= 0)
					this.begin_closing_button(num84);
				int num85 = this.find_button(Game1.BTN_INV_OPEN);
				if (num85 >= 0)
					this.begin_closing_button(num85);
				// Summary sent to the server, fields split by ';': a hash, a random nonce, the
				// highest enemy level (at least 1), zone, party position, rounds, fight_out and
				// fight_inc, test and boss flags, the encounter name, and then the four party
				// classes.
				int num86 = this.random.Next() % 10000;
				int num87 = 1;
				for (int index41 = 7; index41 < 27; ++index41)
				{
					if (this.pc[index41].active == 1 && pc[index41].level > num87)
						num87 = pc[index41].level;
				}
				string str11 = (str1.GetHashCode()).ToString() + ";" + num86.ToString() + ";" + num87.ToString() + ";" + this.party.zone.ToString() + ";" + this.pc[0].loc.X.ToString() + ";" + this.pc[0].loc.Y.ToString() + ";" + this.fight_round.ToString() + ";" + this.fight_out.ToString() + ";" + this.fight_inc.ToString() + ";" + this.fight.test.ToString() + ";" + this.fight.boss.ToString() + ";" + this.pack_text(this.fight.name);
				string str12 = string.Concat(new string[9]
				{
					str11 + ";",
					this.cls[this.pc[0].cls].name,
					",",
					this.cls[this.pc[1].cls].name,
					",",
					this.cls[this.pc[2].cls].name,
					",",
					this.cls[this.pc[3].cls].name,
					";"
				});
				// The log is appended only from entries with action 1 and stops before the string
				// passes about 1850 characters, to keep the request bounded.
				for (int index42 = 0; index42 < Game1.MAX_FIGHT_TEXT; ++index42)
				{
					if (!this.fight_text[index42].active)
						break;
					if (this.fight_text[index42].action == 1)
					{
						if (str12.Length > 1850)
							break;
						str12 = str12 + this.pack_text(this.fight_text[index42].text) + ">" + this.fight_text[index42].damage.ToString() + ">" + this.fight_text[index42].healed.ToString() + ",";
					}
				}
				if (this.fight_mode == 15 || this.fight_mode == 16)
				{
					++this.party.history.battles;
					// Fleeing counts as a battle and as a flee, not as a win; a win against boss
					// below 2 also advances next_save.
					if (this.fight_mode == 16)
					{
						++this.party.history.battles_flee;
					}
					else
					{
						++this.party.history.battles_win;
						if (this.fight.boss < 2)
							++this.next_save;
					}
					for (int index43 = 0; index43 < 4; ++index43)
						++this.pc[index43].history.battles;
					this.mode.hold = 2f;
					this.mode.hold_id = 4;
					this.mode.fade_out = true;
					if (this.fight.npc_use >= 0)
					{
						this.npc[this.fight.npc_use].status = 2;
						this.hold_npc = fight.npc_use;
					}
					// Only wins are reported to the server (fw) and defeats (fd); flees are never
					// sent.
					if (this.show_chat == 1 && this.fight_mode != 16)
						this.add_http_req("GS|fw|" + str12);
				}
				else if (this.fight_mode == 17)
				{
					if (this.show_chat == 1)
						this.add_http_req("GS|fd|" + str12);
					this.died_zone();
					this.mode.hold = 2f;
					this.mode.hold_id = 6;
					this.mode.fade_out = true;
					this.story_dialogue = "A light shines through the darkness as an unseen voice echoes within your mind...|\"Wake up heroes...\"|\"The evil that threatens this world must be stopped... I will return your life to you...\"";
				}
				// Mode 20 makes the settle code run only once; the fade-out then leaves the
				// screen.
				this.fight_mode = 20;
			}
			// str2 is never given a value in this method, so this dialog never opens from here.
			if (str2.Length > 1)
			{
				rectangle = new Rectangle((int) GAME_W / 2, (int) GAME_H / 2, 400, 240);
				int index44 = this.add_window(ref rectangle, true, true, -1, "");
				this.window[index44].can_cancel = false;
				this.window[index44].prompt = str2;
				int index45 = 11;
				rectangle = new Rectangle(this.window[index44].wbase.Width - this.tile[index45].rect.Width - 20, this.window[index44].wbase.Height - this.tile[index45].rect.Height - 20, 0, 0);
				this.add_button(num19, 0, ref rectangle, false, index45, "OK", 1, index44);
			}
		}
	}
}
