/*
 * Holds the state of one sprite particle. Update moves it by its velocity and spin once per call
 * and takes updateSpeed off its remaining duration; Draw draws it rotated and scaled about the
 * centre of its texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LightningCommand.Graphics.Particle
{
    public class Particle
    {
        public Texture2D Texture { get; set; }
        public Vector2 Position { get; set; }

        public Vector2 Velocity { get; set; }

        public float Angle { get; set; }

        public float AngularVelocity { get; set; }

        public Color Tint { get; set; }

        public float Size { get; set; }

        public int Duration { get; set; }

        public Particle(Texture2D texture, Vector2 position, Vector2 velocity, float angle, float angularVelocity, Color tint, float size, int duration)
        {
            this.Texture = texture;
            this.Position = position;
            this.Velocity = velocity;
            this.Angle = angle;
            this.AngularVelocity = angularVelocity;
            this.Tint = tint;
            this.Size = size;
            this.Duration = duration;
        }

        public void Update(int updateSpeed)
        {
            // Only the lifetime scales with updateSpeed; position and angle move by one step per
            // call whatever its value.
            this.Duration = this.Duration - updateSpeed;
            this.Position = this.Position + this.Velocity;
            this.Angle = this.Angle + this.AngularVelocity;
        }



        public void Draw(ref SpriteBatch spriteBatch)
        {
            Rectangle sourceRectangle = new Rectangle(0, 0, Texture.Width, Texture.Height);


            // Integer division puts the origin half a pixel off centre for textures with odd width
            // or height.
            Vector2 origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
            spriteBatch.Draw(Texture, Position, sourceRectangle, Tint, Angle, origin, Size, SpriteEffects.None, 0f);
        }
    }
}
