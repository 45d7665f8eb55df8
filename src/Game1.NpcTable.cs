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

			// Larkwood (zone 0). The new party starts at 42,29.
			add_npc(39, 0, 42, 26, 3920, "Go and show these plans to Braxxis, quickly!");	// Aunt Rose: opening talk
			npc[39].status = 1;
			npc[39].locked[0] = 1;	// Larkwood Invasion Plans
			npc[39].locked_num[0] = 1;
			npc[39].locked_text_str = add_strpack("Good morning! Could you fetch me a bag of wheat from the cellar?");
			npc[39].unlock_text_str = add_strpack("Goblin invasion plans? This is terrible!");
			npc[39].event_unlock = 1;	// npc_event 1 takes the party to Braxxis
			add_npc(40, 0, 20, 12, 3800, "Take these explosives and collapse the old mines to the north.");	// Braxxis
			npc[40].status_after_use = 3;
			copy_item(ref item[3], ref npc[40].reward[0]);	// Explosives
			npc[40].reward[0].num = 1;
			npc[40].status_after_reward = 4;
			npc[40].text_used_str = add_strpack("Plant the explosives deep in the old mines.");
			add_npc(183, 0, 20, 12, 3800, "A greater evil is behind the goblins. Sail east to Brymor and find my friend Mirgis.");	// Braxxis after the mines
			npc[183].status_after_use = 4;
			add_npc_shop(42, 0, 38, 24, 3932, "Welcome to the inn.", "Larkwood Inn", -1);
			npc[42].shop = 1;
			npc[42].inn_cost = 10;
			add_npc_shop(43, 0, 34, 24, 3944, "Have a look at my wares.", "Larkwood Store", 0);
			store[0].inv = new item_struct[MAX_STORE_INV];
			copy_item(ref item[12], ref store[0].inv[0]);	// Tent
			copy_item(ref item[7], ref store[0].inv[1]);	// Raw Ore
			copy_item(ref item[8], ref store[0].inv[2]);	// Raw Wood
			copy_item(ref item[9], ref store[0].inv[3]);	// Raw Leather
			set_item(ref store[0].inv[4], ITEM_STAFF, 1, 1, 0, 0);
			set_item(ref store[0].inv[5], ITEM_CLOTH_ARMOR, 1, 1, 0, 0);
			add_npc_shop(44, 0, 30, 24, 3956, "Bring me ore, wood or hide and I can improve your gear.", "Tinker", -1);
			npc[44].shop = 3;
			add_npc(45, 0, 46, 33, 3968, "Fine weather in Larkwood today.");
			add_npc_portal(188, 0, 44, 24, 264, 3, 16, 15);	// stairs down to the tavern cellar
			add_npc_container(30, 0, 14, 40, 320, 321, 2, 1, 0, 3);	// the Rusted Key
			add_npc_door(46, 0, 10, 40, 310, 311, 7, 2, "", "The rusted key turns in the lock.");
			add_npc_switch(48, 0, 24, 36, 330, 331, 1, 49, 0, "You pull the lever.");
			add_npc_object(49, 0, 26, 36, 390);	// the gate the lever opens
			add_npc_breakable(51, 0, 30, 36, 350, 351, 5, 0, 5);

			// Tavern Cellar (3) and Cellar Tunnels (4).
			add_npc_portal(52, 3, 16, 16, 263, 0, 44, 25);
			add_npc_switch(53, 3, 10, 10, 360, 360, 1, 27, 2, "No wheat in these sacks, but the wall behind them is hollow...");
			add_npc_portal(27, 3, 12, 10, 264, 4, 10, 11);	// the hidden staircase
			add_npc_portal(380, 4, 10, 10, 263, 3, 12, 11);
			add_npc_fight(32, 4, 40, 40, 3304, 1, "A goblin scout! It attacks!", "The goblin scout drops a map.");
			copy_item(ref item[1], ref npc[32].reward[0]);	// Larkwood Invasion Plans
			npc[32].reward[0].num = 1;
			add_npc_door(349, 4, 50, 50, 370, 0, 2, 31, "Rocks block the passage.", "The concoction dissolves the rocks.");

			// Old Larkwood Mines B3 (7): the goblin captain.
			add_npc_fight(162, 7, 32, 32, 3305, 2, "Goblins! Their captain charges at you!", "The goblin captain falls.");
			npc[162].text_ended_str = add_strpack("The explosives were damaged in the battle and the tunnel collapsed behind you!");
			npc[162].on_use_npc[0] = 40;
			npc[162].on_use_npc_status[0] = 0;
			npc[162].on_use_npc[1] = 183;
			npc[162].on_use_npc_status[1] = 2;

			// Overworld (1): vehicles, docks, the wind, the warp stone and the towns' doors.
			NPC_VEHICLE_BOAT = 20;
			NPC_VEHICLE_AIR = 21;
			add_npc_object(20, 1, 0, 0, 3789);
			add_npc_object(21, 1, 0, 0, 4281);
			add_npc_object(23, 1, 256, 325, 526);	// Larkwood's dock, on the pond's shore
			add_npc_object(440, 1, 424, 305, 526);
			add_npc_object(956, 1, 354, 109, 526);
			add_npc_object(957, 1, 353, 115, 526);
			add_npc_object(955, 1, 400, 280, 420);
			npc[955].text_str = add_strpack("A fierce wind blocks the passage north.");
			add_npc_object(1856, 1, 425, 348, 430);
			npc[1856].text_str = add_strpack("The crystal glows and the sands begin to shift...");
			npc[1856].status_after_use = 0;
			// Each town's door stands on its exit spot. A party arriving there is not taken back
			// in: play_loop notes the NPC stepped on during the pause after a zone loads and starts
			// it only when stepped onto again. No port x/y: the town's enter_face for the way the
			// leader faces is the way in.
			int[] towns = { 0, 10, 17, 22, 29, 33 };	// Larkwood, Brymor, Rygoran, Stonebrook, Gargutan, Cragshore
			for (i = 0; i < towns.Length; i++)
				add_npc_portal(60 + i, 1, zone[towns[i]].exit.x, zone[towns[i]].exit.y, 261, towns[i], 0, 0);

			// Cabin of Mirgis (12). 593 and 954 are started with the party at 32,35.
			add_npc(576, 12, 32, 34, 3812, "My scrying stone was stolen by the witch of the southern desert. Please find it.");
			npc[576].status_after_use = 1;
			npc[576].locked[0] = 10;	// Scrying Stone
			npc[576].locked_num[0] = 1;
			npc[576].locked_text_str = add_strpack("Have you found my scrying stone?");
			npc[576].status_after_unlock = 3;
			npc[576].status_after_reward = 0;
			add_npc(593, 12, 32, 34, 3812, "Zagul is behind this. Bring me the shard Chief Raguld holds.");
			npc[593].status_after_use = 1;
			npc[593].locked[0] = 100;
			npc[593].locked_num[0] = 1;
			npc[593].locked_text_str = add_strpack("Bring me the shard from Raguld.");
			add_npc(954, 12, 32, 34, 3812, "The shard! Let me see what it can show us.");
			npc[954].status_after_use = 0;
			npc[954].text_used_str = add_strpack("The wind has stopped. Sail north west from Brymor.");
			npc[954].on_use_npc[0] = 955;
			npc[954].on_use_npc_status[0] = 0;
			npc[954].on_use_npc[1] = 1207;
			npc[954].on_use_npc_status[1] = 2;
			add_npc(1207, 12, 33, 34, 3812, "Take this crystal and raise the Cloudship from the sands south of Brymor.");
			npc[1207].status_after_use = 3;
			copy_item(ref item[27], ref npc[1207].reward[0]);	// Clouded Crystal
			npc[1207].reward[0].num = 1;
			npc[1207].status_after_reward = 4;
			npc[1207].on_use_npc[0] = 1856;
			npc[1207].on_use_npc_status[0] = 2;
			add_npc(1855, 12, 31, 34, 3812, "This concoction will dissolve any rock.");
			npc[1855].status_after_use = 3;
			copy_item(ref item[31], ref npc[1855].reward[0]);	// Acidic Concoction
			npc[1855].reward[0].num = 1;
			npc[1855].status_after_reward = 4;

			// Crypt of the Elves B1 (14), Shrine of Rygoran (18), Lair of Raguld (21).
			add_npc_container(602, 14, 64, 64, 320, 321, 11, 1, 0, 3);	// Crystal of the Sun
			for (i = 0; i < 4; i++)
				add_npc_door(804 + i, 18, 12 + i * 2, 10, 380, 381, 2, 13 + i, "An empty socket.", "The gem fits the socket.");
			add_npc_portal(802, 18, 15, 14, 282, 19, 16, 16);
			add_npc_fight(821, 21, 32, 32, 3349, 9, "Chief Raguld will not give up the shard!", "Raguld is beaten and the shard is yours.");
			copy_item(ref item[17], ref npc[821].reward[0]);	// Shard of Shattered Light
			npc[821].reward[0].num = 1;
			npc[821].on_use_npc[0] = 593;
			npc[821].on_use_npc_status[0] = 0;
			npc[821].on_use_npc[1] = 954;
			npc[821].on_use_npc_status[1] = 2;

			// Ancient Dwarf Keep (26): four blocks to push onto 82,86 88,86 82,92 88,92.
			add_npc_object(1243, 26, 85, 80, 410);
			for (i = 0; i < 4; i++)
			{
				add_npc_object(1244 + i, 26, 82 + (i % 2) * 6, 87 + (i / 2) * 4, 400);
				npc[1244 + i].push = true;
			}

			// Underworld (39).
			add_npc_message(2024, 39, 256, 256, 1, "The demon holding the final shard lies deeper still.");

			// Every NPC placed above is active, and one whose helper set no status starts at 2.
			for (i = 20; i < MAX_NPC; i++)
			{
				if (npc[i].tile[0] > 0 || npc[i].reach > 0)
				{
					npc[i].active = true;
					if (npc[i].status == 0) npc[i].status = 2;
				}
			}
			// These stay hidden until the story brings them in.
			npc[27].status = npc[183].status = npc[593].status = npc[954].status = 0;
			npc[1207].status = npc[1855].status = npc[1856].status = npc[802].status = 0;
		}
	}
}
