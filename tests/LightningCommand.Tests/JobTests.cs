/*
 * One test a job of the game, each played through the real game by GameDriver.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LightningCommand.Actors;
using LightningCommand.Graphics;
using LightningCommand.Graphics.Particle;
using LightningCommand.Screens;
using Xunit;

namespace LightningCommand.Tests
{
    /// <summary>
    /// Each test plays one job of the game through the real game via GameDriver: the menu, a new
    /// game, firing, kills, impacts, the wave bonus, game over, the high-score table and its
    /// initials, pause and quit. Most tests start from NewGame, which presses Enter on the menu so
    /// play has begun. Setup reaches into the game's private fields by name to park meteorites, set
    /// the score or clear cities. Frames then run at 1/60 s each, and the asserts read the same
    /// fields back. Frame counts are chosen against that step, so 60 frames are one second of game
    /// time.
    /// </summary>
    public class JobTests
    {
        static readonly Point Sight = new Point(300, 200);

        /// <summary>
        /// Enter pressed and released on the fresh menu, whose first item is play, so the returned
        /// game is already in a wave.
        /// </summary>
        static GameDriver NewGame(string highScores = "")
        {
            GameDriver game = new GameDriver(highScores);
            game.Press(Keys.Enter);
            return game;
        }

        /// <summary>
        /// Puts a meteorite just above the ground over the given target, falling.
        /// </summary>
        static Meteorite Falling(GameDriver game, int meteorite, int target)
        {
            // The list's field name is spelt as the game spells it; Get throws if the name does
            // not match.
            Meteorite m = game.Get<List<Meteorite>>("metorites")[meteorite];
            m.targetIndex = target;
            // Targets are spaced 80 pixels apart from x = 160, so target 3 sits at x = 400 and
            // target 5 at x = 560; y = 465 is just above the ground, so one frame of falling at 40
            // reaches it.
            m.Position = new Vector2(160 + target * 80, 465);
            m.Velocity = new Vector2(0, 40);
            return m;
        }

        [Fact]
        public void StartOpensTheWindowOnTheMenu()
        {
            using GameDriver game = new GameDriver();
            // Two frames through MonoGame's own loop, beyond the one GameDriver already ran, so
            // the window and back buffer hold their settled values.
            game.Game.RunOneFrame();
            game.Game.RunOneFrame();

            Assert.Equal("Lightning Command", game.Game.Window.Title);
            PresentationParameters screen = game.Game.GraphicsDevice.PresentationParameters;
            Assert.Equal(new Point(800, 480), new Point(screen.BackBufferWidth, screen.BackBufferHeight));
            Assert.Equal(eGameState.menu, game.State.state);
            Assert.Equal(eMenuItem.play, game.State.menuItem);
            // Sixteen is the number of textures the game loads into ArtManager during content
            // loading.
            Assert.Equal(16, game.Get<ArtManager>("art").textures.Count);
        }

        [Fact]
        public void MenuMovesOnReleaseAndWraps()
        {
            using GameDriver game = new GameDriver();
            // Down held for five frames must not move the selection; it moves only on the frame
            // the key is let go.
            game.Frame(new[] { Keys.Down }, times: 5);
            Assert.Equal(eMenuItem.play, game.State.menuItem);
            game.Frame();
            Assert.Equal(eMenuItem.highscore, game.State.menuItem);

            // From highscore, two Ups pass play and wrap round to the last item, quit; Down from
            // quit wraps back to play.
            game.Press(Keys.Up);
            game.Press(Keys.Up);
            Assert.Equal(eMenuItem.quit, game.State.menuItem);
            game.Press(Keys.Down);
            Assert.Equal(eMenuItem.play, game.State.menuItem);
        }

        [Fact]
        public void PlayResetsAndStartsAWave()
        {
            using GameDriver game = new GameDriver();
            // Dirty state from an imagined earlier game, each piece checked after Enter to prove
            // PLAY resets it.
            game.Set("Score", 300);
            game.Set("Level", 4);
            game.Set("gunActive", false);
            game.Set("Ammo", 0f);
            game.Get<List<bool>>("buildingsActive")[2] = false;

            game.Press(Keys.Enter);

            Assert.Equal(eGameState.play, game.State.state);
            Assert.Equal(0, game.Get<int>("Score"));
            Assert.Equal(1, game.Get<int>("Level"));
            Assert.True(game.Get<bool>("gunActive"));
            Assert.Equal(500f, game.Get<float>("Ammo"));
            Assert.DoesNotContain(false, game.Get<List<bool>>("buildingsActive"));
            List<Meteorite> meteorites = game.Get<List<Meteorite>>("metorites");
            Assert.Equal(4, meteorites.Count);
            Assert.Equal(4, game.Get<int>("MetoritesToClear"));

            // Sixty frames are one second of game time, so the range bounds how far the first
            // meteorite may fall in that second.
            float startY = meteorites[0].Position.Y;
            game.Frame(times: 60);
            Assert.InRange(meteorites[0].Position.Y - startY, 10, 41);
            Assert.NotEmpty(GameDriver.Get<Engine>(meteorites[0], "particleEngine").particles);

            // PLAY during the bonus tally drops the old game's tally.
            foreach (Meteorite m in meteorites)
            {
                // All four meteorites parked still under the sight, so one held shot kills the
                // whole wave and the bonus tally starts.
                m.Position = new Vector2(300, 200);
                m.Velocity = Vector2.Zero;
            }
            game.Frame(mouse: Sight, left: true, times: 30);
            Assert.True(game.Get<bool>("IsScoringLevel"));
            game.Press(Keys.Escape);
            game.Press(Keys.Enter);
            // Ten seconds of frames, long enough for a leftover tally from the old game to add
            // score or raise the level if it were still running.
            game.Frame(times: 600);

            Assert.Equal(1, game.Get<int>("Level"));
            Assert.Equal(0, game.Get<int>("Score"));
            Assert.False(game.Get<bool>("IsScoringLevel"));
            Assert.False(game.Get<bool>("IsStartingNextLevel"));
        }

        [Fact]
        public void HoldingTheButtonFiresAndChargesAFlash()
        {
            using GameDriver game = NewGame();
            // Thirty frames of the left button held at the sight.
            game.Frame(mouse: Sight, left: true, times: 30);

            Assert.Equal(new Vector2(300, 200), game.Get<Vector2>("pos_targeting"));
            WeaponFlash flash = Assert.Single(game.Get<List<WeaponFlash>>("weaponFlashes"));
            Assert.Equal(new Vector2(300, 200), flash.Position);
            Assert.Equal(0.51f, flash.Scale, 3);
            // 500 less 30, one unit spent for each frame the button was held.
            Assert.Equal(470f, game.Get<float>("Ammo"));
            Assert.NotNull(game.Get<LightningBolt>("lightning"));

            // Letting go stops the flash charging and spends no more ammo.
            game.Frame(mouse: Sight);
            Assert.False(flash.IsCharging);
            Assert.Equal(470f, game.Get<float>("Ammo"));
        }

        [Fact]
        public void AFlashKillsAMeteorite()
        {
            using GameDriver game = NewGame();
            Meteorite m = game.Get<List<Meteorite>>("metorites")[0];
            m.Position = new Vector2(300, 200);
            m.Velocity = Vector2.Zero;

            // A single frame of firing at a still meteorite under the sight kills it, worth 25
            // points, and leaves three of the four to clear.
            game.Frame(mouse: Sight, left: true);

            Assert.True(m.IsKilled);
            Assert.Equal(25, game.Get<int>("Score"));
            Assert.Equal(3, game.Get<int>("MetoritesToClear"));
        }

        [Fact]
        public void ImpactDestroysTheTargetCityOrTheGun()
        {
            using GameDriver game = NewGame();
            // Target 3 is the gun and target 5 is the fifth city, index 4, which the asserts below
            // confirm.
            Meteorite m = Falling(game, 0, 3);
            Falling(game, 1, 5);
            game.Frame();

            // After impact a meteorite is moved off screen to (0, -100).
            Assert.Equal(new Vector2(0, -100), m.Position);
            Assert.False(game.Get<bool>("gunActive"));
            Assert.Equal(new[] { true, true, true, true, false, true }, game.Get<List<bool>>("buildingsActive"));
            // One explosion engine for each of the two impacts.
            Assert.Equal(2, game.Get<List<Engine>>("explosionEngine").Count);
            Assert.Equal(2, game.Get<int>("MetoritesToClear"));

            // With the gun destroyed, holding the button makes no flash.
            game.Frame(mouse: Sight, left: true);
            Assert.Empty(game.Get<List<WeaponFlash>>("weaponFlashes"));
        }

        [Fact]
        public void ClearingAWaveScoresTheBonusAndStartsTheNext()
        {
            using GameDriver game = NewGame();
            // Little ammo and one city lost, so the bonus is smaller than a full one.
            game.Set("Ammo", 40f);
            game.Get<List<bool>>("buildingsActive")[0] = false;
            foreach (Meteorite m in game.Get<List<Meteorite>>("metorites"))
            {
                m.Position = new Vector2(300, 200);
                m.Velocity = Vector2.Zero;
            }
            game.Frame(mouse: Sight, left: true);
            // The gun is knocked out after the kills, so the next wave is expected to bring it
            // back.
            game.Set("gunActive", false);

            game.Frame(times: 30);
            Assert.True(game.Get<bool>("IsScoringLevel"));
            // Waits at most ten seconds for the tally to finish and the level to rise, instead of
            // a fixed count.
            for (int frame = 0; frame < 600 && game.Get<int>("Level") == 1; frame++)
                game.Frame();

            Assert.Equal(2, game.Get<int>("Level"));
            // The first term is the four kills at 25 each; the other terms are what the bonus
            // tally adds.
            Assert.Equal(100 + 2 * 25 + 5 * 100, game.Get<int>("Score"));
            Assert.Equal(500f, game.Get<float>("Ammo"));
            Assert.True(game.Get<bool>("gunActive"));
            Assert.Equal(4, game.Get<List<Meteorite>>("metorites").Count);
            Assert.Equal(4, game.Get<int>("MetoritesToClear"));
        }

        [Fact]
        public void LosingTheLastCityEndsOnTheHighScoreTable()
        {
            using GameDriver game = NewGame("AAA\nBBB\n\n900\n100\n");
            List<bool> cities = game.Get<List<bool>>("buildingsActive");
            for (int i = 0; i < 5; i++)
                cities[i] = false;
            // One meteorite left, with MetoritesToClear set to match, so its impact on the last
            // city is the only event.
            game.Get<List<Meteorite>>("metorites").RemoveRange(1, 3);
            game.Set("MetoritesToClear", 1);
            game.Set("Score", 500);
            // Target 6 is the sixth city, index 5, the only one still standing.
            Falling(game, 0, 6);

            game.Frame(times: 2);
            Assert.True(game.Get<bool>("IsGameOver"));
            Assert.Equal(eGameState.play, game.State.state);
            // Game over stays in play state for a while; seven seconds of frames pass before the
            // table shows.
            game.Frame(times: 7 * 60);

            Assert.Equal(eGameState.highscore, game.State.state);
            HighScore table = game.Get<HighScore>("highScoreScreen");
            // The score of 500 slots between 900 and 100, and the table asks for the new entry's
            // initials.
            Assert.Equal(new[] { 900, 500, 100 }, GameDriver.Get<List<int>>(table, "scores"));
            Assert.True(GameDriver.Get<bool>(table, "isAskingName"));
        }

        [Fact]
        public void InitialsAreStoredAndReadBack()
        {
            using GameDriver game = new GameDriver("AAA\n\n900\n");
            // 1000 beats 900, so the new entry goes first in the table.
            game.Get<HighScore>("highScoreScreen").SortNewEntry(1000);
            game.State.state = eGameState.highscore;
            game.Frame();

            game.Press(Keys.Down);
            game.Press(Keys.Right);
            game.Press(Keys.Down);
            game.Frame(new[] { Keys.Enter });

            // The file keeps the names first, then an empty line, then the scores in the same
            // order.
            Assert.Equal(new[] { "BC.", "AAA", "", "1000", "900" }, File.ReadAllLines("highScores.txt"));
            // A new HighScore reads the file back from the same working folder, proving the
            // written layout loads.
            HighScore next = new HighScore();
            Assert.Equal(new[] { "BC.", "AAA" }, GameDriver.Get<List<string>>(next, "names"));
            Assert.Equal(new[] { 1000, 900 }, GameDriver.Get<List<int>>(next, "scores"));
        }

        [Fact]
        public void HighScoreShowsTheTableAndEscapeReturns()
        {
            using GameDriver game = new GameDriver("AAA\nBBB\n\n900\n100\n");
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal(eGameState.highscore, game.State.state);
            Assert.Equal(new[] { "AAA", "BBB" }, GameDriver.Get<List<string>>(game.Get<HighScore>("highScoreScreen"), "names"));

            game.Press(Keys.Escape);
            Assert.Equal(eGameState.menu, game.State.state);
        }

        [Fact]
        public void ControlsScreenAndEscapeReturns()
        {
            using GameDriver game = new GameDriver();
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal(eGameState.credits, game.State.state);

            game.Press(Keys.Escape);
            Assert.Equal(eGameState.menu, game.State.state);
        }

        [Fact]
        public void RightClickPausesAndResumes()
        {
            using GameDriver game = NewGame();
            Meteorite m = game.Get<List<Meteorite>>("metorites")[0];
            game.Frame(right: true);
            Assert.Equal(eGameState.play, game.State.state);
            game.Frame();
            Assert.Equal(eGameState.pause, game.State.state);

            Vector2 frozen = m.Position;
            game.Frame(times: 30);
            Assert.Equal(frozen, m.Position);

            game.Frame(right: true);
            game.Frame(times: 2);
            Assert.Equal(eGameState.play, game.State.state);
            Assert.NotEqual(frozen, m.Position);
        }

        [Fact]
        public void EscapeInPlayReturnsToTheMenuOnRelease()
        {
            using GameDriver game = NewGame();
            game.Frame(new[] { Keys.Escape });
            Assert.Equal(eGameState.play, game.State.state);
            game.Frame();
            Assert.Equal(eGameState.menu, game.State.state);
        }

        [Fact]
        public void QuitWritesTheScoresAndCloses()
        {
            using GameDriver game = new GameDriver("AAA\n\n900\n");
            game.Get<HighScore>("highScoreScreen").SortNewEntry(50);
            bool exiting = false;
            game.Game.Exiting += (sender, args) => exiting = true;

            // Up from play wraps to quit.
            game.Press(Keys.Up);
            game.Frame(new[] { Keys.Enter });
            // One more frame through MonoGame itself, after which the Exiting event is expected to
            // have fired.
            game.Game.RunOneFrame();

            // An entry whose initials were never typed is saved as three dots.
            Assert.Equal(new[] { "AAA", "...", "", "900", "50" }, File.ReadAllLines("highScores.txt"));
            Assert.True(exiting);
        }
    }
}
