/*
 * Sets up the game's fixed-size tables before anything reads them. prepare_arrays creates the
 * inner arrays of each record table and gives its text fields empty strings. It also fills the
 * paired character and code tables text_unpack and text_pack. clear_online_pc returns one online
 * player slot to its defaults, and it writes into that slot's cls, hp and mp arrays, which
 * prepare_arrays creates just before calling it. Most tables here are indexed but not created, so
 * they must already hold at least as many elements as each loop walks.
 */
using Microsoft.Xna.Framework;

namespace TalraRio
{
    public partial class Game1 : Game
	{
        /// <summary>
        /// Resets slot i of online_pc: four classes of 0, hp and mp of 100 each, inactive, z of -1,
        /// and a default name such as "Player 3" for i = 3. Only the first four entries of cls, hp
        /// and mp are written, so those arrays must exist with length at least 4. The guild field
        /// is not touched here.
        /// </summary>
        void clear_online_pc(int i)
        {
            for (int j = 0; j < 4; j++)
                online_pc[i].cls[j] = 0;
            for (int j = 0; j < 4; j++)
                online_pc[i].hp[j] = 100;
            for (int j = 0; j < 4; j++)
                online_pc[i].mp[j] = 100;
            online_pc[i].name = "Player " + i.ToString();
            online_pc[i].title = "";
            online_pc[i].active = 0;

            online_pc[i].key = "";
            online_pc[i].x = 0;
            online_pc[i].y = 0;
            online_pc[i].z = -1;

            online_pc[i].moving = 0;

            online_pc[i].level = 1;
            online_pc[i].face = 0;
            online_pc[i].status = 0;
            online_pc[i].leader = 0;

        }

