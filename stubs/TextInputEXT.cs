// Stand-in for FNA's TextInputEXT: hands on MonoGame's GameWindow.TextInput characters (including
// backspace '\b' and enter '\r') while text input is started.
using System;

namespace Microsoft.Xna.Framework.Input
{
    public static class TextInputEXT
    {
        static bool started;

        public static event Action<char> TextInput;

        public static void StartTextInput()
        {
            started = true;
        }

        public static void StopTextInput()
        {
            started = false;
        }

        /// <summary>
        /// Called once by the game at start to listen to its window.
        /// </summary>
        internal static void Attach(GameWindow window)
        {
            window.TextInput += (sender, e) =>
            {
                if (started && TextInput != null)
                    TextInput(e.Character);
            };
        }
    }
}
