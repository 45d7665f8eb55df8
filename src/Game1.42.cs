using Microsoft.Xna.Framework;

namespace TalraRio
{
	public partial class Game1 : Game
	{
		/// <summary>
		/// Builds the NPC table. It runs at start-up, at login and on every New Game, and the
		/// helpers only set some fields, so every slot is first made new: arrays allocated,
		/// inactive, status 0, and the defaults that the helpers leave to the slot.
		/// </summary>
		void load_npcs()
		{
			int i;

			for (i = 0; i < MAX_NPC; i++)
			{
				npc[i] = new npc_struct();
				npc[i].tile = new int[MAX_NPC_TILE];
				npc[i].tile_used = new int[MAX_NPC_TILE];
				npc[i].tile_offset = new Vector2[MAX_NPC_TILE];
				npc[i].locked = new int[MAX_NPC_ITEMS];
				npc[i].locked_num = new int[MAX_NPC_ITEMS];
				npc[i].on_use_npc = new int[MAX_USE_NPC];
				npc[i].on_use_npc_status = new int[MAX_USE_NPC];
				npc[i].reward = new item_struct[MAX_NPC_ITEMS];	// finish_npc reads four rewards
				npc[i].status_after_use = 2;
				npc[i].status_after_unlock = 2;
				npc[i].solid = 1;
				npc[i].solid_after_use = -1;
				npc[i].used_sound = -1;
				npc[i].finished_sound = -1;
				npc[i].face_required = -1;
				npc[i].face = -1;
				npc[i].r = -1;
				npc[i].port.zone = -1;
				npc[i].shop_inv = -1;
				npc[i].speed_pps = 64;
			}
		}
	}
}
