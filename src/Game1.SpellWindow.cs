/*
 * Builds the detail window for one spell or active effect of a party member. open_spell takes the
 * effect index from either a known-spell slot (source 4) or a buff slot (source 5) and opens a
 * centered window titled with the effect's name. It draws the icon through effect_button, then
 * adds duration, casting-power, success-chance and description text, and finally lays out action
 * buttons along the bottom edge. effect_button stacks a faint full-size copy of the effect tile
 * under an inset opaque copy, and can overlay a target-type badge. Both work through the shared
 * button, tile, effect, pc and window arrays, using the indices that add_button and add_window
 * return.
 */
using Plugin.StoreReview;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
    public partial class Game1 : Game
    {
    /// <summary>
    /// Example: a 64x64 source_rect becomes a 63x63 backdrop and a 47x47 inset icon. When centered
    /// is true, source_rect's X/Y is treated as the center rather than the top-left corner.
    /// </summary>
    void effect_button(int e, ref Rectangle source_rect, bool centered, int win_index, bool show_target_type = false, bool can_cast = false)
        {
            int b;

            Rectangle r = new Rectangle(source_rect.X, source_rect.Y, source_rect.Width - 1, source_rect.Height - 1);

            if (centered)
            {
                r.X -= r.Width / 2;
                r.Y -= r.Height / 2;
            }

            b = add_button(0, 0, ref r, false, effect[e].tile, "", 1, win_index);
            button[b].clickable = false;
            // The scale is floor(rect width / tile width) * tile width / rect width. For a 63-wide
            // rect and a 32-wide tile this gives 1 * 32 / 63 ≈ 0.51. If the rect is narrower than
            // the tile, the floor is 0 and the scale is 0.
            button[b].tile_size[0] = (int)((float)r.Width / tile[effect[e].tile].rect.Width) * (float)tile[effect[e].tile].rect.Width / r.Width;
            button[b].tile_alpha[0] = 0.25f;

            // Insets the second copy by 8 px on every side, so a faint border of the backdrop
            // shows around it.
            r.X += 8;
            r.Y += 8;
            r.Width -= 16;
            r.Height -= 16;

            b = add_button(0, 0, ref r, false, effect[e].tile, "", 1, win_index);
            button[b].clickable = false;
            button[b].tile_size[0] = (int)((float)r.Width / tile[effect[e].tile].rect.Width) * (float)tile[effect[e].tile].rect.Width / r.Width;

            // For very small insets the scale is replaced by 16 / height.
            if (r.Width < 16 || r.Height < 16)
                button[b].tile_size[0] = 16.0f / r.Height;

            button[b].tile_alpha[0] = 1.0f;

            if (show_target_type)
            {
                int t = 0;

                // Target values 0–4 map to badge tiles 899–903. Any other target leaves t at 0, so
                // no badge is drawn unless the effect cannot be cast.
                if (effect[e].target == 0)
                    t = 899;
                else if (effect[e].target == 1)
                    t = 900;
                else if (effect[e].target == 2)
                    t = 901;
                else if (effect[e].target == 3)
                    t = 902;
                else if (effect[e].target == 4)
                    t = 903;

                // An uncastable effect always gets tile 904, whatever its target.
                if (!can_cast)
                    t = 904;

                if (t > 0)
                {
                    // The badge sits at the bottom-left of the unshifted source_rect and keeps the
                    // tile's own size.
                    r = new Rectangle(source_rect.X, source_rect.Y + source_rect.Height - tile[t].rect.Height, tile[t].rect.Width, tile[t].rect.Height);
                    b = add_button(0, 0, ref r, false, t, "", 1, win_index);
                    button[b].clickable = false;
                }
            }

        }

        /// <summary>
        /// With a source other than 4 or 5, i stays 0. The window then shows effect 0 with no text
        /// block and only an Exit button.
        /// </summary>
        void open_spell(int source, int p, int slot)
        {
            int step, bi, i, j, win_index, xoff, n;
            float power, ypos, w, xpos;
            string str;
            string s = "";
            bool show_cast = false, show_remove = false, show_forget = false;
            int @short_desc;
            Rectangle r;

            i = 0;

            @short_desc = 0;


            if (source == 4) { // player spell
                i = pc[p].spell[slot];
                show_cast = true;
                show_forget = true;
            }
            else if (source == 5)
            {
                i = pc[p].buff[slot].effect;
                show_remove = true;
            }

            r = new Rectangle((int)GAME_W/ 2, (int)GAME_H/ 2, 680, 384);

            win_index = add_window(ref r, true, true);

            window[win_index].show_title = true;
            window[win_index].title = strpack[effect[i].name_str].text;

            ypos = 75.0f;

            r = new Rectangle(window[win_index].wbase.Width / 2, (int)ypos, 64, 64);
            bi = add_button(0, 0, ref r, true, 12, "", 1, win_index);
            button[bi].tile_stretch[0] = true;
            button[bi].tile_alpha[0] = 0.25f;
            button[bi].clickable = false;
            button[bi].border_style = 3;
            effect_button(i, ref r, true, win_index);

            ypos = 118;
            xpos = 100.0f;

            // Text width is the window base width minus 50.
            w = window[win_index].wbase.Width - xpos / 2.0f;

            // show the buff/debuffs duration
            if (i > 0)
            {
                s = "";

                // Buffs show their remaining rounds on one line, which moves ypos down 26.
                if (source == 5)
                { // Buff/Debuff
                    s = pc[p].buff[slot].dur.ToString() + " round(s) left";
                    r = new Rectangle((int)xpos, (int)ypos, (int)w, 200);
                    bi = add_button(0, 0, ref r, false, 0, s, 0, win_index);
                    button[bi].text_color = 2;
                    button[bi].clickable = false;
                    button[bi].text_align = 0;
                    button[bi].text_valign = 0;
                    ypos += 26;
                }

                if (source == 4) // spells on people are short descriptions
                { // Spells 
                    @short_desc = 1;

                    // The casting-power line appears only for effects that scale with focus or
                    // spirit.
                    if (effect[i].powered[(int)IP.focus_mod] > 0 || effect[i].powered[(int)IP.spirit_mod] > 0)
                    {
                        r = new Rectangle(0, (int)ypos, window[win_index].wbase.Width, 100);

                        // show spell mod (power)
                        float pwr = effect[i].powered[(int)IP.focus_mod];

                        power = get_spell_mod(i, p);

                        effect_desc(i, power);

                        // Power is expressed as a fraction of usable_mod for the effect's level.
                        // For example, a mod of 6 against a usable_mod of 8 gives 0.75, shown as
                        // 75%.
                        power = power / usable_mod(effect[i].level);
                        int perc = (int)(power * 100f);

                        // For spells s is still empty here, so the += on the spirit branch behaves
                        // like a plain assignment.
                        if (pwr > 0)
                            s = "Powered by FOCUS.";
                        else
                            s += "Powered by SPIRIT.";

                        s = s + " Your Casting Power: " + perc.ToString() + "%";

                        // The text area becomes 200 px tall.
                        r.Height += 100;

                        n = add_button(0, 0, ref r, false, 0, s, 0, win_index);
                        button[n].text_size = 0;
                        button[n].text_valign = 0;
                        button[n].text_color = 1;
                    }

                    // find out chance of success
                    int c = cast_chance(i, p);

                    if (c < 100)
                    {
                        ypos = ypos + 18;
                        r.Y += 18;

                        if (effect[i].powered[(int)IP.focus_mod] > 0)
                            s = "Your Focus is lacking. ";
                        else
                            s = "Your Spirit is lacking. ";

                        s = s + "Cast success chance: " + c.ToString() + "%";

                        n = add_button(0, 0, ref r, false, 0, s, 0, win_index);
                        button[n].clickable = false;
                        button[n].text_valign = 0;
                        button[n].text_size = 0;

                        if (c < 75)
                            button[n].text_color = 3;
                        else
                            button[n].text_color = 1;
                    }

                    ypos += 32f;
                }
                else
                {
                    // Buffs use the mod stored when they were applied instead of recomputing the
                    // caster's power.
                    effect_desc(i, pc[p].buff[slot].mod);
                }

                // Spells pass short_desc 1 and buffs pass 0.
                show_spell_info(i, xpos, ypos, w, win_index, @short_desc);

                ypos += 100;
            }

            j = (int)TITLE_FONTS.ret;
            step = tile[j].rect.Width + 20;

            // r starts one step left of the bottom-right corner, next to where Exit goes. Each
            // Cast or Remove button then moves it one further step left.
            r = new Rectangle(window[win_index].wbase.Width - step, window[win_index].wbase.Height - tile[j].rect.Height - 20, 0, 0);

            if (show_cast)
            {
                r.X -= step; xoff = BTN_SPELL_CAST;
                str = "Cast";
                j = (int)TITLE_FONTS.Accept_Large;

                bi = add_button(xoff, 1, ref r, false, j, str, 1, win_index);
                button[bi].val.val2 = slot;
                button[bi].val.val3 = p;

                // Cast is disabled when the character's CAST stat is below the cost. It is also
                // disabled when effect.when conflicts with the current mode id: mode 4 with when
                // 2, or mode 5 with when 1.
                if (pc[p].stat[(int)ST.CAST] < effect[i].cost)
                    button[bi].disabled = true;

                if (mode.id == 4 && effect[i].when == 2)
                    button[bi].disabled = true;    // enemy spell only

                if (mode.id == 5 && effect[i].when == 1)
                    button[bi].disabled = true;    // friendly spell only
            }

            if (show_remove)
            {
                r.X -= step;
                xoff = BTN_SPELL_REMOVE;
                str = "Remove";
                j = (int)TITLE_FONTS.Trash;

                // Unlike Cast, which puts the character in val3, Remove and Forget pass the
                // character as the button's second add_button argument and the slot in val2.
                bi = add_button(xoff, p, ref r, false, j, str, 1, win_index);
                button[bi].val.val2 = slot;

                if (effect[i].bad == true)    // Can't remove bad effects yourself
                    button[bi].disabled = true;
            }

            if (show_forget)
            {
                // Forget sits at the left edge, on the same row as the other action buttons.
                r.X = 20;
                xoff = BTN_SPELL_FORGET;
                str = "Forget";
                j = (int)TITLE_FONTS.Cancel_Large;

                bi = add_button(xoff, p, ref r, false, j, str, 1, win_index);
                button[bi].val.val2 = slot;
            }

            xoff = 1;
            str = "Exit";
            j = (int)TITLE_FONTS.ret;
            // Exit is placed last, at the bottom-right corner, with button id 1.
            r = new Rectangle(window[win_index].wbase.Width - tile[j].rect.Width - 20, window[win_index].wbase.Height - tile[j].rect.Height - 20, 0, 0);

            bi = add_button(xoff, 0, ref r, false, j, str, 1, win_index);

        }

    }
}
