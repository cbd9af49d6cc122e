/*
 * Spawns, ages and draws the particles of one emitter, either a trail or an explosion. Each Update
 * may add new particles, then moves and shrinks every particle and removes those whose duration or
 * size has run out. An explosion emitter makes at most 50 particles over its whole life and sets
 * IsActive once it makes its first one; nothing here clears IsActive. Draw only draws the current
 * list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LightningCommand.Graphics.Particle
{
    public class Engine
    {
        public enum ParticleType { trail, explosion }
        public Vector2 EmitterLocation { get; set; }
        public ParticleType Type { get; set; }
        public List<Texture2D> textures;
        public List<Particle> particles;
        public bool IsActive;

        private Random random;
        /// <summary>
        /// This cap counts every explosion particle ever made by this emitter, not the live ones,
        /// so an explosion never refills once it reaches 50.
        /// </summary>
        private int maxExplosionParticles = 50;
        private int numExplosionParticles;
        
        public Engine(List<Texture2D> textures, Vector2 location, ParticleType type)
        {
            this.EmitterLocation = location;
            this.Type = type;
            this.textures = textures;
            this.particles = new List<Particle>();
            this.random = new Random();
            numExplosionParticles = 0;
            IsActive = false;
        }
        private Particle GenerateNewTrailParticle()
        {
            Texture2D texture = textures[random.Next(textures.Count)];
            Vector2 position = EmitterLocation;
            Vector2 velocity = new Vector2(0f, 0f);
            float angle = 0;
            // The spin per update lies in [-0.1, 0.1).
            float angularVelocity = 0.1f * (float)(random.NextDouble() *2 - 1);
            Color color = new Color(0.9f, 0.7f, 0.0f);
            // The starting size lies in [0.25, 1.25); the lifetime below lies in 80..419.
            float size = (float)random.NextDouble() + 0.25f;
            int ttl = 80 + random.Next(340);
            return new Particle(texture, position, velocity, angle, angularVelocity, color, size, ttl);
        }
        private Particle GenerateNewExplosionParticle()
        {
            IsActive = true;
            numExplosionParticles++;
            Texture2D texture = textures[random.Next(textures.Count)];
            Vector2 position = EmitterLocation;
            // X speed lies in [-1, 1) and Y speed in (-3, 0], so pieces fly upward on screen
            // before the pull added in Update turns them down.
            Vector2 velocity = new Vector2(1f * (float)(random.NextDouble() * 2 - 1), -(float)(random.NextDouble()*3));
            float angle = 0;
            float angularVelocity = 0.1f * (float)(random.NextDouble() * 2 - 1);
            // Green is clamped to 0.7, with red 1 and blue 0.1, so colours range from red toward
            // orange.
            float green = (float)random.NextDouble();
            if (green > 0.7f)
            {
                green = 0.7f;
            }
            Color color = new Color(1f, green, 0.1f);
            float size = 1f;
            int ttl = 240;
            return new Particle(texture, position, velocity, angle, angularVelocity, color, size, ttl);
        }
        public void Update(int updateSpeed)
        {
            int total;
            // About one call in five spawns. An explosion adds five particles on such a call, so
            // its 50-particle cap is reached after ten spawning calls, about 50 updates on
            // average.
            if ((float)random.NextDouble() > 0.8f) 
            {
                total = 1;
                if (this.Type == ParticleType.explosion)
                {
                    total = 5;
                }
                for (int i = 0; i < total; i++)
                {
                    switch (this.Type)
                    {
                        default:
                            break;
                        case ParticleType.trail:
                            particles.Add(GenerateNewTrailParticle());
                            break;
                        case ParticleType.explosion:
                            if (numExplosionParticles < maxExplosionParticles)
                            {
                                particles.Add(GenerateNewExplosionParticle());
                            }
                            break;
                    }
                } 
            } else {
                //continue trail
                switch (this.Type)
                {
                    default:
                        break;
                    case ParticleType.trail:
                        // On the other calls a trail still adds one dim, non-spinning particle
                        // from the first texture that lasts 700; an explosion adds nothing.
                        particles.Add(new Particle(textures[0], EmitterLocation, new Vector2(0f), 0, 0, new Color(0.4f, 0.4f, 0.1f), 0.9f, 700));
                        break;
                }
            }
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Update(updateSpeed);
                switch (this.Type)
                {
                    case ParticleType.trail:
                        // Trail particles shrink 0.002 per update, so a 0.9 particle falls below
                        // zero after 450 updates; explosion pieces shrink 0.008, so size 1 runs
                        // out after 125 updates, before a 240 lifetime ends when updateSpeed is 1.
                        particles[i].Size = particles[i].Size - 0.002f;
                        break;
                    case ParticleType.explosion:
                        particles[i].Size = particles[i].Size - 0.008f;
                        // Each update adds 0.035 of downward pull, damps X speed by 2%, and caps
                        // the falling speed at 0.6.
                        particles[i].Velocity = particles[i].Velocity + new Vector2(0f, 0.035f);
                        particles[i].Velocity = particles[i].Velocity * new Vector2(0.98f, 1f);
                        if (particles[i].Velocity.Y > 0.6f)
                        {
                            particles[i].Velocity = new Vector2(particles[i].Velocity.X, 0.6f);
                        }
                        break;
                }
                if (particles[i].Duration <= 0 || particles[i].Size < 0)
                {
                    // Stepping i back after removal keeps the element that slid into slot i from
                    // being skipped.
                    particles.RemoveAt(i);
                    i--;
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                particles[i].Draw(ref spriteBatch);
            }
        }
    }
}
