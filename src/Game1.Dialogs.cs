/*
 * Builds the game's modal dialogs: confirmation, party-member target picker, shop and inn menus,
 * item upgrade, party management, single-member management and the quest log. It also plays sounds
 * and music, runs the on-screen keyboard and adds lines to the chat log. Each dialog first calls
 * add_window, then places buttons relative to the stored window[w].wbase size and adjusts them
 * through the index add_button returns. A button's action code and its val fields tell a later
 * handler what was chosen. The shared arrays window, button, tile, pc, npc and chat hold all of
 * this state. start_keyboard saves the request in keyboard_* fields, and finish_keyboard later
 * reads those fields to decide where the typed text goes.
 */
using System;
using System.Net.Http;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


namespace TalraRio
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Opens a window of type 11 that also stores confirm_type in its own val1. The Yes button
        /// carries action code 63 with confirm_type as its value, and val1 and val2 are copied into
        /// its val2 and val3 for the handler. Cancel uses action code 1, as every Cancel, Exit and
        /// Leave button in this file does.
        /// </summary>
        void open_confirm(int confirm_type, int val1, int val2, int val3, string prompt)
        {
            int w, b2, i, tile_yes;
            Rectangle wbase;
            string str;

            str = "";
            wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 520, 264);

            w = add_window(ref wbase, true, true, -1, "", null);
            window[w].show_title = true;
            window[w].title = "Are you sure?";
            window[w].prompt = prompt;
            window[w].type = 11;

            window[w].val.val1 = confirm_type;

            b2 = 63;
            str = "Yes";
            tile_yes = 16;
            // Anchors Yes to the bottom-right corner with a 20 px margin. X is the window width
            // minus the tile width minus 20, so a 520 px window and a 100 px tile would give X =
            // 400.
            wbase = new Rectangle(window[w].wbase.Width - tile[tile_yes].rect.Width - 20, window[w].wbase.Height - tile[tile_yes].rect.Height - 20, 0, 0);
            i = add_button(b2, confirm_type, ref wbase, false, tile_yes, str, 1, w);
            button[i].val.val2 = val1;
            button[i].val.val3 = val2;

            b2 = 1;
            str = "Cancel";
            tile_yes = 15;
            // Cancel mirrors Yes in the bottom-left corner and uses the same height formula, so
            // both buttons sit on one line.
            wbase = new Rectangle(20, window[w].wbase.Height - tile[tile_yes].rect.Height - 20, 0, 0);
            add_button(b2, 0, ref wbase, false, tile_yes, str, 1, w);
        }
        /// <summary>
        /// Shows four party-member buttons in a row, with an optional fifth button that means use
        /// on all members. The window is type 57, and each member button's value is the party slot
        /// 0–3.
        /// </summary>
        void open_target(int target, string prompt, bool single_only)
        {
            int i, w, b2, st, ftarget, tile_right;
            int width, height, spacing, selected;
            float xoff, yoff;
            Rectangle wbase;
            bool multi;
            string str;

            str = "";
            wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, (4 * 170) + 80, 264);

            w = add_window(ref wbase, true, true, -1, "", null);
            window[w].show_title = true;
            window[w].prompt = prompt;


            window[w].title = "Select a Party Member";
            window[w].type = 57;


            multi = false;
            selected = -1;

            b2 = 1;
            str = "Cancel";
            tile_right = 15;
            wbase = new Rectangle(10, window[w].wbase.Height - tile[tile_right].rect.Height - 10, 0, 0);
            i = add_button(b2, 0, ref wbase, false, tile_right, str, 1, w);



            // The all-members button appears only when target is 1, single_only is false and
            // mode.id is not 5.
            if (mode.id == 5 || target != 1 || single_only)
                multi = false;
            else
                multi = true;

            width = 120;
            height = 80;

            spacing = 10;

            // Centers the row of four buttons. The row is 4×120 + 3×10 = 510 px wide, and half of
            // that is 2×120 + 10 + 10/2 = 255. In the 760 px window (4×170+80) the first button
            // therefore starts at 380 − 255 = 125.
            xoff = (window[w].wbase.Width / 2) - ((width * 2) + (spacing + (spacing / 2)));
            yoff = 80;

            b2 = BTN_TARGET;
            for (st = 0; st < 4; st++)
            {
                wbase = new Rectangle((int)xoff, (int)yoff, width, height);
                // Tile 12 is the button frame. Layer 0 is cleared and layer 1 shows the class tile
                // of pc[st], so the button shows the member's class icon and no text.
                ftarget = add_button(b2, st, ref wbase, false, 12, "", 1, w);
                button[ftarget].tile[0] = 0;
                button[ftarget].tile[1] = cls[pc[st].cls].tile;
                button[ftarget].text_valign = 0;

                // Only the first pass through the loop records the window's selected_button,
                // because selected stops being -1 once that value is 0 or more.
                if (selected == -1)
                    selected = window[w].selected_button;

                xoff = xoff + (width + spacing);
            }

            if (multi)
            {
                b2 = BTN_TARGET;
                // The all-members button reuses BTN_TARGET but with value 5, which keeps it apart
                // from the slot values 0–3.
                str = "Use 1 Each\n(" + 4.ToString() + " total)";
                tile_right = 17;
                wbase = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 10,
                    window[w].wbase.Height - tile[tile_right].rect.Height - 10, 0, 0);
                ftarget = add_button(b2, 5, ref wbase, false, tile_right, str, 2, w);
            }

            // Reapplies the selection recorded after the first member button once every button has
            // been added.
            if (selected >= 0)
                window[w].selected_button = selected;
        }
        /// <summary>
        /// shop_type 1 builds an inn menu, 2 a buy/sell shop and 3 an upgrade service. Every type
        /// gets a Leave button. The title comes from the NPC's string-pack entry when one is set,
        /// otherwise from a generic name for the type.
        /// </summary>
        void open_shop(int shop_type, int npc_id)
        {
            int i, w, b2, tile_right;
            Rectangle wbase;
            bool no_hand;
            string str;
            int st;

            str = "";
            st = -1;

            wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, (4 * 170) + 80, 312);

            no_hand = true;

            w = add_window(ref wbase, true, true, -1, "", null);
            window[w].show_title = true;
            // A custom title needs both npc_id > 0 and a positive shop_name_str. Clearing no_hand
            // records that the custom title was used.
            if (npc_id > 0 && npc[npc_id].shop_name_str > 0)
            {
                window[w].title = strpack[npc[npc_id].shop_name_str].text;
                no_hand = false;
            }

            if (no_hand)
            {
                if (shop_type == 2)
                    window[w].title = "Shop";
                else if (shop_type == 1)
                    window[w].title = "Inn";
                else
                    window[w].title = "Welcome!";
            }
            window[w].prompt = "How can I help you?";

            if (shop_type == 1)
            {
                // Opening an inn sets next_save to 0.
                next_save = 0;

                // An inn with a custom name hides the title bar and moves the greeting into the
                // prompt, with a leading newline for spacing.
                if (!no_hand)
                {
                    window[w].title = "";
                    window[w].show_title = false;
                    window[w].prompt = "\nWhat would you like to do?";
                }

                b2 = BTN_REST;
                // A paid inn sends BTN_REST and shows the cost in the label. A free inn sends
                // BTN_REST_NOW instead. Both carry npc_id so the handler can look up the same NPC.
                if (npc[npc_id].inn_cost > 0)
                    str = "Rest\n(" + npc[npc_id].inn_cost.ToString() + " gold)";
                else
                {
                    str = "Rest";
                    b2 = BTN_REST_NOW;
                }

                tile_right = 17;
                // Rest sits at the window's center. Save Game is placed to its right and Manage
                // Party to its left, each offset by its own tile width plus 32 px.
                wbase = new Rectangle(window[w].wbase.Width / 2, window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, npc_id, ref wbase, true, tile_right, str, 1, w);

                b2 = BTN_OPEN_SAVE;
                str = "Save Game";


                tile_right = 16;
                wbase = new Rectangle(window[w].wbase.Width / 2 + tile[tile_right].rect.Width + 32,
                    window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, 0, ref wbase, true, tile_right, str, 1, w);


                b2 = BTN_OPEN_MANAGE;
                str = "Manage\nParty";


                tile_right = 19;
                wbase = new Rectangle(window[w].wbase.Width / 2 - tile[tile_right].rect.Width - 32,
                    window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, 0, ref wbase, true, tile_right, str, 1, w);
                // Setting text_size to 0 applies to the two-line Manage Party label only.
                button[i].text_size = 0;

            }
            else if (shop_type == 2)
            {
                b2 = BTN_OPEN_BUY;
                str = "Buy";


                tile_right = 17;
                // Buy and Sell sit on either side of the center, each offset by its tile width
                // plus 10 px. Both carry npc_id.
                wbase = new Rectangle(window[w].wbase.Width / 2 - (tile[tile_right].rect.Width + 10),
                    window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, npc_id, ref wbase, true, tile_right, str, 1, w);


                b2 = BTN_OPEN_SELL;
                str = "Sell";


                tile_right = 19;
                wbase = new Rectangle(window[w].wbase.Width / 2 + (tile[tile_right].rect.Width + 10),
                    window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, npc_id, ref wbase, true, tile_right, str, 1, w);

            }
            else if (shop_type == 3)
            {
                b2 = BTN_OPEN_TINKER;
                str = "Upgrade";


                tile_right = 17;
                wbase = new Rectangle(window[w].wbase.Width / 2,
                    window[w].wbase.Height / 2, 0, 0);
                i = add_button(b2, npc_id, ref wbase, true, tile_right, str, 1, w);

            }

            // Leave is added for every shop type, including types with no service buttons, so the
            // window can always be closed.
            b2 = 1;
            str = "Leave";


            tile_right = 11;
            wbase = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 20,
                window[w].wbase.Height - tile[tile_right].rect.Height - 20, 0, 0);
            i = add_button(b2, 0, ref wbase, false, tile_right, str, 1, w);


            if (st >= 0)
                window[w].selected_button = st;
        }
        /// <summary>
        /// Shows the upgrade cost of one item. When source is BTN_TINKER_EQUIP the item is
        /// pc[val].equip[slot]; otherwise it is party.inv[slot] and val does not pick the item.
        /// </summary>
        void open_tinker(int source, int val, int slot)
        {
            int w, b2, i, ftarget, tile_yes;
            Rectangle wbase;
            string str;

            str = "";
            item_struct h;

            h = new item_struct();

            if (source == BTN_TINKER_EQUIP)
                h = pc[val].equip[slot];
            else
                h = party.inv[slot];


            wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 600, 360);

            w = add_window(ref wbase, true, true, -1, "", null);

            str = h.name;

            // Item types whose item_type entry has type 1 are described as gaining damage, and all
            // others as gaining defense.
            if (item_type[h.item_type].type == 1)
                str = str + "\n\nUpgrading will increase DAMAGE. Cost:\n";
            else
                str = str + "\n\nUpgrading will increase DEFENSE. Cost:\n";

            // The gold cost is half the item's value, rounded down by integer division, so a value
            // of 75 costs 37 gold.
            str = str + "\n" + (h.value / 2).ToString() + " Gold";

            // Each material line appears only when that material's upgrade amount is above zero.
            if (item_type[h.item_type].upgrade_ore > 0)
                str = str + "\n" + (item_type[h.item_type].upgrade_ore).ToString() + " Ore";
            if (item_type[h.item_type].upgrade_wood > 0)
                str = str + "\n" + (item_type[h.item_type].upgrade_wood).ToString() + " Wood";
            if (item_type[h.item_type].upgrade_hide > 0)
                str = str + "\n" + (item_type[h.item_type].upgrade_hide).ToString() + " Hide";


            // A button with action 0 and tile 0 fills the window, inset 10 px on each side, and
            // shows the description text aligned to the top-left.
            wbase = new Rectangle(10, 10, window[w].wbase.Width - 20, window[w].wbase.Height - 20);
            i = add_button(0, 0, ref wbase, false, 0, str, 0, w);
            button[i].text_valign = 0;
            button[i].text_align = 0;


            b2 = 1;
            str = "Cancel";
            ftarget = 15;
            wbase = new Rectangle(20, window[w].wbase.Height - tile[ftarget].rect.Height - 20, 0, 0);
            i = add_button(b2, 0, ref wbase, false, ftarget, str, 1, w);

            b2 = BTN_UPGRADE;
            str = "Upgrade";


            tile_yes = 16;
            wbase = new Rectangle(window[w].wbase.Width - tile[tile_yes].rect.Width - 20,
                window[w].wbase.Height - tile[tile_yes].rect.Height - 20, 0, 0);
            i = add_button(b2, 0, ref wbase, false, tile_yes, str, 1, w);

            // The Upgrade button carries source, val and slot, so the handler can find the same
            // item through the same equip-or-inventory choice made above.
            button[i].val.val1 = source;
            button[i].val.val2 = val;
            button[i].val.val3 = slot;
        }
        /// <summary>
        /// Lists seven party slots in two columns. Slots 0–3 form the active party, and slots 4–6
        /// sit under an Out of Party heading. Each slot gets a BTN_MANAGE_PC button whose value is
        /// the slot index, plus a label that cannot be clicked.
        /// </summary>
        void open_manage()
        {
            int st, w, b2, i, tile_right;
            Rectangle wbase, wbase2;
            string str = "";
            string label = "";

            wbase = new Rectangle(0, 0, 800, 480);

            w = add_window(ref wbase, false, true, -1, "", null);
            window[w].show_title = true;
            window[w].title = "Manage Party";

            wbase2 = new Rectangle(36, 64, window[w].wbase.Width - 72, 24);
            i = add_button(0, 0, ref wbase2, false, 0, "IMPORTANT: Members near the top of the order will be attacked more.\nPlace tougher members at the top and weaker members at the bottom.", 0, w);
            button[i].text_align = 0;
            button[i].clickable = false;
            button[i].text_size = 0;
            button[i].text_color = 1;


            wbase = new Rectangle(40, 104, 0, 0);
            for (st = 0; st < 7; st++)
            {
                // When slot 4 is reached, the layout moves to a second column 340 px to the right,
                // adds the heading and starts 28 px below it. With 72 px rows, the first column's
                // Y values are 104, 176, 248 and 320, and the second column's are 132, 204 and
                // 276.
                if (st == 4)
                {
                    wbase.X += 340;
                    wbase.Y = 104;

                    wbase2 = new Rectangle(wbase.X, wbase.Y, 250, 24);
                    i = add_button(0, 0, ref wbase2, false, 0, "Out of Party:", 0, w);
                    button[i].text_align = 0;
                    button[i].clickable = false;
                    button[i].text_size = 0;
                    button[i].text_color = 0;

                    wbase.Y += 28;
                }

                // An active member gets a Manage button with the class tile drawn at 66% opacity
                // and a name/level/class label. An empty slot gets Create New with an "(empty)"
                // label.
                if (pc[st].active == 1)
                {

                    label = "Manage";
                    str = pc[st].name + "\nLv. " + pc[st].level.ToString() + " " + cls[pc[st].cls].name;

                    b2 = BTN_MANAGE_PC;

                    tile_right = 17;
                    i = add_button(b2, st, ref wbase, false, tile_right, label, 2, w);

                    button[i].tile[1] = cls[pc[st].cls].tile;
                    button[i].text_size = 0;
                    button[i].tile_alpha[1] = 0.66f;
                }
                else
                {
                    label = "Create New";
                    str = "(empty)";

                    b2 = BTN_MANAGE_PC;

                    tile_right = 16;
                    i = add_button(b2, st, ref wbase, false, tile_right, label, 1, w);
                    button[i].text_size = 0;
                }

                // The label sits 150 px right of the button and takes the height of the tile used
                // in that row, so both line up.
                wbase2 = new Rectangle(wbase.X + 150, wbase.Y, 200, tile[tile_right].rect.Height);
                i = add_button(0, 0, ref wbase2, false, 0, str, 0, w);
                button[i].text_align = 0;
                button[i].text_size = 0;
                button[i].clickable = false;

                // Rows are 72 px apart.
                wbase.Y += 72;
            }


            b2 = 1;
            str = "Exit";


            tile_right = 11;
            wbase2 = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 20,
                window[w].wbase.Height - tile[tile_right].rect.Height - 20, 0, 0);
            i = add_button(b2, 0, ref wbase2, false, tile_right, str, 1, w);

        }
        /// <summary>
        /// For an active member, builds a grid of move/swap buttons over all seven slots, a Rename
        /// button, and a Delete button for bench slots. For an empty slot, it resets pc[p] and
        /// shows the character creator.
        /// </summary>
        void open_manage_pc(int p)
        {
            int w, b2, go_creator, i, st, tile_right;
            float xoff, yoff;
            Rectangle wbase, wbase2;
            string str;

            str = "";

            // The taller 408 px window gives the seven-row swap grid room. The creator layout uses
            // 360 px.
            if (pc[p].active == 1)
                wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 680, 408);
            else
                wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 680, 360);

            w = add_window(ref wbase, true, true, -1, "", null);
            window[w].show_title = true;


            go_creator = -1;
            xoff = 0;
            wbase = new Rectangle(40, 84, 0, 0);
            if (pc[p].active == 1)
            {
                window[w].title = pc[p].name;

                // Rows start at Y 38. At slot 4 the layout shifts 300 px right, and the heading
                // goes at Y 64 with rows continuing from 92.
                yoff = 32 + 6;
                for (st = 0; st < 7; st++)
                {
                    if (st == 4)
                    {
                        xoff += 300;
                        yoff = 96 - 32;

                        wbase2 = new Rectangle((int)xoff + wbase.X, (int)yoff, 250, 24);
                        i = add_button(0, 0, ref wbase2, false, 0, "Out of Party:", 0, w);
                        button[i].text_align = 0;
                        button[i].clickable = false;
                        button[i].text_size = 0;
                        button[i].text_color = 0;

                        yoff += 28;
                    }
                    wbase = new Rectangle((int)xoff + 20, (int)yoff, 0, 0);

                    b2 = BTN_PC_MOVE;
                    str = "Move to\nSlot " + (st + 1).ToString();

                    tile_right = 17;
                    if (st >= 4)
                        tile_right = 19;
                    // BTN_PC_MOVE carries the member being moved (p) as its value and the
                    // destination slot in val2. Tile 19 marks bench destinations.
                    i = add_button(b2, p, ref wbase, false, tile_right, str, 2, w);
                    button[i].text_size = 0;
                    button[i].val.val2 = st;
                    button[i].tile_alpha[1] = 0.35f;
                    if (pc[st].active == 1)
                        button[i].tile[1] = cls[pc[st].cls].tile;

                    // A party member (p < 4) cannot go to an empty bench slot, and no member can
                    // target its own slot. Both cases disable the button and label why.
                    if (p < 4 && st >= 4 && pc[st].active == 0)
                    {
                        str = "(empty, cannot swap)";
                        button[i].disabled = true;
                    }
                    else if (p == st)
                    {
                        str = "(current slot)";
                        button[i].disabled = true;
                    }
                    else if (pc[st].active == 1)
                        str = "Swap with:\n" + pc[st].name;
                    else
                        str = "(empty)";

                    wbase2 = new Rectangle(wbase.X + 150, (int)yoff, 250, tile[tile_right].rect.Height);
                    i = add_button(0, 0, ref wbase2, false, 0, str, 0, w);
                    button[i].text_align = 0;
                    button[i].clickable = false;
                    button[i].text_size = 0;


                    yoff += 68 + 4;
                }

                // Delete is offered only to bench members in slots 4–6.
                if (p >= 4)
                {
                    b2 = BTN_PC_DELETE;
                    str = "Delete";

                    tile_right = 15;
                    wbase = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 10, 38, 0, 0);
                    i = add_button(b2, p, ref wbase, false, tile_right, str, 1, w);
                }


                tile_right = 18;
                wbase = new Rectangle(window[w].wbase.Width / 2 - tile[tile_right].rect.Width / 2,
                    window[w].wbase.Height - tile[tile_right].rect.Height - 10, 0, 0);
                // Rename uses action code 53 with the member index as its value.
                i = add_button(53, p, ref wbase, false, tile_right, "Rename", 1, w);
            }
            else
            {
                // Resets the empty slot before pc_create_button builds the creator. The returned
                // index is kept so that control can be preselected at the end.
                reset_pc(p, 1, 1, 0);

                go_creator = pc_create_button(p, 450, 80, w);

                window[w].title = "Create New Character";

                b2 = BTN_PC_CREATE;
                str = "Finished";


                tile_right = 16;
                wbase = new Rectangle(window[w].wbase.Width / 2 - tile[tile_right].rect.Width / 2,
                    window[w].wbase.Height - tile[tile_right].rect.Height - 20, 0, 0);
                i = add_button(b2, p, ref wbase, false, tile_right, str, 1, w);
            }

            b2 = 1;
            str = "Exit";
            tile_right = 11;

            // When creating a character the closing button reads Cancel with tile 15 instead of
            // Exit with tile 11, but it still uses action code 1.
            if (pc[p].active != 1)
            {
                str = "Cancel";
                tile_right = 15;
            }

            wbase = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 10,
                window[w].wbase.Height - tile[tile_right].rect.Height - 10, 0, 0);
            i = add_button(b2, 0, ref wbase, false, tile_right, str, 1, w);

            if (pc[p].active != 1 && go_creator >= 0)
                window[w].selected_button = go_creator;
        }
        /// <summary>
        /// Picks one quest description by testing story flags from the latest stage back to the
        /// earliest. The first condition that matches wins, and the fallback text says the log is
        /// empty.
        /// </summary>
        void open_log()
        {
            int w, b2, i, tile_right;
            Rectangle wbase;
            string str;

            str = "";
            string quest_text;
            quest_text = "";

            wbase = new Rectangle((int)GAME_W / 2, (int)GAME_H / 2, 640, 360);

            w = add_window(ref wbase, true, true, -1, "", null);
            window[w].show_title = true;
            window[w].title = "Quest Log";

            quest_text = "empty";
            // The order of these tests matters: a later stage's flag has to be checked before
            // earlier ones that are still set. Nonzero party.air_x/air_y or boat_x/boat_y
            // coordinates also count as having reached a stage.
            if (npc[2024].status == 0)
                quest_text = "The demon holding the final shard resides deep in the underworld but how will you find it?\n\nYou've reached the end of the current content. Play online for added fun and check the store for the most recent update or visit our forums at: www.studio.example/forum";
            else if (npc[349].status == 0)
                quest_text = "Your search for the final shard is underway, taking you into the depths of the underworld...\n\nWhere could the shard possibly be?";
            else if (npc[1855].status == 4)
                quest_text = "Take the acidic concoction Mirgis gave you to the old goblin scout camp under the cellar in Larkwood. Use it to dissolve the rocks blocking the passage used by the goblin and enter the underworld...";
            else if (npc[1855].status == 2)
                quest_text = "Take the shard from the Giants back to Mirgis...";
            else if (party.air_x != 0 && party.air_y != 0)
                quest_text = "Fly to Gargutan far to the south west. You will find it just west of Rygoran.\n\nThere you must find a way to retrieve the shard from the Giants...";
            else if (npc[1207].status == 4)
                quest_text = "Raise the Cloudship from the desert sands just south of Brymor using the crystal Mirgis gave you. Then, fly to Gargutan far to the south west. You will find it just west of Rygoran.\n\nThere you must find a way to retrieve the shard from the Giants...";
            else if (npc[955].status == 0)
                quest_text = "Mirgis has stopped the wind and you can now sail north west from Brymor and through passage to the northern sea.\n\nBeyond the passage you must search for the ancient stronghold of the dwarves, in the Mountain of Bulgar.";
            else if (npc[954].status == 2 || npc[821].status == 0)
                quest_text = "Return to Mirgis with the shard so that he can divine the locations of the other shards.";
            else if (npc[593].status == 1)
                quest_text = "You have learned that Zagul the Shade is behind the growing evil, but only a weapon imbued with the shattered shards of light can stop him.\n\nMirgis knows the location of one shattered shard of light and has opened a portal for you that will transport you far to the south west, to the lowlands of Syrom. There you must find the Ogre Chieftan, Raguld.\n\nRetrieve the shard from Raguld and bring it back to Mirgis. The shard along with the scrying stone will allow Mirgis to divine the location of the other shards.";
            else if (npc[602].status == 4)
                quest_text = "Now that you have the Crystal of the Sun, you can dispell the witch's illusion and gain access to her hideout.\n\nTravel to the southern desert and look for signs of the illusion so that you can dispell it.\n\nOnce inside, find the witch and take scrying stone from her.";
            else if (npc[576].status == 1)
                quest_text = "Mirgis needs you to recover the scrying stone stolen from him by an evil witch residing in the southern desert.\n\nHowever, the witch's hideout is cloaked in illusion and you must first travel north of Brymor to an ancient elven crypt. There you must find a crystal capable of dispelling the witch's magic and revealing her hideout to you.";
            else if (npc[183].status == 4)
                quest_text = "You have learned from Braxis of a greater evil that intends to release a terrible demon on the world. You do not yet know who is behind this or how they intend to accomplish it. Braxis has suggested you find his old friend Mirgis, who will know much more about such things.\n\nSail east from Larkwood across the sea to Brymor and search for Mirgis.";
            else if (party.boat_x != 0 && party.boat_y != 0)
                quest_text = "Sail south to Larkwood and report your findings to Braxis, he must be told what transpired in the mine.";
            else if (npc[162].status == 0)
                quest_text = "You have defeated the Goblin Captain but the explosives were damaged during the battle. The tunnel has collapsed behind you and you must find a way out of this place and back to Larkwood.";
            else if (npc[40].status == 4)
                quest_text = "Braxis needs you to make your way north to the old mines and plant the explosives deep inside. Hopefully this can crush any goblins within and stop the army from gathering.\n\nIt's a long journey and you should make sure you are well trained and prepared before heading to the mine.";
            else if (npc[32].status == 0)
                quest_text = "You should recover the map from the Goblin Scout and take it to Aunt Rose. She should see this!";
            else if (npc[27].status == 2)
                quest_text = "While searching for the bag of wheat you uncovered a hidden staircase. Perhaps you should have a look?";
            else if (npc[39].status == 1)
                quest_text = "Your Aunt Rose is preparing for the morning rush and needs you to find her a bag of wheat in the cellar.";
            else
                quest_text = "The quest log is empty.";



            // The text area is inset 10 px at the sides and 32 px from the top, and is 64 px
            // shorter than the window so the Exit button below it stays clear.
            wbase = new Rectangle(10, 32, window[w].wbase.Width - 20, window[w].wbase.Height - 64);
            i = add_button(0, 0, ref wbase, false, 0, quest_text, 0, w);
            button[i].text_valign = 0;
            button[i].text_valign = 0;



            b2 = 1;
            str = "Exit";


            tile_right = 11;
            wbase = new Rectangle(window[w].wbase.Width - tile[tile_right].rect.Width - 20,
                window[w].wbase.Height - tile[tile_right].rect.Height - 20, 0, 0);
            i = add_button(b2, 0, ref wbase, false, tile_right, str, 1, w);
            // Gives Exit keyboard shortcut 10.
            button[i].key_shortcut = 10;

        }
        /// <summary>
        /// Only raises the back_pressed flag; no other work happens here.
        /// </summary>
        void back_press()
        {
            back_pressed = true;
        }
        /// <summary>
        /// Ignores indexes outside 0..sounds−1. A sound only fires when its last_sound counter is
        /// above 1, and the counter is reset to 0 even when sound is off (setting[1] not 1), which
        /// throttles repeats of the same effect.
        /// </summary>
        public void play_sound(int s)
        {
            if (s < 0 || s >= sounds) return;

            if (last_sound[s] > 1)
            {
                last_sound[s] = 0;

                if (setting[1].val == 1 && snd[s] != null && !snd[s].IsDisposed)
                {
                    snd[s].Play();
                }
            }
        }
        /// <summary>
        /// Always stops the current loop first, so a negative track or disabled music (setting[0]
        /// == 0) leaves silence. Each call loads m_&lt;number&gt; through the ContentManager and
        /// loops it, except track 4, which plays once.
        /// </summary>
        public void play_music(int mnum)
        {
            string src;
            src = "";

            src = "Content/sounds/m_" + mnum.ToString();

            music_loop.Stop();
            if (mnum < 0 || setting[0].val == 0)
            {
                last_music = cur_music;
                return;
            }
            // MediaPlayer.GameHasControl is false while the user's own music is playing; the game
            // then starts no track and leaves last_music as it was.
            if (!MediaPlayer.GameHasControl) return;
            if (src != null)
            {
                music = Content.Load<SoundEffect>(src);
                music_loop = music.CreateInstance();
                music_loop.IsLooped = true;

                if (mnum == 4)
                    music_loop.IsLooped = false;

                music_loop.Play();
            }
            last_music = cur_music;
        }
        /// <summary>
        /// Saves the request in the keyboard_* fields that finish_keyboard reads later, cuts the
        /// prefill to keyboard_text_length characters, and opens system window 5.
        /// </summary>
        public void start_keyboard(int kbd_type, int kbd_val, int kbd_val2, string kbd_title, string kbd_prefill = "", string kbd_details = "")
        {
            this.keyboard_type = kbd_type;
            this.keyboard_val = kbd_val;
            this.keyboard_val2 = kbd_val2;
            this.keyboard_title = kbd_title;
            this.keyboard_details = kbd_details;
            this.keyboard_text = kbd_prefill;
            this.keyboard_chars_lowercase = false;

            if (this.keyboard_text.Length > this.keyboard_text_length)
                this.keyboard_text = this.keyboard_text.Substring(0, this.keyboard_text_length);

            open_sys_window(5, 0);
        }
        /// <summary>
        /// Routes the typed text by keyboard_type: 1 sends a chat line, 2 sets the login username,
        /// 3 sets the password, 4 renames a member, and 5 starts an import. Empty text changes
        /// nothing, and the text is capped at 250 characters.
        /// </summary>
        public void finish_keyboard()
        {
            Log("finish_keyboard()");
            int ww;

            this.keyboard_open = 0;


            string to;
            to = "";

            if (this.keyboard_text != null && this.keyboard_text.Length > 0)
            {
                if (this.keyboard_text.Length > 250)
                    this.keyboard_text = this.keyboard_text.Substring(0, 250);
                if (this.keyboard_type == 1)
                {
                    // A chat line is sent only when show_chat is 1, as one pipe-separated request
                    // holding the title, both values and the packed text.
                    if (show_chat == 1) add_http_req("S|CHAT|" + keyboard_title + "|" + this.keyboard_val.ToString() + "|" + this.keyboard_val2.ToString() + "|" + pack_text(to) + "|" + pack_text(keyboard_text));
                }
                else if (this.keyboard_type == 2)
                    this.login_username = this.keyboard_text;
                else if (this.keyboard_type == 5)
                {
                    // The import code is uppercased, saved as last_cloud_guid and written to
                    // settings before the request is sent. The import state fields are reset so
                    // that progress starts from zero.
                    this.import_code = this.keyboard_text.ToUpper();
                    last_cloud_guid = import_code;
                    save_settings();
                    this.import_now = 1;
                    this.import_data = "";
                    this.import_received = 0;
                    this.file_status = "Connecting to server...";
                    this.send_update("_backup=-2&_k=" + game_key + "&_rk=" + import_code);
                }
                else if (this.keyboard_type == 3)
                    this.login_password = this.keyboard_text;
                else if (this.keyboard_type == 4)
                {
                    // Replaces '|' and '&' with '.', since this file uses those characters as
                    // separators in chat requests and update query strings. The name is then cut
                    // to 15 characters, so "A|B&C" becomes "A.B.C".
                    keyboard_text = keyboard_text.Replace("|", ".");
                    keyboard_text = keyboard_text.Replace("&", ".");
                    if (keyboard_text.Length > 15) keyboard_text = keyboard_text.Substring(0, 15);
                    if (keyboard_text.Length > 0)
                    {
                        pc[keyboard_val].name = keyboard_text;
                        // In mode 4 the whole layout is rebuilt and a notice is shown. Otherwise
                        // only the button with action 54 for that member gets its text replaced.
                        if (mode.id == 4)
                        {
                            create_layout();
                            show_notice("", "\nRename complete!\n\nTheir new name is: " + pc[keyboard_val].name, 0);
                        }
                        else
                        {
                            ww = find_button(54, keyboard_val, 0, 0);
                            if (ww >= 0)
                                button[ww].text = pc[keyboard_val].name;

                        }
                    }
                }
            }
            // The buffer is cleared on every path, including empty input.
            keyboard_text = "";
        }
        public void add_chat(Color col, int t, int t2, int type, string gameid, string handle, string title, string guild, string notes, string gamertag, string ckey, string cdata, string link, string text)
        {
            if (text == null) return;
            if (text.Length < 1) return;
            try
            {
                font[0].MeasureString(text);   // Test if Text is valid for this game's custom SpriteFont, else return
            }
            catch { return; }

            int ww;
            // A type 1 line from a handle whose ckey is not this game's key becomes the reply
            // target. The "[GAMEID] " prefix is removed, so gameid "abc" and handle "[ABC] Name"
            // give "Name". Both reply buttons (action 19, values 1 and 2) are enabled with ".t
            // Name ".
            if (type == 1 && handle != null && handle.Length > 0 && ckey != game_key)
            {
                chat_reply = handle;

                chat_reply = chat_reply.Replace("[" + gameid.ToUpper() + "] ", "");

                ww = find_button(19, 1, 0, 0);
                if (ww >= 0)
                {
                    button[ww].val.sval = ".t " + chat_reply + " ";
                    button[ww].disabled = false;
                }
                ww = find_button(19, 2, 0, 0);
                if (ww >= 0)
                {
                    button[ww].val.sval = ".t " + chat_reply + " ";
                    button[ww].disabled = false;
                }
            }
            // The chat buffer is allocated with chats entries on first use, and the scroll offset
            // starts at 0.
            if (chat == null)
            {
                chat = new chat_struct[chats];
                offset_chat_y = 0;
            }


            int i;
            // Shifts entries down one place, which drops the last entry and frees index 0 for the
            // new line, so the newest line is always at index 0.
            for (i = chats - 1; i > 0; i--)
                chat[i] = chat[i - 1];
            i = 0;

            chat[i].dur = 0;
            chat[i].col = col;
            chat[i].active = 1;
            chat[i].handle = handle;
            chat[i].title = title;
            chat[i].guild = guild;
            chat[i].notes = notes;
            chat[i].gamertag = gamertag;
            chat[i].ckey = ckey;
            chat[i].link = link;

            // t == -2 selects tile 1748. Other values of t and t2 are stored only when they fall
            // in 0..MAX_TILE−1, and out-of-range values are not assigned here.
            if (t == -2)
                chat[i].tile = 1748;
            else if (t >= 0 && t < MAX_TILE)
                chat[i].tile = t;

            if (t2 >= 0 && t2 < MAX_TILE)
                chat[i].tile2 = t2;

            chat[i].type = type;
            chat[i].gameid = gameid;
            // Text longer than 250 characters is cut to 250, the same cap finish_keyboard uses.
            if (text.Length > 250)
                chat[i].text = text.Substring(0, 250);
            else
                chat[i].text = text;

            chat[i].drawn = 0;

            chat[i].item = -1;
            // cdata is expected as five comma-separated integers: four class values and then an
            // item, so "3,1,-1,0,42" gives cls {3,1,-1,0} and item 42. Fewer fields or a
            // non-number sets all five back to -1.
            chat[i].cls = new int[4];
            chat[i].cls[0] = chat[i].cls[1] = chat[i].cls[2] = chat[i].cls[3] = -1;
            if (cdata != null && cdata.Length > 0)
            {
                string[] strs;
                string[] splitter = { "," };

                try
                {
                    strs = cdata.Split(splitter, StringSplitOptions.None);
                    chat[i].cls[0] = Convert.ToInt32(strs[0]);
                    chat[i].cls[1] = Convert.ToInt32(strs[1]);
                    chat[i].cls[2] = Convert.ToInt32(strs[2]);
                    chat[i].cls[3] = Convert.ToInt32(strs[3]);
                    chat[i].item = Convert.ToInt32(strs[4]);
                }
                catch
                {
                    chat[i].item = -1;
                    chat[i].cls[0] = chat[i].cls[1] = chat[i].cls[2] = chat[i].cls[3] = -1;
                }
            }
            // Redraws the chat after the new line is stored.
            render_chat();
        }
    }
}
