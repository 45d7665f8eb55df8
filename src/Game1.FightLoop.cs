/*
 * Runs one frame of the battle state machine selected by fight_mode. Every call first clamps
 * timeDelta, stops while paused, and animates each active combat slot (0-3 and 7-26), moving it
 * toward its target and spawning element particles on a 0.25 s beat. Then the branch for the
 * current mode runs. Mode -1 sets up the fight and moves to the intro wait (0). Mode 2 opens a
 * round and routes to 5 (party commands via 3 or 4, parking in 20), 6 (enemy choices, turn order
 * and the thread queue), or 15-17 (end of battle), while mode 7 hands each frame to
 * fight_action_loop. All of these steps share the pc array, the fight_* fields and the window,
 * button and disp tables.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// timeDelta is in seconds and drives every timer, the movement and the action loop below,
		/// after the clamp.
		/// </summary>
		private void fight_loop(float timeTotal, float timeDelta)
		{
			// 27 matches the pc slots the literal loops below walk; slots 4-6 are kept out of
			// combat by the recurring (i < 4 || i >= 7) test.
			int fighter_slots = 27;
			Rectangle rectangle = new Rectangle();
			// Filled only by the mode 4 branch, where it becomes the text of the target prompt.
			string prompt_text = "";
			string dialog_text = "";
			// A long frame, for example a 2 s stall, advances timers and movement by at most 0.5
			// s, so sprites do not jump across the field.
			if ((double) timeDelta > 0.5)
				timeDelta = 0.5f;
			// While paused nothing below runs, including the back-button check, the timers and the
			// movement.
			if (this.fight_paused)
				return;
			// Button type given to the generic OK dialog at the end of the method.
			int ok_btn_type = 1;
			// Particle beat: a timer that reached zero on the last frame restarts at 0.25. Example
			// with 0.1 s frames: 0.25 becomes 0.15, then 0.05, then -0.05, which is clamped to
			// exactly 0, so particles spawn on that frame, and the timer restarts on the next.
			if (next_fight_particle <= 0.0)
				this.next_fight_particle = 0.25f;
			this.next_fight_particle -= timeDelta;
			// The clamp to exactly 0 is what the == 0.0 test in the slot loop relies on.
			if (next_fight_particle <= 0.0)
				this.next_fight_particle = 0.0f;
			// A press of input_button[6] in mode 20 acts as a click on the back button when one
			// exists. Setting the input to -1 keeps the == 1 test from matching again on the next
			// frame.
			if (this.input_button[6] == 1 && this.fight_mode == 20 && this.find_button(Game1.BTN_FIGHT_BACK) >= 0)
			{
				this.do_button(Game1.BTN_FIGHT_BACK, 0, 0, 0, win: this.fight_win);
				this.input_button[6] = -1;
			}
			// One-time setup, run on the first frame of a fight before any other branch.
			if (this.fight_mode == -1)
			{
				this.battle_notice = 1;
				this.fight_ended = 0;
				this.pc[0].face = 2;
				this.next_fight_particle = 0.0f;
				this.next_disp_pair = 1;
				this.fight_text_start = 0;
				this.fight_round = this.fight_inc = this.fight_out = 0;
				// Clears all 500 fight thread entries so nothing from an earlier fight gets
				// replayed.
				for (int thread_index = 0; thread_index < 500; ++thread_index)
					this.fight_thread[thread_index].active = false;
				for (int fighter = 0; fighter < 27; ++fighter)
				{
					this.pc[fighter].battle.guarded = -1;
					this.pc[fighter].battle.shaking = this.pc[fighter].battle.flashing = this.pc[fighter].battle.swinging = this.pc[fighter].battle.dur = 0.0f;
					this.pc[fighter].battle.action_name = "";
					this.pc[fighter].battle.action_ready = 0;
					// Only slots 7 and up have stat[8] restored to stat_max[8]; the party slots
					// keep the values they entered with.
					if (fighter >= 7)
						this.pc[fighter].stat[8] = this.pc[fighter].stat_max[8];
				}
				// create_layout runs before the window is built, and the window reads only GAME_W
				// and GAME_H. The full-screen, invisible window of type 58 becomes fight_win,
				// which later buttons are attached to.
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int win;
				this.fight_win = win = this.add_window(ref rectangle, false, true, 1, "");
				this.window[win].can_cancel = false;
				this.window[win].visible = false;
				this.window[win].open_dur = 0.0f;
				this.window[win].progress = 1f;
				this.window[win].type = 58;
				this.create_fight_log_button(3, win);
				// The intro line depends on fight.mobs: more than one uses the "and friends"
				// wording.
				if (this.fight.mobs > 1)
					this.add_fight_text(1, 0, "You've encountered " + this.fight.name + " and friends!");
				else
					this.add_fight_text(1, 0, this.fight.name + " approaches!");
				// fight.ambush 1 and 2 get opposite messages here. The same values decide in mode
				// 0 whether an OK dialog runs before round one.
				if (this.fight.ambush == 1)
					this.add_fight_text(3, 0, "...It's an ambush!");
				else if (this.fight.ambush == 2)
					this.add_fight_text(6, 0, "...The element of surprise is on your side!");
				// Mode 0 holds the intro until its timer and all movement are done.
				this.fight_mode = 0;
			}
			// move_delta is doubled when setting[2].val is 1. It scales only the movement step;
			// the flash, shake and particle timers use the raw timeDelta.
			double move_delta = (double) timeDelta;
			if (this.setting[2].val == 1)
				move_delta *= 2.0;
			int slots_done = 0;
			for (int fighter = 0; fighter < 27; ++fighter)
			{
				// Only active slots in 0-3 or 7-26 animate. Inactive slots are still counted by
				// slots_done below.
				if (this.pc[fighter].active == 1 && (fighter < 4 || fighter >= 7))
				{
					// dur keeps growing for as long as the slot stays active in this fight.
					this.pc[fighter].battle.dur += timeDelta;
					// These countdowns are not clamped, so they can end slightly below zero; the >
					// 0 tests treat that as off.
					if (pc[fighter].battle.flashing > 0.0)
						this.pc[fighter].battle.flashing -= timeDelta;
					if (pc[fighter].battle.shaking > 0.0)
						this.pc[fighter].battle.shaking -= timeDelta;
					if (pc[fighter].battle.swinging > 0.0)
						this.pc[fighter].battle.swinging -= timeDelta;
					// While last_bounce is positive it counts down. Once it is not, both bounce
					// fields are reset to exactly 0.
					if (pc[fighter].battle.last_bounce > 0.0)
						this.pc[fighter].battle.last_bounce -= timeDelta;
					else
						this.pc[fighter].battle.next_bounce = this.pc[fighter].battle.last_bounce = 0.0f;
					// This runs only on frames where the particle beat hit 0, giving about four
					// spawns per second per slot.
					if (next_fight_particle == 0.0)
					{
						// Because slots 4-6 are filtered out above, fighter >= 4 here means slots
						// 7-26.
						if (fighter >= 4 && this.pc[fighter].stat[8] > 0.0)
						{
							float width = tile[pc[fighter].tile].rect.Width;
							float height = tile[pc[fighter].tile].rect.Height;
							// Two passes per slot. Pass 0 uses pc.elem and places a 12 px particle
							// near the top of the sprite; pass 1 uses extra_elem and places a
							// slower 9 px particle at the bottom edge.
							for (int elem_slot = 0; elem_slot < 2; ++elem_slot)
							{
								int particle = 0;
								// Speed 15-29.
								int speed = 15 + this.random.Next() % 15;
								float particle_w;
								float particle_h = particle_w = 12f;
								// The offset is random in [0, height/4) plus 4: a 32 px tile gives
								// 4-11 px below current.Y. The tile must be at least 4 px tall, or
								// the modulo divides by zero.
								float particle_y = (float) (pc[fighter].battle.current.Y + (double) (this.random.Next() % (int) ((double) height / 4.0)) + 4.0);
								// With no element in that pass, particle stays 0 and nothing
								// spawns.
								if (elem_slot == 0 && this.pc[fighter].elem > 0)
									particle = this.elem[this.pc[fighter].elem].particle;
								else if (elem_slot == 1 && this.pc[fighter].extra_elem > 0)
								{
									particle = this.elem[this.pc[fighter].extra_elem].particle;
									particle_y = this.pc[fighter].battle.current.Y + height;
									// Speed 4-7.
									speed = 4 + this.random.Next() % 4;
									particle_h = particle_w = 9f;
								}
								if (particle > 0)
								{
									// x starts at 10% of the width and adds a random offset below
									// 80% of it. A 40 px tile gives offsets of 4-35 px.
									float particle_x = (float) (pc[fighter].battle.current.X + (double) width * 0.100000001490116 + this.random.Next() % (int)((double)width * 0.800000011920929));
									rectangle = new Rectangle((int) particle_x, (int) particle_y, (int) particle_w, (int) particle_h);
									// A negative index means no display entry was added, and the
									// settings below are skipped.
									int disp_index = this.add_disp(ref rectangle, particle, "", 2f, 2f, 2f);
									if (disp_index >= 0)
									{
										this.disp[disp_index].world = true;
										this.disp[disp_index].loc.speed_pps = speed;
										this.disp[disp_index].loc.move_angle = 0.0f;
										// Spin is -800 to 799, so particles turn either way.
										this.disp[disp_index].loc.spin_ps = -800 + this.random.Next() % 1600;
										this.disp[disp_index].loc.showing_rot = true;
										this.disp[disp_index].loc.alpha = 0.35f;
										this.disp[disp_index].loc.fade_in = true;
										this.disp[disp_index].loc.fade_in_dur = 1f;
									}
								}
							}
						}
						else if (fighter < 4 && this.pc[fighter].stat[8] > 0.0)
						{
							// Party slots emit from two hand points, at (+32, +17) and (+26, +30)
							// from current.
							for (int hand = 0; hand < 2; ++hand)
							{
								int equip_slot = -1;
								float particle_x;
								float particle_y;
								float particle_h;
								float particle_w;
								// Hand 0 prefers equip[1], then equip[0]; hand 1 takes the other
								// one. With both filled, each spawns once. With only equip[1]
								// filled, hand 1 is given slot 0, which fails the num test. With
								// only equip[0] filled, hand 1 is given slot 1, which fails too.
								// So each filled slot emits at most once.
								if (hand == 0)
								{
									if (this.pc[fighter].equip[1].num > 0)
										equip_slot = 1;
									else if (this.pc[fighter].equip[0].num > 0)
										equip_slot = 0;
									particle_x = (float) (pc[fighter].battle.current.X + 12.0 + 20.0);
									particle_y = (float) (pc[fighter].battle.current.Y + 17.0);
								}
								else
								{
									if (this.pc[fighter].equip[1].num > 0)
										equip_slot = 0;
									else if (this.pc[fighter].equip[0].num > 0)
										equip_slot = 1;
									particle_x = (float) (pc[fighter].battle.current.X + 14.0 + 12.0);
									particle_y = (float) (pc[fighter].battle.current.Y + 30.0);
								}
								particle_w = particle_h = 8f;
								// A particle needs a filled slot, an element above 0, and an item
								// whose item_type entry has type 1.
								if (equip_slot >= 0 && this.pc[fighter].equip[equip_slot].num > 0 && this.pc[fighter].equip[equip_slot].elem > 0 && this.item_type[this.pc[fighter].equip[equip_slot].item_type].type == 1)
								{
									int particle = this.elem[this.pc[fighter].equip[equip_slot].elem].particle;
									rectangle = new Rectangle((int) particle_x, (int) particle_y, (int) particle_w, (int) particle_h);
									int disp_index = this.add_disp(ref rectangle, particle, "", 2f, 2f, 2f);
									if (disp_index >= 0)
									{
										this.disp[disp_index].world = true;
										this.disp[disp_index].loc.speed_pps = 15 + this.random.Next() % 15;
										this.disp[disp_index].loc.move_angle = 0.0f;
										this.disp[disp_index].loc.spin_ps = -800 + this.random.Next() % 1600;
										this.disp[disp_index].loc.showing_rot = true;
										this.disp[disp_index].loc.alpha = 0.35f;
										this.disp[disp_index].loc.fade_in = true;
										this.disp[disp_index].loc.fade_in_dur = 1f;
									}
								}
							}
						}
					}
					// A slot with stat[8] below 1 is pinned to its anchor, with current and target
					// both set, so it never counts as busy.
					if (this.pc[fighter].stat[8] < 1.0)
					{
						this.pc[fighter].battle.current.X = this.pc[fighter].battle.target.X = this.pc[fighter].battle.anchor.X;
						this.pc[fighter].battle.current.Y = this.pc[fighter].battle.target.Y = this.pc[fighter].battle.anchor.Y;
					}
					// busy stays true while current and target differ. Mode 0 waits until no slot
					// is busy.
					if (pc[fighter].battle.current.X != (double) this.pc[fighter].battle.target.X || pc[fighter].battle.target.Y != (double) this.pc[fighter].battle.current.Y)
					{
						this.pc[fighter].battle.busy = true;
						float distance = this.get_distance(this.pc[fighter].battle.current.X, this.pc[fighter].battle.current.Y, this.pc[fighter].battle.target.X, this.pc[fighter].battle.target.Y);
						float ease_secs = 0.3f;
						// Ease-out step: each frame covers delta/0.3 of the remaining distance,
						// with a floor of 1 px. Example: 90 px away at 1/60 s gives 5 px, or 10 px
						// with the doubled move_delta.
						float step = distance / ease_secs * (float) move_delta;
						float min_step = 1f;
						if ((double) step < (double) min_step)
							step = min_step;
						float angle = this.get_angle(this.pc[fighter].battle.current.X, this.pc[fighter].battle.current.Y, this.pc[fighter].battle.target.X, this.pc[fighter].battle.target.Y);
						Game1.vector2 location = this.get_location(this.pc[fighter].battle.current.X, this.pc[fighter].battle.current.Y, angle, step);
						this.pc[fighter].battle.current.X = location.x;
						this.pc[fighter].battle.current.Y = location.y;
						// distance was measured before the move, so the snap to target happens
						// only once the gap was under 1 px; larger gaps close over later frames.
						if ((double) distance < (double) min_step)
						{
							this.pc[fighter].battle.current.X = this.pc[fighter].battle.target.X;
							this.pc[fighter].battle.current.Y = this.pc[fighter].battle.target.Y;
						}
					}
					else
						this.pc[fighter].battle.busy = false;
				}
				++slots_done;
				if (slots_done >= 27)
					break;
			}
			// Intro phase: it waits 3.5 s of mode.dur, or 1.75 s with setting[2].val 1, and then
			// until every slot has stopped moving.
			if (this.fight_mode == 0)
			{
				float intro_wait = 3.5f;
				if (this.setting[2].val == 1)
					intro_wait /= 2f;
				if (mode.dur < (double) intro_wait)
					return;
				int any_busy = 0;
				for (int index = 0; index < fighter_slots; ++index)
				{
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && this.pc[index].battle.busy)
						any_busy = 1;
				}
				if (any_busy == 0)
				{
					// For ambush 1 or 2 the fight sits in mode 1, which has no branch here, until
					// the OK button of type BTN_FIGHT_START is used. Any other value goes straight
					// to the first round.
					if (this.fight.ambush == 2 || this.fight.ambush == 1)
					{
						this.fight_mode = 1;
						int ok_tile = 11;
						string message;
						if (this.fight.ambush == 1)
							message = "You've been ambushed!";
						else
							message = "You catch your enemies off guard and gain first strike!";
						this.add_fight_text(1, 0, message);
						float dialog_w = GAME_W * 0.7f;
						// The dialog is 70% of the screen width, centred, at y 150. Example:
						// GAME_W 800 gives width 560 and x 120.
						rectangle = new Rectangle((int) (GAME_W / 2.0 - (double) dialog_w / 2.0), 150, (int) dialog_w, this.tile[ok_tile].rect.Height + 40);
						int win = this.add_window(ref rectangle, false, true, -1, "");
						this.window[win].can_cancel = false;
						rectangle = new Rectangle(this.window[win].wbase.Width / 2, this.window[win].wbase.Height / 2, this.window[win].wbase.Width - (this.tile[ok_tile].rect.Width + 20) * 2, this.tile[ok_tile].rect.Height);
						this.add_button(0, 0, ref rectangle, true, 0, message, 0, win);
						// The OK button sits 20 px in from the bottom-right corner of the window
						// base.
						rectangle = new Rectangle(this.window[win].wbase.Width - this.tile[ok_tile].rect.Width - 20, this.window[win].wbase.Height - this.tile[ok_tile].rect.Height - 20, 0, 0);
						this.add_button(Game1.BTN_FIGHT_START, 0, ref rectangle, false, ok_tile, "OK", 1, win);
					}
					else
						this.fight_mode = 2;
				}
			}
			else if (this.fight_mode == 2)
			{
				// Start of a round; this branch runs once per round and always leaves mode 2.
				this.fight_opt = 1;
				// rest(0) is called at every round start when admin is above 0.
				if (this.admin > 0)
					this.rest(0);
				// Display entries still waiting on a fight thread are switched off, so they cannot
				// outlive the thread queue that is rebuilt in mode 6.
				for (int index = 0; index < Game1.MAX_DISP; ++index)
				{
					if (this.disp[index].waiting_for_thread_to_start > 0 && this.disp[index].active)
						this.disp[index].active = false;
				}
				++this.fight_round;
				// -1 makes mode 5 start its scan at party slot 0.
				this.fight_pc = -1;
				int party_alive = 0;
				int enemies_seen = 0;
				int enemies_alive = 0;
				// Count living enemies first; with only one or two left they are re-centred in
				// column 3, and the two-enemy split is 20 px each side of centre, using enemies_seen
				// (living enemies seen so far) to pick left or right.
				for (int index = 0; index < fighter_slots; ++index)
				{
					// The combined test reduces to: active, slot 7-26, and stat[8] above 0.
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && index >= 7 && this.pc[index].stat[8] > 0.0)
						++enemies_alive;
				}
				for (int fighter = 0; fighter < fighter_slots; ++fighter)
				{
					// guarded is reset for all 27 slots, active or not.
					this.pc[fighter].battle.guarded = -1;
					if (this.pc[fighter].active == 1 && (fighter < 4 || fighter >= 7))
					{
						this.pc[fighter].battle.action_ready = 0;
						if (fighter >= 7 && enemies_alive == 1)
						{
							// The anchor is the centre of column 3 minus half of the doubled tile
							// size. Example: column X 400, width 200, and a 32 px tile give 400 +
							// 100 - 32 = 468.
							this.pc[fighter].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 - this.tile[this.pc[fighter].tile].rect.Width * 2 / 2;
							this.pc[fighter].battle.anchor.Y = this.fight_colum_3.Y + this.fight_colum_3.Height / 2 - this.tile[this.pc[fighter].tile].rect.Height * 2 / 2;
						}
						else if (fighter >= 7 && enemies_alive == 2)
						{
							this.pc[fighter].battle.anchor.Y = this.fight_colum_3.Y + this.fight_colum_3.Height / 2 - this.tile[this.pc[fighter].tile].rect.Height * 2 / 2;
							// The first enemy's right edge lands 20 px left of centre and the
							// second starts 20 px right of it, leaving a 40 px gap. With three or
							// more enemies the anchors are left as they are.
							if (enemies_seen == 0)
								this.pc[fighter].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 - 20 - this.tile[this.pc[fighter].tile].rect.Width * 2;
							else if (enemies_seen == 1)
								this.pc[fighter].battle.anchor.X = this.fight_colum_3.X + this.fight_colum_3.Width / 2 + 20;
						}
						// Targets go back to the anchors, so anyone who stepped forward last round
						// walks home.
						this.pc[fighter].battle.target.X = this.pc[fighter].battle.anchor.X;
						this.pc[fighter].battle.target.Y = this.pc[fighter].battle.anchor.Y;
						if (fighter < 4)
						{
							this.pc[fighter].face = 2;
							if (this.pc[fighter].stat[8] > 0.0)
								++party_alive;
							this.pc[fighter].battle.action = 0;
						}
						else if (fighter >= 7 && this.pc[fighter].stat[8] > 0.0)
							++enemies_seen;
					}
					this.pc[fighter].battle.shaking = this.pc[fighter].battle.flashing = this.pc[fighter].battle.swinging = this.pc[fighter].battle.last_bounce = this.pc[fighter].battle.next_bounce = 0.0f;
				}
				// Checked in this order: no party member with stat[8] above 0 gives 17 (defeat)
				// even if no enemies remain either; otherwise no such enemy gives 15 (win);
				// otherwise mode 5 gathers commands.
				if (party_alive == 0)
					this.fight_mode = 17;
				else if (enemies_seen == 0)
					this.fight_mode = 15;
				else
					this.fight_mode = 5;
				// An ambush replaces whatever was chosen above. fight.ambush is cleared and the
				// party gets no command phase this round. Since ambush is now 0, the enemies do
				// act in mode 6.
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
					// party_alive has done its job above and is reused here for the 1-100 roll.
					int sneaks = 0;
					for (int member = 0; member < 4; ++member)
					{
						if (this.pc[member].active == 1 && this.pc[member].stat[8] > 0.0 && this.sleeping(member) == 0 && this.pc[member].cls == 4)
						{
							party_alive = this.random.Next() % 100 + 1;
							// With admin above 0 the roll never succeeds.
							if (party_alive <= 50 && this.admin == 0)
							{
								if (sneaks == 0)
								{
									if (this.fight.ambush == 2)
										this.fight.ambush = 4;
									else
										this.fight.ambush = 3;
								}
								this.pc[member].battle.action_ready = 1;
								this.pc[member].battle.action_name = "Sneak Attack\n";
								this.pc[member].battle.action_target = 7;
								this.pc[member].battle.action = 1;
								// One success moves the fight to mode 6, so no party member gets
								// the mode 5 command menu in round one.
								this.fight_mode = 6;
								++sneaks;
							}
						}
					}
				}
			}
			else if (this.fight_mode == 5)
			{
				// Resumes the scan after the last commanded member. Members with sleeping() 0 get
				// the command UI (mode 3) and end the scan; other members with stat[8] above 0 are
				// given an automatic action, and the scan goes on.
				int fightPc = this.fight_pc;
				for (int member = fightPc + 1; member < 4; ++member)
				{
					if (this.pc[member].stat[8] > 0.0)
					{
						int sleep_state = this.sleeping(member);
						if (sleep_state == 0)
						{
							this.fight_pc = member;
							this.fight_mode = 3;
							break;
						}
						if (sleep_state == 2)
						{
							int tries = 0;
							do
							{
								// The random retry is capped at 1000 tries; if it runs out,
								// the last pick stands even if that slot is dead or inactive.
								this.pc[member].battle.action_target = this.random.Next() % 27;
								++tries;
							}
							while (tries < 1000 && (this.pc[this.pc[member].battle.action_target].active == 0 || this.pc[this.pc[member].battle.action_target].stat[8] < 1.0));
							this.pc[member].battle.action = 1;
							this.pc[member].battle.action_name = "CONFUSED\n";
							this.pc[member].battle.action_ready = 1;
							this.pc[member].battle.action_val = 0;
						}
						else
						{
							this.pc[member].battle.action_ready = 1;
							// Action 7 is excluded when turns are queued in mode 6, so this member
							// takes no turn.
							this.pc[member].battle.action = 7;
						}
					}
				}
				// fight_pc did not change, so no member after the last one could be commanded, and
				// the round moves on to enemy choices.
				if (fightPc == this.fight_pc)
					this.fight_mode = 6;
			}
			else if (this.fight_mode == 4)
			{
				// Target picker: the fight window is rebuilt and each enemy with stat[8] above 0
				// gets a clickable type 90 button. The button covers twice the tile size, plus
				// twice the rise in height.
				this.fight_targeting = this.pc[this.fight_pc].battle.action;
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int win;
				this.fight_win = win = this.add_window(ref rectangle, false, true, 1, "");
				this.window[win].can_cancel = false;
				this.window[win].visible = false;
				this.window[win].open_dur = 0.0f;
				this.window[win].progress = 1f;
				this.window[win].type = 58;
				int preselect = -1;
				int enemy_buttons = 0;
				int last_button = 0;
				for (int fighter = 0; fighter < fighter_slots; ++fighter)
				{
					if (this.pc[fighter].active == 1 && (fighter < 4 || fighter >= 7) && fighter >= 7 && this.pc[fighter].stat[8] > 0.0)
					{
						rectangle = new Rectangle((int) this.pc[fighter].battle.anchor.X, (int) this.pc[fighter].battle.anchor.Y, this.tile[this.pc[fighter].tile].rect.Width * 2, this.tile[this.pc[fighter].tile].rect.Height * 2 + (int) this.pc[fighter].battle.rise * 2);
						last_button = this.add_button(90, fighter, ref rectangle, false, win: this.fight_win);
						this.button[last_button].clickable = true;
						++enemy_buttons;
					}
				}
				// With exactly one enemy the choice is made at once through do_button, and this
				// branch does not set mode 20 itself. With none, the else path still shows the
				// prompt.
				if (enemy_buttons == 1)
					this.do_button(this.button[last_button].type, this.button[last_button].val.val1, this.button[last_button].val.val2, this.button[last_button].val.val3, "", this.fight_win, last_button);
				else
				{
					// The acting member steps to 48 px right of pc[0]'s anchor while choosing.
					this.pc[this.fight_pc].battle.target.X = (float) (pc[0].battle.anchor.X + 48.0);
					this.pc[this.fight_pc].battle.target.Y = this.pc[this.fight_pc].battle.anchor.Y;
					int cancel_win = this.fight_win;
					prompt_text = "Choose an Enemy Target";
					int effect_id = 0;
					// Action 2 reads the effect from the party inventory item, 5 uses action_val
					// as the effect id, and 3 reads it from the member's spell slot. The prompt
					// then ends in " for < name >".
					if (this.pc[this.fight_pc].battle.action == 2)
					{
						effect_id = party.inv[pc[fight_pc].battle.action_val].effect;
						prompt_text = prompt_text + " for < " + this.strpack[this.effect[effect_id].name_str].text + " >";
					}
					else if (this.pc[this.fight_pc].battle.action == 5)
					{
						effect_id = this.pc[this.fight_pc].battle.action_val;
						prompt_text = prompt_text + " for < " + this.strpack[this.effect[effect_id].name_str].text + " >";
					}
					else if (this.pc[this.fight_pc].battle.action == 3)
					{
						effect_id = this.pc[this.fight_pc].spell[this.pc[this.fight_pc].battle.action_val];
						prompt_text = prompt_text + " for < " + this.strpack[this.effect[effect_id].name_str].text + " >";
					}
					// A full-width 40 px bar sits 64 px above the bottom of the screen.
					rectangle = new Rectangle(0, (int) GAME_H - 64, (int) GAME_W, 40);
					int prompt_button = this.add_button(0, 0, ref rectangle, false, 12, prompt_text, 1, this.fight_win);
					this.button[prompt_button].text_color = 1;
					this.button[prompt_button].tile_stretch[0] = true;
					this.button[prompt_button].tile_alpha[0] = 0.65f;
					this.button[prompt_button].clickable = false;
					int cancel_tile = 15;
					// The Cancel button sits 10 px in from the bottom-right corner.
					rectangle = new Rectangle(this.window[cancel_win].wbase.Width - this.tile[cancel_tile].rect.Width - 10, this.window[cancel_win].wbase.Height - this.tile[cancel_tile].rect.Height - 10, 0, 0);
					this.add_button(Game1.BTN_CANCEL_FIGHT_TARGET, 0, ref rectangle, false, cancel_tile, "Cancel", 1, this.fight_win);
					// preselect is never changed from -1, so no button is preselected.
					if (preselect >= 0)
						this.window[this.fight_win].selected_button = preselect;
					this.fight_mode = 20;
				}
			}
			else if (this.fight_mode == 3)
			{
				// Command phase for fight_pc: it rebuilds the fight window, adds clickable enemy
				// buttons, and opens create_fight_turn_ui with the lowest party slot whose stat[8]
				// is above 0.
				this.fight_targeting = 1;
				this.create_layout();
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int win;
				this.fight_win = win = this.add_window(ref rectangle, false, true, 1, "");
				this.window[win].can_cancel = false;
				this.window[win].visible = false;
				this.window[win].open_dur = 0.0f;
				this.window[win].progress = 1f;
				this.window[win].type = 58;
				int fightPc = this.fight_pc;
				// action_ready is cleared, so the member is not queued until a command sets it
				// again.
				this.pc[fightPc].battle.action_ready = 0;
				int first_alive = -1;
				for (int fighter = 0; fighter < fighter_slots; ++fighter)
				{
					if (this.pc[fighter].active == 1 && (fighter < 4 || fighter >= 7))
					{
						this.pc[fighter].battle.target.X = this.pc[fighter].battle.anchor.X;
						this.pc[fighter].battle.target.Y = this.pc[fighter].battle.anchor.Y;
						if (fighter < 4)
						{
							if (this.pc[fighter].stat[8] > 0.0 && first_alive == -1)
								first_alive = fighter;
						}
						else if (fighter >= 7 && this.pc[fighter].stat[8] > 0.0)
						{
							rectangle = new Rectangle((int) this.pc[fighter].battle.anchor.X, (int) this.pc[fighter].battle.anchor.Y, this.tile[this.pc[fighter].tile].rect.Width * 2, this.tile[this.pc[fighter].tile].rect.Height * 2 + (int) this.pc[fighter].battle.rise * 2);
							int enemy_button = this.add_button(90, fighter, ref rectangle, false, win: this.fight_win);
							this.button[enemy_button].clickable = true;
						}
					}
				}
				// The member steps forward to 96 px left of column 2's right edge.
				this.pc[fightPc].battle.target.X = this.fight_colum_2.X + this.fight_colum_2.Width - 64 - 32;
				this.pc[fightPc].battle.target.Y = this.pc[fightPc].battle.anchor.Y;
				this.create_fight_turn_ui(first_alive);
				this.fight_opt = 1;
				this.fight_mode = 20;
			}
			else if (this.fight_mode == 6)
			{
				// With show_chat 1, check_edit runs on round 1 and on every 7th round (7, 14,
				// ...).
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
				for (int enemy = 0; enemy < fighter_slots; ++enemy)
				{
					// Enemy choices are made for every active slot 7-26 without checking stat[8];
					// the queueing loop later drops those below 1.
					if (enemy >= 7 && this.pc[enemy].active == 1)
					{
						int sleep_state = this.sleeping(enemy);
						// First strike (ambush 2, or 3 and 4 from a Sneak Attack) or sleeping() 1
						// leaves the enemy without an action.
						if (this.fight.ambush >= 2 || sleep_state == 1)
						{
							this.pc[enemy].battle.action_ready = 0;
						}
						else if (sleep_state == 2)
						{
							// Like a confused party member, it hits a random active slot with
							// stat[8] of 1 or more, chosen from all 27 slots.
							int tries = 0;
							int target;
							do
							{
								target = this.random.Next() % 27;
								++tries;
							}
							while (tries < 1000 && (this.pc[target].active == 0 || this.pc[target].stat[8] < 1.0));
							this.pc[enemy].battle.action = 1;
							this.pc[enemy].battle.action_target = target;
							this.pc[enemy].battle.action_ready = 1;
						}
						else
						{
							this.pc[enemy].battle.action_ready = 1;
							int tries = 0;
							int target;
							do
							{
								// Weighted pick among the four party slots from a roll of 1-1600.
								// The boundary at 1000 chooses between slots 0 and 1, then 533
								// and 200: slot 2 covers 200-532 (about 21%) and slot 3 covers
								// 1-199 (about 12%).
								int roll = this.random.Next() % 1600 + 1;
								// Slot 0 covers 1000-1600 (about 38%) and slot 1 covers 533-999
								// (about 29%). A pick whose slot has stat[8] below 1 or is
								// inactive is rolled again.
								if (roll >= 1000)
									target = 0;
								else if (roll >= 533)
									target = 1;
								else if (roll >= 200)
									target = 2;
								else
									target = 3;
								++tries;
							}
							while (tries < 1000 && (this.pc[target].stat[8] < 1.0 || this.pc[target].active == 0));
							this.pc[enemy].battle.action = 1;
							this.pc[enemy].battle.action_target = target;
							// Casting is tried only when spell[0] is set. Example: cast_chance 30
							// casts when the 1-100 roll is 30 or less, which is 30%.
							if (this.pc[enemy].spell[0] > 0)
							{
								int castChance = this.pc[enemy].cast_chance;
								if (this.random.Next() % 100 + 1 <= castChance)
								{
									int spell_tries = 0;
									int spell_slot;
									do
									{
										// Because spell[0] is at least 1, this retry finds a set
										// slot among the 8.
										spell_slot = this.random.Next() % 8;
										++spell_tries;
									}
									while (spell_tries < 1000 && this.pc[enemy].spell[spell_slot] < 1);
									this.pc[enemy].battle.action = 3;
									this.pc[enemy].battle.action_val = spell_slot;
									// A bad effect aims at a random party slot 0-3 with stat[8] of
									// 1 or more. When the effect's target field is 4,
									// action_target becomes 4 instead.
									if (this.effect[this.pc[enemy].spell[spell_slot]].bad)
									{
										int target_tries = 0;
										int victim;
										do
										{
											victim = this.random.Next() % 4;
											++target_tries;
										}
										while (target_tries < 1000 && this.pc[victim].stat[8] < 1.0);
										if (this.effect[this.pc[enemy].spell[spell_slot]].target == 4)
											this.pc[enemy].battle.action_target = 4;
										else
											this.pc[enemy].battle.action_target = victim;
									}
									else
									{
										// Otherwise an ally is drawn from slots 7-26 that are
										// active with stat[8] of 1 or more. After 1000 tries the
										// last draw stands. The effect's target field then chooses
										// 27, the caster itself, or that ally.
										int ally = 0;
										int target_tries = 0;
										while (true)
										{
											ally = this.random.Next() % 27;
											++target_tries;
											if (target_tries < 1000)
											{
												if (ally < 7)
													continue;
												if (ally >= 27)
													continue;
											}
											if (target_tries >= 1000 || !(this.pc[ally].stat[8] < 1.0) && this.pc[ally].active != 0)
												break;
										}
										if (this.effect[this.pc[enemy].spell[spell_slot]].target == 2)
											this.pc[enemy].battle.action_target = 27;
										else if (this.effect[this.pc[enemy].spell[spell_slot]].target == 0)
											this.pc[enemy].battle.action_target = enemy;
										else
											this.pc[enemy].battle.action_target = ally;
									}
								}
							}
						}
					}
				}
				// Each active combat slot gets a speed from get_spread_result on stat[3] with
				// 0.15, floored at 1; all other slots get 0 and are left out of the order.
				for (int index = 0; index < 27; ++index)
				{
					this.fight_speed[index] = 0.0f;
					this.fight_order[index] = -1;
					if (this.pc[index].active == 1 && (index < 4 || index >= 7) && this.pc[index].active == 1)
					{
						this.fight_speed[index] = this.get_spread_result(this.pc[index].stat[3], 0.15f);
						if (this.fight_speed[index] < 1.0)
							this.fight_speed[index] = 1f;
					}
				}
				// Turn order: each pass takes the highest speed, but each candidate is considered
				// only on a 1-100 roll of 20 or more (81%). If speeds remain but every candidate
				// was skipped, pick is -2 and the pass repeats. It ends when no speed is left.
				// Example: speeds 10 and 8 put the 8 first about 19% of the time or more.
				int order_pos = 0;
				while (true)
				{
					int pick = -1;
					float best_speed = 0.0f;
					for (int fighter = 0; fighter < 27; ++fighter)
					{
						if (this.fight_speed[fighter] > 0.0 && pick == -1)
							pick = -2;
						if (this.fight_speed[fighter] > (double) best_speed && this.random.Next() % 100 + 1 >= 20)
						{
							best_speed = this.fight_speed[fighter];
							pick = fighter;
						}
					}
					if (pick >= 0)
					{
						this.fight_order[order_pos] = pick;
						++order_pos;
						this.fight_speed[pick] = 0.0f;
					}
					else if (pick != -2)
						break;
				}
				// The queue is rebuilt from scratch. Each entry follows the same steps:
				// clear_fight_thread, fill ft_use, then insert_fight_thread, whose result becomes
				// the new next_thread.
				for (int thread_index = 0; thread_index < 500; ++thread_index)
					this.fight_thread[thread_index].active = false;
				this.next_thread = 0;
				this.clear_fight_thread();
				this.ft_use.wait_time = 0.25f;
				this.next_thread = this.insert_fight_thread(this.next_thread);
				string round_text = "Battle begins! ";
				if (this.fight_round > 1)
					round_text = "Round " + this.fight_round.ToString() + " begins! ";
				this.add_fight_text(0, 0, round_text);
				// Each active buff on a slot with stat[8] above 0 is replayed through cast at
				// round start, on its own zero-wait thread; cur_thread points at that thread
				// during the call.
				for (int fighter = 0; fighter < 27; ++fighter)
				{
					if (this.pc[fighter].stat[8] > 0.0 && this.pc[fighter].active == 1 && (fighter < 4 || fighter >= 7))
					{
						for (int buff_index = 0; buff_index < 10; ++buff_index)
						{
							if (pc[fighter].buff[buff_index].dur > 0.0)
							{
								this.clear_fight_thread();
								this.ft_use.wait_time = 0.0f;
								this.ft_use.target = this.ft_use.source = fighter;
								this.next_thread = this.insert_fight_thread(this.next_thread);
								this.cur_thread = this.next_thread - 1;
								this.cast(pc[fighter].buff[buff_index].effect, -1, fighter, this.pc[fighter].buff[buff_index].mod, true);
								if (effect[pc[fighter].buff[buff_index].effect].sleep > 0.0 || effect[pc[fighter].buff[buff_index].effect].confuse > 0.0)
								{
									// The chance to stay asleep or confused is mod*100 - 10,
									// clamped to 10-100. Example: mod 0.5 gives 40, so a 60%
									// chance to wear off; mod 1.5 gives 100, so it never wears
									// off; mod 0.1 gives 10, so a 90% chance.
									int keep_chance = (int) (this.pc[fighter].buff[buff_index].mod * 100f - 10f);
									if (keep_chance < 10)
										keep_chance = 10;
									if (keep_chance > 100)
										keep_chance = 100;
									if (this.random.Next() % 100 + 1 > keep_chance)
									{
										this.pc[fighter].buff[buff_index].dur = 0.0f;
										if (effect[pc[fighter].buff[buff_index].effect].sleep > 0.0)
											this.add_fight_text(2, 0, this.pc[fighter].name + " wakes up!");
										else
											this.add_fight_text(2, 0, this.pc[fighter].name + " is no longer confused!");
									}
								}
							}
						}
					}
				}
				for (int order_index = 0; order_index < 27; ++order_index)
				{
					// In turn order, a slot is queued only if stat[8] is 1 or more, its action is
					// not 6 or 7, and action_ready is 1. It gets a 0.25 s lead-in thread (party
					// members step to 48 px past pc[0]'s anchor) followed by the action thread.
					if (this.fight_order[order_index] >= 0 && !(this.pc[this.fight_order[order_index]].stat[8] < 1.0) && this.pc[this.fight_order[order_index]].battle.action != 6 && this.pc[this.fight_order[order_index]].battle.action != 7 && this.pc[this.fight_order[order_index]].battle.action_ready == 1)
					{
						this.clear_fight_thread();
						this.ft_use.target = this.ft_use.source = this.fight_order[order_index];
						if (this.fight_order[order_index] < 4)
							this.ft_use.target_x = (float) (pc[0].battle.anchor.X + 48.0);
						this.ft_use.wait_time = 0.25f;
						this.next_thread = this.insert_fight_thread(this.next_thread);
						this.clear_fight_thread();
						this.ft_use.wait_time = 0.0f;
						this.ft_use.source = this.fight_order[order_index];
						this.ft_use.target = this.pc[this.fight_order[order_index]].battle.action_target;
						this.ft_use.action = this.pc[this.fight_order[order_index]].battle.action;
						this.ft_use.text = this.pc[this.fight_order[order_index]].name;
						// The log text depends on the action: 1 attack, 4 escape, 2 item use, 5
						// channel and 3 spell. Items, channels and spells also set cast_effect,
						// while any other action shows only the name.
						if (this.pc[this.fight_order[order_index]].battle.action == 1)
							this.ft_use.text += " attacks! ";
						else if (this.pc[this.fight_order[order_index]].battle.action == 4)
							this.ft_use.text += " looks for an escape... ";
						else if (this.pc[this.fight_order[order_index]].battle.action == 2)
						{
							string old_text = this.ft_use.text;
							string new_text = old_text + " uses " + this.party.inv[this.pc[this.fight_order[order_index]].battle.action_val].name + "... ";
							this.ft_use.text = new_text;
							this.ft_use.cast_effect = this.party.inv[this.pc[this.fight_order[order_index]].battle.action_val].effect;
						}
						else if (this.pc[this.fight_order[order_index]].battle.action == 5)
						{
							string old_text = this.ft_use.text;
							string new_text = old_text + " channels " + this.strpack[this.effect[this.pc[this.fight_order[order_index]].battle.action_val].name_str].text + "! ";
							this.ft_use.text = new_text;
							int actionVal = this.pc[this.fight_order[order_index]].battle.action_val;
							this.ft_use.cast_effect = actionVal;
						}
						else if (this.pc[this.fight_order[order_index]].battle.action == 3)
						{
							string old_text = this.ft_use.text;
							string new_text = old_text + " casts " + this.strpack[this.effect[this.pc[this.fight_order[order_index]].spell[this.pc[this.fight_order[order_index]].battle.action_val]].name_str].text + "! ";
							this.ft_use.text = new_text;
							this.ft_use.cast_effect = this.pc[this.fight_order[order_index]].spell[this.pc[this.fight_order[order_index]].battle.action_val];
						}
						this.next_thread = this.insert_fight_thread(this.next_thread);
					}
				}
				this.clear_fight_thread();
				// A final 1 s wait closes the queue. cur_thread -1 means no thread has started
				// when mode 7 takes over.
				this.ft_use.wait_time = 1f;
				this.next_thread = this.insert_fight_thread(this.next_thread);
				this.cur_thread = -1;
				this.fight_waiting = 0.0f;
				this.fight_paused = false;
				rectangle = new Rectangle(0, 0, (int) GAME_W, (int) GAME_H);
				int win;
				this.fight_win = win = this.add_window(ref rectangle, false, true, 1, "");
				this.window[win].can_cancel = false;
				this.window[win].visible = false;
				this.window[win].open_dur = 0.0f;
				this.window[win].progress = 1f;
				this.window[win].type = 58;
				this.create_fight_log_button(6, win);
				int pause_tile = 17;
				// The Pause button sits 10 px in from the bottom-right corner of the screen.
				rectangle = new Rectangle((int) (GAME_W - (double) this.tile[pause_tile].rect.Width - 10.0), (int) (GAME_H - 10.0 - tile[pause_tile].rect.Height), 0, 0);
				this.add_button(Game1.BTN_FIGHT_PAUSE, 0, ref rectangle, false, pause_tile, "Pause", 1, win);
				this.fight_mode = 7;
			}
			else if (this.fight_mode == 7)
			{
				this.fight_action_loop(timeDelta);
			}
			else if (this.fight_mode == 15 || this.fight_mode == 16 || this.fight_mode == 17)
			{
				// End of battle (15 win, 16 flee, 17 defeat): any OK, loot or inventory buttons
				// still open are closed first.
				int ok_button = this.find_button(Game1.BTN_FIGHT_OK);
				if (ok_button >= 0)
					this.begin_closing_button(ok_button);
				int loot_button = this.find_button(Game1.BTN_LOOT, -1);
				if (loot_button >= 0)
					this.begin_closing_button(loot_button);
				int inv_button = this.find_button(Game1.BTN_INV_OPEN);
				if (inv_button >= 0)
					this.begin_closing_button(inv_button);
				// nonce is 0-9999. top_level is the highest level among active slots 7-26, with 1
				// as the lowest value.
				int nonce = this.random.Next() % 10000;
				int top_level = 1;
				for (int enemy = 7; enemy < 27; ++enemy)
				{
					if (this.pc[enemy].active == 1 && pc[enemy].level > top_level)
						top_level = pc[enemy].level;
				}
				// A ';'-separated summary: prompt hash, nonce, top level, zone, pc[0] location,
				// round, fight_out, fight_inc, test and boss flags and the packed fight name, then
				// the four party class names separated by commas.
				string summary_head = (prompt_text.GetHashCode()).ToString() + ";" + nonce.ToString() + ";" + top_level.ToString() + ";" + this.party.zone.ToString() + ";" + this.pc[0].loc.X.ToString() + ";" + this.pc[0].loc.Y.ToString() + ";" + this.fight_round.ToString() + ";" + this.fight_out.ToString() + ";" + this.fight_inc.ToString() + ";" + this.fight.test.ToString() + ";" + this.fight.boss.ToString() + ";" + this.pack_text(this.fight.name);
				string summary = string.Concat(new string[9]
				{
					summary_head + ";",
					this.cls[this.pc[0].cls].name,
					",",
					this.cls[this.pc[1].cls].name,
					",",
					this.cls[this.pc[2].cls].name,
					",",
					this.cls[this.pc[3].cls].name,
					";"
				});
				// Log entries with action 1 are appended as text>damage>healed. The loop stops at
				// the first inactive entry, or once the string is over 1850 characters before an
				// append, so the result can exceed 1850 by one entry.
				for (int text_index = 0; text_index < Game1.MAX_FIGHT_TEXT; ++text_index)
				{
					if (!this.fight_text[text_index].active)
						break;
					if (this.fight_text[text_index].action == 1)
					{
						if (summary.Length > 1850)
							break;
						summary = summary + this.pack_text(this.fight_text[text_index].text) + ">" + this.fight_text[text_index].damage.ToString() + ">" + this.fight_text[text_index].healed.ToString() + ",";
					}
				}
				// Wins and flees both count as battles. Only a win with fight.boss below 2 raises
				// next_save, and only a win sends the "fw" report when show_chat is 1.
				if (this.fight_mode == 15 || this.fight_mode == 16)
				{
					++this.party.history.battles;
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
					for (int member = 0; member < 4; ++member)
						++this.pc[member].history.battles;
					this.mode.hold = 2f;
					this.mode.hold_id = 4;
					this.mode.fade_out = true;
					// The fight's NPC, if any, gets status 2 and is kept in hold_npc.
					if (this.fight.npc_use >= 0)
					{
						this.npc[this.fight.npc_use].status = 2;
						this.hold_npc = fight.npc_use;
					}
					if (this.show_chat == 1 && this.fight_mode != 16)
						this.add_http_req("GS|fw|" + summary);
				}
				else if (this.fight_mode == 17)
				{
					if (this.show_chat == 1)
						this.add_http_req("GS|fd|" + summary);
					// On defeat the "fd" report is sent first, then died_zone runs, and the mode
					// fades out with hold_id 6 and the revival dialogue.
					this.died_zone();
					this.mode.hold = 2f;
					this.mode.hold_id = 6;
					this.mode.fade_out = true;
					this.story_dialogue = "A light shines through the darkness as an unseen voice echoes within your mind...|\"Wake up heroes...\"|\"The evil that threatens this world must be stopped... I will return your life to you...\"";
				}
				// Mode 20 keeps this wrap-up, with its counters and reports, from running again on
				// the next frame.
				this.fight_mode = 20;
			}
			// dialog_text is never given a value in this method, so this dialog never opens from here.
			if (dialog_text.Length > 1)
			{
				rectangle = new Rectangle((int) GAME_W / 2, (int) GAME_H / 2, 400, 240);
				int win = this.add_window(ref rectangle, true, true, -1, "");
				this.window[win].can_cancel = false;
				this.window[win].prompt = dialog_text;
				int ok_tile = 11;
				rectangle = new Rectangle(this.window[win].wbase.Width - this.tile[ok_tile].rect.Width - 20, this.window[win].wbase.Height - this.tile[ok_tile].rect.Height - 20, 0, 0);
				this.add_button(ok_btn_type, 0, ref rectangle, false, ok_tile, "OK", 1, win);
			}
		}
	}
}
