/*
 * Runs the game's lifecycle for a landscape phone screen. While InGame is false, it shows a splash
 * screen and reads taps: a tap on the rate button opens the marketplace review page, and any other
 * tap starts play. Starting play enables the scene manager, shows the HUD and starts the music.
 * Initialize builds the shared sprite-sheet components, registers several as services and links
 * them to the scene manager. Once play starts, Update gives the HUD the scene's game state and
 * copies the scene camera to the overlay components each frame.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Phone.Shell;
using ArcadeTowerDefense.Input;
using ArcadeTowerDefense.Components;
using ArcadeTowerDefense.Components.Video;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Screens;

namespace ArcadeTowerDefense {
    /// <summary>
    /// Owns every game component and the splash-versus-play switch.
    /// </summary>
    public class ArcadeTowerDefenseGame : Game {
        /// <summary>
        /// Created in Initialize but kept hidden and disabled until the first splash tap.
        /// </summary>
        public SceneManagerComponent SceneManager;

        // UI Overlays
        public ExploderComponent Exploder;

        /// <summary>
        /// Its CameraTransform is overwritten from the scene manager on every in-game Update, so
        /// the backdrop follows the scene camera.
        /// </summary>
        public BackgroundComponent Background;

        public ControlScheme Controls;

        /// <summary>
        /// Registered as the IHudComponent service and hidden until play begins.
        /// </summary>
        private HudComponent HeadsUpDisplay;

        /// <summary>
        /// Built from the tag in name.txt and initialized before the scene manager, which receives
        /// it.
        /// </summary>
        public LeaderboardProvider LeaderboardProvider;

        /// <summary>
        /// One texture that the splash screen and every drawable component built here take their
        /// frames from.
        /// </summary>
        private Texture2D spriteSheet;
        private SpriteBatch spriteBatch;
        private SpriteFont defaultFont;

        /// <summary>
        /// False shows the splash screen and routes input through HandleInput; set to true by the
        /// first tap outside the rate button.
        /// </summary>
        public bool InGame;

        /// <summary>
        /// Read once at construction; chooses the trial game length and the "trial" splash label.
        /// </summary>
        private bool IsTrial;

        private GraphicsDeviceManager graphics;

        /// <summary>
        /// Locks the back buffer to 800x480 landscape and enables only tap gestures, so ReadGesture
        /// never returns any other gesture type.
        /// </summary>
        public ArcadeTowerDefenseGame() {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
            TouchPanel.EnabledGestures = GestureType.Tap;

            // Disabling idle detection keeps the phone from locking the screen while nobody
            // touches it.
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;

            Content.RootDirectory = "Content";
            IsFixedTimeStep = true;
            // A fixed 32 ms step gives about 31 updates per second (1000 / 32 = 31.25).
            TargetElapsedTime = TimeSpan.FromMilliseconds(32);
            IsTrial = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            base.LoadContent();
            defaultFont = Content.Load<SpriteFont>("SegoeUIMono");
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            // This check is separate from the next one so the tap that sets InGame also runs the
            // in-game block in the same frame.
            if (!InGame) {
                HandleInput();
            }

            if (InGame) {
                // Fills in the HUD's state if it is missing, using the scene manager's current
                // GameState.
                if (HeadsUpDisplay.GameState == null) {
                    HeadsUpDisplay.GameState = this.SceneManager.GameState;
                }

                // The chained assignment gives the explosion overlay and the background the same
                // camera as the scene.
                this.Exploder.CameraTransform = this.Background.CameraTransform = SceneManager.CameraTransform;
            }

            // call all previously registered components to be updated.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            GraphicsDevice.Clear(Color.Black);

            // Components draw first, so the splash drawn after them lies on top.
            base.Draw(gameTime);

            if (!InGame) {
                RenderSplash(gameTime);
            }
        }

        /// <summary>
        /// Renders the splash screen.
        /// </summary>
        private void RenderSplash(GameTime time) {
            // Draws the splash screen in screen coordinates with no camera transform.
            spriteBatch.Begin();

            // An 798x480 frame drawn at the origin fills almost the whole 800x480 screen.
            spriteBatch.Draw(
                spriteSheet,
                Vector2.Zero,
                new Rectangle(1250, 269, 798, 480),
                Color.White);

            if (IsTrial) {
                spriteBatch.DrawString(
                    defaultFont,
                    "trial",
                    new Vector2(670, 150),
                    Color.White,
                    0,
                    Vector2.Zero,
                    0.6F,
                    SpriteEffects.None,
                    0);
            }

            // Footer and version labels are drawn at a quarter of the font's size.
            spriteBatch.DrawString(
                defaultFont,
                "http://www.game-site.example",
                new Vector2(530, 435),
                Color.White,
                0,
                Vector2.Zero,
                0.25F,
                SpriteEffects.None,
                0);

            spriteBatch.DrawString(
                defaultFont,
                "\"iron plague\" art by sam rivers (artsite.example)",
                new Vector2(330, 455),
                Color.White,
                0,
                Vector2.Zero,
                0.25F,
                SpriteEffects.None,
                0);

            spriteBatch.DrawString(
                defaultFont,
                "v1.6.0.0",
                new Vector2(720, 0),
                Color.White,
                0,
                Vector2.Zero,
                0.25F,
                SpriteEffects.None,
                0);

            Color splashColor = Color.White;
            spriteBatch.DrawString(
                defaultFont,
                "tap anywhere to start",
                new Vector2(205, 200),
                splashColor,
                0,
                Vector2.Zero,
                0.5F,
                SpriteEffects.None,
                0);

            // rate button outline
            spriteBatch.Draw(
                spriteSheet,
                new Rectangle(590, 355, 200, 80),
                new Rectangle(931, 537, 317, 183),
                Color.White);

            // rate button fill
            spriteBatch.Draw(
                spriteSheet,
                new Rectangle(592, 357, 198, 78),
                new Rectangle(937, 542, 1, 1),
                new Color(0F, 0F, 0F, 0.75F));

            spriteBatch.DrawString(
                defaultFont,
                "rate",
                new Vector2(650, 370),
                splashColor,
                0,
                Vector2.Zero,
                0.5F,
                SpriteEffects.None,
                0);

            spriteBatch.End();
        }

        /// <summary>
        /// HandleInput handles splash screen input and quitting the game.
        /// </summary>
        private void HandleInput() {
            // Reads at most one gesture per Update; any other queued gestures wait for later
            // frames.
            if (TouchPanel.IsGestureAvailable) {
                GestureSample gesture = TouchPanel.ReadGesture();
                if (gesture.GestureType != GestureType.Tap) {
                    // Returning here also skips the Back button check for this frame.
                    return;
                }

                // Button = Rectangle(590,355,200,80)
                if (new Rectangle(592, 357, 198, 78).Contains((int)gesture.Position.X, (int)gesture.Position.Y)) {
                    var marketplaceTask = new MarketplaceReviewTask();
                    marketplaceTask.Show();
                    return;
                }

                // From here on Update stops calling HandleInput, so this start sequence runs once.
                InGame = true;

                // The score is loaded before the scene is enabled, and the control scheme is set
                // up again after the game unpauses.
                this.SceneManager.LoadScore();
                this.SceneManager.Visible = true;
                this.SceneManager.Enabled = true;
                this.HeadsUpDisplay.Visible = true;
                this.SceneManager.GameState.IsPaused = false;

                this.SceneManager.InitializeControlScheme();

                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(this.SceneManager.BackgroundTrack);

                // Trial builds get the shorter TrialGameDuration.
                if (IsTrial) {
                    this.SceneManager.GameDuration = SceneManagerComponent.TrialGameDuration;
                } else {
                    this.SceneManager.GameDuration = SceneManagerComponent.FullGameDuration;
                }
            }

            // Back on the splash screen quits; during play this method is no longer called.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
                this.Exit();
            }
        }

        /// <summary>
        /// Returns the whole contents of name.txt from the app's isolated storage, or an empty
        /// string when the file does not exist.
        /// </summary>
        private string GetTag() {
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();

            if (!isf.FileExists("name.txt")) {
                return string.Empty;
            }

            using (IsolatedStorageFileStream isfs = isf.OpenFile("name.txt", FileMode.Open)) {
                using (StreamReader sr = new StreamReader(isfs)) {
                    string result = sr.ReadToEnd();
                    return result;
                }
            }
        }

        /// <summary>
        /// Content is loaded here, before base.Initialize; LoadContent runs inside base.Initialize
        /// and replaces defaultFont with its own font.
        /// </summary>
        protected override void Initialize() {
            defaultFont = Content.Load<SpriteFont>("ATDFont");
            spriteSheet = Content.Load<Texture2D>("MasterSpriteSheet");

            spriteBatch = new SpriteBatch(GraphicsDevice);

            Exploder = new ExploderComponent(this, spriteSheet);
            // Draw orders run background 0, scene 2, explosions 3, HUD 6, so each layer draws over
            // the ones before it.
            Exploder.DrawOrder = 3;
            Components.Add(Exploder);

            // Registered services let other components look these objects up by interface through
            // Game.Services.
            Services.AddService(typeof(IExploder), Exploder);

            Background = new BackgroundComponent(this, spriteSheet);
            Background.DrawOrder = 0;
            Components.Add(Background);

            var controlSchemeManager = new ControlSchemeManagerComponent(this);
            Components.Add(controlSchemeManager);
            Services.AddService(typeof(IControlSchemeManager), controlSchemeManager);

            HeadsUpDisplay = new HudComponent(this, spriteSheet);
            HeadsUpDisplay.DrawOrder = 6;
            Components.Add(HeadsUpDisplay);
            Services.AddService(typeof(IHudComponent), HeadsUpDisplay);

            LeaderboardProvider = new LeaderboardProvider(this, GetTag());
            LeaderboardProvider.Initialize();

            SceneManager = new SceneManagerComponent(this, spriteSheet, HeadsUpDisplay, LeaderboardProvider);
            // Registered components are passed to the scene manager, which keeps them informed of
            // scene changes.
            SceneManager.RegisterComponentForAwareness(Exploder);
            SceneManager.RegisterComponentForAwareness(Background);
            SceneManager.RegisterComponentForAwareness(HeadsUpDisplay);

            Components.Add(SceneManager);
            SceneManager.DrawOrder = 2;
            SceneManager.ControlSchemeManager = controlSchemeManager;
            // The control scheme is set up here once and again when play starts.
            SceneManager.InitializeControlScheme();

            HeadsUpDisplay.GameState = this.SceneManager.GameState;

            // The scene stays frozen and hidden behind the splash until HandleInput enables it.
            SceneManager.Visible = false;
            SceneManager.Enabled = false;
            HeadsUpDisplay.Visible = false;

            // base.Initialize must come after the components are added so that they are
            // initialized and load their content.
            base.Initialize();

            // Only trial builds add the ad component and a hidden 480x80 banner at (150, 400).
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode) {
                AdGameComponent.Initialize(this, "YOUR_AD_APPLICATION_ID");
                Components.Add(AdGameComponent.Current);

                SceneManager.BannerAd = AdGameComponent.Current.CreateAd(
                    "YOUR_AD_UNIT_ID", new Rectangle(150, 400, 480, 80), true);

                SceneManager.BannerAd.Visible = false;
                SceneManager.BannerAd.BorderColor = Color.OrangeRed;
                SceneManager.IsTrial = true;

                // The ad component updates before the scene manager, so the scene sees the ad's
                // state from the current frame.
                AdGameComponent.Current.UpdateOrder = 1;
                SceneManager.UpdateOrder = 2;
            }
        }
    }
}
