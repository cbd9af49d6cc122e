/*
 * Runs the game loop: menu, high-score and controls screens, and a play field where held mouse
 * clicks fire lightning at falling meteorites that target six cities and a central gun. Update
 * reads input through GameStateManager, handles a reset request and plays the flagged sounds. Only
 * in the play state does it run targeting, enemy movement and one step of the current coroutine.
 * The GameOver and ScoreLevel coroutines each advance one yield per frame and report completion
 * through coroutineIsFinished, which Update also checks for game over. Draw both renders and does
 * some game work: it recounts NumCities, which ScoreLevel reads, and it handles high-score screen
 * input.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LightningCommand.Graphics;
using LightningCommand.Actors;
using LightningCommand.Graphics.Particle;
using LightningCommand.Screens;
using System.Collections;
using System.Runtime.InteropServices;

namespace LightningCommand
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class LightningCommand : Microsoft.Xna.Framework.Game
    {
        #region Private Fields

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        ArtManager art;
        Input input;

        GameStateManager gameState;

        /// <summary>
        /// The running GameOver or ScoreLevel enumerator. Update calls MoveNext on it once per
        /// frame and clears it when coroutineIsFinished is set.
        /// </summary>
        IEnumerator<bool> coroutine;
        /// <summary>
        /// Set false when a coroutine starts and true at its last step. It then stays true until
        /// the next coroutine starts.
        /// </summary>
        bool coroutineIsFinished;
        bool IsGameOver;
        bool IsScoringLevel;
        bool IsStartingNextLevel;

        int Level = 1;
        int NumCities = 6;
        /// <summary>
        /// Ammo drops by one for every frame the button is held, not once per click.
        /// </summary>
        float Ammo = 500;

        /// <summary>
        /// A reused pool. Meteorites that land or are shot are parked above the screen, then
        /// re-aimed by BeginLevel rather than recreated.
        /// </summary>
        List<Meteorite> metorites;
        List<WeaponFlash> weaponFlashes;
        bool isWeaponTriggered;
        List<Engine> explosionEngine;

        /// <summary>
        /// Indexed in step with buildingsActive, six entries each. The gun is not in these lists
        /// and is tracked by gunActive.
        /// </summary>
        List<Vector2> buildings;
        List<bool> buildingsActive;
        bool gunActive;

        List<SoundEffect> soundFX;
        LightningBolt lightning;
        Vector2 pos_targeting;
        /// <summary>
        /// Cycles 0 to 3 while firing, so the lightning bolt is rebuilt on every fourth held frame.
        /// </summary>
        int refreshCounter = 0;

        int Score = 0;
        int MetoritesToClear = 0;

        Random random;
        SpriteFont font_debug;
        SpriteFont font_level;
        SpriteFont font_score;

        int AmmoScore = 0;
        int CityScore = 0;

        HighScore highScoreScreen;

        #endregion

        #region Private Function Imports

        [DllImport("user32.dll")]
        static extern bool SetCursorPos(int X, int Y);

        [DllImport("user32.dll")]
        static extern bool GetWindowRect(IntPtr hwnd, out Rectangle rect);

        [DllImport("user32.dll")]
        static extern bool ClientToScreen(IntPtr hwnd, ref Point pt);

        #endregion

        #region Constructor

        public LightningCommand()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        #endregion

        #region Initialization and Load Content

        /// <summary>
        /// LightningCommand App events
        /// </summary>
        protected override void OnActivated(object sender, EventArgs args)
        {
            Window.Title = "Active App";
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            Window.Title = "Deactivated App";
            base.OnDeactivated(sender, args);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            input = new Input();

            gameState = new GameStateManager();

            random = new Random();
            pos_targeting = Vector2.Zero;

            metorites = new List<Meteorite>();
            weaponFlashes = new List<WeaponFlash>();
            explosionEngine = new List<Engine>();

            buildings = new List<Vector2>();
            buildings.Add(new Vector2(119, 375));
            buildings.Add(new Vector2(199, 375));
            buildings.Add(new Vector2(279, 375));
            buildings.Add(new Vector2(439, 375));
            buildings.Add(new Vector2(519, 375));
            buildings.Add(new Vector2(599, 375));

            buildingsActive = new List<bool>();
            buildingsActive.Add(true);
            buildingsActive.Add(true);
            buildingsActive.Add(true);
            buildingsActive.Add(true);
            buildingsActive.Add(true);
            buildingsActive.Add(true);

            gunActive = true;

            highScoreScreen = new HighScore();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            art = new ArtManager();
            string[] textureFileNames = new string[16] { 
                "targetingSight",
                "dot", "lightningCap", "lightningSeg", "flare_sm",
				"explosion",
				"building_01", "building_02", "building_trim", "gun",
				"sceneBkg_01", 
                "UI/highscoreControls", "UI/menuControls", "UI/controlsControls",
                "controlsBkg", "menuBkg"
            };
            art.Initialize(Content, textureFileNames);

            font_debug = Content.Load<SpriteFont>("Fonts/Debug");
            font_level = Content.Load<SpriteFont>("Fonts/Level");
            font_score = Content.Load<SpriteFont>("Fonts/Score");

            soundFX = new List<SoundEffect>();
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_click"));
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_activate"));
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_lightning"));
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_explosion"));
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_howle"));
            soundFX.Add(Content.Load<SoundEffect>("Sounds/wav_ambient"));

            // Three meteorites are seeded here. BeginLevel(1) adds a fourth because level 1 is
            // odd, so a wave holds 3 + ceil(level / 2) meteorites, for example 5 at level 3 and 6
            // at level 5.
            metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
            metorites[0].Initialize(ref art);

            metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
            metorites[1].Initialize(ref art);

            metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
            metorites[2].Initialize(ref art);

            BeginLevel(Level);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            art.Destroy();
        }

        #endregion

        #region Logic

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            Window.Title = "Lightning Command";

            if (IsActive)
            {
                float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

                input.Update(deltaTime);
                // A false result from the state manager means quit, so the high scores are written
                // before exiting.
                if (gameState.Update(input) == false)
                {
                    highScoreScreen.WriteScores();
                    Exit();
                }

                //Restart game from menu
                if (gameState.state == eGameState.reset)
                {
                    // Restores the same starting values that Initialize and LoadContent set up,
                    // including a fresh pool of three meteorites, then begins level 1.
                    gameState.state = eGameState.play;

                    for (int j = 0; j < buildingsActive.Count; j++)
                        buildingsActive[j] = true;
                    gunActive = true;
                    Ammo = 500;

                    Level = 1;
                    Score = 0;

                    coroutine = null;
                    IsScoringLevel = false;
                    IsStartingNextLevel = false;
                    AmmoScore = 0;
                    CityScore = 0;

                    explosionEngine.Clear();
                    metorites.Clear();

                    metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
                    metorites[0].Initialize(ref art);

                    metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
                    metorites[1].Initialize(ref art);

                    metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
                    metorites[2].Initialize(ref art);

                    BeginLevel(Level);
                }

                //Sound Triggers
                if (gameState.isSoundClick)
                {
                    soundFX[0].Play();
                    gameState.isSoundClick = false;
                }
                if (gameState.isSoundActivate)
                {
                    soundFX[1].Play();
                    gameState.isSoundActivate = false;
                }
                if (gameState.isSoundHowle)
                {
                    soundFX[4].Play();
                    gameState.isSoundHowle = false;
                }

                //Don't update the game if it's not playing.
                if (gameState.state != eGameState.play)
                    return;

                UpdatePlayerTargeting(deltaTime);
                UpdateEnemyBehavior(deltaTime);

                //Update Coroutines
                if (coroutine != null)
                {
                    // Each call runs the coroutine up to its next yield, which makes every yield
                    // one frame of waiting.
                    coroutine.MoveNext();
                    if (coroutineIsFinished)
                        coroutine = null;
                }

                // Recomputed every frame, and only cities count: the game is over when all six
                // buildings are inactive, even if the gun survives.
                IsGameOver = true;
                foreach (bool building in buildingsActive)
                {
                    if (building)
                        IsGameOver = false;
                }

                // The high-score screen only opens once a coroutine has completed, so the GameOver
                // pause plays out first.
                if (IsGameOver && coroutineIsFinished)
                {
                    highScoreScreen.SortNewEntry(Score);
                    gameState.state = eGameState.highscore;
                }

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Controls the player targeting and weapon activation.  Moves the targeting to match the cursor, and creates a lightning bolt,
        /// and weapon flashes upon the user clicking.
        /// </summary>
        private void UpdatePlayerTargeting(float deltaTime)
        {
            // While the newest flash is still charging, the sight stays where it was fired instead
            // of following the cursor.
            if (weaponFlashes.Count > 0)
            {
                if (weaponFlashes[weaponFlashes.Count - 1].IsCharging == false)
                {
                    pos_targeting.X = input.cursorPos.X;
                    pos_targeting.Y = input.cursorPos.Y;
                }
            }
            else
            {
                pos_targeting.X = input.cursorPos.X;
                pos_targeting.Y = input.cursorPos.Y;
            }

            // A new flash and its sound start only on the first held frame. Later held frames only
            // use up ammo and refresh the bolt.
            if (input.leftClick == ButtonState.Pressed && gunActive && (Ammo > 0))
            {
                if (isWeaponTriggered == false)
                {
                    weaponFlashes.Add(new WeaponFlash(pos_targeting));
                    soundFX[2].Play();
                }
                Ammo--;
                isWeaponTriggered = true;

                // With refreshCounter cycling 0, 1, 2, 3, a bolt held for nine frames is rebuilt
                // on frames 1, 5 and 9.
                if (refreshCounter == 0)
                    lightning = new LightningBolt(new Vector2(400, 440), pos_targeting);

                refreshCounter++;
                if (refreshCounter == 4)
                    refreshCounter = 0;
            }

            if (lightning != null)
                lightning.Update();

            // Releasing the button ends charging on the newest flash, which lets the sight track
            // the cursor again.
            if (input.leftClick == ButtonState.Released && isWeaponTriggered)
            {
                isWeaponTriggered = false;
                weaponFlashes[weaponFlashes.Count - 1].IsCharging = false;
            }
        }

        /// <summary>
        /// Controls the movement, offscreen and onscreen detection for meteorites/incomming enemy attacks.  Meteorites that reach the correct
        /// threshold on the screen trigger an explosion forumula and allocate a new incomming enemy attack to the pool of current attacks.  
        /// Specific computations are current determined by the level and amount of cities that are still active.
        /// </summary>
        private void UpdateEnemyBehavior(float deltaTime)
        {
            foreach (Meteorite metorite in metorites)
            {
                metorite.Update(deltaTime);

                //Explosion
                if (metorite.Position.Y > 465)
                {
                    //spawn explosion at meteorite location
                    List<Texture2D> textures = new List<Texture2D>();
                    textures.Add(art.textures["dot"]);
                    explosionEngine.Add(new Engine(textures, metorite.Position, Engine.ParticleType.explosion));

                    //Play impact SFX
                    soundFX[3].Play();

                    //Move offscreen and stop
                    metorite.Position = new Vector2(0, -100);
                    // Parked above the screen with no velocity, it stays idle until BeginLevel
                    // re-aims it.
                    metorite.Velocity = Vector2.Zero;

                    //kill building
                    if (metorite.targetIndex == 3)
                    {
                        gunActive = false;
                    }
                    else
                    {
                        int idx = metorite.targetIndex;
                        if (metorite.targetIndex > 3)
                            idx--;

                        buildingsActive[idx] = false;
                    }

                    // Both ground impacts and shot meteorites count toward clearing the wave.
                    MetoritesToClear--;

                    //Winner or Loser of the round
                    if (MetoritesToClear == 0)
                    {
                        bool isWinner = false;
                        for (int b = 0; b < buildingsActive.Count; b++)
                        {
                            if (buildingsActive[b])
                                isWinner = true;
                        }

                        if (isWinner)
                            coroutine = ScoreLevel();
                        else
                            coroutine = GameOver();

                        // Returning here also skips this frame's flash and explosion updates and
                        // the remaining meteorites, which avoids starting a second coroutine.
                        return;
                    }
                }
            }

            //Update and check for meteor hit
            for (int t = 0; t < weaponFlashes.Count; t++)
            {
                weaponFlashes[t].Update(deltaTime);

                if (weaponFlashes[t].IsActive == false)
                {
                    weaponFlashes.RemoveAt(t);
                    t--;
                    continue;
                }

                foreach (Meteorite metorite in metorites)
                {
                    Vector2 pos_a = metorite.Position;
                    Vector2 pos_b = weaponFlashes[t].Position;
                    // This value is the squared radius, (32 * Scale)^2, and it is compared with
                    // the squared distance below. At Scale 1 that is 1024, so a hit lands within
                    // 32 pixels.
                    float radius = 32 * weaponFlashes[t].Scale * (32 * weaponFlashes[t].Scale);

                    float distX = Math.Abs((pos_a.X - pos_b.X) * (pos_a.X - pos_b.X));
                    float distY = Math.Abs((pos_a.Y - pos_b.Y) * (pos_a.Y - pos_b.Y));
                    float dist = distX + distY;

                    if (dist < radius)
                    {
                        //kill meteorite
                        metorite.Position = new Vector2(0, -50);
                        metorite.Velocity = Vector2.Zero;
                        // IsKilled makes the parked meteorite's trail emit three particles per
                        // frame. The 25 points are added per hit.
                        metorite.IsKilled = true;

                        //check to end level
                        MetoritesToClear--;
                        Score += 25;
                        // A hit can start ScoreLevel only while at least one city stands.
                        if (MetoritesToClear == 0 && IsGameOver == false)
                        {
                            coroutine = ScoreLevel();
                            // The break leaves only the meteorite loop. Other flashes still run
                            // this frame.
                            break;
                        }
                    }

                }
            }

            //update explosions
            for (int g = 0; g < explosionEngine.Count; g++)
            {
                // Explosions advance by a fixed count of 1 rather than by deltaTime.
                explosionEngine[g].Update(1);

                // An explosion is dropped once its particle list is empty while IsActive is true.
                // The index steps back so the next entry is not skipped.
                if (explosionEngine[g].particles.Count == 0 && explosionEngine[g].IsActive)
                {
                    explosionEngine.RemoveAt(g);
                    g--;
                }
            }
        }

        /// <summary>
        /// Controls the timing and pausing of the game when the game is over.
        /// </summary>
        IEnumerator<bool> GameOver()
        {
            coroutineIsFinished = false;
            soundFX[4].Play();
            // 420 frames, about seven seconds at 60 updates per second, before coroutineIsFinished
            // lets Update show high scores.
            for (int wait = 0; wait < 7 * 60; wait++)
            {
                yield return false;
            }
            coroutineIsFinished = true;
            yield return true;
        }

        /// <summary>
        /// Controls the scoring and timing of the game.  Scores ammo and cities remaining and then starts the next level, giving to the
        /// user more ammo and bringing in more incomming enemy fire.
        /// </summary>
        IEnumerator<bool> ScoreLevel()
        {
            coroutineIsFinished = false;

            IsScoringLevel = true;

            // One tally step per started 20 ammo, worth 25 points and lasting six frames. With 500
            // ammo, i runs 0, 20, ..., 480, so there are 25 steps and 625 points. With 15 ammo
            // there is one step, and with 0 there are none. Ammo itself is not reduced here.
            int i = 0;
            while (i < Ammo)
            {
                i += 20;
                if (Ammo > 0)
                    AmmoScore += 25;

                soundFX[0].Play();
                yield return false;
                for (int wait = 0; wait < 5; wait++)
                    yield return false;
            }

            i = 0;
            // NumCities comes from Draw's recount of standing buildings, 100 points each.
            while (i < NumCities)
            {
                i += 1;
                CityScore += 100;

                soundFX[0].Play();
                yield return false;
                for (int wait = 0; wait < 5; wait++)
                    yield return false;
            }

            // The bonuses join the score only once, after both tallies finish.
            Score += AmmoScore + CityScore;

            // Shows the bonus panel for 120 frames, then "GET READY" for another 120.
            for (int wait = 0; wait < 120; wait++)
            {
                yield return false;
            }

            IsScoringLevel = false;
            IsStartingNextLevel = true;

            for (int wait = 0; wait < 120; wait++)
            {
                yield return false;
            }

            // Set before the final yield, so Update nulls the coroutine in the same frame that the
            // next level begins.
            coroutineIsFinished = true;

            AmmoScore = 0;
            CityScore = 0;
            // Ammo and the gun are restored for the next level, but destroyed cities stay
            // destroyed.
            Ammo = 500;

            gunActive = true;

            Level++;
            BeginLevel(Level);

            IsStartingNextLevel = false;
            yield return true;
        }

        #endregion

        #region Draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            //Draw main game

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);

            // The high-score, controls and menu screens draw themselves and return. The pause
            // state falls through and draws the frozen play field with "PAUSED".
            if (gameState.state == eGameState.highscore)
            {
                //Computer
                spriteBatch.Draw(art.textures["controlsBkg"], Vector2.Zero, Color.White);
                spriteBatch.DrawString(font_level, "High Scores", new Vector2(290, 100), Color.White);
                spriteBatch.Draw(art.textures["UI/highscoreControls"], new Vector2(0, 0), Color.White);

                highScoreScreen.Draw(spriteBatch, font_level, font_debug);

                spriteBatch.End();


                //Update Highscore
                bool doUpdate = true;
                if (!input.downArrow && !input.upArrow && !input.select && !input.leftArrow && !input.rightArrow)
                {
                    doUpdate = false;
                    highScoreScreen.updateInterval = 0.5f;
                }

                highScoreScreen.updateInterval += 0.016f;
                if (highScoreScreen.updateInterval > 0.2f && doUpdate)
                {
                    highScoreScreen.updateInterval = 0;
                    highScoreScreen.Update(input);
                }

                return;
            }
            else if (gameState.state == eGameState.credits)
            {
                //Computer
                spriteBatch.Draw(art.textures["controlsBkg"], Vector2.Zero, Color.White);
                spriteBatch.Draw(art.textures["UI/controlsControls"], new Vector2(0, 0), Color.White);
                spriteBatch.DrawString(font_level, "Controls", new Vector2(290, 120), Color.White);

                spriteBatch.DrawString(font_score, "Targeting", new Vector2(290, 190), Color.White);
                spriteBatch.DrawString(font_score, ": Mouse Move", new Vector2(440, 190), Color.White);

                spriteBatch.DrawString(font_score, "Fire Weapon", new Vector2(290, 220), Color.White);
                spriteBatch.DrawString(font_score, ": Left Mouse Click", new Vector2(440, 220), Color.White);

                spriteBatch.DrawString(font_score, "Increase Power", new Vector2(290, 250), Color.White);
                spriteBatch.DrawString(font_score, ": Left Mouse Hold", new Vector2(440, 250), Color.White);

                spriteBatch.DrawString(font_score, "Pause", new Vector2(290, 280), Color.White);
                spriteBatch.DrawString(font_score, ": Right Mouse Click", new Vector2(440, 280), Color.White);

                spriteBatch.End();
                return;
            }
            else if (gameState.state == eGameState.menu)
            {
                //Computer
                spriteBatch.Draw(art.textures["menuBkg"], Vector2.Zero, Color.White);
                spriteBatch.Draw(art.textures["UI/menuControls"], new Vector2(0, 0), Color.White);

                // The selected item is drawn in the larger yellow font and moved up and left so it
                // stays centred.
                Vector2 pos_a = gameState.menuItem == eMenuItem.play ? new Vector2(415, 65) : new Vector2(435, 70);
                Vector2 pos_b = gameState.menuItem == eMenuItem.highscore ? new Vector2(360, 95) : new Vector2(405, 100);
                Vector2 pos_c = gameState.menuItem == eMenuItem.credits ? new Vector2(370, 125) : new Vector2(410, 130);
                Vector2 pos_d = gameState.menuItem == eMenuItem.quit ? new Vector2(422, 155) : new Vector2(437, 160);

                Color col_a = gameState.menuItem == eMenuItem.play ? Color.Yellow : Color.White;
                Color col_b = gameState.menuItem == eMenuItem.highscore ? Color.Yellow : Color.White;
                Color col_c = gameState.menuItem == eMenuItem.credits ? Color.Yellow : Color.White;
                Color col_d = gameState.menuItem == eMenuItem.quit ? Color.Yellow : Color.White;

                SpriteFont font_a = gameState.menuItem == eMenuItem.play ? font_level : font_score;
                SpriteFont font_b = gameState.menuItem == eMenuItem.highscore ? font_level : font_score;
                SpriteFont font_c = gameState.menuItem == eMenuItem.credits ? font_level : font_score;
                SpriteFont font_d = gameState.menuItem == eMenuItem.quit ? font_level : font_score;


                spriteBatch.DrawString(font_a, "PLAY", pos_a, col_a);
                spriteBatch.DrawString(font_b, "HIGH SCORE", pos_b, col_b);
                spriteBatch.DrawString(font_c, "CONTROLS", pos_c, col_c);
                spriteBatch.DrawString(font_d, "QUIT", pos_d, col_d);

                spriteBatch.End();
                return;
            }

            //Background games elements
            spriteBatch.Draw(art.textures["sceneBkg_01"], Vector2.Zero, Color.White);
            spriteBatch.Draw(art.textures["building_trim"], new Vector2(20, 415), Color.White);

            //Cities
            int bldIdx = 0;
            // Rebuilt every play-field frame from buildingsActive, and read by ScoreLevel and the
            // CITIES label.
            NumCities = 0;
            foreach (Vector2 bld in buildings)
            {
                if (buildingsActive[bldIdx])
                {
                    spriteBatch.Draw(art.textures["building_01"], bld, Color.White);
                    NumCities++;
                }

                bldIdx++;
            }

            //Gun
            if (gunActive)
                spriteBatch.Draw(art.textures["gun"], new Vector2(387, 410), Color.White);

            spriteBatch.Draw(art.textures["building_trim"], new Vector2(765, 415), Color.White);
            spriteBatch.End();


            // Additive blending. The sight is drawn 256 pixels left of and 128 pixels above the
            // target point.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null);
            //Targeting Sight
            spriteBatch.Draw(art.textures["targetingSight"], pos_targeting - new Vector2(256, 128), Color.White);

            spriteBatch.End();

            //Draw stuff on top of targeting sight
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.Additive, null, null, null, null);

            //Lightining
            if (lightning != null)
                lightning.Draw(spriteBatch, ref art);

            //Draw Meteorites
            foreach (Meteorite metorite in metorites)
            {
                metorite.Draw(spriteBatch, ref art);
            }

            //Draw Weapon Flashes
            foreach (WeaponFlash flash in weaponFlashes)
            {
                flash.Draw(spriteBatch, ref art);
            }

            //Draw Explosions
            foreach (Engine engine in explosionEngine)
            {
                engine.Draw(spriteBatch);
            }

            //Draw Texts
            spriteBatch.DrawString(font_score, "WAVE " + Level, new Vector2(50, 30), Color.White);
            spriteBatch.DrawString(font_score, " " + Score, new Vector2(350, 30), Color.White);
            spriteBatch.DrawString(font_score, "CITIES " + NumCities, new Vector2(700, 30), Color.White);
            spriteBatch.DrawString(font_debug, " " + Ammo, new Vector2(386, 465), Color.White);

            if (IsScoringLevel)
            {
                spriteBatch.DrawString(font_score, "BONUS POINTS", new Vector2(340, 200), Color.White);
                spriteBatch.DrawString(font_score, "AMMO", new Vector2(310, 230), Color.White);
                spriteBatch.DrawString(font_score, " " + AmmoScore, new Vector2(460, 230), Color.White);
                spriteBatch.DrawString(font_score, "CITIES", new Vector2(310, 260), Color.White);
                spriteBatch.DrawString(font_score, " " + CityScore, new Vector2(460, 260), Color.White);
            }

            if (IsStartingNextLevel)
                spriteBatch.DrawString(font_score, "GET READY", new Vector2(360, 200), Color.White);

            if (IsGameOver)
                spriteBatch.DrawString(font_score, "GAME OVER", new Vector2(360, 200), Color.White);
            if (gameState.state == eGameState.pause)
                spriteBatch.DrawString(font_score, "PAUSED", new Vector2(360, 170), Color.White);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Creates the next wave of enemies based on the given level.
        /// </summary>
        private void BeginLevel(int level)
        {
            soundFX[1].Play();
            // Odd levels add one meteorite to the pool. Even levels reuse the same count.
            if ((level & 1) == 1)
            {
                metorites.Add(new Meteorite(new Vector2(0, -10), Vector2.Zero));
                metorites[metorites.Count - 1].Initialize(ref art);
            }

            foreach (Meteorite meteorite in metorites)
            {
                // Start positions span x 0 to 799 and y from -20 to -119, above the visible
                // screen.
                Vector2 pos = new Vector2((int)(random.NextDouble() * 800), -20 - (int)(random.NextDouble() * 100));
                // Picks a target slot from 0 to 6.
                meteorite.targetIndex = (int)(random.NextDouble() * 7);
                if (meteorite.targetIndex == 7)
                    meteorite.targetIndex = 6;

                // Slot x is 160 + 80 × index, so slot 0 lands at 160 and slot 3 at 400, the gun.
                Vector2 target = new Vector2(160 + meteorite.targetIndex * 80, 465);

                meteorite.Position = pos;
                // Speed 40 matches the speed used by Meteorite's constructor.
                meteorite.Velocity = Vector2.Normalize(target - pos) * 40;
            }

            // Every meteorite in the pool, including any shot last wave, must be shot or must land
            // before the wave ends.
            MetoritesToClear = metorites.Count;
        }

        #endregion
    }
}
