using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using TalraRio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
[assembly: Xunit.TestCollectionOrderer("TalraRio.Tests.StartFirst", "TalraRio.Tests")]

namespace TalraRio.Tests
{
    /// <summary>
    /// The start test runs the game's own loop, which stops on Exit only while it is the one game
    /// of the process, so its class runs before the others.
    /// </summary>
    public class StartFirst : Xunit.ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(
            System.Collections.Generic.IEnumerable<Xunit.Abstractions.ITestCollection> collections)
            => collections.OrderBy(c => c.DisplayName.Contains(nameof(StartTests)) ? 0 : 1);
    }

    /// <summary>
    /// One game, started the way the program starts it, stepped frame by frame with a fixed frame
    /// time. Game1's members are private, so they are reached by name.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        public readonly Game1 G;
        double total;
        // A game the garbage collector finalizes frees its graphics and sound from the wrong
        // thread and brings the process down, so every game is kept until the tests end.
        static readonly System.Collections.Generic.List<Game1> Kept = new System.Collections.Generic.List<Game1>();

        [ModuleInitializer]
        internal static void OwnStorage()
        {
            // The game's saves go to a folder of the tests' own, never the player's.
            var dir = Path.Combine(Path.GetTempPath(), "talrario-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
        }

        /// <summary>
        /// MonoGame takes the first thread that used it for the device's UI thread; the test
        /// runner moves between threads, so each game tells it which thread it runs on.
        /// </summary>
        public static void UseThisThread()
        {
            typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetField("_mainThreadId", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, Environment.CurrentManagedThreadId);
        }

        public static void ClearStorage()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (var f in store.GetFileNames("*")) store.DeleteFile(f);
        }

        /// <summary>Starts a game; clearStorage false keeps what an earlier game wrote.</summary>
        public GameRun(bool clearStorage = true, int seed = 1)
        {
            if (clearStorage) ClearStorage();
            UseThisThread();
            G = new Game1();
            Kept.Add(G);
            G.RunOneFrame();   // Initialize and LoadContent, then one frame
            Set("random", new Random(seed));
            Until(() => Int("load_complete") == -1 && Mode == 2, "start-up");
        }

        /// <summary>Wraps a game that something else started.</summary>
        public GameRun(Game1 game) { G = game; Kept.Add(G); }

        public object Get(string name) => Member(name) is FieldInfo f ? f.GetValue(G) : ((PropertyInfo)Member(name)).GetValue(G);
        public int Int(string name) => Convert.ToInt32(Get(name));
        public void Set(string name, object value) => ((FieldInfo)Member(name)).SetValue(G, value);
        MemberInfo Member(string name) => typeof(Game1).GetMember(name, All).First();

        public object Call(string name, params object[] args)
        {
            var m = typeof(Game1).GetMethods(All).First(x => x.Name == name && x.GetParameters().Length >= args.Length
                && x.GetParameters().Skip(args.Length).All(p => p.IsOptional));
            var full = args.Concat(m.GetParameters().Skip(args.Length).Select(p => p.DefaultValue)).ToArray();
            try { return m.Invoke(G, full); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>A field of an element of one of Game1's arrays of structs, e.g. At("pc", 0, "level").</summary>
        public object At(string array, int i, string field)
        {
            var a = (Array)Get(array);
            var e = a.GetValue(i);
            return e.GetType().GetField(field).GetValue(e);
        }

        public void SetAt(string array, int i, string field, object value)
        {
            var a = (Array)Get(array);
            var e = a.GetValue(i);
            e.GetType().GetField(field).SetValue(e, value);
            a.SetValue(e, i);
        }

        /// <summary>A field of one of Game1's struct fields, e.g. Of("party", "zone").</summary>
        public object Of(string structField, string field)
        {
            var s = Get(structField);
            return s.GetType().GetField(field).GetValue(s);
        }

        public int Mode => Convert.ToInt32(Of("mode", "id"));

        /// <summary>One frame: Update and Draw, frameTime seconds after the last.</summary>
        public void Frame(float frameTime = 1 / 30f)
        {
            var gt = new GameTime(TimeSpan.FromSeconds(total += frameTime), TimeSpan.FromSeconds(frameTime));
            FrameworkDispatcher.Update();   // as Game.Tick does before Update: finished sounds go back to the pool
            typeof(Game1).GetMethod("Update", All).Invoke(G, new object[] { gt });
            typeof(Game1).GetMethod("Draw", All).Invoke(G, new object[] { gt });
        }

        public void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public void Until(Func<bool> done, string what, int frames = 600)
        {
            for (int i = 0; i < frames && !done(); i++) Frame();
            if (!done()) throw new Xunit.Sdk.XunitException("never reached: " + what + " (mode " + Mode + ")");
        }

        /// <summary>Index of the active button of this type (and val1, when given), or -1.</summary>
        public int FindButton(int type, int? val1 = null)
        {
            var buttons = (Array)Get("button");
            for (int i = 0; i < buttons.Length; i++)
            {
                var b = buttons.GetValue(i);
                var t = b.GetType();
                if (!(bool)t.GetField("active").GetValue(b) || (int)t.GetField("type").GetValue(b) != type) continue;
                var val = t.GetField("val").GetValue(b);
                if (val1 == null || (int)val.GetType().GetField("val1").GetValue(val) == val1) return i;
            }
            return -1;
        }

        /// <summary>Presses a button as a tap does: do_button with its values, window and index.</summary>
        public void Press(int type, int? val1 = null)
        {
            int i = FindButton(type, val1);
            if (i < 0) throw new Xunit.Sdk.XunitException("no button of type " + type + (val1 == null ? "" : " val1 " + val1) + " (mode " + Mode + ")");
            var b = ((Array)Get("button")).GetValue(i);
            var val = b.GetType().GetField("val").GetValue(b);
            object V(string n) => val.GetType().GetField(n).GetValue(val);
            Call("do_button", type, V("val1"), V("val2"), V("val3"), V("sval"), WindowOf(i), i);
            Frame();
        }

        int WindowOf(int b)
        {
            var windows = (Array)Get("window");
            for (int w = 0; w < windows.Length; w++)
            {
                var win = windows.GetValue(w);
                if (!(bool)win.GetType().GetField("active").GetValue(win)) continue;
                if (((int[])win.GetType().GetField("button_list").GetValue(win)).Contains(b)) return w;
            }
            return -1;
        }

        /// <summary>
        /// One frame in which input sets the input state (click, click_x/y, input_button) after
        /// get_input has read the touch screen, as get_input leaves it for a touch.
        /// </summary>
        public void FrameWith(Action input, float frameTime = 1 / 30f)
        {
            var gt = new GameTime(TimeSpan.FromSeconds(total += frameTime), TimeSpan.FromSeconds(frameTime));
            FrameworkDispatcher.Update();
            Call("get_input");
            input();
            Call("game_loop", (float)total, frameTime);
            typeof(Game1).GetMethod("Draw", All).Invoke(G, new object[] { gt });
        }

        public static string ReadStored(string key) => Game1.ReadStringFromDisk(key, null);

        // MonoGame shuts sound down with a disposed game and cannot start it again in the same
        // process, so the games stay until the tests end.
        public void Dispose() { }

        /// <summary>
        /// Makes this game's GL context the current one; tests that step two games in turn call it
        /// before stepping the other game (each game draws into targets of its own context).
        /// </summary>
        public GameRun Current()
        {
            var context = typeof(Microsoft.Xna.Framework.Graphics.GraphicsDevice).GetProperty("Context", All).GetValue(G.GraphicsDevice);
            var window = typeof(Game).Assembly.GetType("MonoGame.OpenGL.WindowInfo").GetConstructor(new[] { typeof(IntPtr) }).Invoke(new object[] { G.Window.Handle });
            context.GetType().GetMethod("MakeCurrent").Invoke(context, new[] { window });
            return this;
        }
    }
}
