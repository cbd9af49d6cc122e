/*
 * A lightning bolt between two points, drawn as a jagged chain of Line segments. Both ends lie
 * exactly on the given points; the points between them are spaced evenly along the straight path
 * and pushed sideways by a random amount. Each Update fades the bolt a step, so a bolt that is not
 * made anew is gone from the screen eight updates later.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LightningCommand.Graphics
{
    class LightningBolt
    {
        #region Private Fields

        private static Random random = new Random();
        private List<Line> segments;
        private float alpha;

        // One segment per this many pixels of path, each point moved up to this far sideways.
        private const float SegmentLength = 20;
        private const float Jaggedness = 10;
        private const float FadePerUpdate = 0.125f;
        private const float Thickness = 4;

        #endregion

        #region Constructor

        public LightningBolt(Vector2 source, Vector2 destination)
        {
            segments = new List<Line>();
            alpha = 1;

            Vector2 path = destination - source;
            int count = Math.Max(1, (int)(path.Length() / SegmentLength));
            Vector2 normal = new Vector2(-path.Y, path.X);
            if (normal != Vector2.Zero)
                normal.Normalize();

            Vector2 previous = source;
            for (int i = 1; i < count; i++)
            {
                float sideways = Jaggedness * (float)(random.NextDouble() * 2 - 1);
                Vector2 point = source + path * ((float)i / count) + normal * sideways;
                segments.Add(new Line(previous, point, Thickness));
                previous = point;
            }
            segments.Add(new Line(previous, destination, Thickness));
        }

        #endregion

        #region Update and Draw

        public void Update()
        {
            alpha -= FadePerUpdate;
        }

        public void Draw(SpriteBatch spriteBatch, ref ArtManager art)
        {
            if (alpha <= 0)
                return;

            foreach (Line segment in segments)
            {
                segment.Draw(spriteBatch, Color.White * alpha, ref art);
            }
        }

        #endregion
    }
}
