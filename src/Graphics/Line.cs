/*
 * Draws a thick line between two points from three sprites: a segment texture stretched from A to
 * B, and an end cap at each end turned to face outward.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LightningCommand.Graphics
{
    public class Line
    {
        public Vector2 A;
        public Vector2 B;
        public Single Thickness;

        public Line() { }

        public Line(Vector2 a, Vector2 b, Single thickness = 1) 
        {
            A = a;
            B = b;
            Thickness = thickness;
        }

        // Tell the spritebatch to draw a line connecting two points, using the
        // angle between them as the rotation.
        public void Draw(SpriteBatch spriteBatch, Color color, ref ArtManager art)
        {
            var edge = B - A;

            var angle = (float)Math.Atan2(edge.Y, edge.X);

            // Thickness 8 gives scale 1 and thickness 4 gives 0.5, applied to the texture height.
            var scale = Thickness / 8;

            // The cap origin is its right edge, halfway down, so the cap drawn at A extends back
            // behind A; the cap at B is turned by pi, so it extends past B.
            var LightningCapOrigin = new Vector2(art.textures["lightningCap"].Width, art.textures["lightningCap"].Height / 2f);
            var LightningSegOrigin = new Vector2(0f, art.textures["lightningSeg"].Height / 2f);
            // The segment origin is its left edge, so stretching X by the edge length carries the
            // segment from A toward B.
            var cylinderScale = new Vector2(edge.Length(), scale);

            spriteBatch.Draw(art.textures["lightningSeg"], A, null, color, angle, LightningSegOrigin, cylinderScale, SpriteEffects.None, 0);
            spriteBatch.Draw(art.textures["lightningCap"], A, null, color, angle, LightningCapOrigin, scale, SpriteEffects.None, 0);
            spriteBatch.Draw(art.textures["lightningCap"], B, null, color, angle + (float)Math.PI, LightningCapOrigin, scale, SpriteEffects.None, 0);
        }
    }
}
