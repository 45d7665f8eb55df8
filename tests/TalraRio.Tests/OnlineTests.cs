/*
 * Drives whole game instances through their UI against a local StandIn HTTP server to check online
 * login, chat, the players-online list, filtering of replies by client code, cloud save and
 * import, and the outdated-version notice. Each test builds GameRun instances after NewGame points
 * the TALRARIO_SERVER environment variable at the server, walks them to the map, presses buttons
 * by type and value, and reads game fields by name to assert the outcome. Two-player tests advance
 * both games frame by frame in turn through Both. One lazily started server is shared by every
 * test except the version test, which starts its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework;
using TalraRio.Server;
using Xamarin.Essentials;
using Xunit;

namespace TalraRio.Tests
{
    /// <summary>Online play and cloud saves against the stand-in server (stubs/server) on this machine.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// Started on first use and then shared by all tests in the class, so whatever state it
        /// keeps carries across tests; the checks below therefore search for one key or text
        /// instead of counting entries.
        /// </summary>
        static readonly Lazy<StandIn> Server = new Lazy<StandIn>(() => Start());

        /// <summary>A stand-in on a free port; newest is the newest version of the game it knows.</summary>
        static StandIn Start(string newest = null)
        {
            // Port 0 makes the OS choose a free loopback port; the listener is stopped at once so
            // that the StandIn can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new StandIn(port, null, newest);
            server.Start();
            return server;
        }

        static GameRun NewGame()
        {
            // Set again for every new game because AnOldVersionNoticeOpensTheStoreOnUpdate
            // overwrites the variable with another server's address; ToggleGoesOnlineAndOffline
            // checks that http_server matches this BaseUrl.
            Environment.SetEnvironmentVariable("TALRARIO_SERVER", Server.Value.BaseUrl);
            return new GameRun();
        }

        static void ToMap(GameRun run)
        {
            // Current is called before the presses here and in GoOnline and Type, as it is before
            // each Frame in Both, so the presses act on this run when a test holds two games.
            run.Current();
            run.Press(12);   // New Game
            run.Until(() => run.Mode == 3 && run.FindButton(55) >= 0, "Create Your Party");
            run.Press(55);   // Begin
            run.Until(() => run.Mode == 6, "story");
            // The story can span several pages: each pass waits for the next-page button or for
            // the mode to change, and presses only while still in the story, so a story that ends
            // on its own gets no extra press.
            while (run.Mode == 6)
            {
                run.Until(() => run.FindButton(3) >= 0 || run.Mode != 6, "story page");
                if (run.Mode == 6) run.Press(3);   // next page
            }
            run.Until(() => run.Mode == 4 && run.FindButton(18) >= 0, "map");
        }

        static void GoOnline(GameRun run)
        {
            run.Current();
            run.Press(18);      // Online
            run.Press(63, 5);   // Yes, I am 13 or older
            // Values 1 and 2 count as still waiting; the wait ends on 0 for an accepted login or
            // -1 for a refused one, as the two login tests assert.
            run.Until(() => run.Int("waiting_for_login") != 1 && run.Int("waiting_for_login") != 2, "login reply");
        }

        /// <summary>Two games, each on its map and online.</summary>
        static (GameRun, GameRun) TwoOnline()
        {
            // Both games use the same server address from NewGame and both reach the map before
            // either logs in.
            var a = NewGame();
            var b = NewGame();
            ToMap(a);
            ToMap(b);
            GoOnline(a);
            GoOnline(b);
            return (a, b);
        }

        /// <summary>
        /// Reads the chat array by reflection and matches by substring, so a line prefixed with the
        /// sender's name still matches; a chat value that is not an array gives false.
        /// </summary>
        static bool ChatHas(GameRun run, string text) =>
            run.Get("chat") is Array chat && chat.Cast<object>().Any(c => (c.GetType().GetField("text").GetValue(c) as string)?.Contains(text) == true);

        /// <summary>The prompts of the open windows with this title.</summary>
        static IEnumerable<string> Prompts(GameRun run, string title) => ((Array)run.Get("window")).Cast<object>()
            .Where(w => (bool)w.GetType().GetField("active").GetValue(w) && (string)w.GetType().GetField("title").GetValue(w) == title)
            .Select(w => (string)w.GetType().GetField("prompt").GetValue(w));

        /// <summary>The prompt of the open window with this title, or null.</summary>
        static string Window(GameRun run, string title) => Prompts(run, title).FirstOrDefault();

        static void Type(GameRun run, string text)
        {
            run.Current();
            // Each character is typed as key button 34 with the character's index in
            // keyboard_chars, so the text must use only characters that string contains.
            foreach (char c in text) run.Press(34, ((string)run.Get("keyboard_chars")).IndexOf(c));
            run.Press(35);   // Done
        }

        static void Both(GameRun a, GameRun b, Func<bool> done, string what)
        {
            // Frames the two games alternately for up to 600 rounds and stops as soon as done
            // holds; done is checked again afterwards so a timeout fails with the given
            // description.
            for (int i = 0; i < 600 && !done(); i++) { a.Current().Frame(); b.Current().Frame(); }
            Assert.True(done(), "never reached: " + what);
        }

        [Fact]
        public void ToggleGoesOnlineAndOffline()
        {
            var run = NewGame();
            ToMap(run);
            GoOnline(run);
            Assert.Equal(0, run.Int("waiting_for_login"));
            Assert.True(ChatHas(run, "Login Successful!"));
            Assert.Equal(Server.Value.BaseUrl, run.Get("http_server"));
            // Waits for at least one update after login before switching off, so going offline is
            // tried from a running online session.
            run.Until(() => run.Int("http_last_time") > 1 && run.Int("use_online") == 1, "first update");

            // The same button switches off: chat is hidden, use_online drops to 0 and the chat
            // button 19 goes away while the toggle stays.
            run.Press(18);   // Offline
            Assert.Equal(0, run.Int("show_chat"));
            Assert.Equal(0, run.Int("use_online"));
            Assert.True(run.FindButton(19) < 0, "chat buttons gone");
            Assert.True(run.FindButton(18) >= 0, "toggle still there");
        }

        [Fact]
        public void RefusedLoginGoesBackOffline()
        {
            var run = NewGame();
            ToMap(run);
            // A key the server does not accept makes login end at -1, with chat still hidden and a
            // Login Failed window open.
            run.Set("game_key", "not-a-key");
            GoOnline(run);
            Assert.Equal(-1, run.Int("waiting_for_login"));
            Assert.Equal(0, run.Int("show_chat"));
            Assert.NotNull(Window(run, "Login Failed"));
        }

        [Fact]
        public void ChatLineReachesTheOtherPlayer()
        {
            var (a, b) = TwoOnline();
            a.Current().Press(19, 0);   // chat
            Type(a, "HELLO THERE");
            Both(a, b, () => ChatHas(b, "HELLO THERE") && ChatHas(a, "HELLO THERE"), "chat line on both");
            // B shows the line prefixed by A's online name and a colon.
            Assert.True(ChatHas(b, a.Get("online_name") + ": HELLO THERE"));
        }

        [Fact]
        public void OtherPlayerIsSeenAndItsWindowOpens()
        {
            var (a, b) = TwoOnline();
            string key = (string)a.Get("game_key");
            // Searches B's 50 online_pc slots for an active one carrying A's game_key.
            Both(a, b, () => Enumerable.Range(0, 50).Any(i => (int)b.At("online_pc", i, "active") == 1 && (string)b.At("online_pc", i, "key") == key), "A seen by B");
            Assert.NotEqual(a.Get("online_name"), b.Get("online_name"));

            b.Current().Press(31, 0);   // the chat column's list menu: players online
            object F(object o, string field) => o.GetType().GetField(field).GetValue(o);
            object list = null;
            // Waits for button 32, the end of any mode hold and an active Players Online window
            // with status 0; the assignment inside the lambda keeps that window in list on each
            // check.
            Both(a, b, () => b.FindButton(32) >= 0 && (float)b.Of("mode", "hold") <= 0 && (list = ((Array)b.Get("window")).Cast<object>()
                .FirstOrDefault(w => (bool)F(w, "active") && (string)F(w, "title") == "Players Online" && (int)F(w, "status") == 0)) != null, "player list open");
            // The name button's rect is relative to its window, so the window's location plus the
            // button's center gives the screen point; e.g. a window at (100,50) and a button
            // centered at (40,20) give a tap at (140,70).
            var at = ((Rectangle)F(list, "rect")).Location + ((Rectangle)F(((Array)b.Get("button")).GetValue(b.FindButton(32)), "rect")).Center;
            Assert.True(new Rectangle(0, 0, b.Int("GAME_W"), b.Int("GAME_H")).Contains(at), "A's name on screen at " + at);
            b.FrameWith(() => { b.Set("click", 1); b.Set("click_x", at.X); b.Set("click_y", at.Y); });   // tap A's name
            Both(a, b, () => Window(b, (string)a.Get("online_name")) != null, "A's player window");
            var texts = ((Array)b.Get("button")).Cast<object>().Where(x => (bool)x.GetType().GetField("active").GetValue(x))
                .Select(x => (string)x.GetType().GetField("text").GetValue(x)).ToList();
            // The opened window lists A's party: some active button text starts with A's first
            // member's name followed by ", Lv ".
            Assert.Contains(texts, t => t != null && t.StartsWith((string)a.At("pc", 0, "name") + ", Lv "));
        }

        [Fact]
        public void ReplyWithAnotherClientCodeIsNotApplied()
        {
            var (a, b) = TwoOnline();
            b.Press(19, 0);
            Type(b, "PING");
            b.Until(() => ChatHas(b, "PING"), "B's own line");

            a.Current().Frame();
            a.Until(() => a.Int("last_send_dur") == 0, "A sends");   // its reply is read on the next frame
            int chatId = a.Int("last_chat_id");
            // Raising http_client_code while A's request is out means the reply comes back under
            // the old code: http_response holds PING, yet the next frame leaves chat and
            // last_chat_id as they were, and only a later request under the new code brings the
            // line.
            a.Set("http_client_code", a.Int("http_client_code") + 1);
            // Polls for up to 500 times 10 ms, about five seconds, until http_status is 3, after
            // which http_response is read.
            for (int i = 0; i < 500 && a.Int("http_status") != 3; i++) Thread.Sleep(10);
            Assert.Contains("PING", (string)a.Get("http_response"));
            a.Frame();
            Assert.False(ChatHas(a, "PING"));
            Assert.Equal(chatId, a.Int("last_chat_id"));
            a.Until(() => ChatHas(a, "PING"), "the line under the right code");
        }

        [Fact]
        public void CloudSaveImportsOnAnotherDevice()
        {
            var a = NewGame();
            ToMap(a);
            a.Press(4);      // Options
            a.Press(8, 10);  // Enable Cloud Save
            Assert.Equal(1, a.At("setting", 10, "val"));
            a.Press(9);      // Done
            a.Call("open_window", 55, 0);   // the save list, as resting at an inn opens it
            a.Press(73, 0);  // slot 1
            a.Press(63, 1);  // Yes
            a.Until(() => Window(a, "Cloud Save") != null, "cloud notice");
            // save_guid is the code shown in the Cloud Save notice and typed into the second game
            // to import.
            string code = (string)a.Get("save_guid");
            Assert.Contains(code, Window(a, "Cloud Save"));

            var b = NewGame();   // its own, empty storage
            b.Press(10);     // Load Game
            b.Press(29);     // Cloud Save
            b.Press(30);     // Enter Code
            Type(b, code);
            // import_now back at 0 with the game on the map marks a finished import; the first
            // member's name and the zone must match A's.
            b.Until(() => b.Mode == 4 && b.Int("import_now") == 0, "imported game on the map");
            Assert.Equal(a.At("pc", 0, "name"), b.At("pc", 0, "name"));
            Assert.Equal(a.Of("party", "zone"), b.Of("party", "zone"));
        }

        [Fact]
        public void UnknownCloudCodeFailsAndEmptyDoesNothing()
        {
            var run = NewGame();
            run.Press(10);
            run.Press(29);
            run.Press(30);
            // Done on an empty code starts no import, so import_now stays 0.
            run.Press(35);   // Done with no code
            Assert.Equal(0, run.Int("import_now"));
            run.Press(30);
            // An unknown code opens Cloud Import Failed quoting it, and the game stays in mode 2,
            // the title screen it started from.
            Type(run, "ABCDE12345");
            run.Until(() => Window(run, "Cloud Import Failed") != null, "import failure");
            Assert.Contains("ABCDE12345", Window(run, "Cloud Import Failed"));
            Assert.Equal(2, run.Mode);
        }

        [Fact]
        public void AnOldVersionNoticeOpensTheStoreOnUpdate()
        {
            var run = NewGame();
            ToMap(run);
            // Set after this game was built, yet login goes to the new server, which reports
            // 21.4.01 as newest; the next NewGame points the variable back at the shared server.
            Environment.SetEnvironmentVariable("TALRARIO_SERVER", Start("21.4.01").BaseUrl);
            GoOnline(run);
            run.Until(() => run.FindButton(24) >= 0, "Update");
            Assert.Contains(Prompts(run, ""), p => p.StartsWith("A newer version of the game is available") && p.Contains("Newest version: v21.4.01"));
            Assert.Equal(0, run.Int("show_chat"));   // offline
            run.Press(24);
            // Read under its lock: the Update button must have opened StandIn.Store last.
            lock (Launcher.Opened) Assert.Equal(new Uri(StandIn.Store), Launcher.Opened.Last());
        }
    }
}
