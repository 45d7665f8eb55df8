/*
 * Builds the inventory-style button for one item as stacked tile layers: slot 0 holds the
 * background tile, then an optional elemental tint, the item's own tile, an optional magic-effect
 * tint and, for stackable items, a count badge. The main button is created through add_button with
 * 2 plus the number of elemental and effect layers found. Its layer arrays are then filled from
 * slot 1 upward. Unclickable overlay buttons follow for an effect icon and for star icons, and
 * only the main button's index is returned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Plugin.StoreReview;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        private int item_button(ref item_struct item, int btype, int val, int win, int bg_tile, Rectangle rect, int optional_show = 0)
        {
            int i, j, k, m, n, e, g, b, bid;
            string textt = "";

            //btype (other use bg_tile)
            //0=normal, 1=button, 2=keybind, 3=text

            //val
            //keybind, data index

            bid = btype;

            b = 0; //base
            m = 0; //magic effect
            n = 0; //effect icon
            g = 0; //total count

            //base photo
            i = item.tile;
            // The count text appears only on interactive buttons (btype not 0) whose item type
            // stacks above 1.
            if (btype != 0 && item_type[item.item_type].stack > 1)
            {
                textt = "" + item.num;
            }
            else
            {
                textt = "";
            }

            //background elemental
            k = item.item_type;
            e = item.elem;
            // The elemental background needs both the type's show_effect flag and a positive elem;
            // b keeps that elem for tile_elem.
            if (item_type[k].show_effect && e > 0)
            {
                g++;
                b = e;
            }

            //effect icons
            e = item.effect;
            if (e > 0)
            {
                g++;
                // Potions get no effect tint, and only use_type 5 items or scrolls get the
                // separate effect icon tile n.
                if (item.item_type != ITEM_POTION)
                {
                    m = effect[e].elem;
                }
                if (item.use_type == 5 || k == ITEM_SCROLL)
                {
                    n = effect[e].tile;
                }
            }

            //add button
            int index = add_button(bid, val, ref rect, false, 12, textt, 2 + g, win);
            button[index].text_align = 2; //right
            button[index].text_valign = 2; //bottom
            button[index].text_size = 0; //small

            // btype 0 is display-only, so the button cannot be clicked.
            if (btype == 0)
            {
                button[index].clickable = false;
            }

            //custom tiles in button
            if (bg_tile > 0)
            {
                button[index].tile[0] = bg_tile;
            }
            else
            {
                button[index].tile[0] = 0;
            }

            // Layers are packed from slot 1, so when there is no elemental layer the item tile
            // moves down into slot 1.
            j = 1;

            if (b > 0)
            {
                button[index].tile_elem[j] = b;
                button[index].tile_alpha[j] = 0.85f;
                j++;
            }
            button[index].tile[j] = i;
            button[index].tile_size[j] = (int)(rect.Width / FISH_TS) * Game1.FISH_TS / rect.Width;
            j++;
            if (m > 0)
            {
                button[index].tile_elem[j] = m;
                button[index].tile_size[j] = 0.75f;
                button[index].tile_alpha[j] = 0.65f;
                j++;
            }

            //add effect icon 
            if (n > 0)
            {
                // The icon reuses rect, so it is drawn over the main button's area.
                int ti = add_button(0, 0, ref rect, false, n, "", 1, win);
                // Its scale is half the item tile's scale from the main button.
                button[ti].tile_size[0] = (int)(rect.Width / FISH_TS) * Game1.FISH_TS / rect.Width / 2f;
                button[ti].clickable = false;
            }

            //stat star icon
            int q = 0;
            while (q < item.stat[10])
            {
                // Stars run along the top edge at 5 px steps, so stat[10] = 3 gives x offsets 0, 5
                // and 10; a value of 0 or less adds none.
                Rectangle srect = new Rectangle(rect.X + q * 5, rect.Y, 16, 16);
                int si = add_button(0, 0, ref srect, false, 291, "", 1, win);
                button[si].clickable = false;
                q++;
            }

            //add number icon 
            if (btype != 0 && item_type[item.item_type].stack > 1)
            {
                // The badge takes the next free slot after every other layer, matching the count
                // text set earlier.
                button[index].tile[j] = 850;
                j++;
            }

            return index;
        }
    }
}
