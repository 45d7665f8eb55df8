/*
 * Fills three lookup tables at load time: the ten damage elements, the fifty equipment materials
 * and the effect table of buffs, portals and spells. Each table is first reset to defaults across
 * its whole range, and then single slots are overwritten by fixed index, so each slot's number is
 * set by this code. Effect slots are filled partly by hand and partly through
 * create_generic_spells, whose return value becomes the next slot to write, and gen_spell, after
 * which the index is advanced by hand. A final pass marks every named effect as active, so it has
 * to run after all entries are written.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalraRio
{
    public partial class Game1 : Game
    {
        #region LoadEffects
        /// <summary>
        /// All results go into the elem, material and effect arrays, which must already hold at
        /// least 10, 50 and MAX_EFFECT entries; the highest hand-set effect slot is 2894, so
        /// MAX_EFFECT must be above that.
        /// </summary>
        void load_effects()
        {
            int i, s;
            // Resets all ten elements before any is named. The default opposite of 0 is the same
            // number as the Physical slot.
            for (i = 0; i < 10; i++)
            {
                elem[i].name = elem[i].name_damage = elem[i].pre_name = "";
                elem[i].tile = 0;
                elem[i].text_color = NUMBER_RED;
                elem[i].particle = 0;
                elem[i].burst = 0;
                // Each element gets its own 12-slot array, so writing one element's stat flags
                // never changes another's.
                elem[i].stat = new int[12];
                for (s = 0; s < 12; s++) { elem[i].stat[s] = 0; }
                elem[i].opposite = 0;
            }
            
            // Physical (slot 0) sets only names and keeps the other defaults. The Afterglow loop
            // further down starts at 1, so Physical's burst stays 0.
            i = 0;
            elem[i].pre_name = "";
            elem[i].name = "Physical";
            elem[i].name_damage = "physical";
            elem[i].text_color = NUMBER_RED;
            elem[i].tile = 0;
            elem[i].particle = 0;
            

            // Elements are written out of index order, and the icon and number-color offsets
            // follow this writing order, not the slot: Lightning (slot 8) gets ELEM_ICONS + 0 and
            // Air (slot 3) gets ELEM_ICONS + 1. Lightning sets no opposite, so it keeps the
            // default 0. Its stat[2] and stat[3] flags are the union of Fire's and Air's.
            i = 8;
            elem[i].pre_name = "Shocking";
            elem[i].name = "Lightning";
            elem[i].name_damage = "lightning";
            elem[i].stat[3] = 1;
            elem[i].stat[2] = 1;
            elem[i].text_color = ELEM_NUMBERS;
            elem[i].tile = ELEM_ICONS + 0;
            elem[i].particle = PARTICLE_BLUE;

            i = 3;
            // Opposites are set in both directions for Air/Earth, Fire/Ice, Light/Darkness and
            // Poison/Nature. Changing only one side of a pair makes the link one-way.
            elem[i].opposite = 2;
            elem[i].pre_name = "Aery";
            elem[i].name = "Air";
            elem[i].name_damage = "air";
            elem[i].stat[3] = 1;
            // Number colors step by 10 from ELEM_NUMBERS in the same writing order: Air +10, Earth
            // +20, up to Nature +80.
            elem[i].text_color = ELEM_NUMBERS + 10;
            elem[i].tile = ELEM_ICONS + 1;
            elem[i].particle = PARTICLE_YELLOW;

            i = 2;
            elem[i].opposite = 3;
            elem[i].pre_name = "Earthen";
            elem[i].name = "Earth";
            elem[i].name_damage = "earth";
            elem[i].stat[4] = 1;
            elem[i].text_color = ELEM_NUMBERS + 20;
            elem[i].tile = ELEM_ICONS + 2;
            elem[i].particle = PARTICLE_BROWN;

            i = 7;
            elem[i].opposite = 1;
            elem[i].pre_name = "Fiery";
            elem[i].name = "Fire";
            elem[i].name_damage = "fire";
            elem[i].stat[2] = 1;
            elem[i].text_color = ELEM_NUMBERS + 30;
            elem[i].tile = ELEM_ICONS + 3;
            elem[i].particle = PARTICLE_ORANGE;

            i = 1;
            elem[i].opposite = 7;
            elem[i].pre_name = "Icy";
            elem[i].name = "Ice";
            elem[i].name_damage = "ice";
            elem[i].stat[7] = 1;
            elem[i].text_color = ELEM_NUMBERS + 40;
            elem[i].tile = ELEM_ICONS + 4;
            elem[i].particle = PARTICLE_TEAL;

            i = 4;
            elem[i].opposite = 5;
            elem[i].pre_name = "Shimmering";
            elem[i].name = "Light";
            elem[i].name_damage = "light";
            elem[i].stat[5] = 1;
            elem[i].text_color = ELEM_NUMBERS + 50;
            elem[i].tile = ELEM_ICONS + 5;
            elem[i].particle = PARTICLE_WHITE;

            i = 5;
            elem[i].opposite = 4;
            elem[i].pre_name = "Unholy";
            elem[i].name = "Darkness";
            elem[i].name_damage = "dark";
            // Darkness combines Earth's stat[4] flag with Poison's stat[6] flag.
            elem[i].stat[4] = 1;
            elem[i].stat[6] = 1;
            elem[i].text_color = ELEM_NUMBERS + 60;
            elem[i].tile = ELEM_ICONS + 6;
            elem[i].particle = PARTICLE_PURPLE;

            i = 9;
            elem[i].opposite = 6;
            elem[i].pre_name = "Toxic";
            elem[i].name = "Poison";
            elem[i].name_damage = "poison";
            elem[i].stat[6] = 1;
            elem[i].text_color = ELEM_NUMBERS + 70;
            elem[i].tile = ELEM_ICONS + 7;
            elem[i].particle = PARTICLE_DARK_GREEN;
            
            i = 6;
            elem[i].opposite = 9;
            elem[i].pre_name = "Wild";
            elem[i].name = "Nature";
            elem[i].name_damage = "nature";
            // Nature combines Earth's stat[4] flag with Light's stat[5] flag.
            elem[i].stat[4] = 1;
            elem[i].stat[5] = 1;
            elem[i].text_color = ELEM_NUMBERS + 80;
            elem[i].tile = ELEM_ICONS + 8;
            elem[i].particle = PARTICLE_GREEN;




            // All 50 materials start as "Strange" with an empty cloth name, rank and spell. Slot 0
            // and slots 26 to 49 keep these values, because the list below names only slots 1 to
            // 25.
            for (i = 0; i < 50; i++)
            {
                material[i].name = "Strange";
                material[i].spell = "";
                material[i].name_cloth = "";
                material[i].rank = "";
            }
            // The rank is the Roman numeral of the slot number (slot 14 gives "XIV"), except slot
            // 1, which keeps an empty rank.
            i = 1; material[i].name = "Crude"; material[i].name_cloth = "Tattered"; material[i].rank = "";
            i = 2; material[i].name = "Copper"; material[i].name_cloth = "Cloth"; material[i].rank = "II";
            i = 3; material[i].name = "Tin"; material[i].name_cloth = "Wool"; material[i].rank = "III";
            i = 4; material[i].name = "Bronze"; material[i].name_cloth = "Bearskin"; material[i].rank = "IV";
            i = 5; material[i].name = "Iron"; material[i].name_cloth = "Ironweave"; material[i].rank = "V";
            i = 6; material[i].name = "Steel"; material[i].name_cloth = "Steelweave"; material[i].rank = "VI";
            i = 7; material[i].name = "Sandforged"; material[i].name_cloth = "Sandwoven"; material[i].rank = "VII";
            i = 8; material[i].name = "Ironrock"; material[i].name_cloth = "Rockweave"; material[i].rank = "VIII";
            i = 9; material[i].name = "Galvanized"; material[i].name_cloth = "Graniteweave"; material[i].rank = "IX";
            i = 10; material[i].name = "Obsidian"; material[i].name_cloth = "Moonthread"; material[i].rank = "X";
            i = 11; material[i].name = "Gleaming"; material[i].name_cloth = "Oceanweave"; material[i].rank = "XI";
            i = 12; material[i].name = "Emberstruck"; material[i].name_cloth = "Emberweave"; material[i].rank = "XII";
            i = 13; material[i].name = "Dwarvish"; material[i].name_cloth = "Deepthread"; material[i].rank = "XIII";
            i = 14; material[i].name = "Mithril"; material[i].name_cloth = "Mithrilweave"; material[i].rank = "XIV";
            i = 15; material[i].name = "Etched"; material[i].name_cloth = "Exquisite"; material[i].rank = "XV";
            i = 16; material[i].name = "Platinum"; material[i].name_cloth = "Embroidered"; material[i].rank = "XVI";
            i = 17; material[i].name = "Golemfired"; material[i].name_cloth = "Golemweave"; material[i].rank = "XVII";
            i = 18; material[i].name = "Ghoulish"; material[i].name_cloth = "Ghoulish"; material[i].rank = "XVIII";
            i = 19; material[i].name = "Ironbone"; material[i].name_cloth = "Boneweave"; material[i].rank = "XIX";
            i = 20; material[i].name = "Titanforged"; material[i].name_cloth = "Titanweave"; material[i].rank = "XX";
            // Only slots 21 to 25 get a spell prefix; every other slot keeps the empty string from
            // the reset loop.
            i = 21; material[i].name = "Bluerock"; material[i].name_cloth = "Blueweave"; material[i].rank = "XXI"; material[i].spell = "Arzu's";
            i = 22; material[i].name = "Stoneclaw"; material[i].name_cloth = "Clawthread"; material[i].rank = "XXII"; material[i].spell = "Belor's";
            i = 23; material[i].name = "Lavaformed"; material[i].name_cloth = "Moltenweave"; material[i].rank = "XXIII"; material[i].spell = "Colu's";
            i = 24; material[i].name = "Cobalt"; material[i].name_cloth = "Ebonthread"; material[i].rank = "XXIV"; material[i].spell = "Dysil's";
            i = 25; material[i].name = "Primal"; material[i].name_cloth = "Primalweave"; material[i].rank = "XXV"; material[i].spell = "Eryne's";
            // This runs over all 50 slots, including the unnamed "Strange" ones. Level equals the
            // slot number (slot 10, Obsidian, gets level 10), mod comes from mat_mod with that
            // same number, and rarity is 1.0 everywhere.
            for (i = 0; i < 50; i++)
            {
                material[i].mod = mat_mod(i);
                material[i].level = i;
                material[i].rarity = 1.0f;
            }

            // The rest of the method writes only fields that differ from these defaults. active
            // starts false and is set only by the final pass. name_str 0 is the unnamed value that
            // pass checks.
            for (i = 0; i < MAX_EFFECT; i++)
            {
                // The default tile is 3000, not 0. Camp sets tile 0 explicitly.
                effect[i].tile = 3000;
                effect[i].particle = PARTICLE_WHITE;
                effect[i].active = false;
                effect[i].bad = false;
                effect[i].counters = 1;
                effect[i].when = 0;
                effect[i].target = 1;
                effect[i].dur = 0;
                effect[i].cost = 0;
                effect[i].confuse = effect[i].paralyze = effect[i].sleep = 0;
                effect[i].rest = effect[i].save = 0;
                effect[i].learned = false;
                effect[i].ds_dmg = 0;
                effect[i].atk_dmg = 0;
                effect[i].resist_dmg = 0;
                effect[i].creation = 0;
                effect[i].animation = 1;
                effect[i].animation_val = 1;
                effect[i].caster_effect = 0;
                // Each effect gets its own stat and powered arrays of 12 and its own 2-slot hp, mp
                // and cure arrays, so entries never share storage.
                effect[i].stat = new float[12];
                effect[i].powered = new float[12];
                for (s = 0; s < 12; s++) { effect[i].stat[s] = effect[i].powered[s] = 0; }
                effect[i].level = 1;
                effect[i].base_eff = 0;
                effect[i].spread = 0;
                effect[i].rez = 0;
                effect[i].special = 0;
                effect[i].drain = false;
                effect[i].hp = new float[2];
                effect[i].mp = new float[2];
                effect[i].cure = new int[2];
                for (s = 0; s < 2; s++) { effect[i].hp[s] = effect[i].mp[s] = effect[i].cure[s] = 0; }
                effect[i].name_str = effect[i].name_post_str = effect[i].name_pre_str = 0;
                effect[i].description_str = effect[i].description_pre_str = 0;
                effect[i].elem = 0;
                // Larkwood's portal below uses zone 0, so -1 rather than 0 is the default
                // destination zone.
                effect[i].port.zone = -1;
                effect[i].dynamic = 1;
            }

            // This method writes slots 1, 2 and 5 to 9 directly. Slots 0, 3 and 4 are not written
            // here.
            i = 1;
            effect[i].name_str = add_strpack("Well Rested");
            effect[i].tile = EFF_TILES + 51;
            effect[i].dur = 10;
            effect[i].dynamic = 0;
            effect[i].hp[1] = 2;
            effect[i].mp[1] = 1;
            // Well Rested and Camp use base_eff -1, the Spirit entries use -2, and Invisibility
            // and Stinking Attraction use 3 and 18.
            effect[i].base_eff = -1;

            // Camp
            i = 2;
            effect[i].name_str = add_strpack("Camp");
            effect[i].tile = 0;
            effect[i].description_str = add_strpack("Rest and save your game while adventuring\n(can only be used outdoors)");
            effect[i].dynamic = 0;
            effect[i].base_eff = -1;
            effect[i].save = 1;
            effect[i].rest = 1;
            // Camp uses target -1, the same as every portal.
            effect[i].target = -1;

            i = 5;
            effect[i].name_str = add_strpack("Revive");
            effect[i].name_post_str = add_strpack("Reviviscence");
            effect[i].tile = 3005;
            effect[i].particle = PARTICLE_BLUE;
            effect[i].target = 1;
            effect[i].rez = 1;
            effect[i].cost = 10;
            // This is the only powered value set by hand in this method.
            effect[i].powered[5] = 1.0f;
            effect[i].animation = 3;

            i = 6;
            effect[i].name_str = add_strpack("Brymor Portal");
            effect[i].name_post_str = add_strpack("Brymor");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            // Every portal repeats this block: tile EFF_TILES + 1, particle 0, target -1, when 1,
            // and a destination in port. Brymor's destination is zone 10 at (28, 18).
            effect[i].target = -1;
            effect[i].port.zone = 10;
            effect[i].port.x = 28;
            effect[i].port.y = 18;
            effect[i].when = 1;

            i = 7;
            effect[i].name_str = add_strpack("Spirit of Adventure");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            // stemp is shared by all the Spirit blocks. Each block reassigns it before copying it
            // into stat[2] to stat[7], so a new Spirit block must set it first.
            float stemp = 1.0f;
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 8;
            effect[i].name_str = add_strpack("Spirit of Brymor");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = 2.0f;
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 9;
            effect[i].name_str = add_strpack("Spirit of Rygoran");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            // The (int) cast truncates before the value is stored back as a float. If gval_base
            // returned 210, then 210 × 0.075 = 15.75, and all six stats get 15. Later Spirit
            // blocks differ only in the first argument (11, 15, 18, 21, 24).
            stemp = (int)(gval_base(7, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            // j is reused below as the element index in the Afterglow loop and the renaming lines.
            int j = 1;
            i = 10;
            // Starting at slot 10, create_generic_spells runs for 1 through 11. Each call returns
            // the slot after the ones it wrote, and that becomes the next call's start, so the
            // blocks lie back to back in this order.
            for (j = 1; j <= 11; j++)
                i = create_generic_spells(i, j);

            // This fixed restart means the generic blocks above must end at or before slot 1253,
            // or these writes overwrite their last slots. Each name is followed by a Wave or Fog
            // variant that differs only by the trailing true argument. The fifth argument is 14
            // for the Sleep family and 15 for the Confusion family.
            i = 1253;
            gen_spell(i, 2, 0, 0, 14, "Sleep", "", "", 1.0f); i++;
            gen_spell(i, 2, 0, 0, 14, "Wave of Sleep", "", "", 1.0f, true); i++;
            gen_spell(i, 2, 0, 0, 15, "Confusion", "", "", 1.0f); i++;
            gen_spell(i, 2, 0, 0, 15, "Fog of Confusion", "", "", 1.0f, true); i++;
            gen_spell(i, 5, 0, 0, 14, "Slumber", "", "", 1.0f); i++;
            gen_spell(i, 5, 0, 0, 14, "Wave of Slumber", "", "", 1.0f, true); i++;
            gen_spell(i, 5, 0, 0, 15, "Bewilder", "", "", 1.0f); i++;
            gen_spell(i, 5, 0, 0, 15, "Fog of Bewilderment", "", "", 1.0f, true); i++;
            gen_spell(i, 8, 0, 0, 14, "Sedation", "", "", 1.0f); i++;
            gen_spell(i, 8, 0, 0, 14, "Fog of Sedation", "", "", 1.0f, true); i++;
            gen_spell(i, 8, 0, 0, 15, "Befuddle", "", "", 1.0f); i++;
            gen_spell(i, 8, 0, 0, 15, "Fog of Befuddlement", "", "", 1.0f, true); i++;

            // After twelve calls from 1253, i is already 1265. Setting it again pins this portal
            // to 1265 even if the list above changes length.
            i = 1265;
            effect[i].name_str = add_strpack("Rygoran Portal");
            effect[i].name_post_str = add_strpack("Rygoran");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 17;
            effect[i].port.x = 18;
            effect[i].port.y = 14;
            i++;

            // Four spells take slots 1266 to 1269, so the Stonebrook portal lands on slot 1270.
            gen_spell(i, 12, 0, 0, 14, "Mesmerize", "", "", 1.0f); i++;
            gen_spell(i, 12, 0, 0, 14, "Fog of Mesmerization", "", "", 1.0f, true); i++;
            gen_spell(i, 12, 0, 0, 15, "Perplex", "", "", 1.0f); i++;
            gen_spell(i, 12, 0, 0, 15, "Fog of Perplexion", "", "", 1.0f, true); i++;

            // This portal uses the running index rather than a fixed number, so its slot moves if
            // spells above are added or removed.
            effect[i].name_str = add_strpack("Stonebrook Portal");
            effect[i].name_post_str = add_strpack("Stonebrook");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 22;
            effect[i].port.x = 23;
            effect[i].port.y = 32;
            i++;

            // Generic blocks 12, 13 and 14 start right after the Stonebrook portal, and the
            // Larkwood portal takes whatever slot follows them.
            i = create_generic_spells(i, 12);

            i = create_generic_spells(i, 13);

            i = create_generic_spells(i, 14);

            effect[i].name_str = add_strpack("Larkwood Portal");
            effect[i].name_post_str = add_strpack("Larkwood");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            // Zone 0 is a real destination here, which is why the default zone is -1.
            effect[i].port.zone = 0;
            effect[i].port.x = 25;
            effect[i].port.y = 40;
            i++;

            


            // Slots 1611 to 1615 are fixed, so the blocks written above must end before 1611.
            i = 1611;
            effect[i].name_str = add_strpack("Spirit of Stonebrook");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = (int)(gval_base(11, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 1612;
            effect[i].name_str = add_strpack("Spirit of Gargutan");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = (int)(gval_base(15, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 1613;
            effect[i].name_str = add_strpack("Gargutan Portal");
            effect[i].name_post_str = add_strpack("Gargutan");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 29;
            effect[i].port.x = 32;
            // No i++ follows this portal, because the next entry sets its slot explicitly.
            effect[i].port.y = 45;

            i = 1614;
            effect[i].name_str = add_strpack("Spirit of Cragshore");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = (int)(gval_base(18, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 1615;
            effect[i].name_str = add_strpack("Cragshore Portal");
            effect[i].name_post_str = add_strpack("Cragshore");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 33;
            effect[i].port.x = 17;
            effect[i].port.y = 15;


            // Generic blocks 15 to 20 run back to back from slot 1616, and each return value feeds
            // the next call.
            i = 1616;
            i = create_generic_spells(i, 15);
            i = create_generic_spells(i, 16);
            i = create_generic_spells(i, 17);
            i = create_generic_spells(i, 18);
            i = create_generic_spells(i, 19);
            i = create_generic_spells(i, 20);

            // Slots 2294 to 2303 take these ten spells, so the blocks above must end by 2294. The
            // Paralyze pair uses 16 as the fifth argument, where the sleep-type and confusion-type
            // pairs use 14 and 15.
            i = 2294;
            gen_spell(i, 16, 0, 0, 14, "Lethargy", "", "", 1.0f); i++;
            gen_spell(i, 16, 0, 0, 14, "Fog of Lethargy", "", "", 1.0f, true); i++;
            gen_spell(i, 16, 0, 0, 15, "Disconcert", "", "", 1.0f); i++;
            gen_spell(i, 16, 0, 0, 15, "Disconcerning Fog", "", "", 1.0f, true); i++;
            gen_spell(i, 19, 0, 0, 14, "Torpidity", "", "", 1.0f); i++;
            gen_spell(i, 19, 0, 0, 14, "Fog of Torpidity", "", "", 1.0f, true); i++;
            gen_spell(i, 19, 0, 0, 15, "Mystify", "", "", 1.0f); i++;
            gen_spell(i, 19, 0, 0, 15, "Mystifying Fog", "", "", 1.0f, true); i++;
            gen_spell(i, 1, 0, 0, 16, "Paralyze", "", "", 1.0f); i++;
            gen_spell(i, 1, 0, 0, 16, "Wave of Paralysis", "", "", 1.0f, true); i++;
            // Nine Afterglow effects fill slots 2304 to 2312, one for each element from 1 to 9.
            // gen_spell runs first, and then the element, tile, bad flag, particle and animation
            // are overwritten. For example, j = 1 gives slot 2304, named "Icy Afterglow" with
            // PARTICLE_TEAL. The tile is the element's effect_tile plus 10. Each slot is stored in
            // elem[j].burst so the lines below can find it.
            for (j = 1; j < 10; j++)
            {
                gen_spell(i, 1, 0, 0, -1, elem[j].pre_name + " Afterglow", "", "", 1.0f); elem[j].burst = i; effect[i].elem = j; effect[i].tile = elem[j].effect_tile + 10; effect[i].bad = true; effect[i].particle = elem[j].particle; effect[i].animation = 5; i++;
            }
            // These lines replace the generated "<pre_name> Afterglow" names and add descriptions
            // by going through elem[j].burst. They must follow the loop: before it, every burst is
            // 0 and these writes would land on effect slot 0.
            j = 1; effect[elem[j].burst].name_str = add_strpack("Freeze"); effect[elem[j].burst].description_str = add_strpack("They are paralyzed by ice");
            j = 7; effect[elem[j].burst].name_str = add_strpack("Burn"); effect[elem[j].burst].description_str = add_strpack("Their body ignites");
            j = 8; effect[elem[j].burst].name_str = add_strpack("Shock"); effect[elem[j].burst].description_str = add_strpack("Electricity crackles in the air");
            j = 3; effect[elem[j].burst].name_str = add_strpack("Airburst"); effect[elem[j].burst].description_str = add_strpack("Hurricane winds disorient them");
            j = 4; effect[elem[j].burst].name_str = add_strpack("Judgement"); effect[elem[j].burst].description_str = add_strpack("A searing light engulfs them");
            j = 5; effect[elem[j].burst].name_str = add_strpack("Lich Touch"); effect[elem[j].burst].description_str = add_strpack("Their soul is drained");
            j = 2; effect[elem[j].burst].name_str = add_strpack("Earthquake"); effect[elem[j].burst].description_str = add_strpack("A deep chasm opens");
            j = 9; effect[elem[j].burst].name_str = add_strpack("Toxin"); effect[elem[j].burst].description_str = add_strpack("The poison takes hold");
            j = 6; effect[elem[j].burst].name_str = add_strpack("Nature's Lullaby"); effect[elem[j].burst].description_str = add_strpack("They are lulled to sleep");

            // 2294 + 10 + 9 = 2313, so this matches where the loop ended and pins the start of
            // generic blocks 21 to 25.
            i = 2313;
            i = create_generic_spells(i, 21);
            i = create_generic_spells(i, 22);
            i = create_generic_spells(i, 23);
            i = create_generic_spells(i, 24);
            i = create_generic_spells(i, 25);

            // These eight spells follow the running index, so their slots depend on how many
            // entries generic blocks 21 to 25 produced.
            gen_spell(i, 22, 0, 0, 14, "Apathy", "", "", 1.0f); i++;
            gen_spell(i, 22, 0, 0, 14, "Fog of Apathy", "", "", 1.0f, true); i++;
            gen_spell(i, 22, 0, 0, 15, "Confound", "", "", 1.0f); i++;
            gen_spell(i, 22, 0, 0, 15, "Confounding Fog", "", "", 1.0f, true); i++;

            gen_spell(i, 25, 0, 0, 14, "Aloofness", "", "", 1.0f); i++;
            gen_spell(i, 25, 0, 0, 14, "Fog of Aloofness", "", "", 1.0f, true); i++;
            gen_spell(i, 25, 0, 0, 15, "Dither", "", "", 1.0f); i++;
            gen_spell(i, 25, 0, 0, 15, "Dithering Fog", "", "", 1.0f, true); i++;





            // Slots 2886 to 2894 are fixed, so everything written above must end by 2886.
            i = 2886;
            effect[i].name_str = add_strpack("Spirit of Lv21 town");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = (int)(gval_base(21, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;

            i = 2887;
            effect[i].name_str = add_strpack("Spirit of Lv24 town");
            effect[i].tile = EFF_TILES + 48;
            effect[i].dur = 10;
            stemp = (int)(gval_base(24, gs_med) * 0.075f);
            effect[i].dynamic = 0;
            effect[i].stat[2] = stemp;
            effect[i].stat[3] = stemp;
            effect[i].stat[4] = stemp;
            effect[i].stat[5] = stemp;
            effect[i].stat[6] = stemp;
            effect[i].stat[7] = stemp;
            effect[i].base_eff = -2;
            
            // The five portals use slots 2888 to 2892, with zones 40, 42, 44, 46 and 48. Every one
            // after Sharkuk lands at (18, 18).
            i = 2888;
            effect[i].name_str = add_strpack("Sharkuk Portal");
            effect[i].name_post_str = add_strpack("Sharkuk");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 40;
            effect[i].port.x = 21;
            effect[i].port.y = 22;

            i = 2889;
            effect[i].name_str = add_strpack("Taruk Portal");
            effect[i].name_post_str = add_strpack("Taruk");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 42;
            effect[i].port.x = 18;
            effect[i].port.y = 18;

            i = 2890;
            effect[i].name_str = add_strpack("Darsuk Portal");
            effect[i].name_post_str = add_strpack("Darsuk");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 44;
            effect[i].port.x = 18;
            effect[i].port.y = 18;

            i = 2891;
            effect[i].name_str = add_strpack("Raksuk Portal");
            effect[i].name_post_str = add_strpack("Raksuk");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;            
            effect[i].port.zone = 46;
            effect[i].port.x = 18;
            effect[i].port.y = 18;

            i = 2892;
            effect[i].name_str = add_strpack("Zazuk Portal");
            effect[i].name_post_str = add_strpack("Zazuk");
            effect[i].tile = EFF_TILES + 1;
            effect[i].particle = 0;
            effect[i].target = -1;
            effect[i].when = 1;
            effect[i].port.zone = 48;
            effect[i].port.x = 18;
            effect[i].port.y = 18;

            // The description's line breaks are written as \n inside the string.
            i = 2893;
            effect[i].name_str = add_strpack("Invisibility");
            effect[i].description_str = add_strpack("Weaker monsters will not see you, allowing you\nto pass by them undetected. This effect only\nworks on monsters at least 2 levels below you.");
            effect[i].tile = EFF_TILES + 57;
            effect[i].particle = 0;
            effect[i].dur = 10;
            effect[i].dynamic = 0;
            effect[i].base_eff = 3;

            i = 2894;
            effect[i].name_str = add_strpack("Stinking Attraction");
            effect[i].description_str = add_strpack("The stink of this fish will attract monsters,\ndrawing you into battle more often.");
            effect[i].tile = EFF_TILES + 58;
            effect[i].particle = 0;
            // This duration is 16, where the other hand-set timed effects use 10.
            effect[i].dur = 16;
            effect[i].dynamic = 0;
            effect[i].base_eff = 18;



            // This final pass must stay last. It only ever sets active to true, and only for
            // entries whose name_str is above 0; entries whose name_str stays at the default 0
            // keep active false from the reset.
            for (i = 0; i < MAX_EFFECT; i++)
                if (effect[i].name_str > 0) effect[i].active = true;
        }
        #endregion
    }
}
