/*
 * A flash sprite that grows while charging and then fades out. While IsCharging is true, Scale
 * grows by deltaTime up to 2 and the timer stays at 4, so the colour stays full white. Once
 * IsCharging is set false, the timer counts down from 4, the shade dims in step, and IsActive
 * turns false when the timer goes below zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LightningCommand.Graphics
{
    class WeaponFlash
    {
        private float timer;
        private Color color;

        public Vector2 Position { get; set; }
        public float Scale { get; set; }
        public bool IsActive { get; set; }
        public bool IsCharging { get; set; }

        public WeaponFlash(Vector2 position)
        {
            Position = position;
            Scale = 0.01f;
            IsActive = true;
            IsCharging = true;
            timer = 4;
            color = new Color(1f, 1f, 1f);
        }

        public void Update(float deltaTime)
        {
            if (IsCharging)
            {
                // With deltaTime 0.5, the scale goes from 0.01 to the cap of 2 in four calls.
                Scale = Scale + deltaTime;
                if (Scale > 2) { Scale = 2; }
            }
            else
            {
                timer = timer - deltaTime;
            }

            if (timer < 0) { IsActive = false;  }

            // The shade is timer / 4: 4 gives white, 2 gives mid grey 0.5, and values near 0 give
            // black.
            float shade = timer / 4;
            color = new Color(shade, shade, shade);
        }

        public void Draw(SpriteBatch spriteBatch, ref ArtManager art)
        {
            Vector2 origin = new Vector2(art.textures["explosion"].Width / 2f, art.textures["explosion"].Height / 2f);
            Rectangle sourceRectangle = new Rectangle(0, 0, art.textures["explosion"].Width, art.textures["explosion"].Height);
            spriteBatch.Draw(art.textures["explosion"], Position, sourceRectangle, color, 0.0f, origin, Scale, SpriteEffects.None, 0f);
        }
    }
}
