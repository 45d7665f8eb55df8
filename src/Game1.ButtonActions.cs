using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework.Input;
using Plugin.StoreReview;
using System.Net.Http;
using System.Xml.Serialization;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Media;
using Xamarin.Essentials;
using System.Linq;


#if __XBOX__
  using Microsoft.Xna.Framework.Storage;
#else
  using System.IO.Compression;
#endif
using System.Runtime.CompilerServices;
namespace TalraRio
{
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public partial class Game1 : Game
	{

    

    private void do_button(int btn_type, int val1, int val2, int val3, string sval = "", int win = -1, int btn = -1)
    {
      int i;
      int err = 0;
      int result;
      int count;
      int z;
      int sfx;
      float sum;
      item_struct cur_item = new item_struct();
      string prompt_msg = "";
      string title_msg = "";
      Rectangle win_rect;

      prompt_msg = "";
      title_msg = "";
      Rectangle wbase;
      int tile_id;

      int val4 = 0;
      if (win >= 0 && btn >= 0)
      {
       val4 = button[btn].val.val4;
     }
    
#if __ANDROID__
     if (btn_type == 3 && win >= 0 && window[win].mode == 1 && btn >= 0)
     {
      if (btn >= 0)
       begin_closing_button(btn);
     window[win].text_segment++;
     window[win].mode_dur = 0;
     if (window[win].text_segment >= window[win].text_segments)
     {
       window[win].mode = 0;
       err = 0;
       for (i = 0; i < 500; i++)
       {
        z = window[win].button_list[i];
        if (z >= 0)
        {
          if (button[z].active && button[z].type != 3)
          {
            err = 1;
            break;
          }
        }
      }
      if (window[win].prompt.Length > 0)
      {
        err = 1;
      }
      if (err == 0)
      {
       btn_type = 1;
     }
   }
 }
#endif
 if (btn_type == 1)
 {
   if (mode.id == 1)
   {
     mode.hold = 1;
     mode.hold_id = 2;
     mode.fade_out = true;
   }

   if (win >= 0)
    begin_closing_window(win);

  return;
}
if (btn_type == 14)
{
  if (mode.id != 4)
  {
    return;
  }
  if (val1 > 0 && val1 <= 20)
  {
    gen_fight((int)(pc[0].loc.X / FISH_TS), (int)(pc[0].loc.Y / FISH_TS), party.zone, val1);
    start_fight();
  }
  else if (val1 == 22)
  {
    gen_fight(1, 1, 5, 0);
    start_fight();
  }
  else if (val1 >= 26)
  {
    npc[41].status = 0;
    place_npc(41);
    npc[39].status = 0;
    place_npc(39);
    npc[50].status = 0;
    place_npc(50);
    npc[88].status = 2;
    place_npc(88);
    npc[40].status = 4;
    place_npc(40);
    npc[186].status = 0;
    npc[187].status = 0;
    npc[188].status = 0;
    npc[33].status = 0;
    party.vehicle = 0;
    npc[183].status = 4;
    npc[40].status = 0;
    npc[162].status = 0;
    hold_vehicle = 0;
    if (val1 == 26)
    { 
      for (i = 0; i < 4; i++)
      {
        reset_pc(i, 4, pc[i].cls, 0);
        pc[i].active = 1;
      }
      outfit_party(4);
      hold_zone = 1;
      hold_x = 424;
      hold_y = 305;
      party.gold = 3750;
      rest(1);
    }
    else if (val1 == 27)
    {
      for (i = 0; i < 4; i++)
      {
        reset_pc(i, 8, pc[i].cls, 0);
        pc[i].active = 1;
      }
      outfit_party(8);
      hold_zone = 1;
      hold_x = 363;
      hold_y = 394;
      party.gold = 5000;
      rest(1);
    }
    else if (val1 == 28)
    {
      for (i = 0; i < 4; i++)
      {
        reset_pc(i, 10, pc[i].cls, 0);
        pc[i].active = 1;
      }
      outfit_party(10);
      hold_zone = 1;
      hold_x = 302;
      hold_y = 438;
      party.gold = 6000;
      rest(1);
    }
    else if (val1 == 30)
    {
      hold_zone = 1;
      hold_x = 263;
      hold_y = 321;
    }
    else if (val1 == 31)
    {
      hold_zone = 1;
      hold_x = 423;
      hold_y = 305;
    }
    else if (val1 == 32)
    {
      hold_zone = 12;
      hold_x = 32;
      hold_y = 36;
    }
    mode.hold = 1;
    mode.hold_id = 4;
    mode.fade_out = true;
  }
  return;
}
if(btn_type == 27)
  {
    add_http_req("GS|ans|"+val1.ToString()+";"+val2.ToString());
  
    if (win >= 0)
      begin_closing_window(win);

    return;
  }
 if (btn_type == 7)
 {
   open_confirm(2, 0, win, 0, "Exiting to the Main Menu will end your adventure and you will lose any unsaved progress. You can save your progress at any Inn, or use the Save State button to create a temporary save.");
 }

 else if (btn_type == 28)
 {
   open_confirm(6, 0, win, 0, "Don't have time to reach the Inn? This will create a temporary save which will automatically resume the next time you play. Save and immediately exit the game? ");
 }
 else if (btn_type == BTN_RESUME_SAVE_STATE)
 {
  que_load = 1;
  file_slot = savestate;
  load_preview = 0;
  return;  
}

else if (btn_type == BTN_EXIT)
{
  open_confirm(4, 0, win, 0, "Do you really want to exit the game? Pressing the back button again will Exit the game.");
}

else if (btn_type == 29)
{
  open_sys_window(15, 0);
  return;  
}
else if (btn_type == 30)
{
  string text = last_cloud_guid;
  start_keyboard(5, 0, 0, "Enter Your Backup Code", text, "");
}
else if (btn_type == 18)
{
  if (show_chat == 1)
  {
    send_login(0);
    show_chat = 0;
    use_online = 0;
    waiting_for_login = -1;
    create_layout();
  }
  else
  {
    use_online = 1;
    start_online();
  }
  return;
}



else if (btn_type == 9)
{
  if (win >= 0)
    begin_closing_window(win);

  save_settings();
  return;
}
else if (btn_type == 10)
{
  request_window = 8;
  return;
}
else if (btn_type == 4)
{
  request_window = 1;
  return;
}
else if (btn_type == 15)
{
  log_page += val1;
  request_window = 3;
}
else if (btn_type == BTN_LOG)
{
  open_log();
  return;
}
else if (btn_type == 16)
{
  request_window = 7;
  return;
}
else if (btn_type == 17)
{
  request_window = 10;
  return;
}
else if (btn_type == 8)
{
  setting[val1].val = setting[val1].val + 1;
  if (setting[val1].val > 1)
  {
    setting[val1].val = 0;
  }
  string title = "";
  if (setting[val1].val == 1) 
  {
    title = "X";
    if (val1 == 0)
      {
        last_music = -1;
        i = find_button(8, 0, 1, 0); // music
        if (i >= 0)
        {
          button[i].tile[0] = 184;
        }
      }
      if (val1 == 11 && !graphics.IsFullScreen)
      {
        graphics.ToggleFullScreen();
      }

    }
    else 
    {
      if (val1 == 0)
      {
        play_music(cur_music);
        i = find_button(8, 0, 1, 0); // music
        if (i >= 0)
        {
          button[i].tile[0] = 183;
        }
      }
      if (val1 == 11 && graphics.IsFullScreen)
      {
        graphics.ToggleFullScreen();
      }
    } 
    if (btn >= 0)
    {
      button[btn].text = title;
    }
    if (val2 == 1)
    {
      save_settings();
    }
    return;
 }

 else if (btn_type == 22)
 {
  chat_yscroll += val1;
  if (chat_yscroll < 0)
    chat_yscroll = 0;
  else if (chat_yscroll > chat_roof)
    chat_yscroll = chat_roof;
  for (i = 0; i < 500; i++)
  {
    if (button[i].active && button[i].type == 22)
    {
      if (button[i].val.val1 > 0)
      {
        if (chat_scroll >= chat_roof)
          button[i].disabled = true;
        else
         button[i].disabled = false;
      }
      if (button[i].val.val1 < 0)
      {
        if (chat_yscroll == 0)
          button[i].disabled = true;
        else
         button[i].disabled = false;
      }
    }
  }
  render_chat();
}

else if (btn_type == 12)
{
  mode.hold = 1;
  mode.hold_id = 3;
  mode.fade_out = true;
  load_custom();
  reset_party();
  kochava_event("New Game", "");
}
else if (btn_type == 13)
{
  if (win >= 0)
    begin_closing_window(win);

  return;
}
else if (btn_type == 5)
{
  mode.hold = 1;
  mode.hold_id = 4;
  mode.fade_out = true;

  return;
}
else if (btn_type == 25 || btn_type == 24)
{
  Log ("Launch url: "+sval);
  kochava_event("Launch URL", sval);
    try {
      
      Launcher.TryOpenAsync(new Uri(sval));
      
    }
    catch (Exception e)
    {
      Log("Unable to launch url: " + e.Message);
    }  
    return;
  }
  else if (btn_type == 26)
  {
    RequestReview();
  }
  else if (btn_type == BTN_FISH_START)
  {
    hold_x = (int)pc[0].loc.X / 32;
    hold_y = (int)pc[0].loc.Y / 32;
    hold_zone = party.zone;
    hold_vehicle = 0;
    mode.hold = 1;
    mode.hold_id = 7;
    mode.fade_out = true;
  }
  else if (btn_type == BTN_FISH_END)
  {
    mode.hold = 1;
    mode.hold_id = 4;
    mode.fade_out = true;
  }
  else if (btn_type == BTN_FISH_OK)
  {
    if (fishing.action == 5 && val1 == 1)
    {
      if (add_item(ref item[6], 1, true) > 0)
      {
        prompt_msg = "There was not enough room in your inventory to keep the fish and you had to release it.";
      }
    }
    fishing.action = 0;
    create_layout();  
  }
  else if (btn_type == BTN_FISH_ACTION)
  {
    fishing.do_action = 1;
  }
  else if (btn_type == BTN_GET_LIST)
  {
    z = find_window(16);
    if (z >= 0)
    {
      window[z].val.val1 = 0;
      window[z].prompt = "Loading...";

      for (count = 0; count < 500; count++)
      {
        if (window[z].button_list[count] >= 0 && button[window[z].button_list[count]].type != 1)
        {
          close_button(window[z].button_list[count], z);
        }
      }
    }
    add_http_req("GS|list|" + sval + ";" + val1.ToString()+";"+val2.ToString());  
  }
  else if (btn_type == 32)
  {
    open_player(sval, -1);
  }
  else if (btn_type == 20)
  {
    if (show_chat != 1)
    {
      start_online();
      return;

    }
    if (mode.id == 4)
    {
      keyboard_title = "-1,-1,-1,-1,-1";
    }
    else 
    {
      keyboard_title = "-1,-1,-1,-1,-1";
    }
    keyboard_text = sval;
    keyboard_type = 1;
    finish_keyboard();
    
  }
  else if (btn_type == 19)
  {
    if (show_chat != 1)
    {
      start_online();
      return;
    }
    z = find_window(13);
    if (z >= 0)
    {
      begin_closing_window(z);
    }
    if (mode.id == 4)
    {
      title_msg = "-1,-1,-1,-1,-1";
    }
    else 
    {
      title_msg = "-1,-1,-1,-1,-1";
    }
    start_keyboard(1, 0, 0, title_msg, sval, "");
  }
  else if (btn_type == 21)
  {
    offset_chat_y = chat_scroll = 0;
    if (val1 == -1)
    {
      chat_expand = -1;

      if (mode.id == 4)
      {
        create_layout();
      }
      if (show_chat == 1)
        render_chat();
    }
    else if (chat_expand == -1)
    {
      chat_expand = 0;

      if (mode.id == 4)
      {
        create_layout();
      }
      if (show_chat == 1)
        render_chat();
    }
    else if (chat_expand == 0)
    {
      if (show_chat != 1)
      {
        start_online();
        return;
      }

      chat_expand = 1;
      chat_box = new Rectangle(0, 32, 736, 448);
      wbase = new Rectangle(0, 0, 800, 480);
      z = add_window(ref wbase, false, true, -1, "", null);
      window[z].type = 12;
      tile_id = 15;
      win_rect = new Rectangle(window[z].wbase.Width - 64, 32, 64, 64);
      i = add_button(21, 0, ref win_rect, false, tile_id, "Close", 1, z);
      button[i].tile_stretch[0] = true;
      button[i].text_size = 0;
      win_rect = new Rectangle(0, 0, window[z].wbase.Width, 32);
      i = add_button(0, 0, ref win_rect, false, 12, "Your Chat Name: "+online_name, 1, z);
      button[i].text_align = 2;
      button[i].tile_stretch[0] = true;
      tile_id = 291;
      win_rect = new Rectangle(window[z].wbase.Width - 64, 96, 64, 64);
      i = add_button(22, chat_box.Height/18, ref win_rect, false, tile_id, "", 1, z);
      button[i].tile_stretch[0] = true;
      tile_id = 292;
      win_rect = new Rectangle(window[z].wbase.Width - 64, 160, 64, 64);
      i = add_button(22, -(chat_box.Height/18), ref win_rect, false, tile_id, "", 1, z);
      button[i].tile_stretch[0] = true;
      button[i].disabled = true;
      tile_id = 1507;
      win_rect = new Rectangle(window[z].wbase.Width - 64, window[z].wbase.Height - 80 - 64 - 64, 64, 64);
      i = add_button(19, 0, ref win_rect, false, tile_id, "", 1, z);
      button[i].tile_stretch[0] = true;
      button[i].val.sval = ".g ";
      button[i].text_size = 0;
      tile_id = 118;
      win_rect = new Rectangle(window[z].wbase.Width - 64, window[z].wbase.Height - 80 - 64 - 64 - 64, 64, 64);
      i = add_button(19, 2, ref win_rect, false, tile_id, "", 1, z);
      button[i].tile_stretch[0] = true;
      if (chat_reply.Length < 2)
      {
        button[i].disabled = true;
      }
      else 
        button[i].val.sval = ".t " + chat_reply + " "; 
      button[i].text_size = 0;
      tile_id = 117;
      win_rect = new Rectangle(window[z].wbase.Width - 64, window[z].wbase.Height - 80 - 64, 64, 64);
      i = add_button(19, 0, ref win_rect, false, tile_id, "", 1, z);
      button[i].tile_stretch[0] = true;
      button[i].text_size = 0;

      render_chat();
    }
    else 
    {
      chat_expand = 0;
      z = find_window(12);
      if (z >= 0)
      {
        begin_closing_window(z);
      }
        chat_box = new Rectangle(chat_x, chat_y, chat_w, chat_h);
      if (show_chat == 1)
        render_chat();
    }
    return;
  }
      else if (btn_type == 51) // class
      { 
        do
        {
          pc[val1].cls = pc[val1].cls+val2;
          if (pc[val1].cls < 0)
            pc[val1].cls = 9;
          else if (pc[val1].cls > 9)
            pc[val1].cls = 0;
        }
        while (cls[pc[val1].cls].playable == false);
      i = find_button(50, val1, 0, 0);
        if (i >= 0)
        {
          button[i].tile[0] = cls[pc[val1].cls].tile;
        } 
        i = find_button(52, val1, 0, 0); // class description
        if (i >= 0)
        {
          button[i].text = cls[pc[val1].cls].description;
        }
        i = find_button(56, val1, 0, 0); // class name
        if (i >= 0)
        {
          button[i].text = cls[pc[val1].cls].name;
        }

        level_pc(val1, 1);

        return;
      }
      else if (btn_type == 53)
      {
        start_keyboard(4, val1, 0, "Enter a Name", pc[val1].name, "");
      return;  
    }


    else if (btn_type == BTN_TEXT_DONE)
    {
      if (win >= 0)
        begin_closing_window(win);

      if (keyboard_text.Length >= 1)
      {
        keyboard_open = 2;
        finish_keyboard();
      }
      return;  
    }

    else if (btn_type == BTN_TEXT_CHAR)
    {
      if (val1 == keyboard_chars.Length)
      {
        if (keyboard_text.Length < 1)
        {
          keyboard_text = "";
        }
        else 
        {
          keyboard_text = keyboard_text.Substring(0, keyboard_text.Length-1);
        }

        return;
      }
      else if (val1 == keyboard_chars.Length+1)
      {
        keyboard_chars_lowercase = !keyboard_chars_lowercase;
        return;
      }
      else if (val1 < keyboard_chars.Length && val1 >= 0)
      {

      string name = keyboard_chars.Substring(val1, 1);
      if (keyboard_chars_lowercase)
      {
        name = name.ToLower();
      }

      keyboard_text = keyboard_text + name;

      if (keyboard_text.Length > keyboard_text_length )
      {
        keyboard_text = keyboard_text.Substring(0,keyboard_text_length);
      }
      }
      return;  
    }
    else if (btn_type == 55) // start
    {
      outfit_party(0);
      rest(1);
      mode.hold = 1;
      mode.hold_id = 6;
      mode.fade_out = true;
      story_dialogue = "Our story begins in the small village of Larkwood. Isolated but content, peace has been enjoyed here for as long as anybody can remember...|On an ordinary day like any other, the sun has risen once again and the local tavern prepares to welcome its customers with warm bread and hot cider...|Your Aunt Rose, the Inn Keeper (and finest cook in town) has requested your help in preparing for the rush of patrons eager to enjoy a hardy breakfast...";
      hold_npc = 39;
      kochava_event("New Game Begin", "");
    } 
    else if (btn_type == BTN_NOTICE) // prompt
    {
      prompt_msg = sval;
      title_msg = "Information";
    } 
    else if (btn_type == BTN_OPEN_MANAGE) // manage
    {
      open_manage();
      return;
    } 
    else if (btn_type == BTN_PC_DELETE) // delete pc
    {
      if (val1 >= 4)
      {
        open_confirm(3, val1, 0, 0, "This character will be deleted...");
      }
    } 
    else if (btn_type == BTN_PC_MOVE) // move pc
    {
      pc_struct temp_pc = new pc_struct();

      temp_pc.stat_base = new float[12];
      temp_pc.stat_max = new float[12];
      temp_pc.stat = new float[12];
      temp_pc.stat_extra = new float[12];
      temp_pc.equip = new item_struct[90];
      temp_pc.buff = new buff_struct[10];
      temp_pc.faded = new int[10];
      temp_pc.faded_caster = new int[10];
      temp_pc.spell = new int[8];

      copy_pc(ref pc[val1], ref temp_pc);
      copy_pc(ref pc[val2], ref pc[val1]);
      copy_pc(ref temp_pc, ref pc[val2]);

      update_stats();
      create_layout();
      open_manage();
      return;

    }
    else if (btn_type == BTN_PC_CREATE)
    {
      prompt_msg = pc[val1].name;
      reset_pc(val1, 1, pc[val1].cls, 0);
      pc[val1].active = 1;
      pc[val1].name = prompt_msg;
      prompt_msg = "";
      update_stats();
      create_layout();
      open_manage();
      return;
    }
    else if (btn_type == BTN_MANAGE_PC)
    {
      open_manage_pc(val1);
      return;
    } 
    else if (btn_type == BTN_TINKER_EQUIP || btn_type == BTN_TINKER_INV) 
    {
               if (btn_type == BTN_TINKER_EQUIP)
       {
              open_tinker(BTN_TINKER_EQUIP,val2, val1);
        }
        else if (btn_type == BTN_TINKER_INV)
        {
        open_tinker(BTN_TINKER_INV,0, val1);
      }
 
    }
    else if (btn_type == BTN_UPGRADE) //upgrade an item
    {
      item_struct temp_item = new item_struct();
      if (val1 == BTN_TINKER_EQUIP)
        temp_item = pc[val2].equip[val3];
      else
        temp_item = party.inv[val3];

      if (temp_item.stat[10] >= 2)
      {
        prompt_msg = "\n\nI'm sorry but I cannot improve that item any further.";
      }
      else if (party.gold < temp_item.value / 2) 
      {
        prompt_msg = "\n\nYou don't have enough gold to upgrade that.";
      }
      else
      {
        party.gold = party.gold - (temp_item.value / 2);
        copy_item(ref item[7], ref cur_item);
        if (item_type[temp_item.item_type].upgrade_ore > 0)
          remove_item(ref cur_item, item_type[temp_item.item_type].upgrade_ore, true);

        copy_item(ref item[8], ref cur_item);
        if (item_type[temp_item.item_type].upgrade_wood > 0)
          remove_item(ref cur_item, item_type[temp_item.item_type].upgrade_wood, true);

        copy_item(ref item[9], ref cur_item);
        if (item_type[temp_item.item_type].upgrade_hide > 0)
          remove_item(ref cur_item, item_type[temp_item.item_type].upgrade_hide, true);

        float cur_val = gval_base(temp_item.material, item_type[temp_item.item_type].weight);
        float max_val = gval_base(temp_item.material+1, item_type[temp_item.item_type].weight);

        if (item_type[temp_item.item_type].type == 1)
        {
          cur_val *= item_type[temp_item.item_type].stat[0] ;
          max_val *= item_type[temp_item.item_type].stat[0];
        }
        else if (item_type[temp_item.item_type].type == 2)
        {
          cur_val *= item_type[temp_item.item_type].stat[1];
          max_val *= item_type[temp_item.item_type].stat[1];
        }
        
        if (temp_item.stat[10] == 0)
          max_val = cur_val + (max_val - cur_val)*0.33f;
        else 
          max_val = cur_val + (max_val - cur_val)*0.67f;
          
        temp_item.stat[10] = temp_item.stat[10]+1;
        if (item_type[temp_item.item_type].type == 1)
        {
          do 
          {
            temp_item.stat[0] = temp_item.stat[0]+0.01f;
            sum = get_wpn_dmg(ref temp_item, -1);}
            while (sum < max_val);
          }
          else if (item_type[temp_item.item_type].type == 2)
          {
            do 
            {
              temp_item.stat[1] = temp_item.stat[1]+0.01f;
              sum = get_armor_def(ref temp_item, -1);}
              while (sum < max_val);
            }

            que_sound(12);
            create_layout();

            open_window(62, 0);
            if (item_type[temp_item.item_type].type == 1)
            {
              prompt_msg = "\n\nYour "+temp_item.name+ " DAMAGE has been increased!";

            }
            else if (item_type[temp_item.item_type].type == 2)
            {
              prompt_msg = "\n\nYour "+temp_item.name + " DEFENSE has been increased!";
            }
          }
        }
        else if (btn_type == BTN_DISMOUNT)
        {
          dismount();

          return;  
        }
        else if (btn_type == 6)
        {
          open_sys_window(14, 0);
          return;  
        }
        else if (btn_type == 100)
        {
          if (zone[party.zone].map >= 1 || party.has_map[party.zone] >= 1)
          {
            open_window(61, -1);
          }
          else if (zone[party.zone].map == -1)
          {
            prompt_msg = "You have not yet found a map of this area. However, enemies in the area might be carrying one...";
          }
          else 
          {
            prompt_msg = "There is no map available for this area.";
          }
          path_done = false;
        }
        else if (btn_type == BTN_REST)
        {
          open_window(56, val1);
        }
        else if (btn_type == BTN_REST_NOW)
        {
          kochava_event("Rest", "");
          result = 0;
          if (val1 > 0) // innkeeper's cost 
          {
            zone_in_dialogue = "You awake from your slumber, fully rested.";
            if (npc[val1].inn_cost > 0)
            {
              if (party.gold < npc[val1].inn_cost)
              {
                prompt_msg = "Sorry, you don't have enough gold.";
                result = 1;
              }
              else
              {
                party.gold = party.gold - npc[val1].inn_cost;
                que_sound(4);

              }
            }
          }

          if (result == 0)
          {
            begin_closing_window(win);

            mode.hold = 3;
            mode.hold_id = 4;
            mode.fade_out = true;    
            hold_x = (int)((pc[0].loc.X + 16f) / FISH_TS);
            hold_y = (int)((pc[0].loc.Y + 16f) / FISH_TS);
            hold_zone = party.zone;
            if (val1 > 0) // innkeeper's cost 
            {
              resting = val1;
            }
            camera.zoom_target = 8;
          }
        }
        else if (btn_type == BTN_OPEN_SAVE)
        {
          open_window(55, 0);
        }
        else if (btn_type == BTN_SAVE_NOW)
        {
          open_confirm(1, val1, win, 0, "This will replace any data in slot "+(val1+1)+"...");
        }
        else if (btn_type == 60)
        {
          result = store[val2].inv[val1].value;
          if (party.gold >= result*val3)
          {
            if (add_item(ref store[val2].inv[val1], val3, true) > 0)
            {
              prompt_msg = "Sorry, but it looks like you don't have enough room to carry that.";
            }
            else 
            {
              party.gold = party.gold - (result*val3);

              que_sound(4);
              begin_closing_window(win);
              i = find_button(BTN_GOLD, 0, 0, 0);
              if (i >= 0)
              {
                button[i].text = party.gold.ToString();
              }
            }
          }
          else 
          {
            prompt_msg = "Sorry, but you don't have enough gold.";
          }
        }
        else if (btn_type == BTN_SORT)
        {
          item_struct[] temp_inv = new item_struct[90];
          for (i = 0; i < 90; i++)
          {
            copy_item(ref party.inv[i], ref temp_inv[i]);
            party.inv[i].num = 0;
          }
          result = 100;
          for (sfx = 0; sfx <= result; sfx++)
          {
            count = 0;
            for (i = 0; i < 90; i++)
            {
              if (temp_inv[i].num > 0)
              {
                err = 0;
                count = count + 1;
                if (sfx == result)
                {
                  err = 1;
                }
                else if (sfx == 0 && temp_inv[i].tile == 1515)
                {
                  err = 1;
                }
                else if (sfx == 1 && temp_inv[i].tile == 1514)
                {
                  err = 1;
                }
                else if (sfx == 2 && temp_inv[i].tile == 1516)
                {
                  err = 1;
                }
                else if (sfx == 3 && temp_inv[i].item_type == ITEM_POTION)
                {
                  err = 1;
                }
                else if (sfx == 4 && temp_inv[i].item_type == ITEM_SCROLL)
                {
                  err = 1;
                }
                else if (sfx == 5 && temp_inv[i].item_type == ITEM_BOOK)
                {
                  err = 1;
                }
                else
                {
                  if (sfx == 6)
                  {
                    if (temp_inv[i].item_id == 7 || temp_inv[i].item_id == 8 || temp_inv[i].item_id == 9)
                    {
                      err = 1;
                    }
                  }
                }

                if (sfx == 7 && item_type[temp_inv[i].item_type].type == 1)
                {
                  err = 1;
                }
                else if (sfx == 8 && item_type[temp_inv[i].item_type].type == 2)
                {
                  err = 1;
                }

                if (err == 1)
                {
                  add_item(ref temp_inv[i], temp_inv[i].num, true);
                  temp_inv[i].num = 0;
                }
              }
            }
            if (count == 0)
            {
              break;
            }
          }
          create_layout();
          open_window(51, 0);
          return;
        }
        else if (btn_type == 61) // sell item 
        {
          result = party.inv[val1].value / 4;
          if (result < 1 && party.inv[val1].value > 0)
            result = 1;

          party.gold = party.gold + (result*val2);

          party.inv[val1].num = party.inv[val1].num - val2;
          que_sound(4);
          begin_closing_window(win);
          create_layout();
          open_window(54, val1);

        }
        else if (btn_type == BTN_EQUIP_PC)
        {
          i = val2;// slot
          z = result = 0;
          sum = get_weight_pct(ref party.inv[val3]);
          if (item_type[party.inv[val3].item_type].type == 1 && sum > 0.66f) // two handed weapon
          {
            z = 1;
          }

          if (i == 1 || i == 0 || z  == 1)
          {
            if (i == 1)
              count = 0;
            else
              count = 1;

            if (pc[val1].equip[count].num > 0)
            {
              if (item_type[pc[val1].equip[count].item_type].type == 1 && get_weight_pct(ref pc[val1].equip[count]) > 0.66f)
              {
                result = 0;
                if (add_item(ref pc[val1].equip[count], 1, true) > 0)
                {
                  prompt_msg = "There is not enough room in your inventory to remove the heavy weapon you have equipped.";
                  result = 1;
                }
                else 
                {
                  pc[val1].equip[count].num = 0;
                }
              }
              else if (z == 1)
              {
                result = 0;
                if (add_item(ref pc[val1].equip[count], 1, true) > 0)
                {
                  prompt_msg = "There is not enough room in your inventory to remove the item from your other hand.";
                  result = 1;
                }
                else 
                {
                  pc[val1].equip[count].num = 0;
                }

              }
            }
          }

          if (result == 0)
          {
            copy_item(ref pc[val1].equip[i], ref cur_item);
            copy_item(ref party.inv[val3], ref pc[val1].equip[i]);
            copy_item(ref cur_item, ref party.inv[val3]);
            pc[val1].equip[i].num = 1;
            que_sound(10);
            if (win > 0)
            {
              create_layout();
              flash_equip = i;
              open_window(52, val1);
            }
          }
          update_stats();
        }
        else if (btn_type == BTN_TOGGLE_OPTIONAL_SHOW)
        {
            for (i = 0; i < 500; i++)
            {
              result = window[win].button_list[i];
              if (result >= 0)
              {
                if (button[result].active)
                {
                  button[result].optional_show = -button[result].optional_show;
                } 
              }
            } 
        }
        else if (btn_type == 57) // open item - details  
        {
          if (val3 > 0)
          {
            begin_closing_window(win);
          }
          open_item(ref party.inv[val1], 0, val1, 0, val3, val4);
          effect_request.do_source = 0;
        }
        else if (btn_type == BTN_EQUIP) // open item - details 
        {
          if (mode.id == 5 && val2 != fight_pc)
          {
            prompt_msg = "You can only do that on their turn.";
          }
          else 
          {
            if (val3 > 0)
            {
              begin_closing_window(win);
            }
            open_item(ref pc[val2].equip[val1], 1, val1, val2, val3, val4);
           
            effect_request.do_source = 2;
          }
        }
        else if (btn_type == 80) // open spell - at slot 
        {
          if (mode.id == 5 && val1 != fight_pc)
          {
            prompt_msg = "You can only do that on their turn.";
          }
          else 
          {
            open_spell(4, val1, val2);
            effect_request.do_source = 1;
          }
        }
        else if (btn_type == BTN_BUFF)
        {
          open_spell(5, val1, val2);
          return;  
        }
        else if (btn_type == BTN_SPELL_REMOVE)
        {
          result = pc[val1].buff[val2].effect;
          if (effect[result].bad)
          {
            prompt_msg = "You must cure this type of effect.";
          }
          else 
          {
            pc[val1].buff[val2].dur = 0;
          }
          begin_closing_window(win);
          if (find_window(52) >= 0)
          {
            open_window(52, -1);
          }
        }
        else if (btn_type == BTN_SPELL_FORGET)
        {
          result = pc[val1].spell[val2];

          begin_closing_window(win);
          if (result > 0)
          {
            set_item(ref cur_item, ITEM_BOOK, 1, 0, 0, result, 5, -1);

            if (add_item(ref cur_item, 1, true) == 0)
            {
              pc[val1].spell[val2] = 0;
              prompt_msg = "The spell book has been returned to your inventory.";
            }
            else 
            {
              prompt_msg = "There is not enough room in your inventory for this spell book.";
            }
          }
          if (find_window(51) >= 0)
          {
            open_window(51, 0);
          }
          if (find_window(52) >= 0)
          {
            open_window(52, -1);
          }
        }
        else if (btn_type == BTN_ITEM_UNEQUIP)
        {
          flash_inv = -2;
          if (add_item(ref pc[val3].equip[val2], 1, true) == 0)
          {
            pc[val3].equip[val2].num = 0;
            begin_closing_window(win);
            open_window(51, 0);
          }
          else 
          {
            prompt_msg = "There is not enough room in your inventory to remove that.";
          }
        }
        else if (btn_type == BTN_INV_BUY) // open item - merchant - buy 
        {
          if (val3 > 0)
          {
            begin_closing_window(win);
          }
          open_item(ref store[val2].inv[val1], 2, val1, val2, val3, val4);

        }
        else if (btn_type == BTN_INV_SELL) // open item - merchant - sell 
        {
          if (val3 > 0)
          {
            begin_closing_window(win);
          }
          open_item(ref party.inv[val1], 3, val1, 0, val3, -1);

        }
        else if (btn_type == BTN_OPEN_BUY)
        {
          open_window(53, val1);
        }
        else if (btn_type == BTN_OPEN_SELL)
        {
          open_window(54, val1);
        }
        else if (btn_type == BTN_OPEN_TINKER) //open tinker window
       {
            open_window(62, val1);
        }
        else if (btn_type == 58)
        {
          open_confirm(0, val1, win, 0, "Click Yes to drop your "+party.inv[val1].name+".");
        }
        else if (btn_type == 11)
        {
          que_load = 1;
          file_slot = val1;
          load_preview = 0;
        }
        else if (btn_type == 63)
        {
          begin_closing_window(win);
      if (val1 == 1) // save
      {
        close_window(val3);
        file_slot = val2;
        que_save = 1;
        return;  
      }
      else if (val1 == 6) // save
      {
        file_slot = savestate;
        que_save = 1;
        return;  
      }
      else if (val1 == 0) // drop item
      {
        party.inv[val2].num = 0;
        close_window(val3);
        open_window(51, 0);
      }
     else if (val1 == 2) // exit to char sel 
     {
            mode.hold = 1;
            mode.hold_id = 2;
           mode.fade_out = true;     
      }
    else if (val1 == 3) // delete pc
     {
        pc[val2].active = 0;
        create_layout();
        open_manage();
        return;

    }
    else if (val1 == 5)
    {
			show_chat = 1;
			waiting_for_login = 1;
		idle_time = idle_interval+1;
		last_chat_id = last_msg_id = last_float_id = last_sp_id = -1;
		offset_chat_y = 0;
		add_chat(Color.Gray, 0, 0, 0, game_id, "", "", "", "", "", "", "", "",
			"Connecting to chat server...");

		utimer_party = utimer_location = utimer_status = utimer_damage = -1;
		for (i = 0; i < 50; i++)
		{
			online_pc[i].active = 0;
		}

		if (mode.id == 4)
		{
			create_layout();
		}


  }
  return;  

} 


else if (btn_type == 59 || btn_type == BTN_SPELL_CAST) // open item - equipped 
{ 
  if (val1 == 1)
  {
    effect_request.do_source = 1; // override for spells
  }
  result = 0;
  if (effect_request.do_source == 2) // equipped 
  {
    effect_request.effect = pc[val3].equip[val2].effect;
    result = effect_request.effect;
    effect_request.slot = val2;
    effect_request.pc_source = val3;
    effect_request.use_name = strpack[effect[result].name_str].text;
    effect_request.ask_target = "Choose a target for "+strpack[effect[result].name_str].text;
    if (mode.id == 5)
    {
      pc[fight_pc].battle.action = 5;
      pc[fight_pc].battle.action_val = result;
      pc[fight_pc].battle.action_name = pc[val3].equip[val2].name+"\n";
    }
  }
  else if (effect_request.do_source == 0) // from inventory 
  {
    effect_request.effect = party.inv[val2].effect;
    result = effect_request.effect;
    effect_request.slot = val2;
    effect_request.use_name = party.inv[val2].name;
    effect_request.ask_target = "Who will use "+effect_request.use_name+"?";
    if (mode.id == 5)
    {
      pc[fight_pc].battle.action = 2;
      pc[fight_pc].battle.action_val = val2;
      pc[fight_pc].battle.action_name = party.inv[val2].name+"\n";
    }
  }
  else if (effect_request.do_source == 1) // a spell 
  {
    effect_request.effect = pc[val3].spell[val2];
    result = effect_request.effect;
    effect_request.slot = val2;
    effect_request.pc_source = val3;
    effect_request.use_name = strpack[effect[result].name_str].text;
    effect_request.ask_target = "Choose a target for "+strpack[effect[result].name_str].text;
    if (mode.id == 5)
    {
      pc[fight_pc].battle.action = 3;
      pc[fight_pc].battle.action_val = val2;
      pc[fight_pc].battle.action_name = strpack[effect[result].name_str].text+"\n";
    }
  }

  if (mode.id != 5 && effect[result].when == 2)
  {
    prompt_msg = "This can only be used in battle.";

  }
  else 
  {
    if (mode.id != 5 && (effect[result].target == 4 || effect[result].target == 3))
    {
      prompt_msg = "This can only be used on enemies in battle.";
    }
    else if (effect[result].target == -1)
    {
      effect_request.target = -1;
      effect_ready(win);
    }
    else if (effect[result].target == 3 || effect[result].target == 4)
    {
      if (effect[result].target == 4)
      {
        pc[fight_pc].battle.action_target = 27;
        pc[fight_pc].battle.action_ready = 1;
        fight_mode = 5;
        pc[fight_pc].battle.action_ready = 1;
      }
      else 
      {
        pc[fight_pc].battle.action_ready = 0;
        fight_mode = 4;
      }
    }
    else if (effect[result].target == 2)
    {
      if (mode.id == 5)
      {
        pc[fight_pc].battle.action_target = 4;
        pc[fight_pc].battle.action_ready = 1;
        fight_mode = 5;
      }  
      else 
      {
        effect_request.target = 4;
        effect_ready(win);
      }
    }
    else if (effect[result].target == 0)
    {
      if (mode.id == 5)
      {
        pc[fight_pc].battle.action_target = fight_pc;
        pc[fight_pc].battle.action_ready = 1;
        fight_mode = 5;
      }
      else 
      {
        effect_request.target = effect_request.pc_source;
        effect_ready(win);
      }
    }
    else 
    {
      open_target(1, effect_request.ask_target, false);
    }
  } 
}
else if (btn_type == 62)
{
  effect_request.do_source = 3; // override for equip
  effect_request.slot = val2;
  effect_request.pc_source = val3;
  open_target(1, "Who will equip "+party.inv[val2].name+"?", true);
  return;
}

else if (btn_type == 64)
{
  effect_request.effect = party.inv[val2].effect;
  effect_request.slot = val2;
  effect_request.use_name = strpack[effect[effect_request.effect].name_str].text;
  effect_request.ask_target = "Who will learn "+effect_request.use_name+"?";
  open_target(1, effect_request.ask_target, true);
  return;
}


else if (btn_type == 99)
{
  party.leader = val1;
  open_window(52, val1);
  return;  
} 
else if (btn_type == BTN_STATUS)
{
  if (window[win].type == 51)
  {
    begin_closing_window(win);
  }
  open_window(52, val1);
  effect_request.do_source = 2; // equipped
  return;
}
else if (btn_type == BTN_INV_OPEN)
{
  if (window[win].type == 52)
  {
    begin_closing_window(win);
  }
  open_window(51, 0);
  return;
}
else if (btn_type == BTN_FIGHT_START)
{
  begin_closing_window(win);
  fight_mode = 2;
  return;
}
else if (btn_type == BTN_FIGHT_CAST)
{
  fight_opt = 2;
  fight_mode = 3;
  return;
}
else if (btn_type == BTN_FIGHT_MEMBER_RESET)
{
  fight_opt = 1;
  fight_mode = 3;
  return;
}
else if (btn_type == BTN_FIGHT_LOG)
{
  fight_opt = 3;
  fight_mode = 3;
  return;
}
else if (btn_type == BTN_FIGHT_BACK)
{
  for (i = fight_pc; i >= 0; i--)
  {
    pc[i].battle.action_ready = 0;

    if (pc[i].stat[8] > 0 && i < fight_pc && sleeping(i) == 0)
    {
      fight_pc = i;
      fight_mode = 3;
      break;
    }
  }
  return;  
}
else if (btn_type == BTN_CANCEL_FIGHT_TARGET)
{
  fight_mode = 3;
  return;
}
else if (btn_type == 90)
{
  if (fight_targeting == 1)
  {
    pc[fight_pc].battle.action = 1;
  }
  i = val1;
  if (pc[i].active == 1 && i >= 7 && pc[i].stat[8] > 0)
  {
    if (fight_targeting == 1)
    {
      pc[fight_pc].battle.action_name = "Attack\n";
    }

    pc[fight_pc].battle.action_target = i;
    fight_mode = 5;
    pc[fight_pc].battle.action_ready = 1;
  }
  return;  
}
else if (btn_type == BTN_FIGHT_ATTACK)
{
  pc[fight_pc].battle.action = 1;
  for (i = 7; i < 27; i++)
  {
    if (pc[i].active == 1 && pc[i].stat[8] > 0)
    {
      pc[fight_pc].battle.action_name = "Attack\n";
      pc[fight_pc].battle.action_target = i;
      fight_mode = 5;
      pc[fight_pc].battle.action_ready = 1;
      break;
    }
  }
  return;
}
else if (btn_type == BTN_FIGHT_MAGIC)
{
  pc[fight_pc].battle.action = 3;
  pc[fight_pc].battle.action_ready = 1;
      
  open_window(59, fight_pc);
  return;
}
else if (btn_type == BTN_FIGHT_USE)
{
  pc[fight_pc].battle.action = 2;
  open_window(51, 0);
  return;
}

else if (btn_type == BTN_FIGHT_RUN)
{
  fight_pc = 0;
  while (fight_pc < 4)
  {
    pc[fight_pc].battle.action = 4;
    pc[fight_pc].battle.action_ready = 1;
    pc[fight_pc].battle.action_name = "Run";
    fight_pc++;
  }
  fight_pc = 3;
  fight_mode = 5;
  return;
} 

else if (btn_type == BTN_FIGHT_DEFEND)
{
  pc[fight_pc].battle.action = 6;
  pc[fight_pc].battle.action_ready = 1;
  pc[fight_pc].battle.action_name = "Defending";
  fight_mode = 5;
  return;
}
else if (btn_type == BTN_LOOT)
{
  result = count = 0;
  for (i = 0; i < 90; i++)
  {
    if (fight.loot[i].num > 0)
    {
      if (val1 == -1 || i == val1)
      {
        if (add_item(ref fight.loot[i], fight.loot[i].num, false) > 0) // make sure it fits
        {
          prompt_msg = "Cannot take: "+fight.loot[i].name+"\n\n";
          prompt_msg = prompt_msg + "Your inventory is full. Make room in your inventory before looting more items. Click the Inventory button next to the Done Looting button to open your inventory.";
          break;
        }
        else 
        {
          if (count == 0) 
            que_sound(3);

          if (fight.loot[i].item_id == 28 || fight.loot[i].item_id == 29 || fight.loot[i].item_id == 30)
          {
            if (show_chat == 1)
            {
              add_http_req("GS|gp|"+fight.loot[i].item_id.ToString());
            } 
          }
          else
          {
            add_item(ref fight.loot[i], fight.loot[i].num, true);
          }
          result = 1;
          fight.loot[i].num = 0;
          z = find_button(BTN_LOOT, i, 0, 0);
          if (z >= 0)
          {
            button[z].tile[1] = 0;
            button[z].disabled = true;
            button[z].text = "";
          }
          fight_thread[next_thread-1].wait_press = 0;
          clear_fight_thread();
          ft_use.looting = 4;
          ft_use.text = "You take: "+fight.loot[i].name;
          if (fight.loot[i].num > 1)
            ft_use.text = ft_use.text + " ("+fight.loot[i].num+")";
          ft_use.wait_time = 0;
          ft_use.wait_press = 1;
          next_thread = insert_fight_thread(next_thread);
          count++;
        }
      }
    }
  }
  result = 0;
  for (i = 0; i < 90; i++)
  {
    if (fight.loot[i].num > 0)
      result++;
  }
  if (result == 0)
  {
    fight_thread[next_thread-1].wait_press = 0;
    fight_thread[next_thread-1].wait_time = 0;
  }
}
else if (btn_type == BTN_FIGHT_PAUSE)
{
  z = find_button(BTN_FIGHT_PAUSE, 0, 0, 0);
  if (z >= 0)
  {
    if (fight_paused)
    {
      fight_paused = false;
      button[z].text = "Pause";
      button[z].tile[0] = 17;
    }
    else 
    {
      fight_paused = true;
      button[z].text = "Resume";
      button[z].tile[0] = 16;
    }
  }

  return;
}
else if (btn_type == BTN_FIGHT_OK)
{
  fight_thread[cur_thread].wait_press = 0;
  button[btn].disabled = true;
  if (fight_ended > 0 && fight_ended != 16)
  {
    z = find_button(BTN_FIGHT_LOG_RENDER, 0, 0, 0);
    if (z >= 0)
    {
      button[z].rect.Width = (int)(GAME_W/2);
      button[z].rect.X = (int)GAME_W -10 -button[z].rect.Width;
      button[z].rect.Height = (int)(GAME_H - 10 - 64 -10 -10);
      button[z].rect.Y = 10;
    }
  }
  return;
}
else if (btn_type == BTN_FIGHT_RESTART)
{
  start_fight();
  fight_mode = 20;
  fight_paused = false;
  if (admin > 0)
  {
    rest(1);
  }
  return;
}
else if (btn_type == BTN_FIGHT_AUTO)
{
  for (i = fight_pc; i < 4; i++)
  {
    result = sleeping(i);
    if (result == 1)
    {
      pc[i].battle.action_ready = 1;
      pc[i].battle.action = 7;
    }
    else if (result == 2)
    {
      count = 0;
      do 
      {
        // find random target
        pc[i].battle.action_target = random.Next()%27;
        count++;
      }
      while (count < 1000 && (pc[pc[i].battle.action_target].active == 0 || pc[pc[i].battle.action_target].stat[8] < 1));

      pc[i].battle.action = 1;
      pc[i].battle.action_name = "CONFUSED\n"; 
      pc[i].battle.action_ready = 1;
    }
    else if (pc[i].active == 1 && pc[i].stat[8] > 0) // find action 
    {
      auto_ai(i);
      pc[i].battle.action_ready = 1;
    }
    fight_pc = i;
  }
  fight_mode = 5;
  return;
}
else if (btn_type == BTN_TARGET)
{
  effect_request.target = val1;
  effect_ready(win);
  return;  
}

if (prompt_msg.Length > 1) 
{
  wbase = new Rectangle((int)GAME_W/2, (int)GAME_H/2, 520, 312);
  i = add_window(ref wbase, true, true, -1, "", null);
  if (title_msg.Length > 1)
  {
    window[i].title = title_msg; 
    window[i].show_title = true;
  }
  window[i].prompt = prompt_msg;
  tile_id = 15;
  win_rect = new Rectangle(window[i].wbase.Width - tile[tile_id].rect.Width - 20, window[i].wbase.Height - tile[tile_id].rect.Height - 20, 0, 0);
  count = add_button(1, 0, ref win_rect, false, tile_id, "OK", 1, i);
}
return;
}
}
}
