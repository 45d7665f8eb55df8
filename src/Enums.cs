namespace TalraRio
{
	// Named values that the game's code casts to int; each matches the number the rest of the
	// code uses for the same thing.
	public enum game_mode { CHANGING_PARTY = Game1.MODE_MAIN, MAP = Game1.MODE_PLAY, FIGHTING = Game1.MODE_FIGHT }
	public enum types { PLAY_GAME = 0, TURNY18 = 1, SYS_VIEW_ONLINE = Game1.WT_SETTINGS }
	public enum WND { PLAYER = Game1.WT_PLAYER, CLASSES_SCR = Game1.WT_LIST }
	public enum BTN { MESSAGE = Game1.BTN_CHAT }
	// draw_text's colour numbers
	public enum F { YEL = 1, RED = 3, BLU = 5, GRN = 6 }
	public enum Colors { bone = 0, black = 7, b_darkgray = 2 }
	public enum TITLE_FONTS { ret = Game1.TILE_BUTTON_TAN, Cancel_Large = Game1.TILE_BUTTON_RED, Trash = Game1.TILE_BUTTON_RED, Accept_Large = Game1.TILE_BUTTON_GREEN }
	// stat indices
	public enum STAT { HLTH = Game1.STAT_HP, MANA = Game1.STAT_MP }
	public enum ST { CAST = Game1.STAT_MP }
	// the stats a save stores directly, in the order the save reader reads them
	public enum Stats { defense = Game1.STAT_HP, magic_defense = Game1.STAT_MP, magic_pwr = Game1.STAT_EXP }
	// effect.powered indices
	public enum IP { spirit_mod = 5, focus_mod = 6 }
}
