/*
 * Loads the game's fonts, textures, sounds and shader, runs the per-frame update and draw, and
 * drives a polling HTTP link to a game server. Update advances a wrapping session counter, reads
 * input and hands both time values to game_loop. Draw renders the scene into an off-screen render
 * target and stretches it onto the game_view rectangle. Online traffic goes through a fixed table
 * of 20 request slots: add_http_req fills them, handle_online batches every active slot into one
 * GET through send_update, and Response_Completed stores the reply and sets http_status to 3 so a
 * later handle_online call can parse it. Login is a small state machine on waiting_for_login that
 * is driven by the same http_status values.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;


namespace TalraRio
{
    public partial class Game1 : Game
    {

        /// <summary>
        /// Creates the sprite batch that Draw uses, then fills the font, texture and sound arrays
        /// in fixed slots that the rest of the game indexes directly.
        /// </summary>
        protected override void LoadContent()
        {
            Log("LoadContent()");

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // stage 1 - game-impacted

            Log("LoadContent() - loading fonts");

            // Index 0 holds the small font, 1 the normal font and 2 the large font.
            font = new SpriteFont[3];
            font[0] = Content.Load<SpriteFont>("Content/fonts/gameFont_small");
            font[1] = Content.Load<SpriteFont>("Content/fonts/gameFont");
            font[2] = Content.Load<SpriteFont>("Content/fonts/gameFont_large");
            // Tightens line spacing by 4 units on the small and normal fonts only; the large font
            // keeps the spacing it was built with.
            font[0].LineSpacing = font[0].LineSpacing - 4;
            font[1].LineSpacing = font[1].LineSpacing - 4;

            Log("LoadContent() - loading textures");

            // Fourteen slots, one for each TEXTURE_ constant assigned below, so every one of those
            // constants must be below 14 or the store throws.
            texture = new Texture2D[14];
                //main texture map
            texture[TEXTURE_TILES] = Content.Load<Texture2D>("Content/textures/tiles");
            texture[TEXTURE_MAIN] = Content.Load<Texture2D>("Content/textures/main");
            texture[TEXTURE_MOBS] = Content.Load<Texture2D>("Content/textures/mobs");
            texture[TEXTURE_ITEMS] = Content.Load<Texture2D>("Content/textures/items");
            texture[TEXTURE_UI] = Content.Load<Texture2D>("Content/textures/ui");
            texture[TEXTURE_CHARS] = Content.Load<Texture2D>("Content/textures/chars");
            texture[TEXTURE_SCENE_GRASS] = Content.Load<Texture2D>("Content/textures/scene_grass");
            texture[TEXTURE_SCENE_HALL] = Content.Load<Texture2D>("Content/textures/scene_hall");
            texture[TEXTURE_SCENE_SNOW] = Content.Load<Texture2D>("Content/textures/scene_snow");
            texture[TEXTURE_SCENE_TREES] = Content.Load<Texture2D>("Content/textures/scene_trees");
            texture[TEXTURE_SCENE_UW] = Content.Load<Texture2D>("Content/textures/scene_uw");
            texture[TEXTURE_SCENE_DESERT] = Content.Load<Texture2D>("Content/textures/scene_desert");
            texture[TEXTURE_SCENE_CAVE] = Content.Load<Texture2D>("Content/textures/scene_cave");
            texture[TEXTURE_SCENE_WATER] = Content.Load<Texture2D>("Content/textures/scene_water");

            Log("LoadContent() - loading sounds");

            // Indices 0 through 29 are each loaded exactly once below, in no particular order, so
            // sounds must be at least 30; last_sound is a parallel per-sound array of the same
            // length.
            snd = new SoundEffect[sounds];
            last_sound = new int[sounds];
            snd[12] = Content.Load<SoundEffect>("Content/sounds/s_cast");
            snd[17] = Content.Load<SoundEffect>("Content/sounds/s_spell_good");
            snd[20] = Content.Load<SoundEffect>("Content/sounds/s_spell_bad");
            snd[23] = Content.Load<SoundEffect>("Content/sounds/s_spell_good_instant");
            snd[25] = Content.Load<SoundEffect>("Content/sounds/s_spell_bad_instant");
            snd[0] = Content.Load<SoundEffect>("Content/sounds/s_button");
            snd[1] = Content.Load<SoundEffect>("Content/sounds/s_text");
            snd[2] = Content.Load<SoundEffect>("Content/sounds/s_unlock");
            snd[27] = Content.Load<SoundEffect>("Content/sounds/s_discover");
            snd[28] = Content.Load<SoundEffect>("Content/sounds/s_push");
            snd[29] = Content.Load<SoundEffect>("Content/sounds/s_stairs");
            snd[3] = Content.Load<SoundEffect>("Content/sounds/s_item");
            snd[4] = Content.Load<SoundEffect>("Content/sounds/s_coins");
            snd[5] = Content.Load<SoundEffect>("Content/sounds/s_break_barrel");
            snd[7] = Content.Load<SoundEffect>("Content/sounds/s_door");
            snd[10] = Content.Load<SoundEffect>("Content/sounds/s_equip");
            snd[9] = Content.Load<SoundEffect>("Content/sounds/s_encounter");
            snd[18] = Content.Load<SoundEffect>("Content/sounds/s_rest");
            snd[19] = Content.Load<SoundEffect>("Content/sounds/s_portal");
            snd[15] = Content.Load<SoundEffect>("Content/sounds/s_mob_hit_0");
            snd[16] = Content.Load<SoundEffect>("Content/sounds/s_player_hit_0");
            snd[6] = Content.Load<SoundEffect>("Content/sounds/s_explode");
            snd[8] = Content.Load<SoundEffect>("Content/sounds/s_run");
            snd[11] = Content.Load<SoundEffect>("Content/sounds/s_crit");
            snd[13] = Content.Load<SoundEffect>("Content/sounds/s_mob_attack");
            snd[14] = Content.Load<SoundEffect>("Content/sounds/s_me_attack");
            snd[21] = Content.Load<SoundEffect>("Content/sounds/s_block");
            snd[22] = Content.Load<SoundEffect>("Content/sounds/s_miss");
            snd[24] = Content.Load<SoundEffect>("Content/sounds/s_spell_bad_ae");
            snd[26] = Content.Load<SoundEffect>("Content/sounds/s_levelup");

            Log("LoadContent() - loading music");
            // Loads the same s_button asset as snd[0]; the SoundEffectInstance made from it can be
            // looped, paused and stopped on its own, unlike SoundEffect.Play.
            music = Content.Load<SoundEffect>("Content/sounds/s_button");
            music_loop = music.CreateInstance();

            // stage 4 - load shaders
            Log("LoadContent() - loading shaders");
            // The grayscale effect is only loaded here; it is applied elsewhere.
            shaderGrayscale = Content.Load<Effect>("Content/shaders/grayscale");

        }

		/// <summary>
		/// Runs once per frame: session counter, Back button, input, then the game loop, in that
		/// order.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{

            // Wraps at 200,000,000 back to 0 so the int never overflows; handle_online also seeds
            // http_client_code from session + 1.
            session++;
            if (session > 200000000) { session = 0; }

            // Cleared at the start of every frame, before the Back button and get_input are
            // checked.
            back_pressed = false;
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                back_press();
            }

            get_input();

            // game_loop receives total running time and this frame's delta, both in seconds as
            // floats.
            game_loop((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);

			base.Update(gameTime);
		}

		/// <summary>
		/// Draws in two passes: the scene into baseRenderTarget2D at its own size, then that target
		/// scaled onto game_view on the back buffer.
		/// </summary>
		protected override void Draw(GameTime gameTime)
		{

            
            // A zero-width or zero-height view has no area to draw into, so the whole frame is
            // skipped.
            if (game_view.Width < 1 || game_view.Height < 1)
            {
                return;
            }

            // Any pixel the scene leaves undrawn in the off-screen target shows as purple.
            GraphicsDevice.SetRenderTarget(baseRenderTarget2D);
            GraphicsDevice.Clear(Color.Purple);

            

            // we have to do a bit of fanangling to initially create the fight location
            if (createFightBG == true)
            {
                // The flag is cleared before create_fight_bg so the background is built from one
                // rendered frame per request; afterwards the target is bound again and cleared so
                // the normal render below starts from a fresh purple frame whatever
                // create_fight_bg left bound.
                render();
                createFightBG = false;
                create_fight_bg();
                GraphicsDevice.SetRenderTarget(baseRenderTarget2D);
                GraphicsDevice.Clear(Color.Purple);
            }


            render();

            // Finish drawing the RenderTarget2D
            GraphicsDevice.SetRenderTarget(null);
            // Passing null switches back to the back buffer; the area outside game_view stays
            // black.
            GraphicsDevice.Clear(Color.Black);

            // 2) now draw that RenderTarget2D to the screen
            spriteBatch.Begin(SpriteSortMode.Deferred, null, game_view_point_clamp ? SamplerState.PointClamp : SamplerState.LinearWrap);
            Color color = Color.White;
            // game_view_point_clamp picks PointClamp for hard-edged pixel scaling or LinearWrap
            // for smoothed scaling, and the white tint leaves colours unchanged.
            spriteBatch.Draw(baseRenderTarget2D, game_view, color);

            spriteBatch.End();

			base.Draw(gameTime);
		}

        /// <summary>
        /// Marks the link as online; handle_online sends nothing while use_online is 0 or below.
        /// </summary>
        private void load_http()
        {

            use_online = 1;

        }


        /// <summary>
        /// With login == 1 builds a login query from game_key, online_name and game_id against the
        /// conn.php address; any other value sends a log-off to http_server made of the current
        /// update string plus _logoff=1.
        /// </summary>
        private void send_login(int login)
        {

            string addr = "";
            string url = "";

            if (login == 1)
            {
                addr = server_address("http://game-server.example") + "/conn.php";
                url = http_page + "?_k=" + game_key + "&_n=" + online_name + "&_g=" + game_id + "&_dn=dn:spdm";
                
            }
            else
            {
                addr = http_server;
                url = http_page + "?" + update_http_string() + "&_logoff=1";
            }

            // The final URL is addr, a slash, then url; for example a host of srv and a page of
            // p.php give srv/p.php?... .
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", addr, url));

            
         

            request.Method = "GET";
            

            // The request completes asynchronously in Response_Completed; resetting the counters
            // here makes handle_online's pacing and 300-tick timeout count from this send, and
            // status 1 means a request is in flight.
            request.BeginGetResponse(new AsyncCallback(Response_Completed), request);
            http_response_sent = http_response_recd = 0;
            http_response = "";
            http_status = 1;
        }


        /// <summary>
        /// Same send path as the log-off branch of send_login, but with the caller's query string;
        /// http_server is the host taken from the login reply.
        /// </summary>
        private void send_update(string update_req)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", http_server, http_page + "?" + update_req));
            request.Method = "GET";
            request.BeginGetResponse(new AsyncCallback(Response_Completed), request);
            http_response_sent = http_response_recd = 0;
            http_response = "";
            http_status = 1;
        }



        /// <summary>
        /// Runs as the async callback: reads the whole body into http_response, sets http_status to
        /// 3 on success or -1 when anything throws, and flags backup and import replies. Status
        /// values used across the file are 0 idle, 1 sent, 2 reading, 3 received and -1 failed.
        /// </summary>
        private void Response_Completed(IAsyncResult result)
        {


            HttpWebRequest webrequest = (HttpWebRequest)result.AsyncState;

            // When HaveResponse is false nothing is changed, so status stays 1 until
            // handle_online's timeout resets it.
            if (webrequest.HaveResponse == true)
            {


                http_status = 2;
                http_response = "";

                try
                {


                    HttpWebResponse response = (HttpWebResponse)webrequest.EndGetResponse(result);
                    Stream respStream = response.GetResponseStream();
                    StreamReader read = new StreamReader(respStream);

                    // Reads up to 256 characters at a time until Read returns 0 at end of stream;
                    // a 600-character body arrives as 256, 256 and 88.
                    char[] buffers = new char[256];
                    int count = read.Read(buffers, 0, 256);

                    while (count > 0)
                    {

                        string data = new String(buffers, 0, count);

                        count = read.Read(buffers, 0, 256);;

                        http_response += data;
                    }

                    respStream.Close();
                    read.Close();
                    response.Close();

                    // Adds the character count of the reply, not its byte count.
                    http_bytes_recd += http_response.Length;

                    http_status = 3;

                    // Any successful read clears the failure count that handle_online checks.
                    connect_failures = 0;



           
                    // A backup is acknowledged only by a reply that is exactly BACKUP_REC.
                    if (backup_now > 0 && http_response == "BACKUP_REC")
                    {
                        backup_received = 1;
                    }



                    // While an import is pending, a reply must both start with IMPORTED; and
                    // contain ;IMPORT_END to count as data; BACKUP_INVALID gives -1 and BACKUP_NA
                    // gives -2, and any other reply leaves import_received as it was so later
                    // replies are checked again.
                    if (import_now > 0 && import_received != 1)
                    {

                        if (http_response.StartsWith("IMPORTED;") == true && http_response.Contains(";IMPORT_END") == true)
                        {
                            import_data = http_response;
                            import_received = 1;

                        }
                        else if (http_response == "BACKUP_INVALID")
                        {

                            import_received = -1;

                        }
                        else if (http_response == "BACKUP_NA")
                        {

                            import_data = http_response;
                            import_received = -2;

                        }


                    }

                }
                catch
                {
                    // Once load_complete is 0 or more, a failure in mode 1 sets use_online to 0
                    // and in any other mode to -1; the raised connect_failures also makes the next
                    // handle_online call force use_online to -1.
                    http_status = -1;
                    connect_failures++;
                    
                    if (load_complete >= 0)
                    {
                        if (mode.id == 1)
                        {
                            use_online = 0;
                        }
                        else
                        {
                            use_online = -1;
                        }

                    }


                }


            }


        }


        /// <summary>
        /// Advances the online link by one call: login handshake, connection-change messages,
        /// periodic game-state strings for modes 4, 5 and 7, then either an idle ping or one step
        /// of the send and receive cycle. All of its timers count calls to this method, not
        /// seconds.
        /// </summary>
        public void handle_online()
        {

            
            int i = 0;
            int j = 0;
            int a = 0;
            string value = "";


            // waiting_for_login is 1 to start a login, 2 while waiting for the reply, 0 once
            // logged in and -1 after a failure or give-up.
            if (waiting_for_login == 1)
            {
                add_chat(Color.LightBlue, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Logging in...");
                send_login(1);

                waiting_for_login = 2;
            }
            else if ((waiting_for_login == 2) && (http_status == 3))
            {
                
                // The reply is split on "|": field 0 is the status, field 1 the message and field
                // 3 the server host for later requests. LOGIN|Welcome|x|srv sets login_message to
                // Welcome and http_server to srv; a LOGIN reply with fewer than four fields would
                // throw on sp1[3].
                if (waiting_for_login == 2 && http_response.Contains("LOGIN") == true)
                {
                    string[] sp = new string[] { "|" };
                    string[] sp1 = http_response.Split(sp, StringSplitOptions.None);

                    if (sp1[0] == "LOGIN")
                    {
                        login_message = sp1[1];
                        http_server = sp1[3];

                        // Only a message longer than one character is shown as a notice; the chat
                        // line is added either way.
                        if (login_message.Length > 1)
                        {
                            show_notice("Login Successful!", login_message, 1);
                        }

                        add_chat(Color.LimeGreen, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Login Successful!");

                        waiting_for_login = 0;
                    } else if (sp1[0] == "LOGINFAIL") {

                        waiting_for_login = -1;
                        login_message = sp1[1];
                        show_notice("Login Failed", login_message, 1);
                        show_chat = 0;
                        
                    }

                    

                }
            
            }


            // One recorded failure is enough to force use_online to -1, and a login still waiting
            // for its reply is abandoned.
            if (connect_failures >= 1 )
            {
                use_online = -1;
                if (waiting_for_login == 2)
                {
                    add_chat(Color.Coral, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Unable to login. Check your connection or try again later.");
                    waiting_for_login = -1;
                }

            }

            // Compares with last call's value in was_online, which is updated right below, so each
            // message fires once per change; going from 1 to -1 while load_complete is -1 switches
            // to 2, the reconnecting state.
            if (use_online == 1 && was_online != 1 )
            {
                if (admin > 0)
                {
                    add_chat(Color.LimeGreen, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Reconnected to server!");
                }
            }
            else if (use_online == 0 && was_online > 0)
            {
                add_chat(Color.Coral, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Connection lost, you are now offline.");
            }
            else if (use_online == -1 && was_online > 0 && load_complete == -1 && was_online == 1)
            {

                if (admin > 0) {
                    add_chat(Color.Coral, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Server connection lost, attempting to reconnect...");
                }

                use_online = 2;
            }

            if (use_online == 2 && was_online <= 0)
            {
                add_chat(Color.White, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Attempting to reconnect...");
            }


            was_online = use_online;

            // Count calls since the last send and the last read reply; the send and receive
            // sections below reset them.
            last_send_dur++;
            last_recd_dur++;

         





            // 3) Stable Connections
            // handle updating requests of game string by id



            if (use_online <= 0) { return; }

            // Game-state strings are queued only in modes 4, 5 and 7, with chat shown and login
            // finished.
            if (mode.id == 4 || mode.id == 5 || mode.id == 7)
            {
                if (show_chat == 1 && waiting_for_login == 0)
                {
                    
                    // PARTY STRING
                    if (utimer_party > utimer_party_dur || utimer_party == -1)
                    {
                        // Each string is queued when its counter passes its duration or is -1,
                        // which forces an immediate send; the counter then restarts at 0.
                        utimer_party = 0;

                        value = "";
                        // For each of the four characters sends class, name and level, then eight
                        // equipment names through pack_text or (none) for an empty slot, giving 11
                        // fields each; seconds played and battles follow, 46 fields in all.
                        for(i = 0; i < 4; i++)
                        {
                            if (i > 0) { value += ";"; }
                            value += pc[i].cls.ToString() + ";" + pc[i].name + ";" + pc[i].level.ToString();

                            for (j = 0; j < 8; j++)
                            {
                                if (pc[i].equip[j].num > 0)
                                {
                                    value += ";" + pack_text(pc[i].equip[j].name);
                                }
                                else
                                {
                                    value += ";(none)";
                                }
                            }


                        }
                        value += ";" + party.history.seconds_played.ToString();
                        value += ";" + party.history.battles.ToString();

                        add_http_req("GS|party|" + value);


                        // Starts with the edited value, then 11 numbers per character: level,
                        // stat_max 8 and 9, stat 2, stat_max 3, 4, 6, 5 and 7, the attack estimate
                        // and the defence total, with the float stats truncated by the int casts.
                        value = edited.ToString() + ";";
                        for (i = 0; i < 4; i++)
                        {
                            if (i > 0) { value += ";"; }
                            value += pc[i].level.ToString() + ";" +
                                            ((int)pc[i].stat_max[8]).ToString() + ";" +
                                            ((int)pc[i].stat_max[9]).ToString() + ";" +
                                            ((int)pc[i].stat[2]).ToString() + ";" +
                                            ((int)pc[i].stat_max[3]).ToString() + ";" +
                                            ((int)pc[i].stat_max[4]).ToString() + ";" +
                                            ((int)pc[i].stat_max[6]).ToString() + ";" +
                                            ((int)pc[i].stat_max[5]).ToString() + ";" +
                                            ((int)pc[i].stat_max[7]).ToString() + ";" +
                                            get_atk_estimate(i).ToString() + ";" +
                                            ((int)get_def_total(i)).ToString();

                        }

                        add_http_req("GS|sparty|" + value);

                    }

                    //LOCATION STRING
                    if (utimer_location > utimer_location_dur || utimer_location == -1)
                    {
                        utimer_location = 0;

                        // Sends the first character's position truncated to whole units, facing, a
                        // 0 or 1 moving flag, leader, zone and vehicle.
                        a = 0;
                        if (party.is_moving == true)
                        {
                            a = 1;
                        }
                        value = ((int)pc[0].loc.X).ToString() + ";" + ((int)pc[0].loc.Y).ToString() + ";" + pc[0].face.ToString() +
                                ";" + a.ToString() + ";" + party.leader.ToString() + ";" + party.zone.ToString() + ";" + party.vehicle.ToString();



                        // The last field is 3 in mode 7, 1 in mode 5, and in mode 4 it is 2 when
                        // focused or 0 when not.
                        if (mode.id != 5 && mode.id != 4)
                        {
                            value = value + ";3";
                        } else if (mode.id == 5) {
                            value = value + ";1";
                        } else if (focused == true) {
                            value = value + ";2";
                        } else {
                            value = value + ";0";
                        }

                        add_http_req("GS|loc|" + value);

                    }



                    //STATUS STRING
                    if (utimer_status > utimer_status_dur || utimer_status == -1)
                    {

                        utimer_status = 0;

                        // Each character's class is followed by stat 8 and stat 9 as whole
                        // percentages of their maximums, so 45 of 60 sends 75; a maximum of 0
                        // makes the float division give infinity or NaN, and the unchecked int
                        // cast then yields an unspecified value.
                        value = pc[0].cls.ToString() + ";" + ((int)((float)pc[0].stat[8] / (float)pc[0].stat_max[8] * 100)).ToString() + ";" + 
                                                          ((int)((float)pc[0].stat[9] / (float)pc[0].stat_max[9] * 100)).ToString();

                        value = value + ";" + pc[1].cls.ToString() + ";" + ((int)((float)pc[1].stat[8] / (float)pc[1].stat_max[8] * 100)).ToString() +
                                                                      ";" +
                                                                      ((int)((float)pc[1].stat[9] / (float)pc[1].stat_max[9] * 100)).ToString();

                        value = value + ";" + pc[2].cls.ToString() + ";" + ((int)((float)pc[2].stat[8] / (float)pc[2].stat_max[8] * 100)).ToString() +
                                                                      ";" +
                                                                      ((int)((float)pc[2].stat[9] / (float)pc[2].stat_max[9] * 100)).ToString();

                        value = value + ";" + pc[3].cls.ToString() + ";" + ((int)((float)pc[3].stat[8] / (float)pc[3].stat_max[8] * 100)).ToString() +
                                                                      ";" +
                                                                      ((int)((float)pc[3].stat[9] / (float)pc[3].stat_max[9] * 100)).ToString();


                        i = pc[0].level;
                        for(j = 0; j < 7; j++)
                        {

                            if (pc[0].stat[10] > i && pc[0].active == 1)
                            {
                                i = pc[0].level;
                            }


                        }

                        value = value + ";" + i.ToString();


                        add_http_req("GS|status|" + value);
                    }


                    // DAMAGE STRING
                    if (utimer_damage == -1)
                    {
                        utimer_damage = 0;
                    }


                    // All four counters advance once per call while this block runs, so a duration
                    // of N queues its string every N + 1 calls.
                    utimer_party++;
                    utimer_location++;
                    utimer_status++;
                    utimer_damage++;


                }


            }

            // Number of slots still active, whether waiting to be sent or waiting for
            // acknowledgement.
            online_request = http_requests();



            // With nothing queued, modes 2, 4 and 5 with chat shown queue an S|IDLE ping once
            // idle_time passes idle_interval; an idle_interval of 0 or less turns pings off, and
            // add_http_req drops the ping until login is done.
            if (online_request == 0 && idle_interval > 0)
            {
                // 4) Idle Connections
                if ((mode.id == 2 && show_chat == 1  ) ||
                    ((mode.id == 4 || mode.id == 5) && show_chat == 1) )

                {
                    if (idle_time > idle_interval)
                    {
                        add_http_req("S|IDLE");
                        idle_time = 0;

                    }

                    idle_time++;
                    
                } 



            }
            else if (use_online > 0 && online_request > 0)
            {
                // do http server requests

                for (i = 0; i < 20; i++)
                {
                    // Slots with a nonzero code have been sent at least once and age by one call
                    // here; add_http_req reuses a slot once its age passes 900 even if it is still
                    // active.
                    if (http_req[i].code > 0)
                    {
                        http_req[i].time++;
                    }
                }



                // http_response_sent counts calls since the last send_update, which is what both
                // the send interval and the timeouts below measure.
                http_response_sent++;
                http_response_recd++;




                // READ SERVER RESPONSE
                
                if (http_status == 3)
                {

                    idle_time = 0;

                    // Status returns to 0 whatever the parse returns, but slots are acknowledged
                    // only when read_server_update returns 1.
                    i = read_server_update(http_response);
                    http_status = 0;
                    last_recd_dur = 0;
              

                    //remove queued events since we just received a response
                    if (i == 1)
                    {

                        use_online = 1;
                        connect_timeouts = 0;
                        online_request = 0;

                        
                        // clear server request which returned
                        for (i = 0; i < 20; i++)
                        {
                            if (http_req[i].active == 1)
                            {
                          

                                // Only slots stamped with the current client code were part of the
                                // request that just returned; other active slots stay queued and
                                // are counted again.
                                if (http_req[i].code == http_client_code)
                                {

                                    http_req[i].active = 0;

                                }
                                else
                                {
                                    online_request++;
                                }
                            }
                        }





                        //set a client code!
                        j = 0;
                        // The first try is session + 1; only if that equals the current code does
                        // it draw random values from 1000 to 49999 until one differs, so a session
                        // of 500 gives 501 unless the code is already 501.
                        do
                        {
                        
                            if (j == 0) { j = session + 1; }
                            else { j = random.Next(1000, 50000); }



                        } while (http_client_code == j);

                        http_client_code = j;


                    }



                } 


                // SEND SERVER REQUEST

                if (http_status == 0 && online_request > 0 && http_response_sent > online_interval)
                { 
            



                    // Sends only when no request is in flight, something is queued and more than
                    // online_interval calls have passed since the last send.
                    idle_time = 0;

                
                    if (http_last_time < 1) { http_last_time = 1; }

                    if (http_client_code == 0) { http_client_code = 1; }

                    // new update - add game request to update string, keep updating until the request code was received and updated by system
                    string req = update_http_string();
                    http_bytes_recd += req.Length;

                    string req2 = "";
                    // Every active slot, including ones already sent but not yet acknowledged, is
                    // stamped with the current code and sent again, so a request repeats until a
                    // reply carrying that code is processed.
                    for (i = 0; i < 20; i++)
                    {
                        if (http_req[i].active == 1 )
                        {

                            http_req[i].code = http_client_code;
                            if (req2.Length > 1) { req2 += "~";  }
                            req2 = req2 + http_req[i].text;

                        }
                    
                    }

                    // Requests go after the update string as one _r parameter joined by "~", for
                    // example &_r=S|IDLE~GS|loc|... .
                    if (req2.Length > 1) {
                        req = req + "&_r=" + req2;
                    }



                    send_update(req);

                    last_send_dur = 0;

                }


                // handle errors


                if (http_status == -1)
                    {

                    // After a failed request, status goes back to 0 after 180 calls so a resend
                    // can happen, but only while use_online is positive and load_complete is -1;
                    // otherwise it stays at -1 and nothing more is sent.
                    if (use_online > 0 && load_complete == -1)
                    {
                        if (http_response_sent > 180)
                        {


                            http_status = 0;
                        }
                    
                    }

                    


                } else if (http_status == 1 && http_response_sent > 300) {



                    
                        // A request in flight for more than 300 calls counts as a timeout and is
                        // dropped so it can be resent; the third timeout without an acknowledged
                        // reply in between hides chat, abandons login and turns the link off.
                        connect_timeouts++;


                        http_status = 0;

                        if (connect_timeouts >= 3)
                        {


                                add_chat(Color.Coral, 0, 0, 0, game_id, "", "", "", "", "", "", "", "", "Server connection lost...");
                                show_chat = 0;
                                waiting_for_login = -1;
                                use_online = -1;

                        }


                }




            }

        }


        /// <summary>
        /// Counts active slots out of the fixed table of 20.
        /// </summary>
        public int http_requests()
        {

            int i;
            int a = 0;

            for (i = 0; i < 20; i++) { 
                
                if (http_req[i].active == 1)
                {
                    a++;
                }

            }

            return a;
        }


        /// <summary>
        /// Queues one request string for the next send; it is dropped when the link is off or login
        /// is not finished, and also when all 20 slots are active and none is older than 900 calls.
        /// </summary>
        public void add_http_req(string req)
        {




            if (use_online <= 0 || waiting_for_login != 0) { return; }


            int i ;

            
            for (i = 0; i < 20; i++)
            {

                // Takes the first free slot, or the first one older than 900 calls, whose
                // unacknowledged text is then overwritten; a code of 0 marks the slot as not yet
                // sent.
                if (http_req[i].active == 0 || http_req[i].time > 900)
                {

                    http_req[i].code = 0;
                    http_req[i].active = 1;
                    http_req[i].time = 0;
                    http_req[i].text = req;

                    break;

                }

            
            
            
            }




        }



    }

}
