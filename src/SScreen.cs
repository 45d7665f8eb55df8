/*
 * Holds input slot numbers, path-cell states and copies of Game1 constants, so code that reads a
 * SScreen name gets the same number as the matching Game1 member; the class has no state.
 */
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
	// Numbers that the input, path and display code reads under the SScreen names.
	public static class SScreen
	{
		// input_button slots
		public const int BUTTON_DISABLED = -1;
		/// <summary>
		/// No slot is numbered 0; the slots run from 1 to 12.
		/// </summary>
		public const int BUTTON_A = 1;
		public const int BUTTON_UP = 2;
		public const int BUTTON_DOWN = 3;
		public const int BUTTON_LEFT = 4;
		public const int BUTTON_RIGHT = 5;
		public const int BUTTON_ESC = 6;
		public const int BUTTON_EQUIP = 7;
		public const int BUTTON_ITEMS = 8;
		public const int BUTTON_FIGHT_BACK = 9;
		public const int BUTTON_FIGHT_MAGIC = 10;
		public const int BUTTON_STATUS = 11;
		public const int BUTTON_SAVE = 12;
		/// <summary>
		/// This equals the highest slot, BUTTON_SAVE, so adding a slot means raising it too.
		/// </summary>
		public const int BUTTONS = 12;
		/// <summary>
		/// This is a Keys value, not a slot number like the constants above.
		/// </summary>
		public const Keys BUTTON_A2 = Keys.Enter;

		// path cell states
		public const int CHECK_OPEN = 1;
		public const int CHECK_CLOSE = 2;
		public const int CHECK_BAD = 3;

		public const int FACE_DOWN = Game1.FACE_DOWN;
		public const int FACE_LEFT = Game1.FACE_LEFT;
		public const int FACE_RIGHT = Game1.FACE_RIGHT;
		public const int FACE_UP = Game1.FACE_UP;
		public const int STATUS_DEAD = Game1.STATUS_DEAD;
		public const int VEHICLE_BOAT = Game1.VEHICLE_BOAT;
		public const int MODE_MAP = Game1.MODE_PLAY;
		public const int MODE_FIGHT = Game1.MODE_FIGHT;
		public const int MAX_FIGHT_THREADS = Game1.MAX_THREAD;
		public const int NSTG_GAME_SPEED = Game1.SETTING_BATTLE_SPEED;
		public const int DISP_DMG = 0;	// draw_text's white
	}
}
