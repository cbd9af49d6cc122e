/*
 * Tests of the rules that the jobs rest on, on the game's classes alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LightningCommand.Actors;
using LightningCommand.Graphics;
using LightningCommand.Graphics.Particle;
using LightningCommand.Screens;
using Xunit;

namespace LightningCommand.Tests
{
    /// <summary>
    /// Tests single classes without the game running: high-score sorting and initials, the
    /// explosion particle engine, the weapon flash, a falling meteorite and the lightning bolt.
    /// Updates are driven directly with chosen time steps, and private state is read through
    /// GameDriver's field access.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Each table gets its own temporary working folder, because HighScore reads highScores.txt
        /// from the current directory.
        /// </summary>
        static HighScore Table(string highScores)
        {
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory("lightning").FullName;
            File.WriteAllText("highScores.txt", highScores);
            return new HighScore();
        }

        [Fact]
        public void HighScoreSortKeepsTheTopFour()
        {
            // Four names, an empty line, then four scores: a full table.
            const string full = "A\nB\nC\nD\n\n90\n70\n50\n30\n";
            HighScore tie = Table(full);
            // A tie goes below the existing 70, at index 2; C and 50 shift down and D with 30
            // falls off the four.
            tie.SortNewEntry(70);
            Assert.Equal(new[] { "A", "B", "", "C" }, GameDriver.Get<List<string>>(tie, "names"));
            Assert.Equal(new[] { 90, 70, 70, 50 }, GameDriver.Get<List<int>>(tie, "scores"));
            Assert.Equal(2, GameDriver.Get<int>(tie, "newEntryIndex"));

            HighScore low = Table(full);
            // 10 is below every score in a full table, so nothing changes and no name is asked.
            low.SortNewEntry(10);
            Assert.Equal(new[] { 90, 70, 50, 30 }, GameDriver.Get<List<int>>(low, "scores"));
            Assert.False(GameDriver.Get<bool>(low, "isAskingName"));

            // With one entry there is room, so even a low score is added at the end.
            HighScore room = Table("A\n\n90\n");
            room.SortNewEntry(10);
            Assert.Equal(new[] { "A", "" }, GameDriver.Get<List<string>>(room, "names"));
            Assert.Equal(new[] { 90, 10 }, GameDriver.Get<List<int>>(room, "scores"));
            Assert.True(GameDriver.Get<bool>(room, "isAskingName"));
        }

        [Fact]
        public void InitialsWrapAndShareTheLetter()
        {
            HighScore table = Table("");
            table.SortNewEntry(10);
            Input input = new Input();

            // Up twice on the first letter gives Z; Left from the first slot wraps to the last,
            // which takes the same letter, leaving the middle as a dot.
            input.upArrow = true;
            table.Update(input);
            table.Update(input);
            input.upArrow = false;
            input.leftArrow = true;
            table.Update(input);
            input.leftArrow = false;
            input.select = true;
            table.Update(input);

            Assert.Equal(new[] { "Z.Z" }, GameDriver.Get<List<string>>(table, "names"));
        }

        [Fact]
        public void ExplosionMakesFiftyParticlesAndNeverRefills()
        {
            // One null texture is enough, since only Update runs.
            Engine explosion = new Engine(new List<Texture2D> { null }, Vector2.Zero, Engine.ParticleType.explosion);
            for (int i = 0; i < 124; i++)
                explosion.Update(1);
            // After 124 steps the engine holds fifty particles, and it adds no more.
            Assert.Equal(50, explosion.particles.Count);

            for (int i = 0; i < 200; i++)
                explosion.Update(1);
            Assert.Empty(explosion.particles);
            // With every particle gone, the engine still reports itself active.
            Assert.True(explosion.IsActive);
        }

        [Fact]
        public void FlashChargesToTwoThenFadesOut()
        {
            WeaponFlash flash = new WeaponFlash(Vector2.Zero);
            // 2.5 units of charging, yet the scale stops at 2.
            for (int i = 0; i < 5; i++)
                flash.Update(0.5f);
            Assert.Equal(2f, flash.Scale);

            flash.IsCharging = false;
            // Fading lasts just over four units: active after 4.0, gone after 4.1, with the scale
            // kept at 2.
            for (int i = 0; i < 4; i++)
                flash.Update(1f);
            Assert.True(flash.IsActive);
            flash.Update(0.1f);
            Assert.False(flash.IsActive);
            Assert.Equal(2f, flash.Scale);
        }

        [Fact]
        public void MeteoriteStopsAtTheGround()
        {
            ArtManager art = new ArtManager();
            // Null textures under the two keys Initialize looks up.
            art.textures["dot"] = null;
            art.textures["flare_sm"] = null;
            Meteorite meteorite = new Meteorite(new Vector2(100, 400), new Vector2(100, 600));
            meteorite.Initialize(ref art);

            // Three seconds of game time, more than enough to reach the ground from y = 400.
            for (int i = 0; i < 180; i++)
                meteorite.Update(1 / 60f);

            Assert.Equal(100, meteorite.Position.X);
            Assert.InRange(meteorite.Position.Y, 466, 467);
        }

        [Fact]
        public void BoltRunsJaggedFromGunToSightAndFades()
        {
            Vector2 gun = new Vector2(400, 440), sight = new Vector2(300, 200);
            LightningBolt bolt = new LightningBolt(gun, sight);
            List<Line> segments = GameDriver.Get<List<Line>>(bolt, "segments");

            Assert.Equal(gun, segments[0].A);
            Assert.Equal(sight, segments[segments.Count - 1].B);
            for (int i = 1; i < segments.Count; i++)
                Assert.Equal(segments[i - 1].B, segments[i].A);
            // The path is (-100, -240), 260 long, giving 13 segments; (240, -100) is its
            // perpendicular, the same normal the constructor uses.
            Vector2 across = Vector2.Normalize(new Vector2(240, -100));
            // At least one inner point must sit more than half a pixel off the straight line.
            Assert.Contains(segments, s => Math.Abs(Vector2.Dot(s.B - gun, across)) > 0.5f);

            // Seven fades of 0.125 leave alpha at 0.125; the eighth brings it to 0.
            for (int i = 0; i < 7; i++)
                bolt.Update();
            Assert.True(GameDriver.Get<float>(bolt, "alpha") > 0);
            bolt.Update();
            Assert.True(GameDriver.Get<float>(bolt, "alpha") <= 0);
        }
    }
}