        /// <summary>
        /// Each call assigns new arrays to every field it creates, so calling it again drops
        /// whatever those arrays held.
        /// </summary>
        public void prepare_arrays()
        {

            sound_que = new int[4];
            que_click = new int[4];
            npc_list = new int[250];
            input_button = new int[20];
            fight_order = new int[27];
            // Twenty request slots, each given empty text by the loop below rather than null.
            http_req = new http_req_struct[20];

            for (int i = 0; i < 20; i++)
            {
                http_req[i].text = "";

            }

            // MAX_STR string slots start empty and inactive.
            for (int i = 0; i < MAX_STR; i++)
            {
                strpack[i].text = "";
                strpack[i].active = 0;
            }

            // The three arrays are created before clear_online_pc runs, because that method writes
            // into them and would throw if they were missing.
            for (int i = 0; i < 50; i++)
            {
                online_pc[i].cls = new int[4];
                online_pc[i].hp = new int[4];
                online_pc[i].mp = new int[4];

                online_pc[i].name = "";
                online_pc[i].title = "";
                online_pc[i].key = "";
                online_pc[i].guild = "";

                clear_online_pc(i);
            }


            // Fifty strike packages start inactive with empty fight, custom_mob and text.
            for (int i = 0; i < 50; i++)
            {
                strike_package[i].active = 0;
                strike_package[i].fight = "";
                strike_package[i].custom_mob = "";
                strike_package[i].text = "";
            }

            // Each of the 200 mob entries gets twelve-element stat_base, stat_max, stat and
            // stat_extra arrays, ninety equip slots, ten buffs with matching ten-entry faded and
            // faded_caster arrays, and eight spell slots.
            for (int i = 0; i < 200; i++)
            {
                mob[i].stat_base = new float[12];
                mob[i].stat_max = new float[12];
                mob[i].stat = new float[12];
                mob[i].stat_extra = new float[12];
                mob[i].equip = new item_struct[90];
                mob[i].buff = new buff_struct[10];
                mob[i].faded = new int[10];
                mob[i].faded_caster = new int[10];
                mob[i].spell = new int[8];
            }

            fight.bg = "";

            chat_box = new Rectangle();
            chat_struct[] chat = new chat_struct[200];

            for (int i = 0; i < 200; i++)
            {
                chat[i].active = 0;
                chat[i].cls = new int[10];
                chat[i].rect = new Rectangle();
                chat[i].gameid = "";
                chat[i].guild = "";
                chat[i].text = "";
                chat[i].title = "";

                chat[i].notes = "";
                chat[i].link = "";
                chat[i].handle = "";
                chat[i].gamertag = "";
                chat[i].ckey = "";
            }

            for (int i = 0; i < 100; i++)
            {
                item[i].name = "";
                item[i].description = "";
            }

            // Each display entry gets a loc and rect created for it alone, so no two entries refer
            // to the same loc.
            for (int i = 0; i < MAX_DISP; i++)
            {
                disp[i].text = "";
                disp[i].loc = new loc_struct();
                disp[i].loc.rect = new Rectangle();
            }

            // Twenty windows, each with a 500-entry button_list, the same count as the button
            // table filled next. Each also gets ten seg values whose sval strings start empty.
            for (int l = 0; l < 20; l++)
            {
                window[l].active = false;
                window[l].button_list = new int[500];
                window[l].seg = new val_struct[10];
                window[l].wbase = new Rectangle();
                window[l].rect = new Rectangle();
                window[l].prompt = "";
                window[l].title = "";
                window[l].val.sval = "";

                for (int k = 0; k < 10; k++)
                {
                    window[l].seg[k].sval = "";
                }
            }

            // Each button carries five-element tile, tile_alpha, tile_stretch, tile_size and
            // tile_elem arrays, which line up by index and start at zero or false.
            for (int l = 0; l < 500; l++)
            {
                button[l].active = false;
                button[l].tile = new int[5] { 0, 0, 0, 0, 0 };
                button[l].tile_alpha = new float[5] { 0f, 0f, 0f, 0f, 0f };
                button[l].tile_stretch = new bool[5] { false, false, false, false, false };
                button[l].tile_size = new float[5] { 0f, 0f, 0f, 0f, 0f };
                button[l].tile_elem = new int[5] { 0, 0, 0, 0, 0 };

                button[l].val = new val_struct();
                button[l].rect = new Rectangle();
                button[l].text = "";
                button[l].val.sval = "";
            }

            fight.name = "";
            fight.bg = "";
            // Loot gets ninety slots, the same as mob equipment and party inventory. Each slot has
            // an empty name and description and a num of zero.
            fight.loot = new item_struct[90];
            for (int t = 0; t < 90; t++)
            {
                fight.loot[t].name = "";
                fight.loot[t].description = "";
                fight.loot[t].num = 0;
            }


            // Twenty-five rvr slots start inactive with empty guild and name.
            for (int k = 0; k < 25; k++)
            {
                rvr[k].active = 0;
                rvr[k].guild = "";
                rvr[k].name = "";
            }
            // ft_temp and ft_use are built the same way as the 500 fight_thread entries below,
            // each with ten damage and ten damage_mod values.
            e_dmg = new int[10];
            ft_temp = new fight_thread_struct();
            ft_temp.text = "";
            ft_temp.source_name = "";
            ft_temp.target_name = "";
            ft_temp.damage = new float[10];
            ft_temp.damage_mod = new float[10];

            // Twenty-seven entries, matching fight_order and the pc table.
            fight_speed = new float[27];

            ft_use = new fight_thread_struct();
            ft_use.text = "";
            ft_use.source_name = "";
            ft_use.target_name = "";
            ft_use.damage = new float[10];
            ft_use.damage_mod = new float[10];


            for (int k = 0; k < 500; k++)
            {
                fight_thread[k].damage = new float[10];
                fight_thread[k].damage_mod = new float[10];
                fight_thread[k].active = false;
            }

            fight.list = new int[20];

            // MAX_FIGHT_TEXT lines of fight text, each starting inactive and empty.
            for (int t = 0; t < MAX_FIGHT_TEXT; t++)
            {
                fight_text[t].text = "";
                fight_text[t].active = false;
            }


            // A separate item with empty name and description, not tied to any table.
            blank_item = new item_struct();
            blank_item.name = "";
            blank_item.description = "";

            effect_request.ask_target = "";
            effect_request.use_target = "";
            effect_request.use_name = "";

            // has_map holds 100 entries, and inv holds 90 items whose text starts empty.
            party.has_map = new int[100];
            party.inv = new item_struct[90];

            for (int k = 0; k < 90; k++)
            {
                party.inv[k].name = "";
                party.inv[k].description = "";
            }

            // pc has 27 entries, like fight_order and fight_speed. Unlike mob entries with 90
            // equip slots, each pc gets only 8, and their names and descriptions are set empty.
            for (int k = 0; k < 27; k++)
            {
                pc[k].stat_base = new float[12];
                pc[k].stat_max = new float[12];
                pc[k].stat = new float[12];
                pc[k].stat_extra = new float[12];
                pc[k].equip = new item_struct[8];
                for (int g = 0; g < 8; g++)
                {
                    pc[k].equip[g].name = "";
                    pc[k].equip[g].description = "";
                }
                pc[k].buff = new buff_struct[10];
                pc[k].faded = new int[10];
                pc[k].faded_caster = new int[10];
                pc[k].spell = new int[8];
                pc[k].battle = new battle_struct();
                pc[k].battle.action_name = "";
                pc[k].name = "";
            }
            // The grid is square, with both dimensions MAX_GRID_SIZE, so the [j, i] order in the
            // loop below reaches every cell. Each cell gets three-layer tile, raw and base_tile
            // arrays.
            grid = new grid_struct[MAX_GRID_SIZE, MAX_GRID_SIZE];


            for (int i = 0; i < MAX_GRID_SIZE; i++)
            {
                for (int j = 0; j < MAX_GRID_SIZE; j++)
                {
                    grid[j, i].tile = new int[3];
                    grid[j, i].raw = new int[3];
                    grid[j, i].base_tile = new int[3];
                    for (int k = 0; k < 3; k++)
                        grid[j, i].base_tile[k] = 0;
                }
            }

            int h = 0;
            

            // The count must equal the number of pairs set below, entries 0 to 26. Adding a pair
            // means raising it, or the new index falls outside both arrays.
            text_packs = 27; // number of text replacement variables for changing during multiplayer message passing
            text_pack = new string[text_packs];
            text_unpack = new string[text_packs];
            h = 0;
            // text_unpack[h] and text_pack[h] form a pair: a character and the code that stands
            // for it; for example, entry 1 turns "," into ":cm". Every code starts with ":", so
            // the colon itself is entry 0. A literal colon has to be packed before the other
            // characters and restored after them, or the codes already written would be altered.
            text_unpack[h] = ":";
            text_pack[h] = ":co";
            h = 1;
            text_unpack[h] = ",";
            text_pack[h] = ":cm";
            h = 2;
            text_unpack[h] = "&";
            text_pack[h] = ":am";
            h = 3;
            text_unpack[h] = "[";
            text_pack[h] = ":lb";
            h = 4;
            text_unpack[h] = "]";
            text_pack[h] = ":rb";
            h = 5;
            text_unpack[h] = "(";
            text_pack[h] = ":lp";
            h = 6;
            text_unpack[h] = ")";
            text_pack[h] = ":rp";
            h = 7;
            text_unpack[h] = "?";
            text_pack[h] = ":qm";
            h = 8;
            text_unpack[h] = ">";
            text_pack[h] = ":gt";
            h = 9;
            text_unpack[h] = "<";
            text_pack[h] = ":lt";
            h = 10;
            // Escaped literals: this entry is a double quote, and entry 17 is one backslash.
            text_unpack[h] = "\"";
            text_pack[h] = ":q1";
            h = 11;
            text_unpack[h] = "'";
            text_pack[h] = ":q2";
            h = 12;
            text_unpack[h] = "%";
            text_pack[h] = ":pc";
            h = 13;
            text_unpack[h] = "=";
            text_pack[h] = ":eq";
            h = 14;
            text_unpack[h] = "+";
            text_pack[h] = ":pl";
            h = 15;
            text_unpack[h] = "`";
            text_pack[h] = ":hy";
            h = 16;
            text_unpack[h] = "/";
            text_pack[h] = ":fs";
            h = 17;
            text_unpack[h] = "\\";
            text_pack[h] = ":bs";
            h = 18;
            text_unpack[h] = "{";
            text_pack[h] = ":ls";
            h = 19;
            text_unpack[h] = "}";
            text_pack[h] = ":rs";
            h = 20;
            text_unpack[h] = "|";
            text_pack[h] = ":pi";
            h = 21;
            text_unpack[h] = "_";
            text_pack[h] = ":us";
            h = 22;
            text_unpack[h] = ";";
            text_pack[h] = ":sc";
            h = 23;
            // Entry 23 maps a single space to ":sp".
            text_unpack[h] = " ";
            text_pack[h] = ":sp";
            h = 24;
            text_unpack[h] = "#";
            text_pack[h] = ":po";
            h = 25;
            text_unpack[h] = "@";
            text_pack[h] = ":as";
            h = 26;
            text_unpack[h] = ".";
            text_pack[h] = ":pe";
            

            // A fixed 26 by 15 grid of ints, all zero at creation.
            water.grid = new int[26, 15];

            // Ten fish types start inactive with empty names.
            for (int l = 0; l < 10; l++)
            {
                fish_type[l].active = 0;
                fish_type[l].name = "";
            }
        }

    }
}
