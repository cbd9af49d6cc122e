/*
 * Each Meteorite moves in a straight line at a fixed speed toward a target point, leaves a
 * particle trail and is drawn as a tinted flare over that trail. The constructor sets the starting
 * position and velocity. Initialize must run before Update or Draw, because it creates the
 * particle engine that both use. The owner can reassign Position and Velocity at any time, and the
 * trail follows Position on the next Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LightningCommand.Graphics.Particle;

namespace LightningCommand.Actors
{
    class Meteorite
    {
        #region Private Fields

        float speed = 40f;
        Engine particleEngine;

        #endregion

        #region Properties

        public Vector2 Position { get; set; }
        public Vector2 Velocity { get; set; }
        public bool IsKilled { get; set; }
        public int targetIndex { get; set; }

        #endregion

        #region Constructor

        public Meteorite(Vector2 position, Vector2 target)
        {
            this.Position = position;
            this.Velocity = Vector2.Normalize(target - position) * this.speed;
        }

        #endregion

        #region Content Loading and Unloading

        public void Initialize(ref ArtManager art)
        {
            List<Texture2D> textures = new List<Texture2D>();
            textures.Add(art.textures["dot"]);
            textures.Add(art.textures["flare_sm"]);

            particleEngine = new Engine(textures, Position, Engine.ParticleType.trail);
			IsKilled = false;
        }

        #endregion

        #region Update and Draw

        public void Update(float deltaTime)
        {
			// Movement stops once Y reaches 466, just past the 465 line the owner treats as ground
			// impact. A meteorite parked there, or one whose velocity is zero, stays still but
			// keeps emitting trail particles.
			if(Position.Y < 465+1)
            {
                Position += Velocity * deltaTime;
                particleEngine.EmitterLocation = Position;
            }

            // A killed meteorite emits three trail particles per frame instead of one.
            int particlesToCreate = 1;
            if (IsKilled)
                particlesToCreate = 3;

            particleEngine.Update(particlesToCreate);
        }

        public void Draw(SpriteBatch spriteBatch, ref ArtManager art)
        {
            particleEngine.Draw(spriteBatch);

            Rectangle sourceRectangle = new Rectangle(0, 0, art.textures["flare_sm"].Width, art.textures["flare_sm"].Height);
            Vector2 origin = new Vector2((float)art.textures["flare_sm"].Width / 2, (float)art.textures["flare_sm"].Height / 2);
            spriteBatch.Draw(art.textures["flare_sm"], Position, sourceRectangle, new Color(1, 1, 0.8f), 0, origin, 1.6f, SpriteEffects.None, 0);
        }

        #endregion
    }
}
