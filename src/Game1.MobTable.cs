/*
 * Builds the monster table in the shared mob array. load_mobs first resets slots 0 to 199 to
 * default values. It then defines particular slots through create_mob, and after each call it may
 * set that slot's boss, rise, innate, spell or chance fields. create_mob resets a slot's
 * modifiers, gives it a fresh eight-entry spell array, picks its cast chance from its class, marks
 * it active and scales the global hp and damage modifiers by its own multipliers. Per-mob
 * overrides must come after the create_mob call for that slot, because create_mob would otherwise
 * overwrite innate, spell, innate_chance and cast_chance.
 */
using Microsoft.Xna.Framework;
using Plugin.StoreReview;
using System;

namespace TalraRio
{
    public partial class Game1 : Game
    {

			void load_mobs()
			{
				// Declared outside the loop because the same variable is reused below as the slot
				// index, so each override line after a create_mob call refers to that mob.
				int i;
                // Indexes up to mob[199], so the array must hold at least 200 entries or this loop
                // throws IndexOutOfRangeException.
                for (i=0;i<200;i++){
	                // Every slot starts inactive; only slots passed to create_mob below become
	                // active, so any index that is skipped stays inactive.
	                mob[i].active=0;
	                mob[i].cls=0;
	                // Each slot starts from the global hp and damage modifiers; create_mob later
	                // multiplies these copies for defined mobs.
	                mob[i].mod_hp=gs_mob_mod_hp;
	                mob[i].mod_dmg=gs_mob_mod_dmg;
	                mob[i].innate=0;
					mob[i].innate_chance=25;
	                mob[i].innate_mod=1;
	                mob[i].elem=0;
	                mob[i].extra_dmg=0;
					mob[i].extra_elem=0;
						// create_mob overwrites cast_chance for every slot it defines, so this value only remains on
						// slots that are never created.
						mob[i].cast_chance = 77;
	                mob[i].elem=0;
					mob[i].innate_chance=25;
					mob[i].innate_mod=1;
					mob[i].rating=1;
							// Zeroes the existing spell array in place, so every slot's spell
							// field must already point to an array of at least eight entries here;
							// create_mob later replaces it with a new array for defined slots.
							for (int f=0;f<8;f++){
	                			mob[i].spell[f]=0;
							}
                }
                // Arguments are slot, name, level, class, element, tile, hp multiplier, damage
                // multiplier and rating; a zero multiplier or rating keeps the default instead of
                // scaling.
                i=20; create_mob(i, "Ooze", 1, 6, 0, 3300, 0, 0, 0);
                i=21; create_mob(i, "Bat", 1, 4, 0, 3302, 0, 0, 0);
				// Neither the reset loop nor create_mob writes the battle fields, so rise and boss
				// only get values where they are set explicitly like this.
				mob[i].battle.rise=15;
                i=22; create_mob(i, "Armored Beetle", 1, 1, 0, 3306, 0, 0, 0);
                // An hp multiplier of 0 leaves mod_hp at gs_mob_mod_hp, while 1.25 raises mod_dmg
                // to 1.25 times gs_mob_mod_dmg.
                i=23; create_mob(i, "Acidic Slime", 1, 6, 9, 3307, 0, 1.25f, 0);
                // Example: hp multiplier 3 makes mod_hp three times gs_mob_mod_hp, damage 0 keeps
                // mod_dmg at the global value, and rating 4 replaces the default 1.
                i=24; create_mob(i, "Goblin Scout", 1, 1, 0, 3304, 3, 0, 4);
				mob[i].battle.boss=2;
                i=25; create_mob(i, "Rabid Wolf", 1, 5, 0, 3309, 1.35f, 1.25f, 0);
                i=26; create_mob(i, "Venom Fang", 1, 4, 0, 3308, 1.25f, 1.25f, 0);
					// Must follow create_mob, which resets innate to 0 for the slot.
					mob[i].innate=spell(9, 1, 2, 0);
                i=27; create_mob(i, "Spectre", 2, 6, 5, 3310, 0, 0, 0);
				mob[i].battle.rise=15;
				i=28; create_mob(i, "Rock Lizard", 2, 5, 0, 3313, 1.35f, 0, 0);
                i=29; create_mob(i, "Goblin Grunt", 3, 1, 0, 3312, 0, 0, 0);
                // Class 8 falls into the 80 percent cast-chance case in create_mob, so this mob
                // casts its spell[0] far more often than class 5 or 6 mobs.
                i=30; create_mob(i, "Goblin Flame Mage", 3, 8, 7, 3311, 0, 0, 0);
					mob[i].spell[0]=spell(7, 3, 0, 0);
                // Example: with a global hp modifier of 1.0 this boss gets mod_hp 10 and mod_dmg
                // twice the global value, and rating 8; class 5 gives cast_chance 35.
                i=31; create_mob(i, "Captain Bonecrush", 3, 5, 0, 3305, 10, 2, 8);
				    mob[i].battle.boss=2;
                i=32; create_mob(i, "Greenskin Sneak", 3, 4, 0, 3314, 0.8f, 0.8f, 0);
                i=33; create_mob(i, "Griffon", 4, 0, 0, 3321, 0.75f, 0.75f, 0);
					mob[i].battle.rise=15;
                i=34; create_mob(i, "Leafsting", 4, 0, 0, 3324, 0, 0, 0);
					mob[i].innate=spell(6, 3, 2, 0);
                i=35; create_mob(i, "Rabid Bear", 4, 0, 0, 3322, 2, 1.25f, 2);
                i=36; create_mob(i, "Half Orc", 4, 1, 0, 3323, 0, 0, 0);
                i=37; create_mob(i, "Zombie", 4, 0, 5, 3315, 1.5f, 1.5f, 0);
                i=38; create_mob(i, "Wraith", 4, 8, 5, 3317, 1.5f, 1.5f, 0);
					mob[i].battle.rise=12;
					mob[i].spell[0]=spell(5, 3, 4, 0);
                i=39; create_mob(i, "Ghoul", 4, 0, 5, 3319, 1.75f, 1.75f, 0);
                i=40; create_mob(i, "Skeletal Warrior", 5, 1, 0, 3318, 0, 0, 0);
                i=41; create_mob(i, "Lich", 5, 8, 5, 3316, 1.25f, 1.25f, 0);
					mob[i].battle.rise=12;
					mob[i].spell[0]=spell(5, 3, 2, 0);
					mob[i].spell[1]=spell(5, 3, 0, 0);
                i=42; create_mob(i, "Bonespike the Guardian", 5, 4, 0, 3332, 25, 2, 10);
				    mob[i].battle.boss=2; mob[i].battle.rise=20;
					mob[i].innate = spell(5, 4, 0, 1);
                i=43; create_mob(i, "Desert Bat", 5, 4, 0, 3325, 0, 0, 0);
                i=44; create_mob(i, "Scarab", 5, 6, 0, 3326, 1.25f, 1.25f, 0);
                i=45; create_mob(i, "Sand Troll", 6, 5, 0, 3320, 0.9f, 0.9f, 0);
                i=46; create_mob(i, "Imp", 6, 4, 0, 3328, 1.25f, 1.25f, 0);
                i=47; create_mob(i, "Lost Soul", 6, 6, 5, 3330, 0, 0, 0);
					mob[i].battle.rise=12;
                i=48; create_mob(i, "Occubus", 6, 9, 0, 3329, 1.25f, 1.25f, 0);
						// A mob can hold up to eight spells in spell[0] to spell[7], since
						// create_mob allocates eight entries.
						mob[i].spell[0]=spell(4, 5, 7, 0);
						mob[i].spell[1]=spell(7, 6, 2, 0);
                i=49; create_mob(i, "Kyrella of the Sands", 6, 9, 0, 3331, 30, 4, 12);
				    mob[i].battle.boss=2;
							mob[i].spell[0]=spell(4, 7, 7, 0);
							mob[i].spell[1]=spell(2, 6, 0, 1);
							mob[i].spell[2]=spell(2, 6, 2, 1);
							mob[i].spell[3]=spell(2, 6, 4, 0);
                i=50; create_mob(i, "Bandit", 7, 4, 0, 3340, 0, 0, 0);
                i=51; create_mob(i, "Razortooth", 7, 5, 0, 3341, 0, 0, 0);
                // A rating between 0 and 1 still counts as positive, so this mob ends with rating
                // 0.5 and both modifiers halved.
                i=52; create_mob(i, "Desert Mamba", 7, 4, 9, 3343, 0.5f, 0.5f, 0.5f);
						mob[i].innate=spell(9, 6, 2, 0);
                i=53; create_mob(i, "Dune Wolf", 7, 6, 0, 3342, 0.85f, 0.85f, 0);
                i=54; create_mob(i, "Mulgorp", 8, 7, 5, 3335, 0.85f, 0.85f, 0);
					mob[i].battle.rise=15;
						mob[i].spell[0]=spell(4, 8, 7, 0);
                i=55; create_mob(i, "Deep Goblin", 8, 6, 2, 3333, 0, 0, 0);
                i=56; create_mob(i, "Cave Troll", 8, 5, 0, 3339, 0, 0, 0);
                i=57; create_mob(i, "Troll Sage", 9, 8, 0, 3334, 0.85f, 0.85f, 0);
							mob[i].spell[0]=spell(4, 8, 14, 0);
							mob[i].spell[1]=spell(1, 9, 0, 1);
							mob[i].spell[2]=spell(1, 9, 2, 1);
							mob[i].spell[3]=spell(1, 9, 4, 0);
                i=58; create_mob(i, "Ogre", 9, 1, 0, 3336, 0, 0, 0);
                // Class 10 is not 7, 8 or 9, so this mob keeps the 35 percent cast chance despite
                // having a spell.
                i=59; create_mob(i, "Wild Claw", 10, 4, 6, 3327, 0.8f, 0.8f, 0);
						mob[i].innate=spell(6, 8, 2, 0);
							mob[i].spell[0]=spell(4, 8, 15, 0);
                i=60; create_mob(i, "Slug Seer", 10, 9, 0, 3337, 0, 0, 0);
							mob[i].spell[0]=spell(4, 10, 7, 0);
							mob[i].spell[1]=spell(3, 10, 0, 0);
							mob[i].spell[2]=spell(3, 10, 4, 0);
                i=61; create_mob(i, "Wabashu", 10, 5, 0, 3338, 0, 0, 0);
                i=62; create_mob(i, "Guard of Raguld", 10, 1, 0, 3344, 1.25f, 1.25f, 0);
                // Boss slots are not in level order; this boss sits after weaker slot 113 entries
                // but has level 8.
                i=63; create_mob(i, "Ragrish the Fierce", 8, 5, 7, 3345, 20, 2, 12);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(7, 8, 0, 1);
                i=64; create_mob(i, "Srugush the Quick", 8, 4, 9, 3346, 20, 2, 12);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(9, 8, 2, 1);
                i=65; create_mob(i, "Wugush the Mystic", 9, 6, 8, 3347, 20, 2, 12);
				    mob[i].battle.boss=2;
						mob[i].spell[0]=spell(4, 9, 7, 0);
						mob[i].spell[1]=spell(8, 9, 0, 0);
						mob[i].spell[2]=spell(8, 9, 4, 0);
						mob[i].spell[3]=spell(4, 8, 14, 0);
						mob[i].spell[4]=spell(4, 8, 15, 0);
                i=66; create_mob(i, "Thorgrish the Strong", 9, 1, 2, 3348, 23, 2, 12);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(2, 9, 5, 0);
                i=67; create_mob(i, "Chief Raguld", 10, 5, 0, 3349, 27, 2.1f, 14);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(5, 10, 4, 1);
						mob[i].spell[0]=spell(4, 10, 7, 0);
						mob[i].spell[1]=spell(4, 8, 15, 0);
						mob[i].spell[2]=spell(5, 10, 0, 1);
                i=68; create_mob(i, "Jeriz the Bandit", 12, 4, 0, 3350, 33, 2.11f, 14);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(9, 12, 2, 1);
                i=69; create_mob(i, "Soul of King Brugard", 14, 6, 0, 3351, 35, 2.12f, 14);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(4, 14, 0, 1);
						mob[i].battle.rise=25;
                i=70; create_mob(i, "Blood Wolf", 11, 6, 0, 3352, 0, 0, 0);
                i=71; create_mob(i, "Lash Cobra", 11, 4, 9, 3353, 0, 0, 0);
						mob[i].innate=spell(9, 10, 2, 0);
                i=72; create_mob(i, "Griffyre", 11, 5, 0, 3354, 0, 0, 0);
					mob[i].battle.rise=20;
                i=73; create_mob(i, "Ruffian", 11, 0, 0, 3355, 2, 1.25f, 2);
                i=74; create_mob(i, "Troll Sorcerer", 12, 8, 6, 3356, 0, 0, 0);
						mob[i].spell[0]=spell(4, 12, 15, 0);
						mob[i].spell[1]=spell(8, 14, 0, 0);
						mob[i].spell[2]=spell(6, 14, 2, 0);
                i=75; create_mob(i, "Cutthroat", 12, 4, 0, 3357, 0, 0, 0);
                i=76; create_mob(i, "Manticore", 12, 6, 0, 3358, 0, 0, 0);
						mob[i].innate=spell(7, 11, 2, 0);
                i=77; create_mob(i, "Drakeling", 12, 0, 0, 3359, 2, 1.25f, 2);
                i=78; create_mob(i, "Troll Scrapper", 13, 6, 0, 3360, 0, 0, 0);
                i=79; create_mob(i, "Skeleton Brute", 13, 5, 5, 3361, 0, 0, 0);
                i=80; create_mob(i, "Bluescale Imp", 13, 4, 8, 3362, 0, 0, 0);
						mob[i].innate=spell(8, 12, 0, 0);
                // The innate assignment shares the line with create_mob but still runs after it,
                // so it is not reset.
                i=81; create_mob(i, "Hydra", 13, 0, 0, 3363, 2, 1.25f, 2); mob[i].innate=spell(6, 12, 2, 0);
                i=82; create_mob(i, "Troll Warrior", 14, 5, 0, 3364, 0, 0, 0);
                i=83; create_mob(i, "Necromancer", 14, 8, 5, 3365, 0, 0, 0);
						mob[i].spell[0]=spell(4, 12, 14, 0);
						mob[i].spell[1]=spell(5, 14, 0, 0);
						mob[i].spell[2]=spell(5, 14, 4, 1);
                i=84; create_mob(i, "Fire Elemental", 14, 6, 7, 3366, 0, 0, 0);
						mob[i].innate=spell(7, 13, 0, 0);
                i=85; create_mob(i, "Icy Drake", 14, 0, 1, 3367, 2, 1.25f, 2);
						mob[i].innate=spell(1, 13, 2, 0);
						mob[i].battle.rise=15;
                i=86; create_mob(i, "Stonecrush, Guardian of the Tower", 18, 5, 0, 3368, 40, 2.15f, 15);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(2, 17, 0, 1);
                i=87; create_mob(i, "Leviathan, Lich of the Giants", 20, 6, 0, 3369, 45, 2.2f, 15);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(5, 19, 14, 1);
						mob[i].battle.rise=40;
							mob[i].spell[0]=spell(2, 20, 0, 1);
							mob[i].spell[1]=spell(5, 20, 0, 1);
							mob[i].spell[2]=spell(5, 20, 4, 1);
							mob[i].spell[3]=spell(2, 20, 4, 1);
							mob[i].spell[4]=spell(5, 20, 2, 1);
							mob[i].spell[5]=spell(2, 20, 2, 1);
						
                i=88; create_mob(i, "Giant", 15, 1, 0, 3376, 2, 1.25f, 2);
                i=89; create_mob(i, "Dark Elf", 15, 6, 0, 3380, 0, 0, 0);
                i=90; create_mob(i, "Soothsayer", 15, 8, 0, 3387, 2, 1.25f, 2);
							mob[i].spell[0]=spell(4, 15, 7, 0);
							mob[i].spell[1]=spell(4, 15, 7, 1);
							mob[i].spell[2]=spell(8, 15, 0, 1);
							mob[i].spell[3]=spell(8, 15, 4, 1);
                i=91; create_mob(i, "Wild Troll", 15, 5, 0, 3384, 2, 1.25f, 2);
                i=92; create_mob(i, "Ice Giant", 16, 1, 1, 3374, 2, 1.25f, 2);
						mob[i].innate=spell(1, 15, 4, 0);
                i=93; create_mob(i, "Gnoll", 16, 5, 0, 3386, 0, 0, 0);
                i=94; create_mob(i, "Crazed Goblin", 16, 4, 0, 3388, 0, 0, 0);
                i=95; create_mob(i, "Dark Walker", 16, 6, 5, 3390, 0, 0, 0);
						mob[i].innate=spell(5, 15, 4, 0);
                i=96; create_mob(i, "Fire Giant", 17, 1, 7, 3375, 2, 1.25f, 2);
						mob[i].innate=spell(7, 16, 4, 0);
                i=97; create_mob(i, "Drider", 17, 6, 0, 3377, 0, 0, 0);
                i=98; create_mob(i, "Cavern Crawler", 17, 4, 0, 3389, 2, 1.25f, 2);
						mob[i].innate=spell(5, 16, 2, 0);
                i=99; create_mob(i, "Blood Troll", 17, 5, 0, 3385, 2, 1.25f, 2);
                i=100; create_mob(i, "Harpy", 18, 4, 3, 3381, 0, 0, 0);
					mob[i].battle.rise=20;
                i=101; create_mob(i, "Dryad", 18, 5, 6, 3382, 0, 0, 0);
						mob[i].spell[0]=spell(4, 15, 7, 1);
						mob[i].spell[1]=spell(6, 15, 0, 1);
                i=102; create_mob(i, "Cragbeast", 18, 1, 2, 3383, 0, 0, 0);
                i=103; create_mob(i, "Titan", 19, 1, 0, 3379, 2, 1.25f, 2);
                i=104; create_mob(i, "Drake Hatchling", 19, 4, 0, 3396, 0, 0, 0);
						mob[i].innate=spell(7, 18, 0, 0);
						mob[i].battle.rise=15;
                i=105; create_mob(i, "Phoenix", 19, 5, 7, 3394, 2, 1.25f, 2);
					mob[i].battle.rise=20;
                i=106; create_mob(i, "Rock Titan", 20, 1, 2, 3378, 2, 1.25f, 2);
                i=107; create_mob(i, "Cloud Giant Royal", 20, 5, 3, 3393, 2, 1.25f, 2);
                i=108; create_mob(i, "Young Drake", 20, 6, 0, 3395, 0, 0, 0);
						mob[i].innate=spell(7, 19, 0, 0);
                i=109; create_mob(i, "Sandworm", 15, 5, 0, 3372, 0, 0, 0);
                i=110; create_mob(i, "Mountain Giant", 18, 5, 0, 3373, 0, 0, 0);
                i=111; create_mob(i, "Tundra Yeti", 30, 5, 0, 3370, 2, 1.25f, 2);
                i=112; create_mob(i, "Iceborn Minion", 30, 6, 1, 3371, 0, 0, 0);
                i=113; create_mob(i, "Deceiver", 19, 6, 0, 3397, 2, 1.25f, 2);
                i=114; create_mob(i, "Mystic", 20, 8, 8, 3398, 0, 0, 0);
							mob[i].spell[0]=spell(4, 15, 7, 1);
							mob[i].spell[1]=spell(4, 15, 0, 0);
							mob[i].spell[2]=spell(4, 15, 4, 1);
							mob[i].spell[3]=spell(4, 15, 1, 1);
                // Slot 115 is skipped, so it keeps the reset values: inactive, class 0 and
                // cast_chance 77.
                i=116; create_mob(i, "Scorpion", 15, 4, 0, 3391, 0, 0, 0);
						mob[i].innate=spell(9, 14, 2, 0);
                i=117; create_mob(i, "Cactispike", 15, 6, 0, 3392, 0, 0, 0);
                // Uses tile 3379, the same tile as slot 103.
                i=118; create_mob(i, "Practice Dummy", 1, 6, 0, 3379, 0, 0, 0);
                i=119; create_mob(i, "Dark Serpent", 21, 6, 0, 3406, 2, 1.25f, 2);
                i=120; create_mob(i, "Rocktooth Exile", 21, 5, 0, 3403, 0, 0, 0);
                i=121; create_mob(i, "Alluvium", 21, 5, 0, 3409, 0, 0, 0);
                i=122; create_mob(i, "Skittergaze", 21, 8, 0, 3410, 0, 0, 0);
							mob[i].spell[0]=spell(4, 21, 0, 0);
							mob[i].spell[1]=spell(4, 21, 4, 1);
							mob[i].spell[2]=spell(8, 21, 0, 0);
							mob[i].spell[3]=spell(8, 21, 4, 1);
                i=123; create_mob(i, "Rocktooth Warrior", 21, 1, 0, 3402, 0, 0, 0);
                i=124; create_mob(i, "Undercrawler", 22, 4, 0, 3412, 0, 0, 0);
                i=125; create_mob(i, "Fungal Growth", 22, 5, 0, 3407, 0, 0, 0);
                i=126; create_mob(i, "Kobold Scout", 22, 6, 0, 3414, 0, 0, 0);
                i=127; create_mob(i, "Kobold Mage", 22, 8, 0, 3418, 0, 0, 0);
							mob[i].spell[0]=spell(1, 22, 0, 0);
							mob[i].spell[1]=spell(1, 22, 4, 1);
							mob[i].spell[2]=spell(7, 22, 0, 1);
							mob[i].spell[3]=spell(7, 22, 4, 1);
                i=128; create_mob(i, "Kobold Gladiator", 22, 1, 0, 3417, 0, 0, 0);
                i=129; create_mob(i, "Snapdragon", 23, 4, 0, 3430, 0, 0, 0);
                i=130; create_mob(i, "Deathbloom", 23, 6, 0, 3413, 0, 0, 0);
                i=131; create_mob(i, "Retinaxus", 23, 8, 0, 3408, 0, 0, 0);
					mob[i].battle.rise=18;
					mob[i].spell[0]=spell(4, 23, 15, 0);
					mob[i].spell[1]=spell(3, 23, 2, 0);
                i=132; create_mob(i, "Kobold Tracker", 23, 6, 0, 3400, 0, 0, 0);
                i=133; create_mob(i, "Kobold Champion", 23, 1, 0, 3401, 0, 0, 0);
                i=134; create_mob(i, "Rockclaw Assassin", 24, 4, 0, 3421, 0, 0, 0);
                i=135; create_mob(i, "Mindshear", 24, 8, 0, 3411, 0, 0, 0);
					mob[i].battle.rise=18;
					mob[i].spell[0]=spell(4, 25, 15, 0);
					mob[i].spell[1]=spell(5, 24, 2, 0);
					mob[i].spell[2]=spell(5, 24, 0, 0);
					mob[i].spell[3]=spell(2, 24, 2, 0);
					mob[i].spell[4]=spell(2, 24, 0, 1);
                i=136; create_mob(i, "Rockclaw Brute", 24, 5, 0, 3423, 0, 0, 0);
                i=137; create_mob(i, "Kobold Hunter", 24, 6, 0, 3416, 0, 0, 0);
                i=138; create_mob(i, "Gray Dwarf", 24, 1, 0, 3404, 0, 0, 0);
                i=139; create_mob(i, "Minotaur", 25, 5, 0, 3405, 2, 1.5f, 2);
                i=140; create_mob(i, "Witch Doctor", 25, 8, 0, 3419, 0, 0, 0);
					mob[i].spell[0]=spell(1, 25, 2, 0);
					mob[i].spell[1]=spell(1, 25, 0, 1);
					mob[i].spell[2]=spell(7, 25, 2, 0);
					mob[i].spell[3]=spell(7, 25, 0, 1);
					mob[i].spell[4]=spell(4, 25, 7, 1);
                i=141; create_mob(i, "Rockclaw Charger", 25, 6, 0, 3420, 0, 0, 0);
                i=142; create_mob(i, "Kobold Samurai", 25, 4, 0, 3415, 0, 0, 0);
                i=143; create_mob(i, "Rockclaw Guard", 25, 1, 0, 3422, 0, 0, 0);
                i=144; create_mob(i, "Snaggletooth", 21, 6, 0, 3424, 40, 2.35f, 15);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(2, 21, 0, 1);
						mob[i].spell[0]=spell(2, 22, 4, 1);
						mob[i].spell[1]=spell(2, 22, 3, 1);
						// Replaces the 35 percent chance create_mob gave for class 6; placing this
						// before create_mob would have no effect.
						mob[i].cast_chance=30;
                i=145; create_mob(i, "Shellshock", 22, 5, 0, 3425, 42, 2.45f, 16);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(3, 23, 0, 1);
						// Replaces the 25 percent innate_chance that create_mob sets for every
						// defined slot.
						mob[i].innate_chance=65;
						mob[i].spell[0]=spell(1, 22, 0, 1);
						mob[i].spell[1]=spell(3, 22, 4, 1);
						mob[i].spell[2]=spell(3, 22, 2, 1);
						mob[i].spell[3]=spell(1, 22, 3, 0);
						mob[i].cast_chance=50;
                i=146; create_mob(i, "Razorfang", 23, 5, 0, 3426, 44, 2.55f, 17);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(8, 23, 0, 1);
                i=147; create_mob(i, "Spittlepaw", 24, 4, 0, 3427, 46, 2.65f, 18);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(9, 24, 2, 1);
						mob[i].innate_chance=40;
						mob[i].spell[0]=spell(9, 24, 4, 1);
						mob[i].cast_chance=20;
                // Only spell[1] to spell[4] are filled below, so spell[0] stays 0 from the fresh
                // array create_mob allocates.
                i=148; create_mob(i, "General Icetooth", 25, 5, 0, 3429, 50, 2.75f, 19);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(1, 25, 2, 1);
						mob[i].spell[1]=spell(1, 25, 0, 1);
						mob[i].spell[2]=spell(1, 25, 4, 1);
						mob[i].spell[3]=spell(2, 25, 0, 1);
						mob[i].spell[4]=spell(4, 25, 2, 1);
						mob[i].cast_chance=75;
                i=149; create_mob(i, "General Firepaw", 25, 6, 0, 3428, 65, 3, 20);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(7, 25, 0, 1);
						mob[i].innate_chance=45;
						mob[i].spell[0]=spell(5, 25, 3, 1);
						mob[i].spell[1]=spell(4, 25, 15, 1);
						mob[i].spell[2]=spell(6, 25, 14, 1);
						mob[i].cast_chance=33;
                // Level and spell levels read level_cap when load_mobs runs, so a later change to
                // level_cap only reaches this mob if the table is loaded again.
                i=150; create_mob(i, "Unicorn of Doom", level_cap, 6, 0, 3399, 100, 4, 20);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(4, level_cap, 0, 1);
						mob[i].innate_chance=66;
						mob[i].spell[0]=spell(4, level_cap, 14, 1);
// Same level, class, multipliers, rating and spells as slot 144, but drawn with tile 3304.
i=151; create_mob(i, "Dynamic Mob", 21, 6, 0, 3304, 40, 2.35f, 15);
				    mob[i].battle.boss=2;
						mob[i].innate=spell(2, 21, 0, 1);
						mob[i].spell[0]=spell(2, 22, 4, 1);
						mob[i].spell[1]=spell(2, 22, 3, 1);
						mob[i].cast_chance=30;




			}
			/// <summary>
			/// Resets the slot's modifiers and chances first and only then scales mod_hp and
			/// mod_dmg, so calling it again on the same slot never compounds the multipliers;
			/// battle fields are left untouched.
			/// </summary>
			void create_mob(int i, string name, int lv, int cl, int el, int t, float mhp, float mdmg, float rating)
			{
				mob[i].mod_hp=gs_mob_mod_hp;
				mob[i].mod_dmg=gs_mob_mod_dmg;
				mob[i].innate=0;
                mob[i].elem=0;
                mob[i].extra_dmg=0;
				mob[i].extra_elem=0;
				mob[i].innate_chance=25;
				mob[i].innate_mod=1;
				mob[i].rating=1;
				// Any rating of 0 or below keeps the default of 1.
				if (rating>0){
					mob[i].rating=rating;
				}
				// A new array gives each slot its own spell storage, so overrides on one mob
				// cannot change another mob's spells; any earlier entries are dropped.
				mob[i].spell=new int[8];
						for (int f=0;f<8;f++){
	                		mob[i].spell[f]=0;
						}
						// Classes 7, 8 and 9 cast 80 percent of the time; every other class 35
						// percent.
						switch (cl){
							// Case labels 7 and 8 fall through to 9, so all three classes share
							// one assignment.
							case 7:
							case 8:
							case 9:
								mob[i].cast_chance = 80;
							break;
							default:
								mob[i].cast_chance = 35;
							break;

						}
				// Marks the slot in use; slots never passed here keep active 0 from the reset in
				// load_mobs.
				mob[i].active=1;
				mob[i].name=name;
                // Name, level and tile are the only identity fields set here; class and element
                // are assigned at the end.
                mob[i].level=lv;
                mob[i].tile=t;
	            	
                // Multiplies rather than assigns: with gs_mob_mod_hp 1.0 and mhp 1.35, mod_hp
                // becomes 1.35; zero or a negative value leaves the global modifier.
                if (mhp>0){
					mob[i].mod_hp *= mhp;
				}
                // Same rule for damage: with gs_mob_mod_dmg 2.0 and mdmg 1.25, mod_dmg becomes
                // 2.5.
                if (mdmg>0){
					mob[i].mod_dmg *= mdmg;
				}
                // Overwrites the 0 set at the top of the method, so the final element is always
                // the el argument.
                mob[i].elem=el;
                mob[i].cls=cl;
			}

    }
}
