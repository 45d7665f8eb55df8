// Stand-in for the device's touch screen. MonoGame DesktopGL turns no pointer into touches, so
// the pointer's left button is handed to the game's touch panel as the finger, each frame.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Android.Views
{
    class TouchScreen : GameComponent
    {
        static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) });
        bool down;

        public TouchScreen(Game game) : base(game) { }

        // The game that the activity has just created.
        public static void Attach()
        {
            var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            game.Components.Add(new TouchScreen(game));
        }

        public override void Update(GameTime gameTime)
        {
            var mouse = Mouse.GetState();
            bool pressed = mouse.LeftButton == ButtonState.Pressed;
            if (pressed || down)
            {
                var state = !down ? TouchLocationState.Pressed : pressed ? TouchLocationState.Moved : TouchLocationState.Released;
                AddEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y) });
            }
            down = pressed;
        }
    }
}
