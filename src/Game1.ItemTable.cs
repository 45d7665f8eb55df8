/*
 * Builds the game's item catalogue and moves items into and out of the party inventory. load_items
 * first resets all 100 item type records. It then names the eight equipment slots and sets their
 * bonus values, fills in the types in use, and flags weapons and armor as gear. Last, it creates
 * the fixed quest and material items through set_item. remove_item and add_item each plan their
 * change in a 90-entry array over party.inv first. They commit the change only when the whole
 * amount fits, and otherwise return the amount left over without changing any counts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        // Load array of types of things to be found in game //
        private void load_items()
        {
            // t walks item type IDs, slot indexes and item IDs in turn, and i is reused as a slot
            // or stat index, so each block below sets them again before use.
            int t, i;

            // Max object list item (Item ID doesn't have to be sequential!)
            for (t = 0; t < 100; t++)
            {
                // Default values
                item_type[t].name = "";

                // Turn on or off
                item_type[t].active = false;

                // Determines what noise function this item can show
                item_type[t].lv_min = 0;
                // Every type starts with the level range 0 to 50; only the Helm and the three
                // jewellery types below raise lv_min.
                item_type[t].lv_max = 50; // Should be max lv

                // No Material
                item_type[t].no_material = false;

                // Behave as gear
                item_type[t].gear = false;

                // Single default
                item_type[t].stack = 1;

                // Value
                item_type[t].value = 2f;

                // Where item is held
                item_type[t].held.X = item_type[t].held.Y = 16f;

                // Skill effect noise
                item_type[t].show_effect = true;

                // Character's equipment slots that item can fit in up to 8
                item_type[t].slot = new int[8];

                // Character attributes (stats) provided by item up to 12
                item_type[t].stat = new float[12];

                // Defaults
                for (i = 0; i < 8; i++)
                {
                    // A 1 in slot[i] marks slot i of the slot table below as a place this type can
                    // be worn; all eight start at 0, so a type with no override fits nowhere.
                    item_type[t].slot[i] = 0; // None
                }
                // Every stat starts at zero, so a type only has the bonuses its own block assigns
                // below.
                for (i = 0; i < 12; i++)
                {
                    item_type[t].stat[i] = 0f; // None
                }

                // Weight class
                item_type[t].weight = 0f;

                // Type
                item_type[t].type = 0; // Unknown

                // Requires materials (ore/wood/hide) to upgrade
                item_type[t].upgrade_hide = item_type[t].upgrade_ore = item_type[t].upgrade_wood = 0;
                // Max upgrade levels
                item_type[t].name_lv = new name_string[50];
                // Each type gets its own fresh 50-entry array, so level names set for one type
                // never appear on another; the highest index set below is 25.
                for (i = 0; i < 50; i++)
                {
                    // An entry left as the empty string is not given a level name by this method.
                    item_type[t].name_lv[i].name = "";
                }
            }
            // Slot names are set by index, not in order of assignment; index 3 is Wrists and 4 is
            // Head, which matches the i values the Helm and Bracelet blocks use.
            t = 0;
            slot[t].name = "Main Hand";

            t = 1;
            slot[t].name = "Off Hand";

            t = 2;
            slot[t].name = "Body";

            t = 4;
            slot[t].name = "Head";

            t = 3;
            slot[t].name = "Wrists";

            t = 5;
            slot[t].name = "Finger";

            t = 6;
            slot[t].name = "Ears";

            t = 7;
            slot[t].name = "Neck";

            // Slot enhancement values
            for (t = 0; t < 8; t++)
            {
                // All mods are cleared first, so Ears, Finger and Neck keep a mod of 0 and only
                // get the resist_mod set below.
                slot[t].mod = 0f;
                slot[t].resist_mod = 0f;
            }
            i = 0;
            // These values must be in place before the item types are defined, because those
            // blocks copy slot[i].mod into their stats at that moment; changing a mod later does
            // not update types already built.
            slot[i].mod = 1f; // Main Hand

            i = 2;
            slot[i].mod = 1f; // Body
            slot[i].resist_mod = 0.25f; // Resist

            i = 1;
            slot[i].mod = 0.5f; // Off Hand
            slot[i].resist_mod = 0.1f; // Resist

            i = 4;
            slot[i].mod = 0.1f; // Head
            slot[i].resist_mod = 0.03f; // Resist

            i = 3;
            slot[i].mod = 0.05f; // Wrists
            slot[i].resist_mod = 0.03f; // Resist

            i = 6;
            // Ears, Finger and Neck carry only a resist bonus of 0.03 each, so items in these
            // slots add nothing through mod.
            slot[i].resist_mod = 0.03f; // Ears

            i = 5;
            slot[i].resist_mod = 0.03f; // Finger

            i = 7;
            slot[i].resist_mod = 0.03f; // Neck

            // Load types //
            t = ITEM_OBJECT = 1;
            // The ITEM_ constants are assigned inline on the line above as each type is defined,
            // so they hold their IDs only after load_items has run this far.
            item_type[t].active = true;
            item_type[t].name = "Unknown Object";
            item_type[t].no_material = true;

            item_type[t].tile = 1506; // Question mark icon
            item_type[t].show_effect = false;

            // This type differs from ITEM_OBJECT only by its stack size of 99, so items built on
            // it can share one inventory slot up to 99 at a time.
            t = ITEM_STACK = 2;
            item_type[t].active = true;
            item_type[t].name = "Unknown Object";
            item_type[t].no_material = true;
            item_type[t].tile = 1506; // Question mark icon
            item_type[t].show_effect = false;
            item_type[t].stack = 99; // Big stacks

            // Compound //
            t = ITEM_POTION = 4;
            // The potion has no slot, stat or type set, so it stays type 0 and is not flagged as
            // gear by the loop at the end.
            item_type[t].active = true;
            item_type[t].name = "Potion";
            item_type[t].tile = 1516; // Red potion
            item_type[t].no_material = true;
            item_type[t].stack = 99;
            item_type[t].show_effect = false;
            item_type[t].value = 1.25f;

            t = ITEM_SHIELD = 5;
            // i is the slot index, and it serves both to mark the allowed slot and to choose which
            // stat entry and slot mod the bonus uses.
            i = 1; // Occupies off hand slot
            item_type[t].active = true;
            item_type[t].name = "Shield";
            item_type[t].tile = 1560; // 24
            item_type[t].tile_21 = 1980; // 21
            item_type[t].slot[i] = 1;
            // With i = 1 this stores slot[1].mod, so the shield's stat[1] is 0.5.
            item_type[t].stat[i] = slot[i].mod; // Off hand boost
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_high;
            item_type[t].value = 1.6f;
            // The upgrade_ fields count how much ore, wood or hide the type needs to upgrade; the
            // shield needs one ore and one wood.
            item_type[t].upgrade_ore = 1;
            item_type[t].upgrade_wood = 1;
            // Only the listed levels get an alternate name, and levels between them, such as 15
            // and 16 here, stay empty.
            item_type[t].name_lv[11].name = "Protector";
            item_type[t].name_lv[12].name = "Protector";
            item_type[t].name_lv[13].name = "Protector";
            item_type[t].name_lv[14].name = "Protector";
            item_type[t].name_lv[17].name = "Targe";
            item_type[t].name_lv[20].name = "Targe"; // Max lv

            t = ITEM_LONGSWORD = 6;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Longsword";
            item_type[t].tile = 1520;
            item_type[t].tile_21 = 1940;
            // The longsword marks both slot 0 and slot 1, while its bonus goes only into stat[0],
            // which is 1.
            item_type[t].slot[i] = item_type[t].slot[1] = 1;
            item_type[t].stat[i] = slot[i].mod; // Main hand boost
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_med;
            item_type[t].value = 2f;
            item_type[t].upgrade_ore = 2;
            item_type[t].name_lv[11].name = "Blade";
            item_type[t].name_lv[12].name = "Blade";
            item_type[t].name_lv[13].name = "Blade";
            item_type[t].name_lv[14].name = "Blade";
            item_type[t].name_lv[18].name = "Broadsword";
            item_type[t].name_lv[19].name = "Broadsword";
            item_type[t].name_lv[20].name = "Broadsword"; // Max lv

            t = ITEM_PLATE_ARMOR = 7;
            i = 2; // Body slot
            item_type[t].active = true;
            item_type[t].name = "Breastplate";
            item_type[t].tile = 1920;
            item_type[t].tile_21 = 2180;
            item_type[t].slot[i] = 1;
            // Body armor writes its bonus to stat[1], not to stat[i], so with i = 2 the
            // Breastplate gets stat[1] = slot[2].mod = 1.
            item_type[t].stat[1] = slot[i].mod;
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_high;
            item_type[t].value = 2.4f;
            item_type[t].upgrade_ore = 2;

            t = ITEM_LEATHER_ARMOR = 8;
            i = 2; // Body slot
            item_type[t].active = true;
            item_type[t].name = "Studded Leather";
            item_type[t].tile = 1880;
            item_type[t].tile_21 = 2140;
            item_type[t].slot[i] = 1;
            // 1 × 0.9 gives the Studded Leather a stat[1] of 0.9, against 1 for the Breastplate,
            // Chain Mail and Robe.
            item_type[t].stat[1] = slot[i].mod * 0.9f; // Less than metal armor!
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_med;
            item_type[t].value = 1.8f;
            item_type[t].upgrade_hide = 2;

            t = ITEM_CHAIN_ARMOR = 9;
            i = 2; // Body slot
            item_type[t].active = true;
            item_type[t].name = "Chain Mail";
            item_type[t].tile = 1900;
            item_type[t].tile_21 = 2160;
            item_type[t].slot[i] = 1;
            item_type[t].stat[1] = slot[i].mod;
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_med;
            item_type[t].value = 2.1f;
            item_type[t].upgrade_ore = 1;
            item_type[t].upgrade_hide = 1;

            // Caster armor has no weight penalties
            t = ITEM_CLOTH_ARMOR = 11;
            // The Robe gets the same stat[1] of 1 as the Breastplate and differs from it in weight
            // class (gs_low), value and upgrade material.
            i = 2; // Body slot
            item_type[t].active = true;
            item_type[t].name = "Robe";
            item_type[t].tile = 1860;
            item_type[t].tile_21 = 2120;
            item_type[t].slot[i] = 1;
            item_type[t].stat[1] = slot[i].mod;
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_low;
            item_type[t].value = 1.65f;
            item_type[t].upgrade_hide = 2;

            // The scroll has no slot or type, so it is never gear, and it stacks to 20 instead of
            // 99.
            t = ITEM_SCROLL = 13;
            item_type[t].active = true;
            item_type[t].name = "Scroll";
            item_type[t].tile = 1510; // Blue scroll
            item_type[t].no_material = true;
            item_type[t].stack = 20;
            item_type[t].value = 1.75f;

            t = ITEM_BOOK = 14;
            item_type[t].active = true;
            item_type[t].name = "Book";
            item_type[t].tile = 1511; // Book
            item_type[t].no_material = true;
            item_type[t].value = 2.25f;

            t = ITEM_DAGGER = 15;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Dagger";
            item_type[t].tile = 1540;
            item_type[t].tile_21 = 1960;
            // Like the longsword, the dagger fits both hand slots, while its bonus goes only into
            // stat[0].
            item_type[t].slot[i] = item_type[t].slot[1] = 1; // Next to offhand slot
            item_type[t].stat[i] = slot[i].mod;
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_low;
            item_type[t].value = 1.95f;
            item_type[t].upgrade_ore = 1;
            item_type[t].upgrade_wood = 1;
            item_type[t].name_lv[7].name = "Rapier";
            item_type[t].name_lv[8].name = "Rapier";
            item_type[t].name_lv[9].name = "Rapier";
            item_type[t].name_lv[10].name = "Rapier";
            item_type[t].name_lv[11].name = "Shank";
            item_type[t].name_lv[12].name = "Shank";
            item_type[t].name_lv[13].name = "Shank";
            item_type[t].name_lv[14].name = "Shank";
            item_type[t].name_lv[15].name = "Rapier";
            item_type[t].name_lv[16].name = "Rapier";

            t = ITEM_STAFF = 16;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Staff";
            item_type[t].tile = 1580;
            item_type[t].tile_21 = 2000;
            item_type[t].slot[i] = 1;
            // The staff marks only slot 0, and its stat[0] is 1 × 0.75 = 0.75.
            item_type[t].stat[i] = slot[i].mod * 0.75f; // +75% Hand boost
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_high;
            item_type[t].value = 3f;
            item_type[t].upgrade_wood = 2;
            item_type[t].name_lv[4].name = "Rod";
            item_type[t].name_lv[5].name = "Rod";
            item_type[t].name_lv[6].name = "Rod";
            item_type[t].name_lv[7].name = "Sceptre";
            item_type[t].name_lv[8].name = "Sceptre";
            item_type[t].name_lv[9].name = "Sceptre";
            item_type[t].name_lv[10].name = "Sceptre";
            item_type[t].name_lv[11].name = "Wand";
            item_type[t].name_lv[12].name = "Wand";
            item_type[t].name_lv[13].name = "Wand";
            item_type[t].name_lv[14].name = "Wand";
            item_type[t].name_lv[15].name = "Rod";
            item_type[t].name_lv[20].name = "Wand";

            // The battleaxe has names for levels 4 through 25 without a gap, the longest run of
            // any type here.
            t = ITEM_BATTLEAXE = 17;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Axe";
            item_type[t].tile = 1600;
            item_type[t].tile_21 = 2020;
            item_type[t].slot[i] = 1;
            item_type[t].stat[i] = slot[i].mod;
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_high;
            item_type[t].value = 4f;
            item_type[t].upgrade_wood = 1;
            item_type[t].upgrade_ore = 1;
            item_type[t].name_lv[4].name = "Battle Axe";
            item_type[t].name_lv[5].name = "Battle Axe";
            item_type[t].name_lv[6].name = "Battle Axe";
            item_type[t].name_lv[7].name = "Greatsword";
            item_type[t].name_lv[8].name = "Greatsword";
            item_type[t].name_lv[9].name = "Greatsword";
            item_type[t].name_lv[10].name = "Greatsword";
            item_type[t].name_lv[11].name = "Hammer";
            item_type[t].name_lv[12].name = "Hammer";
            item_type[t].name_lv[13].name = "Hammer";
            item_type[t].name_lv[14].name = "Hammer";
            item_type[t].name_lv[15].name = "Zweihander";
            item_type[t].name_lv[16].name = "Zweihander";
            item_type[t].name_lv[17].name = "Zweihander";
            item_type[t].name_lv[18].name = "Zweihander";
            item_type[t].name_lv[19].name = "Zweihander";
            item_type[t].name_lv[20].name = "Zweihander";
            item_type[t].name_lv[21].name = "Battle Axe";
            item_type[t].name_lv[22].name = "Battle Axe";
            item_type[t].name_lv[23].name = "Battle Axe";
            item_type[t].name_lv[24].name = "Battle Axe";
            item_type[t].name_lv[25].name = "Battle Axe";

            t = ITEM_SPEAR = 18;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Spear";
            item_type[t].tile = 1620;
            item_type[t].tile_21 = 2040;
            item_type[t].slot[i] = item_type[t].slot[1] = 1; // Next to offhand
            item_type[t].stat[i] = slot[i].mod;
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_med;
            item_type[t].value = 2.05f;
            item_type[t].upgrade_ore = 1;
            item_type[t].upgrade_wood = 1;
            item_type[t].name_lv[11].name = "Chain Whip";
            item_type[t].name_lv[12].name = "Chain Whip";
            item_type[t].name_lv[13].name = "Chain Whip";
            item_type[t].name_lv[14].name = "Chain Whip";
            item_type[t].name_lv[17].name = "Razor Whip";
            item_type[t].name_lv[18].name = "Razor Whip";
            item_type[t].name_lv[10].name = "Razor Whip";
            item_type[t].name_lv[20].name = "Razor Whip";
            item_type[t].name_lv[21].name = "Blade";
            item_type[t].name_lv[22].name = "Blade";
            item_type[t].name_lv[23].name = "Blade";
            item_type[t].name_lv[24].name = "Blade";
            item_type[t].name_lv[25].name = "Blade";

            // Bows etc max at 35...

            t = ITEM_SHORTSWORD = 19;
            i = 0; // Occupies main hand slot
            item_type[t].active = true;
            item_type[t].name = "Shortsword";
            item_type[t].tile = 1640;
            item_type[t].tile_21 = 2060;
            item_type[t].slot[i] = item_type[t].slot[1] = 1;
            item_type[t].stat[i] = slot[i].mod;
            item_type[t].type = 1; // Weapon
            item_type[t].weight = gs_low;
            item_type[t].value = 2.05f;
            item_type[t].upgrade_ore = 2;
            item_type[t].name_lv[4].name = "Scimitar";
            item_type[t].name_lv[5].name = "Scimitar";
            item_type[t].name_lv[6].name = "Scimitar";
            item_type[t].name_lv[7].name = "Scimitar";
            item_type[t].name_lv[8].name = "Scimitar";
            item_type[t].name_lv[9].name = "Scimitar";
            item_type[t].name_lv[10].name = "Scimitar";
            item_type[t].name_lv[11].name = "Edge";
            item_type[t].name_lv[12].name = "Edge";
            item_type[t].name_lv[13].name = "Edge";
            item_type[t].name_lv[14].name = "Edge";
            item_type[t].name_lv[15].name = "Scimitar";
            item_type[t].name_lv[16].name = "Scimitar";

            t = ITEM_RING = 20;
            // The ring marks slot 5 but has no stat bonus and keeps the default weight of 0.
            i = 5; // Finger
            item_type[t].active = true;
            item_type[t].name = "Ring";
            item_type[t].type = 2; // Armor
            item_type[t].tile = 1660; // Scissor pinpoint icon
            item_type[t].tile_21 = 2080;
            item_type[t].slot[i] = 1;
            item_type[t].value = 3f;

            t = ITEM_HELMET = 21;
            i = 4; // Head slot
            item_type[t].active = true;
            item_type[t].name = "Helm";
            item_type[t].tile = 1680; // Canvas map
            item_type[t].tile_21 = 2100;
            item_type[t].slot[i] = 1;
            // With i = 4 the Helm's stat[1] is slot[4].mod, which is 0.1.
            item_type[t].stat[1] = slot[i].mod;
            item_type[t].type = 2; // Armor
            item_type[t].weight = gs_low;
            // The Helm is the only equippable type here to raise lv_min, which it sets to 4 while
            // keeping the default lv_max of 50.
            item_type[t].lv_min = 4;
            item_type[t].value = 2f;
            item_type[t].name_lv[7].name = "Helmet";
            item_type[t].name_lv[8].name = "Helmet";
            item_type[t].name_lv[9].name = "Helmet";
            item_type[t].name_lv[10].name = "Helmet";
            item_type[t].name_lv[11].name = "Barbute";
            item_type[t].name_lv[12].name = "Barbute";
            item_type[t].name_lv[13].name = "Barbute";
            item_type[t].name_lv[14].name = "Barbute";
            item_type[t].name_lv[15].name = "Helmet";
            item_type[t].name_lv[16].name = "Helmet";
            item_type[t].name_lv[17].name = "Barbute";
            item_type[t].name_lv[18].name = "Barbute";
            item_type[t].name_lv[19].name = "Barbute";
            item_type[t].name_lv[20].name = "Barbute";

            // Compound //
            t = ITEM_FISH = 22;
            item_type[t].active = true;
            item_type[t].name = "Fish";
            item_type[t].no_material = true;
            item_type[t].tile = 1310;
            item_type[t].show_effect = false;

            // Compound //
            t = ITEM_NECKLACE = 23;
            i = 7; // Neck
            item_type[t].active = true;
            item_type[t].name = "Necklace";
            item_type[t].tile = 1660; // Scale balance (1666=sword over 1662 shield)
            item_type[t].slot[i] = 1;
            item_type[t].no_material = true;
            item_type[t].type = 2; // Armor
            item_type[t].value = 4f;
            // lv_min of 99 is above the default lv_max of 50, and the earrings and bracelet below
            // use the same setting.
            item_type[t].lv_min = 99;

            // Compound //
            t = ITEM_EARRINGS = 24;
            i = 6; // Ears
            item_type[t].active = true;
            item_type[t].name = "Earrings";
            item_type[t].tile = 1660; // Obj golden orb
            item_type[t].slot[i] = 1;
            item_type[t].no_material = true;
            item_type[t].type = 2; // Armor
            item_type[t].value = 4f;
            item_type[t].lv_min = 99;

            // Compound //
            t = ITEM_WRIST = 25;
            i = 3; // Wrists
            item_type[t].active = true;
            item_type[t].name = "Bracelet";
            item_type[t].tile = 2504; // Moon
            item_type[t].slot[i] = 1;
            item_type[t].no_material = true;
            item_type[t].type = 2; // Armor
            item_type[t].value = 4.15f;
            item_type[t].lv_min = 99;

            // 30-50 no!

            /// For inventory management, equipment is flagged as gear or not ///
            for (t = 0; t < 100; t++)
            {
                // This pass must come after every type is defined, since it reads type; inactive
                // IDs keep gear false even if a type was set.
                if (item_type[t].active)
                {
                    // Type 1 is weapon and type 2 is armor, so only these types become gear,
                    // including the ring and jewellery even though they give no stat.
                    if (item_type[t].type == 2 || item_type[t].type == 1)
                    {
                        item_type[t].gear = true;
                    }
                }
            }
            // Object items //
            t = 1; // Larkwood invasion plans map
            // From here on t indexes the item table rather than item_type; each entry is set up
            // with set_item from its type and then given its own value, tile, name and
            // description, which replace whatever set_item wrote.
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            // Quest objects use value -1, some returnable keepsakes use 0, and materials and
            // tradeable goods use positive values.
            item[t].value = -1;
            item[t].tile = 286; // white map
            item[t].name = "Larkwood Invasion Plans";
            item[t].description = "This map details what appears to be invasion plans of Larkwood, illustrated by multiple paths drawn to Larkwood from a cave to the north. Illegible goblin writing is also scribbled throughout the map. The village elder of Larkwood should see this immediately.";

            t = 2; // Rusted Key
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 287; // rusted key
            item[t].name = "Rusted Key";
            item[t].description = "This old rusty key has not been used in a long time.";

            t = 3; // Explosives
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 288; // fire
            item[t].name = "Explosives";
            item[t].description = "These explosives must be planted deep in the caverns north of Larkwood... Hopefully they can collapse the tunnels and stop the invading monsters from reaching the surface.";

            t = 4; // Goblin Tooth key
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 1512; // tooth
            item[t].name = "Goblin Tooth Key";
            item[t].description = "This strange key is made of crude bronze attached to the tooth of a goblin.";

            t = 5; // Bracelet given back to owner in Gnarswood
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = 0;
            item[t].tile = 1513; // bracelet
            item[t].name = "Old Bracelet";
            item[t].description = "This old bracelet is engraved with the initials, \"O.R.D\". It looks too old to be worth anything but it must be important to somebody... Perhaps you should look around for the owner?";

            t = 7; // Ore
            // Ore, wood and hide use ITEM_STACK, so they stack to 99; they are the materials
            // counted by the upgrade_ore, upgrade_wood and upgrade_hide fields.
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 10;
            item[t].tile = 150; // Obj 42
            item[t].name = "Raw Ore";
            item[t].description = "This ore could be used to enhance existing equipment by a skilled tradesman.";

            t = 8; // Wood
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 10;
            item[t].tile = 151; // Obj 43
            item[t].name = "Raw Wood";
            item[t].description = "This wood could be used to improve existing equipment by a skilled tradesman.";

            t = 9; // Hide
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 10;
            item[t].tile = 152; // Obj 44
            item[t].name = "Raw Leather";
            item[t].description = "This leather hide could be used to reinforce existing equipment by a skilled tradesman.";

            t = 10; // Scrying Stone...
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 144; // Blue orb in cloth
            item[t].name = "Scrying Stone";
            item[t].description = "Mirgis can use the power of this stone to find out who is behind the growing evil...";

            t = 11; // Mesak Crystal
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 143; // red orb
            item[t].name = "Crystal of the Sun";
            item[t].description = "This crystal can be used in the southern desert to dispell the illusionary magic of the witch and reveal her hideout...";

            t = 12; // Tent, part of camping kit
            // The Tent and the guild tokens below pass non-zero values in set_item's later
            // arguments, where every other entry here passes zeros.
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 2, 3, t);
            item[t].value = 650;
            item[t].tile = 148; // Obj 48
            item[t].name = "Tent";

            t = 13; // Gem of War, stolen for Rygoram shrine by Aprurin?
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 129; // purple orb
            item[t].name = "Gem of War";
            item[t].description = "This purple gem glows brightly. This stolen stone was used to power the portal shrine near Rygoram.";

            t = 14; // Gem of the Righteous
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 130; // Yellow orb
            item[t].name = "Gem of the Righteous";
            item[t].description = "This yellow gem glows brightly. This stolen stone was used to power the portal shrine near Rygoram.";

            t = 15; // Gem of force
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 131; // Red orb
            item[t].name = "Gem of Force";
            item[t].description = "This red gem glows brightly. This stolen stone was used to power the portal shrine near Rygoram.";

            t = 16; // Gem of Redemption
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 132; // Blue cloth
            item[t].name = "Gem of Redemption";
            item[t].description = "This blue gem glows brightly. This stolen stone was used to power the portal shrine near Rygoram.";

            t = 17; // Shards light
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 128; // sword
            item[t].name = "Shard of Shattered Light";
            item[t].description = "This shard is one of the legendary shattered pieces of light. There must be a way to use these to defeat Zagul the Shade.";

            t = 18; // Generic quest key
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = 0;
            item[t].tile = 112; // Map note
            item[t].name = "Old Ring";
            item[t].description = "This old ring doesn't look like it's worth much, although the original owner might want it back...";

            t = 19; // Generic quest key
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = 0;
            item[t].tile = 111; // Armor, window?
            item[t].name = "Red Crested Cloak";
            item[t].description = "This cloak was removed found in a pile of bones and is embroidered with a red family crest of some kind. A family member may want this returned...";

            t = 20; // Skeleton key
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 5000;
            item[t].tile = 110; // Crackle dirt?
            item[t].name = "Skeleton Key";
            item[t].description = "This key is fitted with a tiny single-use mechanism which will adjust automatically to most simple locks.";

            t = 21; // Pickpocked key
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 109; // upgrade arrows
            item[t].name = "Dwarven Crafted Key";
            item[t].description = "This key is of dwarven craftsmanship and is incredibly complex.";

            t = 22; // Mountain Giant Eyeball
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 100;
            item[t].tile = 106; // open door
            item[t].name = "Mountain Giant Eyeball";
            item[t].description = "This eyeball was removed from it's owner during the heat of battle. Kind of gross.";

            t = 23; // Sandworm Tooth
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 100;
            item[t].tile = 104; // Shop
            item[t].name = "Sandworm Tooth";
            item[t].description = "This tooth once belonged to a worm. Hygeine appears to have never been a concern.";

            t = 24; // Rock azaa hive law / generic quest event
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 100; // Obj 6 red arrow
            item[t].name = "Golem Control Shard Azaa";
            item[t].description = "This shard of golem control stone can be combined with the other pieces to activate a dormant golem.";

            t = 25; // Rock buza hive law / generic quest event
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 101; // skull
            item[t].name = "Golem Control Shard Buza";
            item[t].description = "This shard of golem control stone can be combined with the other pieces to activate a dormant golem.";

            t = 26; // Rock cazu hive law / generic quest event
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 102; // Gold
            item[t].name = "Golem Control Shard Cazu";
            item[t].description = "This shard of golem control stone can be combined with the other pieces to activate a dormant golem.";

            t = 27; // Cloud Crystal
            set_item(ref item[t], ITEM_OBJECT, 1, 0, 0, 0, 0, t);
            item[t].value = 0;
            item[t].tile = 143; // red orb
            item[t].name = "Clouded Crystal";
            item[t].description = "This crystal can be used in the desert just south of Brymor to raise the Cloudship from the sands...";

            t = 28; // Tokens
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 3, t);
            item[t].value = 100;
            item[t].tile = 1304; // Tokens
            item[t].name = "Guild Token";
            item[t].description = "This guild token can be used to redeem points for your guild when playing online. You must play online to use this.";

            t = 29; // Tokens
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 3, t);
            item[t].value = 200;
            item[t].tile = 1305; // Tokens
            item[t].name = "Azure Guild Token";
            item[t].description = "This valuable guild token can be used to redeem points for your guild when playing online. You must play online to use this.";

            t = 30; // Tokens
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 3, t);
            item[t].value = 300;
            item[t].tile = 1306; // Tokens
            item[t].name = "Ruby Guild Token";
            item[t].description = "This rare guild token can be used to redeem points for your guild when playing online. You must play online to use this.";

            t = 31; // Acid...
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = -1;
            item[t].tile = 3782;
            item[t].name = "Acidic Concoction";
            item[t].description = "This acidic concoction can be used to dissolve the rocks blocking the passage under Larkwood in the golbin scout's camp.";
            // GOBLIN
            t = 32;
            // Items 32 to 35 are stackable materials whose values rise by 500 each, from 500 to
            // 2000.
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t); // roswaal shop
            item[t].value = 500; // Sold min 500
            item[t].tile = 2500; // sword
            item[t].name = "Blood Crystal";
            item[t].description = "This rare crystal could be used by craftsman...";

            t = 33;
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 1000;
            item[t].tile = 2501; // file
            item[t].name = "Bluerock Ore";
            item[t].description = "This rare ore could be used by craftsman...";

            t = 34;
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 1500;
            item[t].tile = 2502; // file
            item[t].name = "Odium";
            item[t].description = "This rare mineral could be used by craftsman...";

            t = 35;
            set_item(ref item[t], ITEM_STACK, 1, 0, 0, 0, 0, t);
            item[t].value = 2000;
            item[t].tile = 2503; // file
            item[t].name = "Emeralium";
            item[t].description = "This rare ore could be used by craftsman...";
        }

        // Remove item from inventory
        private int remove_item(ref item_struct source, int num, bool remove_now)
        {
            // remove_item searches slots from 89 down to 0, so later copies are taken before
            // earlier ones. It returns 0 on success; otherwise it returns the count it could not
            // find and leaves every slot count unchanged.
            int t, match, in_slot, num_left;
            int[] rem;

            // rem[t] holds how many units would come out of slot t, and counts change only after
            // the whole request is known to be covered.
            rem = new int[90];

            num_left = num; // Remove num from inventory

            // Example: remove 5 when slot 89 holds 3 and slot 40 holds 4. Slot 89 gives 3 and
            // leaves 2, slot 40 gives 2 and keeps 2, and num_left reaches 0.
            for (t = 89; t >= 0; t--)
            {
                rem[t] = 0; // Default

                match = party.inv[t].item_type;
                // Negative counts are clamped to zero even when remove_now is false, so a
                // check-only call can still change a slot with a negative count.
                if (party.inv[t].num < 1) { party.inv[t].num = 0; }
                in_slot = party.inv[t].num; // Amount of item in slot t

                // If need to remove items AND match AND num > 0
                if (num_left > 0 && match >= 0 && in_slot > 0 && item_match(ref source, ref party.inv[t]) == 1)
                {
                    // Once num_left reaches 0, later slots fail the num_left > 0 test and keep
                    // rem[t] at 0, so no slot gives more than is needed.
                    in_slot -= num_left; // How much subbed from stack
                    num_left = 0;
                    if (in_slot < 0) // Gone!
                    {
                        num_left = -in_slot;
                        in_slot = 0;
                    }

                    // Records how many come out of slot t. With 3 held and 5 wanted, in_slot is -2,
                    // num_left becomes 2, in_slot becomes 0, and rem[t] is 3.
                    rem[t] = party.inv[t].num - in_slot; // Difference remaining
                }
            }
            // Remove items //
            if (num_left == 0)
            {
                // With remove_now false the call only reports whether num units are available, and
                // returns 0 or the shortfall without touching counts.
                if (remove_now)
                {
                    for (t = 0; t < 90; t++)
                    {
                        if (rem[t] > 0)
                        {
                            party.inv[t].num -= rem[t];
                        }
                    }
                }
            }
            else // Failed to remove all
            {
                // The return value is the number of units that were not found; with num 0 the
                // result is 0, and a negative num is returned unchanged.
                return num_left;
            }

            // A slot that drops to 0 keeps its other fields, and both methods here treat a slot
            // with num below 1 as empty.
            return 0;
        }

        // Add item to inventory
        private int add_item(ref item_struct source, int num = 1, bool add_now = true)
        {
            // add_item places num copies of source in two passes, first topping up matching stacks
            // and then filling empty slots. It returns 0 when everything fits, otherwise it
            // returns the count that did not fit and changes nothing.
            int t, match, in_slot, num_left, stack;
            int[] add;
            item_struct inv;

            // add[t] holds how many units slot t would receive, so the plan can be dropped when
            // space runs short.
            add = new int[90];
            inv = new item_struct();

            num_left = num; // Add num to inventory

            // First run through to find stacks that it matches
            for (t = 0; t < 90; t++)
            {
                add[t] = 0; // Default

                match = party.inv[t].item_type;
                // As in remove_item, negative counts are clamped to zero in both dry and real
                // runs.
                if (party.inv[t].num < 1) { party.inv[t].num = 0; }
                in_slot = party.inv[t].num; // Amount of item in slot t

                // If need to add items AND match AND num > 0 AND can stack
                if (num_left > 0 && match >= 0 && in_slot > 0)
                {
                    // In this pass the stack limit comes from the type already in the slot, and
                    // item_match decides whether source may join it.
                    stack = item_type[match].stack;
                    // A non-stacking type (stack 1) or a full stack is skipped here, so those
                    // units go to empty slots in the next pass.
                    if (stack > 1 && in_slot < stack && item_match(ref source, ref party.inv[t]) == 1)
                    {
                        in_slot += num_left;
                        num_left = 0;
                        if (in_slot > stack) // Overflow what was left
                        {
                            num_left = in_slot - stack;
                            in_slot = stack;
                        }
                        // Example: stack 99, the slot holds 95 and 10 are added. in_slot becomes
                        // 105, which is capped to 99, num_left is 6, and add[t] is 4.
                        add[t] = in_slot - party.inv[t].num; // Don't add if no room remaining
                    }
                }
            }
            // Add items //
            if (num_left > 0) // Remainder needs empty slots
            {
                // In this pass the stack limit comes from source's own type, since the target
                // slots are empty.
                stack = item_type[source.item_type].stack;
                for (t = 0; t < 90; t++) // Run through again, this time with items that stack
                {
                    // Can't add stacks to non existant space
                    if (party.inv[t].num < 1)
                    {
                        // Empty slots have add[t] = 0 from the first pass, so each takes up to one
                        // full stack. Adding 250 units of a 99-stack type to empty slots gives 99,
                        // 99 and 52.
                        if (stack > 1) // Add to stack
                        {
                            add[t] += num_left;
                            num_left = 0;

                            if (add[t] > stack)
                            {
                                num_left = add[t] - stack;
                                add[t] = stack;
                            }
                        }
                        else // Add multiple data so as to not modify item stats
                        {
                            // Each empty slot takes a single unit of a non-stacking type, so
                            // adding 3 uses the first three empty slots.
                            add[t]++;
                            num_left--;
                        }
                    }
                    // The loop stops once everything is placed; if it reaches slot 89 with units
                    // left over, the method returns that remainder.
                    if (num_left < 1)
                    {
                        break;
                    }
                }
            }

            // Setup Item
            copy_item(ref source, ref inv);

            // inv is a copy of source, so the count written below can be changed without altering
            // the caller's item.
            if (num_left == 0) // Found room for all
            {
                if (add_now)
                {
                    for (t = 0; t < 90; t++) // Add
                    {
                        if (add[t] > 0)
                        {
                            // The slot gets source's data with its count raised by add[t], and
                            // this covers topped-up stacks as well as empty slots.
                            inv.num = party.inv[t].num + add[t];
                            copy_item(ref inv, ref party.inv[t]);
                            // flash_inv changes only when it holds -2, and then takes the first
                            // slot index that received items, so later slots in the same call
                            // leave it alone.
                            if (flash_inv == -2) { flash_inv = t; }
                        }
                    }
                }
            }
            else // Failed to add all
            {
                // With add_now false, or when room runs out, party.inv counts are left unchanged
                // and the result says how many units would not fit.
                return num_left;
            }

            return 0;
        }
    }
}
