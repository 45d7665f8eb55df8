/*
 * Builds the item detail window for one item. It closes any open window of type 64, then lays out
 * the title, a preview icon, the description, a stat and element comparison against the gear the
 * four party members wear in one slot, panels for magical properties and effects, and a row of
 * action buttons. The source argument decides which actions and price text appear: 0 adds Drop and
 * Equip, 1 adds Un-Equip and hides the comparison, 2 adds buying and 3 adds selling. Every element
 * is a button on the new window b, placed from rectangles derived from window[b].wbase.
 * Single-letter locals are reused across sections, so a local's value depends on the section just
 * above it.
 */
using Microsoft.Xna.Framework;

namespace TalraRio
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Game
    {
        /// <summary>
        /// val1 and val2 are passed on into the values of the action buttons. preview_slot is a
        /// 1-based slot index, or 0 or less to use the first slot the item type allows. When
        /// show_compare_override is 1, item_button gets 1 for the icons of the members' equipped
        /// items; otherwise it gets -1.
        /// </summary>
        void open_item(ref item_struct item, int source, int val1, int val2, int preview_slot, int show_compare_override = 0)
        {
            int a;
            int b;
            int c;
            int d;
            int e;
            int f;
            int g;
            int h;
            int i;
            int j;
            int k;
            int l;
            int m;
            int n;
            float o;
            float p;
            float r;
            float s;
            float t;
            float u;
            float w;
            float inum, Inc;
            Rectangle rect;
            string str = "";
            string strB = "";
            bool show_learnbutton = false, show_buybutton = false, show_useitembutton = false, show_dropbutton = false, show_unequipbutton = false, show_sellbutton = false, show_equipbutton = false;
            bool existing_window = false;
            // Scans the first 20 window slots and closes every active window of type 64. It also
            // records that one was open, so opening an item again replaces the window rather than
            // adding a second one on top.
            for (b = 0; b < 20; b++)
            {
                if (window[b].active == true && window[b].type == 64)
                {
                    existing_window = true;
                    close_window(b);
                }
            }
            // add_window receives an 800×480 rectangle, but all later positions read
            // window[b].wbase. The layout therefore follows whatever size the window actually has.
            rect = new Rectangle(0, 0, 800, 480);
            b = add_window(ref rect, false, true, -1, "", null);
            window[b].type = 64;
            window[b].show_title = true;
            window[b].title = item.name;
            // Only stackable item types (stack above 1) show the current count in the title, for
            // example "Arrows (20)". Single items keep the bare name.
            if (item_type[item.item_type].stack > 1)
                window[b].title += " (" + item.num + ")";
            // When this call replaces an open item window, the new window starts with progress 1f
            // and status 0 instead of the values add_window gives it.
            if (existing_window == true)
            {
                window[b].progress = 1f;
                window[b].status = 0;
                // This loop only reaches buttons already listed in button_list at this point.
                // Buttons added later in this method keep add_button's own progress and status.
                for (c = 0; c < 500; c++)
                {
                    d = window[b].button_list[c];
                    if (d >= 0 && button[d].active == true)
                    {
                        button[d].progress = 1f;
                        button[d].status = 0;
                    }
                }
            }
            // n becomes the value argument of the Use button. It is 0 for source 0 and 2 for
            // source 1, and stays -1 otherwise. t and s start as y and x cursors and are reset
            // several times further down.
            n = -1;
            t = 100;
            s = 10;
            // j is the 0-based slot used for every comparison. preview_slot 3 gives j = 2. With
            // preview_slot 0 and an item type whose slot[0] is 0 and slot[1] is positive, the loop
            // picks j = 1. If the type allows no slot at all, j keeps the value of preview_slot.
            j = preview_slot;
            if (preview_slot > 0)
                j -= 1;
            else
            {
                for (e = 0; e < 8; e++)
                {
                    if (item_type[item.item_type].slot[e] > 0)
                    {
                        j = e;
                        break;
                    }
                }
            }
            // Shop views only (2 = buying, 3 = selling). This block adds the party's gold in the
            // bottom-left corner and a quoted price line above the action row.
            if (source == 2 || source == 3)
            {
                int gold_x = 10;
                int gold_y = window[b].wbase.Height - 10 - 12 - 32;
                h = 204;
                rect = new Rectangle(gold_x, gold_y, 32, 32);
                d = add_button(0, 0, ref rect, false, h, "", 1, b);
                button[d].clickable = false;
                // The "Gold" caption and the amount share the same x. They sit one pixel above and
                // below gold_y, with top and bottom vertical alignment, so they stack as two lines
                // beside the tile.
                rect = new Rectangle(gold_x + 32 + 8, gold_y - 1, 100, 32);
                d = add_button(0, 0, ref rect, false, 0, "Gold", 0, b);
                button[d].text_color = 1;
                button[d].text_align = 0;
                button[d].text_valign = 0;
                button[d].text_size = 0;
                rect = new Rectangle(gold_x + 32 + 8, gold_y + 1, 300, 32);
                d = add_button(BTN_GOLD, 0, ref rect, false, 0, party.gold.ToString("N0"), 0, b);
                button[d].text_align = 0;
                button[d].text_valign = 2;
                str = "";
                int price = 0;
                // Buying quotes the full item.value, while selling below offers about a quarter of
                // it.
                if (source == 2)
                {
                    show_buybutton = true;
                    price = item.value;
                    str = "\"That'll be " + price.ToString("N0") + " gold...\"";
                }
                if (source == 3)
                {
                    show_sellbutton = true;
                    price = item.value;
                    window[b].title = window[b].title;
                    // A value of -1 blocks selling outright. A value whose half rounds down to 0
                    // counts as worthless: 1 or 0 gives 1/2 = 0. Otherwise the offer is value/4,
                    // raised to 1 if it rounds to 0. For example, value 10 offers 2, and value 3
                    // has 3/2 = 1, so it passes, and 3/4 = 0 is raised to 1.
                    if (item.value == -1)
                    {
                        show_sellbutton = false;
                        str = "\"You should keep this!\"";
                    }
                    else if (item.value / 2 < 1)
                    {
                        show_sellbutton = false;
                        str = "\"Sorry, this is worthless...\"";
                    }
                    else
                    {
                        c = item.value / 4;
                        if (c < 1 && item.value > 0)
                            c = 1;
                        price = c;
                        str = "\"I'll give you " + price.ToString("N0") + " gold...\"";
                    }
                }
                // The quote line is right-aligned in a 400-pixel strip. It sits 76 pixels above
                // the gold row, which keeps it clear of the bottom button row.
                gold_x = window[b].wbase.Width - 400 - 10;
                gold_y = window[b].wbase.Height - 10 - 12 - 32 - 56 - 20;
                rect = new Rectangle(gold_x, gold_y, 400, 32);
                d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                button[d].text_align = 2;
                button[d].text_valign = 0;
            }
            // The window splits into three columns separated by l = 8. rect1 on the left and rect2
            // on the right each take 37% of the width minus 4·l, and rectd gets the rest in the
            // middle. For example, with a width of 800: m = 768, both side columns are 284 wide,
            // rectd starts at x 300 and is 200 wide, and rect2 starts at 508.
            a = 46;
            f = 24;
            l = 8;
            m = window[b].wbase.Width - l * 4;
            Rectangle rect1 = new Rectangle(l, a, (int)((float)m * 0.37f), 1);
            Rectangle rect2 = new Rectangle(window[b].wbase.Width - l - rect1.Width, a, rect1.Width, 1);
            Rectangle rectd = new Rectangle(rect1.X + rect1.Width + l, a, m - rect1.Width * 2, 1);
            // The 96×96 preview icon sits at the top of the middle column, shifted left of rectd's
            // centre by TILE_SIZE. rect3 keeps its bounds so the header strip rect4 can start l
            // below it.
            rect = new Rectangle(rectd.X + rectd.Width / 2 - TILE_SIZE, rectd.Y, 96, 96);
            Rectangle rect3 = rect;
            d = item_button(ref item, 0, 0, b, 0, rect, 0);
            // rect4 starts with height 0. It only gets a height, and later a frame, if the weight
            // header is drawn for weapons and armour.
            Rectangle rect4 = new Rectangle(rectd.X, rect3.Y + rect3.Height + l, rectd.Width, 0);
            t += 15;
            // The description is shown only when it is longer than one character. Fish reuse
            // elem_power as a weight shown on an extra first line, and their text starts 25 pixels
            // higher to make room.
            if (item.description.Length > 1)
            {
                t += 75;
                strB = item.description;
                if (item.item_type == ITEM_FISH)
                {
                    t -= 25;
                    strB = "Weight: " + item.elem_power + " pounds\n" + item.description;
                }
                rect = new Rectangle(20, (int)t, window[b].wbase.Width - 40, 64);
                d = add_button(0, 0, ref rect, false, 0, strB, 0, b);
                button[d].text_color = 5;
                button[d].text_align = 1;
                button[d].text_valign = 0;
                t += 84;
            }
            // Items opened from source 1 never show the comparison panel, per-member difference
            // cells, per-member Equip buttons or the slot row. The centre stat list is still
            // drawn.
            bool showCompare = true;
            if (source == 1)
            {
                n = 2;
                if (mode.id == 4)
                    show_unequipbutton = true;
                showCompare = false;
            }
            if (source == 0)
            {
                n = 0;
                show_dropbutton = true;
                if (item_type[item.item_type].gear && mode.id == 4)
                    show_equipbutton = true;
            }
            // The Use button depends on the effect's when field. 0 shows it in any mode, 1 only
            // when mode.id is 4, and 2 only when mode.id is 5. It applies only to use_type 3 or 4.
            // Learn is offered instead for use_type 5 items from source 0 when mode.id is 4.
            if (source == 0 || source == 1)
            {
                if (item.effect > 0)
                {
                    if (item.use_type == 3 || item.use_type == 4)
                    {
                        if (effect[item.effect].when == 0)
                            show_useitembutton = true;
                        if (effect[item.effect].when == 1 && mode.id == 4)
                            show_useitembutton = true;
                        if (effect[item.effect].when == 2 && mode.id == 5)
                            show_useitembutton = true;
                    }
                    else if (source == 0 && item.use_type == 5 && mode.id == 4)
                        show_learnbutton = true;
                }
                // Later checks can still hide Use. When mode.id is 5, an item from source 1 is
                // usable only if val2 equals fight_pc, and nothing is usable once fight_ended is
                // above 0.
                if (mode.id == 5 && source == 1 && fight_pc != val2)
                    show_useitembutton = false;
                if (fight_ended > 0 && mode.id == 5)
                    show_useitembutton = false;
            }
            // e = 44 is the base width here. The element cells, per-member Equip buttons and slot
            // buttons all use e × 1.5 = 66 pixels.
            e = 44;
            o = 10;
            r = 32f;
            p = 400;
            // The comparison section runs only for item types whose type is 1 or 2; other items
            // skip straight to the side panels.
            if (item_type[item.item_type].type == 1 || item_type[item.item_type].type == 2)
            {
                // Marker arrays, one entry per stat index (12) and per element (10). 0 means no
                // row. 1 means only some member's equipped item in slot j has it. 2 means the
                // viewed item has it. 3 means the row's label and value have already been drawn.
                int[] templist = new int[12];
                int[] flist = new int[10];
                int found_list = 0;
                for (c = 0; c < 12; c++)
                    templist[c] = 0;
                for (c = 0; c < 10; c++)
                    flist[c] = 0;
                t = 6;
                s = 0;
                p += 100;
                // The header strip in rect4 appears only when the type's weight is 0 or more.
                // Items with stat 0 or stat 1 are named by weight against gs_med (Light, Medium or
                // Heavy), followed by Weapon for type 1 or Armor for type 2.
                if (item_type[item.item_type].weight >= 0)
                {
                    u = (int)((double)e * 1.5 * 4 + 30);
                    w = get_weight_pct(ref item);
                    if (item.stat[0] != 0 || item.stat[1] != 0)
                    {
                        if (item_type[item.item_type].weight < gs_med)
                            strB = "Light";
                        else if (item_type[item.item_type].weight == gs_med)
                            strB = "Medium";
                        else
                            strB = "Heavy";
                        if (item_type[item.item_type].type == 1)
                        {
                            strB += " Weapon";
                            g = 295;
                        }
                        else
                        {
                            strB += " Armor";
                            g = 296;
                        }
                    }
                    else
                    {
                        // Items with no stat 0 and no stat 1 instead show "Worn on" plus a slot
                        // name. The loop does not break, so the last allowed slot's name is the
                        // one shown.
                        for (c = 0; c < 8; c++)
                        {
                            if (item_type[item.item_type].slot[c] > 0)
                                strB = "Worn on " + slot[c].name;
                        }
                    }
                    rect4.Height = 20;
                    rect = new Rectangle(rect4.X, rect4.Y, rect4.Width, rect4.Height);
                    d = add_button(0, 0, ref rect, false, 0, strB, 1, b);
                    button[d].text_size = 0;
                    button[d].tile_stretch[0] = true;
                    // Weapons double rect4's height and add a second line in the lower half. If
                    // get_weight_pct is above 0.66 it reads "Two-Handed"; otherwise it gives
                    // get_dw_mod as a whole percentage, so 0.75 shows "75%".
                    if (item_type[item.item_type].type == 1)
                    {
                        rect4.Height *= 2;
                        rect = new Rectangle(rect4.X, rect4.Y + rect4.Height / 2, rect4.Width, rect4.Height / 2);
                        a = (int)(get_dw_mod(ref item) * 100f);
                        if (w > 0.66)
                            strB = "Two-Handed";
                        else
                            strB = "Dual Wield Damage: " + a + "%";
                        d = add_button(0, 0, ref rect, false, 0, strB, 0, b);
                        button[d].text_size = 0;
                        button[d].text_color = 5;
                    }
                }
                // Marks which rows the list needs by checking all four members' slot-j gear plus
                // the item. Only core stats and stats 0 and 1 are eligible. A mark of 2 from the
                // item always overrides 1, and elements are only marked when their index is above
                // 0.
                for (i = 0; i < 4; i++)
                {
                    for (c = 0; c < 12; c++)
                    {
                        if (stat_info[c].core || c == 0 || c == 1)
                        {
                            a = 0;
                            if (pc[i].equip[j].num > 0 && pc[i].equip[j].stat[c] != 0)
                                a = 1;
                            if (a == 1)
                                templist[c] = 1;
                            if (item.stat[c] != 0)
                                templist[c] = 2;
                        }
                    }
                    a = 0;
                    if (pc[i].equip[j].elem > 0)
                        flist[pc[i].equip[j].elem] = 1;
                    if (item.elem > 0)
                        flist[item.elem] = 2;
                }
                // found_list counts one row per marked stat and per marked element, and sizes the
                // list frame below.
                for (c = 0; c < 12; c++)
                {
                    if (templist[c] > 0)
                        found_list++;
                }
                for (c = 0; c < 10; c++)
                {
                    if (flist[c] > 0)
                        found_list++;
                }
                int size = 0;
                float cc;
                p = rect4.Y;
                if (rect4.Height > 0)
                    p += rect4.Height + l;
                f = 24;
                k = 2;
                // Each row is f = 24 high with k = 2 between rows. Five rows give 24·5 + 2·4 =
                // 128. With no rows the formula gives -2, which is clamped to 0.
                int list_h = f * found_list + k * (found_list - 1);
                if (list_h < 1)
                    list_h = 0;
                // recta is the centre list frame at y = p, below the header strip or directly
                // under the preview when there is none. Its left half holds names and its right
                // half holds the item's own values.
                rect = new Rectangle(rectd.X, (int)p, rectd.Width, list_h);
                Rectangle recta = rect;
                d = add_button(0, 0, ref rect, false, 0, "", 1, b);
                button[d].tile_stretch[0] = true;
                button[d].clickable = false;
                button[d].border_style = 4;
                // The compare panel fills the right column from one row below the top to l above
                // the list. It is drawn only when showCompare is true, but its bounds (rectb)
                // still drive the column maths below.
                rect = new Rectangle(rect2.X, rect2.Y + f, rect2.Width, recta.Y - (rect2.Y + f + l));
                Rectangle rectb = rect;
                if (showCompare == true)
                {
                    d = add_button(0, 0, ref rect, false, 12, "", 1, b);
                    button[d].tile_stretch[0] = true;
                    button[d].clickable = false;
                    button[d].tile_alpha[0] = 0.25f;
                    button[d].border_style = 3;
                    button[d].border_label = "Compare Equipment";
                }
                // The right column is cut into four member columns, with l gaps between them. A
                // 284-wide column gives (284 − 24)/4 = 65 per member, and s moves 65 + 8 each
                // pass.
                u = (rectb.Width - l * 3) / 4;
                s = 0;
                for (i = 0; i < 4; i++)
                {
                    o = rectb.X;
                    r = rectb.Y;
                    t = 0;
                    if (showCompare == true)
                    {
                        rect = new Rectangle((int)(o + s), (int)(r + t) + 4, (int)u, 32);
                        d = add_button(0, i, ref rect, false, cls[pc[i].cls].tile, "", 1, b);
                        button[d].clickable = false;
                        button[d].tile_alpha[0] = 0.5f;
                        // Each member's class tile is half transparent. Its second tile alpha is
                        // set to 1 when the class's weapon_weight equals a weapon's weight, or its
                        // armor_weight is at least an armour's weight.
                        if (cls[pc[i].cls].weapon_weight == item_type[item.item_type].weight & item_type[item.item_type].type == 1)
                            button[d].tile_alpha[1] = 1f;
                        if (cls[pc[i].cls].armor_weight >= item_type[item.item_type].weight & item_type[item.item_type].type == 2)
                            button[d].tile_alpha[1] = 1f;
                        // The member's current slot-j item is drawn as a non-clickable 32×32 icon,
                        // centred at the bottom of their column in the compare panel.
                        if (pc[i].equip[j].num > 0)
                        {
                            rect = new Rectangle((int)(o + s) + (int)u / 2 - 16, (int)(r + t) + rectb.Height - 32 - 4, 32, 32);
                            ref item_struct x = ref pc[i].equip[j];
                            d = item_button(ref x, 0, 0, b, 0, rect, show_compare_override == 1 ? 1 : -1);
                            button[d].clickable = false;
                        }
                    }
                    // Difference rows start at p, the same y as the centre list, so each member's
                    // cell lines up with that row's name and value.
                    r = p;
                    t = 0;
                    for (c = 0; c < 12; c++)
                    {
                        if (templist[c] > 0)
                        {
                            // h is the equipped value and d the item's value; both count as 0 when
                            // that side lacks the stat. Stats 0 and 1 go through get_wpn_dmg and
                            // get_armor_def with the member index, so each member gets their own
                            // figure. Other stats are compared raw.
                            h = d = 0;
                            if (c == 0)
                            {
                                if (pc[i].equip[j].num > 0 && pc[i].equip[j].stat[c] != 0)
                                    h = (int)get_wpn_dmg(ref pc[i].equip[j], i);
                                if (item.stat[c] != 0)
                                    d = (int)get_wpn_dmg(ref item, i);
                            }
                            else if (c == 1)
                            {
                                if (pc[i].equip[j].num > 0 && pc[i].equip[j].stat[c] != 0)
                                    h = (int)get_armor_def(ref pc[i].equip[j], i);
                                if (item.stat[c] != 0)
                                    d = (int)get_armor_def(ref item, i);
                            }
                            else
                            {
                                if (pc[i].equip[j].num > 0)
                                    h = (int)pc[i].equip[j].stat[c];
                                d = (int)item.stat[c];
                            }
                            // A gain shows "+N" in colour 6, or 1 for stat 0 and 2 for stat 1. A
                            // loss shows the negative number in colour 3. A tie shows "=" in
                            // colour 8, or nothing if the item lacks the stat. For example,
                            // equipped damage 12 against the item's 15 shows "+3".
                            if (d - h > 0)
                            {
                                str = "+" + (d - h);
                                g = 6;
                                if (c == 0)
                                    g = 1;
                                if (c == 1)
                                    g = 2;
                            }
                            else if (d - h < 0)
                            {
                                str = (d - h) + "";
                                g = 3;
                            }
                            else
                            {
                                str = "=";
                                g = 8;
                                if (item.stat[c] == 0)
                                    str = "";
                            }
                            rect = new Rectangle((int)(o + s), (int)(r + t), (int)u, (int)f);
                            if (showCompare == true)
                            {
                                d = add_button(0, 0, ref rect, false, 12, str, 1, b);
                                button[d].tile_alpha[0] = 0.2f;
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].text_color = g;
                                button[d].text_size = size;
                                // For stats 0 and 1 the cell also shows this member's absolute
                                // item value, left-aligned, while the difference is right-aligned
                                // in the same rectangle.
                                if (c == 0 || c == 1)
                                {
                                    if (item.stat[c] != 0)
                                    {
                                        button[d].text_align = 2;
                                        button[d].tile_alpha[0] = 0.2f;
                                        if (c == 0)
                                        {
                                            a = (int)(get_wpn_dmg(ref item, i));
                                            str = a + "";
                                        }
                                        else
                                        {
                                            a = (int)(get_armor_def(ref item, i));
                                            str = a + "";
                                        }
                                        d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                                        button[d].clickable = false;
                                        button[d].text_color = 0;
                                        button[d].text_align = 0;
                                        button[d].text_size = size;
                                    }
                                }
                            }
                            // Setting the marker to 3 makes each row's name and centre value
                            // appear only once, during the first member's pass. The row cursor t
                            // still advances for every member so their cells stay aligned.
                            if (templist[c] != 3)
                            {
                                templist[c] = 3;
                                rect = new Rectangle(recta.X + recta.Width / 2, (int)(r + t), recta.Width / 2, (int)f);
                                str = item.stat[c] + "";
                                d = add_button(0, 0, ref rect, false, 12, str, 1, b);
                                button[d].tile_alpha[0] = 0f;
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].text_color = 6;
                                button[d].text_size = size;
                                // The centre value for stats 0 and 1 comes from get_wpn_dmg or
                                // get_armor_def called with -1 instead of a member index. It is
                                // coloured 1 or 2, and grey (8) when the item lacks the stat.
                                if (c == 1 || c == 0)
                                {
                                    if (c == 0)
                                        a = (int)get_wpn_dmg(ref item, -1);
                                    else
                                        a = (int)get_armor_def(ref item, -1);
                                    button[d].text = a + "";
                                    if (c == 0)
                                        button[d].text_color = 1;
                                    if (c == 1)
                                        button[d].text_color = 2;
                                }
                                if (item.stat[c] == 0)
                                    button[d].text_color = 8;
                                rect = new Rectangle(recta.X, (int)(r + t), recta.Width / 2, (int)f);
                                str = stat_info[c].name;
                                d = add_button(0, 0, ref rect, false, 12, str, 1, b);
                                button[d].tile_alpha[0] = 0f;
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].text_color = 0;
                                button[d].text_size = size;
                            }
                            t += f + k;
                        }
                    }
                    // Element rows continue below the stat rows in the same order used when
                    // counting found_list, so the heights match the frame.
                    for (c = 0; c < 10; c++)
                    {
                        if (flist[c] > 0)
                        {
                            rect = new Rectangle((int)(o + s), (int)(r + t), (int)(e * 1.5f), (int)f);
                            // A weapon's element strength is shown as elem_power × 0.5 in percent,
                            // so a power of 1 reads 50. Armour uses get_resist_mod of its item
                            // type instead. inum and Inc stay 0 on a side that lacks element c.
                            cc = 0.5f;
                            inum = Inc = 0;
                            if (pc[i].equip[j].num > 0 && pc[i].equip[j].elem == c)
                            {
                                if (item_type[pc[i].equip[j].item_type].type == 2)
                                    h = (int)(get_resist_mod(pc[i].equip[j].item_type) * 100);
                                else
                                    h = (int)(100 * pc[i].equip[j].elem_power * cc);
                                inum = h;
                            }
                            if (item.elem == c)
                            {
                                if (item_type[item.item_type].type == 2)
                                    h = (int)(get_resist_mod(item.item_type) * 100);
                                else
                                    h = (int)(100 * item.elem_power * cc);
                                Inc = h;
                            }
                            // The colours follow the stat rows: a gain is 6, a loss is 3, and a
                            // tie is 8. The tie text is blank when the item's elem_power is 0.
                            if (Inc - inum > 0)
                            {
                                str = "+" + (Inc - inum) + " %";
                                g = 6;
                            }
                            else if (Inc - inum < 0)
                            {
                                str = (Inc - inum) + " %";
                                g = 3;
                            }
                            else
                            {
                                str = "=";
                                g = 8;
                                if (item.elem_power == 0)
                                    str = "";
                            }
                            if (showCompare == true)
                            {
                                d = add_button(0, 0, ref rect, false, 12, str, 1, b);
                                button[d].tile_alpha[0] = 0.2f;
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].text_color = g;
                                button[d].text_size = size;
                            }
                            if (flist[c] != 3)
                            {
                                flist[c] = 3;
                                rect = new Rectangle(recta.X + recta.Width / 2, (int)(r + t), recta.Width / 2, (int)f);
                                // The row exists whenever any member's gear carries element c. If
                                // the viewed item doesn't have it, the centre value shows a grey
                                // "-".
                                if (item.elem == c)
                                {
                                    if (item_type[item.item_type].type == 2)
                                        h = (int)(get_resist_mod(item.item_type) * 100);
                                    else
                                        h = (int)(item.elem_power * cc * 100);
                                    str = h + "%";
                                }
                                else
                                    str = "-";
                                d = add_button(0, 0, ref rect, false, 0, str, 1, b);
                                button[d].clickable = false;
                                button[d].text_size = size;
                                button[d].text_color = 6;
                                if (item.elem != c)
                                    button[d].text_color = 8;
                                rect = new Rectangle(recta.X, (int)(r + t), recta.Width / 2, (int)f);
                                str = elem[c].name;
                                // The row name adds " Res" for armour or " Dmg" for weapons, and
                                // an element icon is centred over the split between the name and
                                // value halves.
                                if (item_type[item.item_type].type == 2)
                                    str += " Res";
                                if (item_type[item.item_type].type == 1)
                                    str += " Dmg";
                                d = add_button(0, 0, ref rect, false, 12, str, 1, b);
                                button[d].tile_alpha[0] = 0f;
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].text_color = 0;
                                button[d].text_align = 1;
                                button[d].text_size = size;
                                rect = new Rectangle(recta.X + recta.Width / 2 - 16, (int)(r + t) + (int)f / 2 - 16, 32, 32);
                                d = add_button(0, 0, ref rect, false, elem[c].tile, "", 1, b);
                                button[d].tile_stretch[0] = true;
                                button[d].clickable = false;
                                button[d].tile_elem[0] = c;
                            }
                            t += f + k;
                        }
                    }
                    // Per-member Equip buttons sit under the list. The member index is the button
                    // value, val2 holds the slot j and val3 holds val1.
                    if (show_equipbutton == true && showCompare == true)
                    {
                        rect = new Rectangle((int)(o + s), (int)p + list_h + l, (int)(e * 1.5f), 42);
                        d = add_button(BTN_EQUIP_PC, i, ref rect, false, 17, "Equip", 1, b);
                        button[d].tile_stretch[0] = true;
                        button[d].text_size = size;
                        button[d].val.val2 = j;
                        button[d].val.val3 = val1;
                        button[d].clickable = true;
                        t += 42;
                    }
                    s += u + l;
                }
                s = 0;
                t = 0;
                r = 0;
                int slot_count = 0;
                // The slot row is centred under the middle column. Each allowed slot takes 66 + 10
                // pixels, minus the final gap. For example, two slots give 152 − 10 = 142 pixels.
                u = (int)((float)e * 1.5);
                for (c = 0; c < 8; c++)
                {
                    if (item_type[item.item_type].slot[c] > 0)
                    {
                        r += (int)(u + 10);
                        slot_count++;
                    }
                }
                if (slot_count > 0 && showCompare == true)
                {
                    r -= 10;
                    rect = new Rectangle((int)(rectd.X + rectd.Width / 2 - r / 2), (int)p + list_h + l, (int)(u), 42);
                    for (c = 0; c < 8; c++)
                    {
                        if (item_type[item.item_type].slot[c] > 0)
                        {
                            str = slot[c].name;
                            // The button id follows the source: 57 for 0, BTN_EQUIP for 1,
                            // BTN_INV_SELL for 3 and BTN_INV_BUY for 2. val1 and val2 are copied
                            // to every slot button.
                            if (source == 0)
                                d = add_button(57, val1, ref rect, false, 12, str, 1, b);
                            else if (source == 1)
                                d = add_button(BTN_EQUIP, val1, ref rect, false, 12, str, 1, b);
                            else if (source == 3)
                                d = add_button(BTN_INV_SELL, val1, ref rect, false, 12, str, 1, b);
                            else if (source == 2)
                                d = add_button(BTN_INV_BUY, val1, ref rect, false, 12, str, 1, b);
                            button[d].val.val1 = val1;
                            button[d].val.val2 = val2;
                            // The slot currently compared (j) is highlighted and not clickable.
                            // The other slots are dimmed with border style 3.
                            if (c != j)
                            {
                                button[d].tile_alpha[0] = 0.25f;
                                button[d].border_style = 3;
                            }
                            else
                            {
                                button[d].clickable = false;
                                button[d].tile_alpha[0] = 0.75f;
                                button[d].border_style = 2;
                            }
                            // val3 holds c + 1, the same 1-based form this method takes in
                            // preview_slot.
                            button[d].val.val3 = c + 1;
                            button[d].val.val4 = 1;
                            button[d].text_size = 0;
                            button[d].tile_stretch[0] = true;
                            rect.X += rect.Width + 10;
                        }
                    }
                }
            }
            // The header strip gets an invisible frame with border style 4 only when it received a
            // height earlier in the weight block.
            if (rect4.Height > 0)
            {
                d = add_button(0, 0, ref rect4, false, 12, "", 1, b);
                button[d].tile_stretch[0] = true;
                button[d].clickable = false;
                button[d].tile_alpha[0] = 0f;
                button[d].border_style = 4;
            }
            u = 635;
            s = 8;
            t = 55;
            if (!item_type[item.item_type].gear)
            {
                s = window[b].rect.Width / 2 - 200;
                t = 150;
            }
            // The left column's text starts l inside rect1 and wraps in a width of rect1's width
            // minus 2·l.
            s = rect1.X + l;
            u = (int)(rect1.Width - l * 2);
            // j is reused here as the usable height of the left column, from rect1.Y down to above
            // the bottom buttons. Each of the two left panels takes half of it minus f.
            j = window[b].wbase.Height - tile[11].rect.Height - l - l - rect1.Y;
            Rectangle rectc = new Rectangle(rect1.X, rect1.Y + f, rect1.Width, 0);
            // The Magical Properties panel needs an element above 0. Fish are left out because
            // their elem_power holds weight.
            if (item.elem > 0 && item.item_type != ITEM_FISH)
            {
                rectc.Height = (int)(j / 2 - f);
                d = add_button(0, 0, ref rectc, false, 12, "", 1, b);
                button[d].tile_stretch[0] = true;
                button[d].clickable = false;
                button[d].tile_alpha[0] = 0.25f;
                button[d].border_style = 3;
                button[d].border_label = "Magical Properties";
                t = rectc.Y + l;
                str = "";
                // The heading says whether the effects apply when attacking (weapons) or when
                // attacked (everything else).
                if (item_type[item.item_type].type == 1)
                    str = "When Attacking an Enemy:\n";
                else
                    str = "When Attacked by Enemy:\n";
                rect = new Rectangle((int)s, (int)t, window[b].wbase.Width / 2 - 100, 64);
                d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                button[d].clickable = false;
                button[d].text_valign = 0;
                button[d].text_align = 0;
                button[d].text_color = 5;
                button[d].text_size = 0;
                t += 18;
                rect = new Rectangle((int)s, (int)t, 32, 32);
                d = add_button(0, 0, ref rect, false, elem[item.elem].tile, "", 1, b);
                button[d].clickable = false;
                if (item_type[item.item_type].type == 1)
                    str = elem[item.elem].pre_name + " Infusion";
                else
                    str = elem[item.elem].pre_name + " Defense";
                rect = new Rectangle((int)s + 36, (int)t, (int)u, 32);
                d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                button[d].clickable = false;
                button[d].text_valign = 1;
                button[d].text_align = 0;
                button[d].text_color = 2;
                button[d].text_size = 0;
                if (item_type[item.item_type].type == 1)
                    button[d].text_color = 1;
                // Armour adds a resistance line based on get_resist_mod, for example 0.25 reads
                // "Resists 25% of ... damage".
                if (item_type[item.item_type].type == 2)
                {
                    w = get_resist_mod(item.item_type);
                    inum = (int)(w * 100);
                    t += 26;
                    str = "Resists " + inum + "% of " + elem[item.elem].name + " damage";
                    rect = new Rectangle((int)s, (int)t, window[b].wbase.Width / 2 - 100, 64);
                    d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                    button[d].text_valign = 0;
                    button[d].text_align = 0;
                    button[d].text_color = 6;
                    button[d].text_size = 0;
                    button[d].clickable = false;
                }
                t += 26;
                inum = 0;
                Inc = 0;
                // For weapons the extra elemental damage is elem_power × 50 percent. For example,
                // elem_power 1 reads "additional 50%".
                inum = item.elem_power * 100f * 0.5f;
                str = "";
                if (item_type[item.item_type].type == 1)
                    str = "Attacks cause an additional\n" + inum + "% " + elem[item.elem].name + " damage";
                else if (item_type[item.item_type].slot[2] == 1 || item_type[item.item_type].slot[1] == 1)
                {
                    inum = get_ds_gear(item.material, item.elem_power);
                    str = "Attackers will suffer " + inum + " " + elem[item.elem].name + " damage";
                }
                if (str.Length > 0)
                {
                    rect = new Rectangle((int)s, (int)t, window[b].wbase.Width / 2 - 100, 64);
                    d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                    button[d].text_valign = 0;
                    button[d].text_align = 0;
                    button[d].text_size = 0;
                    button[d].clickable = false;
                    t += 75;
                }
            }
            s = rect1.X + l;
            u = (int)(rect1.Width - l * 2);
            // The Effects panel goes under the Magical Properties panel when that one exists,
            // otherwise at its position. Non-gear items have no comparison, so their panel uses
            // the whole column height.
            if (item.effect > 0)
            {
                Rectangle rectx = new Rectangle(rect1.X, rect1.Y + f, rect1.Width, 0);
                if (rectc.Height > 0)
                    rectx.Y += rectc.Height + f + l;
                rectx.Height = (int)(j / 2 - f);
                if (!item_type[item.item_type].gear)
                    rectx.Height = j - f + l / 2;
                d = add_button(0, 0, ref rectx, false, 12, "", 1, b);
                button[d].tile_stretch[0] = true;
                button[d].clickable = false;
                button[d].tile_alpha[0] = 0.25f;
                button[d].border_style = 3;
                button[d].border_label = "Effects";
                t = rectx.Y + l;
                // global_text is read only in the gear branch below, after this call, so this call
                // must stay ahead of that read.
                effect_desc(item.effect, -1f);
                k = 0;
                if (item_type[item.item_type].gear)
                    s = 8;
                if (item.item_type == ITEM_FISH)
                    t += 90;
                str = "";
                // The heading follows use_type: 3 is expendable, 4 unlimited, 5 learn, 1 a trigger
                // chance (weapons) or on-hit (others), and 2 worn.
                if (item.use_type == 3)
                    str = "Expendable Use";
                else if (item.use_type == 4)
                    str = "Unlimited Use";
                else if (item.use_type == 5)
                    str = "Learn the Spell";
                else if (item.use_type == 1)
                {
                    if (item_type[item.item_type].type == 1)
                        str = "Chance To Trigger";
                    else
                        str = "When Hit by Enemy";
                }
                else if (item.use_type == 2)
                    str = "Worn Effect";
                // " (in battle)" is added for use_type 1 or effects whose when is 2, but never for
                // use_type 5.
                if (item.use_type != 5)
                {
                    if (item.use_type == 1 || effect[item.effect].when == 2)
                        str += " (in battle)";
                }
                str += ":\n";
                rect = new Rectangle((int)s, (int)t, window[b].wbase.Width / 2 - 100, 64);
                d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                button[d].clickable = false;
                button[d].text_valign = 0;
                button[d].text_align = 0;
                button[d].text_color = 5;
                if (item_type[item.item_type].gear)
                    button[d].text_size = 0;
                if (item_type[item.item_type].gear)
                    t += 18;
                else
                    t += 28f;
                rect = new Rectangle((int)s, (int)t, 32, 32);
                d = add_button(0, 0, ref rect, false, effect[item.effect].tile, "", 1, b);
                button[d].clickable = false;
                if (item_type[item.item_type].gear)
                    button[d].tile_size[0] = 0.5f;
                rect = new Rectangle((int)s + 36, (int)t, (int)u, 32);
                // Learnable items, books and effects with a positive name_str show
                // strpack[name_str]. All others show strpack[name_post_str].
                if (item.use_type == 5 || item.item_type == ITEM_BOOK || effect[item.effect].name_str > 0)
                    str = strpack[effect[item.effect].name_str].text;
                else
                    str = strpack[effect[item.effect].name_post_str].text;
                d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                button[d].clickable = false;
                button[d].text_valign = 1;
                button[d].text_align = 0;
                button[d].text_color = 1;
                if (item_type[item.item_type].gear)
                    button[d].text_size = 0;
                t += 30;
                if (!item_type[item.item_type].gear)
                {
                    if (item.item_type == ITEM_BOOK)
                    {
                        k = 1;
                        str = "Powered by: ";
                        // The "Powered by" line reads powered[5] and powered[6]. With both at 0.5
                        // it reads "Powered by: 50% SPI and 50% FOC". With only one set, it names
                        // that stat in full and lists the suggested classes.
                        a = (int)(effect[item.effect].powered[5] * 100);
                        if (a > 0)
                        {
                            if (effect[item.effect].powered[6] > 0)
                                str += a + "% SPI";
                            else
                                str += "SPIRIT\nIdeal Casters: Bishop, Mystic, Crusader";
                        }
                        a = (int)(effect[item.effect].powered[6] * 100);
                        if (a > 0)
                        {
                            if (effect[item.effect].powered[5] > 0)
                                str += " and " + a + "% FOC";
                            else
                                str += "FOCUS\nIdeal Casters: Wizard, Mystic, Blackguard";
                        }
                        rect = new Rectangle((int)s, (int)t, window[b].wbase.Width - 150, 64);
                        d = add_button(0, 0, ref rect, false, 0, str, 0, b);
                        button[d].clickable = false;
                        button[d].text_valign = 0;
                        button[d].text_align = 0;
                        button[d].text_color = 5;
                        button[d].text_size = 0;
                        t += 55;
                    }
                    else
                        t += 18;
                    // k is 1 for books and 0 otherwise, and is passed to show_spell_info, which
                    // draws at cursor s, t within width u in window b.
                    show_spell_info(item.effect, s, t, u, b, k);
                }
                else
                {
                    // Gear shows global_text in a tall small-text box at x 8, in place of
                    // show_spell_info.
                    rect = new Rectangle(8, (int)t, (int)u, 400);
                    d = add_button(0, 0, ref rect, false, 0, global_text, 0, b);
                    button[d].clickable = false;
                    button[d].text_align = 0;
                    button[d].text_valign = 0;
                    button[d].text_size = 0;
                }
            }
            s = 10;
            // Drop sits bottom-left and is disabled for items with value -1, the same value the
            // shop treats as unsellable.
            if (show_dropbutton == true)
            {
                k = 58;
                str = "Drop";
                g = 15;
                rect = new Rectangle(5, window[b].wbase.Height - tile[g].rect.Height - 5, 0, 0);
                c = add_button(k, val1, ref rect, false, g, str, 1, b);
                if (item.value == -1)
                    button[c].disabled = true;
            }
            // Action buttons are laid out right to left from the Exit position. Each one moves
            // rect.X left by one Exit tile width plus 5 before it is added, which leaves the
            // rightmost spot free for Exit.
            g = 11;
            e = tile[g].rect.Width + 5;
            rect = new Rectangle(window[b].wbase.Width - e, window[b].wbase.Height - tile[g].rect.Height - 5, 0, 0);
            int LastSelected = -1;
            // Use keeps n as its value, with val1 and val2 moved into val2 and val3.
            if (show_useitembutton == true)
            {
                rect.X -= e;
                k = 59;
                str = "Use";
                g = 16;
                c = add_button(k, n, ref rect, false, g, str, 1, b);
                button[c].val.val2 = val1;
                button[c].val.val3 = val2;
            }
            if (show_learnbutton == true)
            {
                rect.X -= e;
                k = 64;
                str = "Learn";
                g = 17;
                c = add_button(k, n, ref rect, false, g, str, 1, b);
                button[c].val.val2 = val1;
                button[c].val.val3 = val1;
            }
            // Un-Equip passes source as its value, with val1 and val2 in val2 and val3.
            if (show_unequipbutton == true)
            {
                rect.X -= e;
                k = BTN_ITEM_UNEQUIP;
                str = "Un-Equip";
                g = 18;
                c = add_button(k, source, ref rect, false, g, str, 1, b);
                button[c].val.val2 = val1;
                button[c].val.val3 = val2;
            }
            // The sell price j repeats the offer from the quote above. Sell 1 carries 1 in val2,
            // and "Sell All" carries the whole stack with the label j × num. For example, value 10
            // with a stack of 3 gives j = 2 and labels 2 and 6.
            if (show_sellbutton == true)
            {
                rect.X -= e;
                j = item.value / 4;
                if (j < 1 && item.value > 0)
                    j = 1;
                k = 61;
                g = 19;
                if (item.num > 1)
                    str = "Sell 1";
                else
                    str = "Sell";
                c = add_button(k, val1, ref rect, false, g, str, 1, b);
                button[c].val.val2 = 1;
                button[c].border_label_icon = 204;
                button[c].border_label = j + "";
                // The window's selected_button, as it stands right after the first Sell button is
                // added, is saved and restored after Exit, undoing any change the later add_button
                // calls make to it.
                LastSelected = window[b].selected_button;
                if (item.num > 1)
                {
                    rect.X -= e;
                    k = 61;
                    str = "Sell All " + item.num;
                    g = 19;
                    c = add_button(k, val1, ref rect, false, g, str, 1, b);
                    button[c].val.val2 = item.num;
                    button[c].border_label_icon = 204;
                    button[c].border_label = (j * item.num) + "";
                }
            }
            // Buy buttons charge the full item.value per unit. Extra Buy 10, 50 and 100 buttons
            // appear once the type's stack limit reaches each amount. For example, value 5 with
            // stack 99 shows Buy 1 (5), Buy 10 (50) and Buy 50 (250).
            if (show_buybutton == true)
            {
                rect.X -= e;
                k = 60;
                g = 17;
                if (item_type[item.item_type].stack > 1)
                    str = "Buy 1";
                else
                    str = "Buy";
                c = add_button(k, val1, ref rect, false, g, str, 1, b);
                button[c].val.val2 = val2;
                button[c].val.val3 = 1;
                button[c].border_label_icon = 204;
                button[c].border_label = item.value + "";
                if (item_type[item.item_type].stack >= 10)
                {
                    rect.X -= e;
                    str = "Buy 10";
                    c = add_button(k, val1, ref rect, false, g, str, 1, b);
                    button[c].val.val2 = val2;
                    button[c].val.val3 = 10;
                    button[c].border_label_icon = 204;
                    button[c].border_label = (item.value * 10) + "";
                }
                if (item_type[item.item_type].stack >= 50)
                {
                    rect.X -= e;
                    str = "Buy 50";
                    c = add_button(k, val1, ref rect, false, g, str, 1, b);
                    button[c].val.val2 = val2;
                    button[c].val.val3 = 50;
                    button[c].border_label_icon = 204;
                    button[c].border_label = (item.value * 50) + "";
                }
                if (item_type[item.item_type].stack >= 100)
                {
                    rect.X -= e;
                    str = "Buy 100";
                    c = add_button(k, val1, ref rect, false, g, str, 1, b);
                    button[c].val.val2 = val2;
                    button[c].val.val3 = 100;
                    button[c].border_label_icon = 204;
                    button[c].border_label = (item.value * 100) + "";
                }
            }
            // Exit is added last, in the bottom-right spot that the action row left free.
            k = 1;
            str = "Exit";
            g = 11;
            rect = new Rectangle(window[b].wbase.Width - tile[g].rect.Width - 5, window[b].wbase.Height - tile[g].rect.Height - 5, 0, 0);
            c = add_button(k, 0, ref rect, false, g, str, 1, b);
            if (LastSelected >= 0)
                window[b].selected_button = LastSelected;
        }
    }
}
