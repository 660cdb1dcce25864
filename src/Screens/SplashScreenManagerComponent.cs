using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ArcadeTowerDefense.Input;
using ArcadeTowerDefense.Entities;
using Extensions=ArcadeTowerDefense.Extensions;

using ArcadeTowerDefense.Components.Video;

namespace ArcadeTowerDefense.Screens {
	/// <summary>
	/// The SplashScreenManagerComponent renders a splash screen that
	/// occupies the entire game's screen frame while the gameplay components
	/// stay hidden and disabled, until the first player is set.
	/// </summary>
	public class SplashScreenManagerComponent : DrawableGameComponent {
		/// <summary>
		/// Shows a full-screen splash and keeps the gameplay components hidden and disabled until a
		/// first player is chosen.
		/// </summary>
		SpriteBatch spriteBatch;
		Texture2D splashScreenTexture;
		/// <summary>
		/// The splash region is 1280x720 at offset 10,1300 on the sprite sheet.
		/// </summary>
		Rectangle splashScreenSourceRectangle = new Rectangle(10,1300,1280,720);

		public MenuManagerComponent MenuComponent;
		public ControlSchemeManagerComponent ControlSchemeComponent;

		public SceneManagerComponent SceneManager;

		public PathVisualizerComponent PathVisualizer;
		public BackgroundComponent BackgroundVisualizer;
		public HudComponent HeadsUpDisplay;

		List<ControlScheme> schemes;

		protected override void LoadContent ()
		{
			spriteBatch = new SpriteBatch (GraphicsDevice);
			// This loads over the texture passed to the constructor.
			splashScreenTexture = Game.Content.Load <Texture2D>("MasterSpriteSheet");
		}


		public SplashScreenManagerComponent (Game g,
		                                     Texture2D texture,
		                                     SceneManagerComponent scene,
		                                     PathVisualizerComponent path,
		                                     BackgroundComponent background,
		                                     HudComponent hud,
		                                     MenuManagerComponent menu,
		                                     ControlSchemeManagerComponent input)  :  base(g) {

			splashScreenTexture = texture;
			this.SceneManager = scene;
			this.PathVisualizer = path;
			this.BackgroundVisualizer = background;
			this.HeadsUpDisplay = hud;
			this.MenuComponent = menu;
			this.ControlSchemeComponent = input;


			// Gameplay components start off so they neither update nor draw behind the splash.
			SceneManager.Enabled = false;
			SceneManager.Visible = false;
			BackgroundVisualizer.Enabled = false;
			BackgroundVisualizer.Visible = false;
			PathVisualizer.Enabled = false;
			PathVisualizer.Visible = false;
			HeadsUpDisplay.Enabled = false;
			HeadsUpDisplay.Visible = false;
			
			// The list starts empty and nothing here adds to it, so the update loop has nothing to
			// run.
			schemes = new List<ControlScheme>();
		}

		public override void Update (GameTime gameTime)
		{
			for(int i = 0; i < schemes.Count; i++)
			{
				schemes[i].Update();
			}
		}

		public override void Draw (GameTime gameTime)
		{
			spriteBatch.Begin ();
			spriteBatch.Draw (splashScreenTexture,Vector2.Zero,splashScreenSourceRectangle,Color.White);
			spriteBatch.End ();
		}

		/// <summary>
		/// Sets the logical first player.
		/// 
		/// Starts the background track, hides this splash screen and enables the
		/// gameplay components, then initializes the scene's control scheme.
		/// </summary>
		/// <param name="index">Index.</param>
		public void SetLogicalFirstPlayer(PlayerIndex index)
		{
			// Blocks while the track plays and has not yet passed 32 ms, so the gameplay components
			// start once music is running, or at once if it did not start.
			MediaPlayer.Play (SceneManager.BackgroundTrack);
			while (MediaPlayer.State == MediaState.Playing && MediaPlayer.PlayPosition < TimeSpan.FromMilliseconds (32)){}
			Visible = false;
			Enabled = false;
			SceneManager.Enabled = true;
			SceneManager.Visible = true;
			BackgroundVisualizer.Enabled = true;
			BackgroundVisualizer.Visible = true;
			PathVisualizer.Enabled = true;
			PathVisualizer.Visible = true;
			HeadsUpDisplay.Enabled = true;
			HeadsUpDisplay.Visible = true;
			// Runs last, after the scene manager is enabled.
			SceneManager.InitializeControlScheme();
		}
	}
}
