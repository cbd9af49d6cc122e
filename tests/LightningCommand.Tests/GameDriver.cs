/*
 * Runs the real game for the tests. It starts LightningCommand in a new empty working folder, with
 * the given highScores.txt, lets MonoGame initialise it and load its content, then plays frames of
 * 1/60 s through the game's own Update and Draw, with the keys and mouse handed to Input in place
 * of the devices. The game's private fields are read and set by name.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LightningCommand.Tests
{
    sealed class GameDriver : IDisposable
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly TimeSpan Step = TimeSpan.FromSeconds(1 / 60.0);

        public readonly LightningCommand Game;
        TimeSpan total;

        public GameDriver(string highScores = "")
        {
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory("lightning").FullName;
            File.WriteAllText("highScores.txt", highScores);
            Game = new LightningCommand();
            Game.RunOneFrame();
        }

        public GameStateManager State => Get<GameStateManager>("gameState");

        public T Get<T>(string field) => Get<T>(Game, field);

        public void Set(string field, object value) => Set(Game, field, value);

        public static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, Members).GetValue(owner);

        public static void Set(object owner, string field, object value) => owner.GetType().GetField(field, Members).SetValue(owner, value);

        /// <summary>
        /// Plays the given number of frames with these keys held, the cursor at mouse and the
        /// buttons as given.
        /// </summary>
        public void Frame(Keys[] keys = null, Point mouse = default, bool left = false, bool right = false, int times = 1)
        {
            Input input = Get<Input>("input");
            for (int i = 0; i < times; i++)
            {
                Set(input, "currentKeyboardState", new KeyboardState(keys ?? new Keys[0]));
                Set(input, "currentMouseState", new MouseState(mouse.X, mouse.Y, 0,
                    left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released,
                    right ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released));
                total += Step;
                GameTime time = new GameTime(total, Step);
                Call("Update", time);
                Call("Draw", time);
            }
        }

        /// <summary>
        /// Presses the key for one frame and lets it go on the next.
        /// </summary>
        public void Press(Keys key)
        {
            Frame(new[] { key });
            Frame();
        }

        void Call(string method, GameTime time) => Game.GetType().GetMethod(method, Members).Invoke(Game, new object[] { time });

        public void Dispose() => Game.Dispose();
    }
}
