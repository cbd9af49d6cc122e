/*
 * Polls the keyboard and mouse each Update and exposes the results as plain fields. The flags are
 * worked out from the state read at the end of the previous call, so they lag one call behind the
 * devices, and on the first call they all read as released.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace LightningCommand
{
    class Input
    {
        public bool escape;
        public bool select;
        public ButtonState leftClick;
        public ButtonState rightClick;
        public bool upArrow;
        public bool downArrow;
        public bool rightArrow;
        public bool leftArrow;
        public Vector2 cursorPos;
        public Vector2 previousCursorPos;
       
        private bool isMouseEnabled;
        private bool isGamePadEnabled;
        private KeyboardState currentKeyboardState;
        private KeyboardState previousKeyboardState;
        private GamePadState currentGamePadState;
        private GamePadState previousGamePadState;
        private MouseState currentMouseState;
        private MouseState previousMouseState;

        public Input()
        {
            isMouseEnabled = false;
            isGamePadEnabled = false;
            escape = false;
            select = false;
            upArrow = false;
            downArrow = false;
            leftArrow = false;
            rightArrow = false;
            cursorPos = Vector2.Zero;
        }

        public void Update(float deltaTime)
        {
            // These flags are cleared and set again on every call, so each stays true on every
            // call while its key is held, not only on the first.
            escape = false;
            select = false;
            upArrow = false;
            downArrow = false;
            leftArrow = false;
            rightArrow = false;

            //Keyboard
            if (currentKeyboardState.IsKeyDown(Keys.Escape)) { escape = true; }
            if (currentKeyboardState.IsKeyDown(Keys.Enter)) { select = true; }
            if (currentKeyboardState.IsKeyDown(Keys.Up)) { upArrow = true; }
            if (currentKeyboardState.IsKeyDown(Keys.Down)) { downArrow = true; }
            if (currentKeyboardState.IsKeyDown(Keys.Left)) { leftArrow = true; }
            if (currentKeyboardState.IsKeyDown(Keys.Right)) { rightArrow = true; }

            //Mouse
            if (currentMouseState.LeftButton == ButtonState.Pressed) 
                { leftClick = ButtonState.Pressed; }
            if (currentMouseState.LeftButton == ButtonState.Released)
                { leftClick = ButtonState.Released; }
            if (currentMouseState.RightButton == ButtonState.Pressed) 
                { rightClick = ButtonState.Pressed; }
            if (currentMouseState.RightButton == ButtonState.Released)
                { rightClick = ButtonState.Released; }
            // previousCursorPos keeps the position from the last call before the new one is
            // stored.
            previousCursorPos = cursorPos;
            cursorPos.X = currentMouseState.X;
            cursorPos.Y = currentMouseState.Y;

            previousKeyboardState = currentKeyboardState;
            previousGamePadState = currentGamePadState;
            previousMouseState = currentMouseState;

            // The devices are read after the flags are set, and the flags use the state read on
            // the previous call.
            currentKeyboardState = Keyboard.GetState();
            currentGamePadState = GamePad.GetState(PlayerIndex.One);
            currentMouseState = Mouse.GetState();
        }
    }
}
