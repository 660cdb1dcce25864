/*
 * Runs a timed arcade round, frame by frame. Each frame it rebuilds the active entity list from
 * GameState, updates the player first and then the other entities, resolves collisions, advances
 * the level director, respawns a dead player after a delay and ends the round once the time runs
 * out. Ending a round submits the score through a chain of asynchronous leaderboard callbacks,
 * which fill the ranked list shown on the game-over screen, and writes any new high score to
 * isolated storage. Draw renders entities through a camera centred on the player, then the
 * countdown, the pause and tilt hints and the game-over overlay. Touch gestures and the Back
 * button drive pause, restart and the return to the menu, while trial mode adds a timed purchase
 * prompt and banner ad. GameState is created in Initialize, so nothing here works before it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using ArcadeTowerDefense.Components.Video;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Extensions;
using ArcadeTowerDefense.Input;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Mogade;

namespace ArcadeTowerDefense.Screens
{
	/// <summary>
	/// The game screen/scene management. This includes handling logic for the control
	/// schemes, drawing to the screen, creating new entities, etc.
	/// </summary>
	public class SceneManagerComponent : DrawableGameComponent
	{
		/// <summary>
		/// Resolved from the game services in Initialize; every call to InitializeControlScheme
		/// pushes one more scheme onto it.
		/// </summary>
		public IControlSchemeManager ControlSchemeManager;
		/// <summary>
		/// Resolved from the game services in Initialize and used for death, kill-score and
		/// money-pickup effects.
		/// </summary>
		public IExploder Exploder;
		public GameState GameState;
		public Song BackgroundTrack;
		/// <summary>
		/// Incremented once per destroyed enemy in Entity_OnDestroyed and not reset anywhere in
		/// this class.
		/// </summary>
		public int KillCount = 0;
		/// <summary>
		/// When true, the game-over screen shows the purchase prompt and ad countdown; the flag is
		/// re-read from Guide.IsTrialMode only on the frame a trial round ends.
		/// </summary>
		public bool IsTrial;
		
		// ads
		public DrawableAd BannerAd;
		
		/// <summary>The number of seconds between Player deaths and respawns.</summary>
		public TimeSpan PlayerRespawnDelay = new TimeSpan(0, 0, 3);
		
		Texture2D spriteSheet;
		SpriteBatch spriteBatch;
		SpriteFont spriteFont;
		SpriteFont atdFont;
		SoundEffect playerCannonSound;
		SoundEffect playerDeathSound;
		SoundEffect entityDeathSound;
		SoundEffect enemyCannonSound;
		SoundEffect moneyPickupSound;
		List<Entity> activeEntities;
		ArcadeTowerDefenseGame atdGame;
		HudComponent hud;
		List<GameComponent> componentAwarenessList = new List<GameComponent>();
		/// <summary>
		/// Rebuilt from identity on every Draw, so any value set from outside lasts at most until
		/// the next frame.
		/// </summary>
		public Matrix CameraTransform = Matrix.Identity;
		LeaderboardProvider leaderboardProvider;
		/// <summary>
		/// Filled only by the innermost LogScore callbacks; it stays empty while requests are
		/// pending or after any of them fails, and the game-over screen then shows the final score
		/// instead.
		/// </summary>
		List<Score> scores = new List<Score>();
		private int numberOfLeaderboardEntries;
		private int playerRank;
		/// <summary>
		/// False means the round has ended and the game-over screen is active; the entity
		/// simulation and round timer are frozen until a restart sets it back to true.
		/// </summary>
		private bool isGamePlaying = true;
		/// <summary>
		/// Copied from isGamePlaying at the end of every Update, so the two differ only on the
		/// frame a round ends.
		/// </summary>
		private bool wasGamePlayingLastFrame = true;
		/// <summary>
		/// Starts equal to the cooldown, so the first player shot already plays its sound once any
		/// frame time has been added.
		/// </summary>
		private TimeSpan timeSinceLastSound = TimeSpan.FromMilliseconds(50);
		private TimeSpan cannonSoundCooldown = TimeSpan.FromMilliseconds(50);
		
		/// <summary>
		/// Trial only: for the first 5 s of adShownFor the selling points are shown instead of the
		/// leaderboard.
		/// </summary>
		TimeSpan timeToShowValueProp = new TimeSpan(0, 0, 5);
		/// <summary>
		/// Trial only: a tap within the first 15 s of adShownFor opens the Marketplace, and a tap
		/// after that restarts the round.
		/// </summary>
		TimeSpan timeToShowAd = new TimeSpan(0, 0, 15);
		TimeSpan adShownFor = TimeSpan.Zero;
		
		/// <summary>
		/// GameDuration is copied from one of these two values whenever a round restarts.
		/// </summary>
		public static TimeSpan FullGameDuration = TimeSpan.FromSeconds(180);
		public static TimeSpan TrialGameDuration = TimeSpan.FromSeconds(180);
		
		public TimeSpan GameDuration;
		
		TimeSpan tiltMessageDuration = new TimeSpan(0, 0, 5);
		/// <summary>
		/// Drives only the "tilt to steer" hint; like currentGameDuration it advances only while a
		/// round is playing and not paused, but it is zeroed at different times.
		/// </summary>
		TimeSpan timeElapsed = TimeSpan.Zero;
		/// <summary>
		/// Round clock compared against GameDuration; it resets to zero on every restart and on
		/// every return to the menu.
		/// </summary>
		TimeSpan currentGameDuration = TimeSpan.Zero;
		TimeSpan timeSincePlayerDeath = TimeSpan.Zero;
		
		public SceneManagerComponent(Game game, Texture2D spriteSheet,
			HudComponent hud, LeaderboardProvider leaderboardProvider)
			: base(game)
		{
			this.activeEntities = new List<Entity>();
			this.spriteSheet = spriteSheet;
			this.atdGame = game as ArcadeTowerDefenseGame;
			this.hud = hud;
			this.leaderboardProvider = leaderboardProvider;
			// A new scene starts with the trial duration until a restart picks the duration again.
			this.GameDuration = TrialGameDuration;
		}
		
		public override void Update(GameTime gameTime)
		{
			// temp? populate the list of active entities this frame and keep track of
			// them throughout the frame
			this.PopulateActiveEntityList();
			
			// Advances on every frame, including paused and game-over frames, so the cannon-sound
			// cooldown keeps running at all times.
			this.timeSinceLastSound += gameTime.ElapsedGameTime;
			
			// The whole simulation, the round timer and the respawn timer are frozen while paused
			// or after the round has ended.
			if (this.GameState.IsPaused == false && this.isGamePlaying == true)
			{
				this.currentGameDuration += gameTime.ElapsedGameTime;
				this.timeElapsed += gameTime.ElapsedGameTime;
				// update the player first...it affects collision detection
				this.GameState.Player.Update(gameTime, this.GameState);
				
				// update all the other entities
				for (int i = 0; i < this.activeEntities.Count; i++)
				{
					Entity entity = this.activeEntities[i];
					
					// the player is updated separately...we don't need to run this again
					if ((entity is Player) == false)
					{
						entity.Update(gameTime, this.GameState);

						entity.UpdatePosition(gameTime);
						
						if (entity.AnimationType == AnimationType.Animated)
							entity.AnimatedSprite.Update(gameTime);
					}
				}

				this.GameState.CheckAndHandleCollisions(this.activeEntities);

				this.GameState.LevelDirector.Update(gameTime);
				
				// The death timer only advances while the player is inactive and the round is
				// running; after 3 s the player and level director are reactivated together, the
				// player is centred and the shield comes back on.
				if (!this.GameState.Player.IsActive)
				{
					// if the player is dead, wait 3 seconds and activate the player
					this.timeSincePlayerDeath += gameTime.ElapsedGameTime;
						
					if (this.timeSincePlayerDeath >= this.PlayerRespawnDelay)
					{
						this.GameState.Player.IsActive = true;
						this.GameState.LevelDirector.IsActive = true;
						
						this.timeSincePlayerDeath = TimeSpan.Zero;
						
						// put the player in the center
						this.GameState.Player.Position = new Vector2(
							this.GameState.ActiveScene.Boundary.Center.X,
							this.GameState.ActiveScene.Boundary.Center.Y);
						
						this.GameState.Player.Shield.IsActive = true;
					}
				}
				
				// did we exceed the timeout?
				if (this.currentGameDuration > this.GameDuration) 
				{
					this.isGamePlaying = false;
					this.LogScore();
				}
			}
			
			// we need to do this on the last gameRound play
			// to make sure we include the latest run
			if (this.wasGamePlayingLastFrame == true && 
					this.isGamePlaying == false &&
					this.IsTrial == true)
			{
				// Runs once, on the frame a trial round ends: restarts the ad timer and re-reads
				// the trial state, so a purchase made before this point drops the prompt and hides
				// the banner.
				this.adShownFor = TimeSpan.Zero;
				this.IsTrial = Guide.IsTrialMode;
				this.BannerAd.Visible = this.IsTrial;
			}
			
			if (this.isGamePlaying == false)
			{
				// adShownFor only grows in trial mode; it drives the selling-point window, the
				// Marketplace window and the restart countdown.
				if (this.IsTrial == true) this.adShownFor += gameTime.ElapsedGameTime;
				
				this.HandleGameOverInput();
			}
			else
			{
				// While paused, a tap resumes the game and pushes a freshly built control scheme.
				if (this.GameState.IsPaused == true &&
					TouchPanel.IsGestureAvailable == true)
				{
					GestureSample gesture = TouchPanel.ReadGesture();
					
					if (gesture.GestureType == GestureType.Tap)
					{
						this.TogglePause();
						
						// reset the control scheme?
						this.InitializeControlScheme();
					}
				}
				
				// Reads and throws away one more pending gesture each frame, so taps made during
				// play do not pile up and get handled later as a pause or game-over tap.
				if (TouchPanel.IsGestureAvailable)
				{
					TouchPanel.ReadGesture();
				}
				
				// The first Back press pauses; a second Back press while paused returns to the
				// menu.
				if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
				{
					if (this.GameState.IsPaused == false)
					{
						this.TogglePause();
					}
					else
					{
						// Unpauses first so that GameState is not left paused and the registered
						// components have their Enabled flags flipped back before the teardown.
						this.TogglePause();
						
						// reset!
						this.GameState.Reset();
						
						// reset our current timer
						this.timeElapsed = TimeSpan.Zero;
						
						// clear the entities...they're active now but the next time the game
						// starts, we'll need to repopulate it
						this.activeEntities.Clear();
						
						this.GameState.LevelDirector.Reset();
						this.GameState.Player.Reset();
						
						// Leaving the game hides and disables this component and the HUD, so
						// Update and Draw stop until something outside re-enables them;
						// isGamePlaying is set back to true so the next start begins in play.
						this.atdGame.InGame = false;
						
						this.Visible = false;
						// this corresponds to the atdGame
						this.Enabled = false;
						this.hud.Visible = false;
						
						this.isGamePlaying = true;
						this.currentGameDuration = TimeSpan.Zero;
					}
				}
			}
			
			this.wasGamePlayingLastFrame = this.isGamePlaying;
		}
		
		/// <summary>
		/// The submit, count, leaderboard page and rank requests are chained so each one starts
		/// only after the previous one succeeds, and any failure stops the chain silently. The
		/// local high-score write below runs right away and does not wait for them.
		/// </summary>
		private void LogScore()
		{
			this.leaderboardProvider.BeginSubmitScore(this.GameState.Player.Score, (Response<SavedScore> score) =>
			{
				if (!score.Success) return;
				
				// Overall rank from the submit response; it is replaced later if the player's
				// entry also turns up in the fetched page.
				this.playerRank = score.Data.Ranks.Overall;
				
				this.leaderboardProvider.BeginGetLeaderboardCount((Response<int> numberOfEntries) =>
				{
					if (!numberOfEntries.Success) return;
					
					this.numberOfLeaderboardEntries = numberOfEntries.Data;
					
					this.leaderboardProvider.BeginGetLeaderboard((Response<LeaderboardScores> scores) =>
					{
						if (!scores.Success) return;
						
						this.scores.Clear();
						
						// Null when the player's name is not on the returned page.
						Score playerScore = scores.Data.Scores.FirstOrDefault(
							s => s.UserName == this.leaderboardProvider.UserName);
						
						// drop one entry from the end that isn't the player's
						if (scores.Data.Scores[scores.Data.Scores.Count - 1].UserName != this.leaderboardProvider.UserName)
						{
							// Only one entry is removed: the last one, unless it is the player's,
							// in which case the first one goes unless that is the player's. For
							// example [A, B, Me] becomes [B, Me] and [A, Me, B] becomes [A, Me].
							scores.Data.Scores.RemoveAt(scores.Data.Scores.Count - 1);
						}
						else if (scores.Data.Scores[0].UserName != this.leaderboardProvider.UserName)
						{
							scores.Data.Scores.RemoveAt(0);
						}
						
						if (playerScore != null)
						{
							// When the player is on the page, the list is published only after the
							// rank for those points arrives, so the rank and the list change
							// together; if that request fails the list stays empty.
							this.leaderboardProvider.BeginGetRank(playerScore.Points, (Response<int> rank) =>
							{
								if (rank.Success)
								{
									this.playerRank = rank.Data;
									this.scores.AddRange(scores.Data.Scores);
								}
							});
							return;
						}
						
						this.scores.AddRange(scores.Data.Scores);
					});
				});
			});
			
			// A strictly higher score replaces the stored best; FileMode.Create truncates
			// score.txt, which then holds just the score as decimal text for LoadScore to parse.
			if (this.GameState.Player.Score > this.GameState.CurrentHighScore)
			{
				this.GameState.CurrentHighScore = this.GameState.Player.Score;
				
				// save the score to memory
				// Get the isolated storage for this application 
				IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication(); 
				
				// Create a stream for our file 
				using (IsolatedStorageFileStream scoreFile = 
					isolatedStorage.OpenFile("score.txt", FileMode.Create))
				{
					// Create a stream writer to write our data
					using (StreamWriter writer = new StreamWriter(scoreFile))
					{
						// Write the data in our standard string format 
						writer.Write(this.GameState.Player.Score);
					}
				}
			}
		}
		
		/// <summary>
		/// Needs GameState, so it must run after Initialize. A missing file leaves CurrentHighScore
		/// unchanged.
		/// </summary>
		public void LoadScore()
		{
			// Get the isolated storage for this application
			IsolatedStorageFile isolatedStorage = 
				IsolatedStorageFile.GetUserStoreForApplication();

			// If the score file doesn't exist, return
			if (isolatedStorage.FileExists("score.txt") == false)
			{
				return;
			}

			// Open the score file
			using (IsolatedStorageFileStream scoreFile = 
				isolatedStorage.OpenFile("score.txt", FileMode.Open))
			{
				// create a stream reader to read the file 
				using (StreamReader reader = new StreamReader(scoreFile))
				{
					string data = reader.ReadToEnd();

					// TryParse writes 0 to the high score when the text does not parse, for
					// example when the file is empty.
					int.TryParse(data, out this.GameState.CurrentHighScore);
				}
			}
		}
		
		/// <summary>
		/// On a game over, don't allow any action until a swipe or tap occurs
		/// </summary>
		void HandleGameOverInput()  
		{
			// In trial mode only taps count, and a tap inside the banner's rectangle is ignored
			// here.
			if (this.IsTrial == true &&
				TouchPanel.IsGestureAvailable == true)
			{
				GestureSample touch = TouchPanel.ReadGesture();
				
				// get rid of the hold (press and release)
				if (touch.GestureType != GestureType.Tap) return;
				
				if (RectangleExtensions.Contains(this.BannerAd.DisplayRectangle,
						touch.Position) == false)
				{
					// show the market and show the player that it's a trial
					if (this.adShownFor <= this.timeToShowAd)
					{
						Guide.ShowMarketplace(PlayerIndex.One);
					}
					else
					{
						// Restarts the round: resets world, director and player, puts player and
						// shield in the centre, pushes a new control scheme and hides the banner.
						this.isGamePlaying = true;
						this.currentGameDuration = TimeSpan.Zero;
						this.GameState.Reset();
						this.GameState.LevelDirector.Reset();
						
						this.GameState.Player.Score = 0;
						this.GameState.Player.Reset();
						this.GameState.Player.Multiplier = 1;
						this.GameState.Player.Position = new Vector2(
							this.GameState.ActiveScene.Boundary.Center.X,
							this.GameState.ActiveScene.Boundary.Center.Y);
						this.GameState.Player.Shield.Position = new Vector2(
							this.GameState.ActiveScene.Boundary.Center.X,
							this.GameState.ActiveScene.Boundary.Center.Y);
						this.InitializeControlScheme();
						this.timeElapsed = TimeSpan.Zero;
						this.BannerAd.Visible = false;
						
						if (this.IsTrial == false)
						{
							this.GameDuration = FullGameDuration;
						}
						else
						{
							this.GameDuration = TrialGameDuration;
						}
					}
				}
			}
			else if (TouchPanel.IsGestureAvailable == true)
			{
				// Outside trial mode any tap restarts; the scores list is also cleared here so the
				// last round's leaderboard does not show at the next game over.
				GestureSample gesture = TouchPanel.ReadGesture();
				
				if (gesture.GestureType == GestureType.Tap)
				{
					this.isGamePlaying = true;
					this.currentGameDuration = TimeSpan.Zero;
					this.scores.Clear();
					this.GameState.Reset();
					this.GameState.LevelDirector.Reset();
					
					this.GameState.Player.Score = 0;
					this.GameState.Player.Reset();
					this.GameState.Player.Multiplier = 1;
					this.GameState.Player.Position = new Vector2(
						this.GameState.ActiveScene.Boundary.Center.X,
						this.GameState.ActiveScene.Boundary.Center.Y);
					this.GameState.Player.Shield.Position = new Vector2(
						this.GameState.ActiveScene.Boundary.Center.X,
						this.GameState.ActiveScene.Boundary.Center.Y);
					
					this.timeElapsed = TimeSpan.Zero;
					
					// restart controls
					this.InitializeControlScheme();
					
					if (this.IsTrial == false)
					{
						this.GameDuration = FullGameDuration;
					}
					else
					{
						this.GameDuration = TrialGameDuration;
					}
				}
			}
			
			// back on game over resets the game and quits to the main menu
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				// Same teardown as Back while paused in Update, minus the unpause, since the game
				// is not paused on this screen.
				this.scores.Clear();
				this.GameState.Reset();
				
				// reset our current timer
				this.timeElapsed = TimeSpan.Zero;
				
				// clear the entities...they're active now but the next time the game
				// starts, we'll need to repopulate it
				this.activeEntities.Clear();
				
				this.GameState.LevelDirector.Reset();
				this.GameState.Player.Reset();
				
				this.atdGame.InGame = false;
				
				this.Visible = false;
				// this corresponds to the atdGame
				this.Enabled = false;
				this.hud.Visible = false;
				
				this.isGamePlaying = true;
				this.currentGameDuration = TimeSpan.Zero;
			}
		}
		
		/// <summary>
		/// Draws in two SpriteBatch passes: the result (leaderboard or final score) first, then the
		/// trial prompt or restart hint.
		/// </summary>
		void DrawGameOver()
		{		
			// decorations
			this.spriteBatch.Begin();
			this.spriteBatch.DrawString(this.spriteFont, "game over", new Vector2(210, 40), Color.White);
			
			if (this.scores.Count > 0)
			{
				// The leaderboard needs scores to have arrived, and in trial mode also needs the 5
				// s selling-point window to be over.
				if (this.IsTrial == false ||
						this.adShownFor > this.timeToShowValueProp)
				{
					// find the player and color it differently
					
					// header
					spriteBatch.DrawString(spriteFont, 
						string.Format("ranked #{0} of #{1} with {2} points:", this.playerRank,
							this.numberOfLeaderboardEntries, this.GameState.CurrentHighScore),
						new Vector2(215, 150), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
					
					// let's find out where we are within these scores
					int relativePositionOfPlayer = 0;
					// Ends as the player's index in the list, or as scores.Count when the player
					// is absent.
					for (int i = 0; i < this.scores.Count; i++)
					{
						Score s = this.scores[i];
						
						if (s.UserName == this.leaderboardProvider.UserName)
							break;
						
						relativePositionOfPlayer++;
					}
					
					// display the leaderboard
					for (int i = 0; i < this.scores.Count; i++)
					{
						Score s = this.scores[i];
						
						Color c = Color.White;
						
						// Ranks count outward from the player's own rank; with playerRank 42 and
						// the player at index 2, row 0 is shown as 40 and row 3 as 43.
						int rank = i + this.playerRank - relativePositionOfPlayer;
						
						string playerInfo = string.Format("{0}. {1}...{2} points", rank, s.UserName, s.Points.ToString());
						
						if (s.UserName == this.leaderboardProvider.UserName)
						{
							c = Color.OrangeRed;
							
							playerInfo = "> " + playerInfo;
						}
						
						// name, points
						spriteBatch.DrawString(spriteFont,
							playerInfo,
							new Vector2(255, (190 + (i * 20f))), c, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
					}
				}
			}
			else
			{
				// With no scores in trial mode, the final score is drawn instead by the prompt
				// pass below, during the first 5 s.
				if (this.IsTrial == false)
				{
					spriteBatch.DrawString(this.spriteFont, "final score: " + this.GameState.Player.Score.ToString(),
							new Vector2(275, 160), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
				}
			}
			
			spriteBatch.End();
			
			// controls
			this.spriteBatch.Begin();
			if (this.IsTrial == true)
			{
				if (this.adShownFor < this.timeToShowValueProp)
				{
					spriteBatch.DrawString(this.spriteFont, "final score: " + this.GameState.Player.Score.ToString(),
							new Vector2(275, 160), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.spriteFont, "buy, and you'll: ", new Vector2(195, 200), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.spriteFont, "   - be awesome!", new Vector2(195, 240), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
					spriteBatch.DrawString(this.spriteFont, "   - get rid of ads!", new Vector2(195, 280), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
				}
				
				if (this.adShownFor <= this.timeToShowAd)
				{
					// Countdown shown as whole seconds rounded up; with adShownFor at 3.4 s the
					// remaining 11.6 s has Seconds 11, so the text shows 12.
					spriteBatch.DrawString(this.spriteFont, "tap anywhere to buy, or wait to restart in " + ((this.timeToShowAd - this.adShownFor).Seconds + 1).ToString() + "...",
							new Vector2(125, 120), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
				}
				else
				{
					spriteBatch.DrawString(this.spriteFont, "tap anywhere to restart",
							new Vector2(245, 120), Color.White, 0, Vector2.Zero, 0.3f, SpriteEffects.None, 0);
				}
			}
			else
			{
				spriteBatch.DrawString(this.spriteFont, "tap anywhere to restart",
						new Vector2(200, 400), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
			}
			
			spriteBatch.End();
		}

		public override void Draw(GameTime gameTime)
		{
			// The camera moves the player to the origin, shifts by 1.15 times half the viewport
			// and then scales by 0.85; on an 800x480 viewport the offset is (460, 276), so the
			// player lands near (391, 235), close to the screen centre.
			this.CameraTransform = Matrix.Identity;
			
			Vector3 translatePosition = new Vector3(
					-this.GameState.Player.Position.X,
					-this.GameState.Player.Position.Y,
					0);
			
			Vector3 offset = new Vector3(1.15f * (this.GraphicsDevice.Viewport.Width / 2),
					1.15f * (this.GraphicsDevice.Viewport.Height / 2), 0);
			
			this.CameraTransform = Matrix.Multiply(this.CameraTransform, Matrix.CreateTranslation(translatePosition + offset));
			this.CameraTransform = Matrix.Multiply(this.CameraTransform, Matrix.CreateScale(.85f));
			this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, null, null, this.CameraTransform);
			
			for (int i = 0; i < this.activeEntities.Count; i++)
			{
				Entity entity = this.activeEntities[i];
				
				// Animated entities take their source rectangle from the current animation frame
				// and are drawn without rotation.
				Rectangle frameInformation = entity.FrameInformation;
				float rotationToUse = entity.Direction.ToRadians();
				
				if (entity.AnimationType == AnimationType.Animated)
				{
					frameInformation = entity.AnimatedSprite.CurrentFrame;
					rotationToUse = 0;
				}
				this.spriteBatch.Draw(this.spriteSheet, entity.Position,
						frameInformation, entity.RenderColor, rotationToUse, entity.RotationOrigin,
						entity.RenderScale, entity.SpriteEffect, 0f);
			}
			
			// draw the boundary
			this.spriteBatch.Draw(this.spriteSheet, new Rectangle(this.GameState.ActiveScene.Boundary.X - 55,
					this.GameState.ActiveScene.Boundary.Y - 40,
					this.GameState.ActiveScene.Boundary.Width + 90,
					this.GameState.ActiveScene.Boundary.Height + 75),
					new Rectangle(931, 537, 317, 183), Color.OrangeRed);
			
			this.spriteBatch.End();
			
			// The countdown is drawn without the camera transform, so it stays fixed on screen.
			this.spriteBatch.Begin();
			
			TimeSpan gameTimeLeft = this.GameDuration - this.currentGameDuration;
			
			// Minutes and Seconds are the parts of the TimeSpan, so 125.4 s left is shown as
			// "2:05".
			string gameTimeText = string.Format("{0}:{1}", gameTimeLeft.Minutes.ToString("0"),
					gameTimeLeft.Seconds.ToString("00"));
			
			this.spriteBatch.DrawString(this.atdFont, gameTimeText, new Vector2(370, 10), Color.White, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
			
			this.spriteBatch.End();
			
			// Destroyed entities are exploded and recycled from Draw, so this also happens on
			// paused and game-over frames.
			this.DetonateAndResetDestroyedEntities(gameTime);
			
			if (this.GameState.IsPaused == true)
			{
				this.spriteBatch.Begin();
				this.spriteBatch.DrawString(this.spriteFont, "paused", new Vector2(310, 180), Color.White, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
				this.spriteBatch.DrawString(this.spriteFont, "tap anywhere to resume", new Vector2(180, 230), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
				this.spriteBatch.End();
			}
			
			// The tilt hint shows for the first 5 s of play; timeElapsed stands still while
			// paused, so the hint stays up through a pause.
			if (this.timeElapsed < this.tiltMessageDuration)
			{
				this.spriteBatch.Begin();
				this.spriteBatch.DrawString(this.spriteFont, "tilt to steer", new Vector2(270, 75), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
				this.spriteBatch.End();
			}
			
			if (this.isGamePlaying == false)
			{
				this.DrawGameOver();
			}
		}
		
		/// <summary>
		/// Register a GameComponent to be notified when the game's "state" 
		/// changes. 
		/// </summary>
		/// <param name="component">The GameComponent to register.</param>
		public void RegisterComponentForAwareness(GameComponent component) 
		{
			// Registered components have their Enabled flag inverted on every pause toggle, so a
			// duplicate entry would be flipped twice and left unchanged.
			if (this.componentAwarenessList.Contains(component))
				throw new InvalidOperationException("A GameComponent may only be registered once.");
			
			this.componentAwarenessList.Add(component);
		}
		
		/// <summary>
		/// Unregister a GameComponent to be notified when the game's "state" 
		/// changes. 
		/// </summary>
		/// <param name="component">The GameComponent to unregister.</param>
		public void UnregisterComponent(GameComponent component)
		{
			if (this.componentAwarenessList.Contains(component))
			{
				this.componentAwarenessList.Remove(component);
			}
			else
			{
				throw new InvalidOperationException("A GameComponent cannot be unregistered if it was not previously registered first.");
			}
		}
		
		public override void Initialize()
		{
			// OnGameCompleted and OnNewEntityCreated are assigned rather than added, so this
			// replaces any earlier handlers; every new entity gets its destroy and fire handlers
			// assigned the same way.
			this.GameState = new GameState();
			this.GameState.Player.OnBulletFired += new Action<Bullet>(this.Player_OnBulletFired);
			this.GameState.Player.OnEntityDestroyed += new Action<Entity>(this.Player_OnDestroyed);
			// A money pickup plays its sound and shows the current multiplier as text at the
			// pickup position.
			this.GameState.OnMoneyPickup += (Entity money) =>
			{
				moneyPickupSound.Play();
				this.Exploder.Explode(money.Position,
					"X" + this.GameState.Player.Multiplier.ToString(),
					ExplodeArgs.TextOnly);
			};
			this.GameState.OnLevelCompleted += new Action(this.OnLevelCompleted);
			this.GameState.OnGameCompleted = new Action(this.OnGameCompleted);
			this.GameState.OnNewEntityCreated = (Entity e) =>
			{
				e.OnEntityDestroyed = new Action<Entity>(this.Entity_OnDestroyed);
				e.OnBulletFired = new Action<Bullet>(this.Entity_OnBulletFired);
			};
			this.GameState.Allocate(1000);
			
			// The "as" casts give null when a service is not registered.
			this.ControlSchemeManager = this.Game.Services.GetService(typeof(IControlSchemeManager)) as IControlSchemeManager;
			this.Exploder = this.Game.Services.GetService(typeof(IExploder)) as IExploder;
			
			// In XNA, DrawableGameComponent.Initialize calls LoadContent, so the sounds and fonts
			// are loaded by the time the SpriteBatch is created.
			base.Initialize();
			
			this.spriteBatch = new SpriteBatch(this.GraphicsDevice);
		}

		public void OnGameCompleted()
		{
			this.Game.Exit();
		}
		
		/// <summary>
		/// Initialize the control scheme. Do this when the game initially loads then
		/// don't touch the control scheme until the player hits reset.
		/// </summary>
		public void InitializeControlScheme()
		{
			// Each call builds a new calibrated scheme that sends accelerometer readings to the
			// Vector3 movement handler.
			ControlScheme scheme = new ControlScheme()
				.Calibrate()
				.On(Controls.Accelerometer, new Action<Vector3>(this.InputManager_OnMovementDirectionUpdated));
			
			this.ControlSchemeManager.Push(scheme);
		}
		
		private void OnLevelCompleted()
		{
		}

		private void InputManager_OnRaiseStartMenu()
		{
		}
		
		/// <summary>
		/// Called on app load
		/// </summary>
		protected override void LoadContent()
		{
			this.playerCannonSound = this.Game.Content.Load<SoundEffect>("Sounds/GF Player Fire");
			this.playerDeathSound = this.Game.Content.Load<SoundEffect>("Sounds/GF Player Death");
			this.entityDeathSound = this.Game.Content.Load<SoundEffect>("Sounds/GF Enemy Death");
			this.enemyCannonSound = this.Game.Content.Load<SoundEffect>("Sounds/GF Enemy Fire");
			this.BackgroundTrack = this.Game.Content.Load<Song>("Sounds/Galactic Fire");
			this.moneyPickupSound = this.Game.Content.Load<SoundEffect>("Sounds/GF Power up");
			
			this.spriteFont = this.Game.Content.Load<SpriteFont>("SegoeUIMono");
			
			this.atdFont = this.Game.Content.Load<SpriteFont>("ATDFont");
			
			// Set once, so the background song loops whenever MediaPlayer plays it.
			MediaPlayer.IsRepeating = true;
		}

		public void InputManager_OnQuit()
		{
			this.Game.Exit();
		}
		
		public void InputManager_OnResetWaveCount()
		{
			this.GameState.LevelDirector.CurrentWave = 1;
		}
		
		public void InputManager_OnMovementDirectionUpdated(Vector2 args)
		{
			this.GameState.Player.ProposedMovementDirection = args;
		}
		
		public void InputManager_OnMovementDirectionUpdated(Vector3 args)
		{
			// Scales the reading by 4, swaps the axes and ignores Z: (0.1, -0.2, z) becomes (0.4,
			// -0.8) and then a movement direction of (0.8, 0.4).
			args *= 4f;
			
			this.GameState.Player.ProposedMovementDirection = new Vector2(-args.Y, args.X);
		}
		
		public void Player_OnDestroyed(Entity e)
		{
			this.playerDeathSound.Play();
			this.Exploder.Explode(e.Position);
		}
		
		public void Player_OnBulletFired(Bullet b)
		{
			// Limits the player's cannon sound to one per 50 ms; with 33 ms frames, a player
			// firing every frame is heard on every second frame.
			if (this.timeSinceLastSound > this.cannonSoundCooldown)
			{
				this.timeSinceLastSound = TimeSpan.Zero;
				// Volume 0.35 and pan 0, with the pitch raised by NextFloat() scaled by 0.5.
				this.playerCannonSound.Play(.35f, .0f + this.GameState.Random.NextFloat() * .5f, 0);
			}
		}
		
		public void Player_OnDash()
		{
			this.GameState.Player.State = EntityState.Dashing;
		}
		
		public void Entity_OnDestroyed(Entity e)
		{
			this.entityDeathSound.Play();
			
			// Points are the entity's value times the multiplier, cut to an integer: a value of 25
			// at multiplier 3 gives 75.
			int points = (int)(e.PointValue * this.GameState.Player.Multiplier);
			
			// Explode the entity!
			this.Exploder.Explode(e.Position, points.ToString());
			
			// The explosion reads e.Position before Reset, which may move or recycle the entity,
			// so the effect appears where the kill happened.
			e.Reset();
			this.GameState.Player.Score += points;
			this.KillCount++;
		}
		
		public void Entity_OnBulletFired(Bullet b)
		{
			this.enemyCannonSound.Play();
		}
		
		void PopulateActiveEntityList()
		{
			// The same list object is cleared and refilled every frame, so references to it stay
			// valid and it only holds this frame's entities.
			this.activeEntities.Clear();
			this.GameState.AssignActiveEntities(this.activeEntities);
		}
		
		void DetonateAndResetDestroyedEntities(GameTime gameTime)
		{
			// Scans every entity in GameState, not just the active list, so destroyed entities
			// outside the active list are also exploded and reset.
			for (int i = 0; i < this.GameState.Entities.Count; i++)
			{
				Entity entity = this.GameState.Entities[i]; 
				
				if (entity.State == EntityState.Destroyed)
				{
					this.Exploder.Explode(entity.Position);
					entity.Reset();
				}
			}
		}
		
		/// <summary>
		/// Pause the game
		/// </summary>
		public void Pause()
		{
			// Guarded so that repeated calls do not flip the pause state back; the MediaPlayer
			// check only pauses when music is playing.
			if (this.GameState.IsPaused == false)
			{
				this.TogglePause();
				
				if (MediaPlayer.State == MediaState.Playing)
				{
					MediaPlayer.Pause();
				}
			}
		}
		
		public void Unpause()
		{
			// Mirrors Pause: only acts when paused and resumes music only if it was paused.
			if (this.GameState.IsPaused == true)
			{
				this.TogglePause();
				
				if (MediaPlayer.State == MediaState.Paused)
				{
					MediaPlayer.Resume();
				}
			}
		}
		
		void TogglePause()
		{
			// Music and the paused flag switch together, and every registered component has its
			// Enabled flag inverted, so those components run only while the game is unpaused, as
			// long as they were enabled at registration.
			if (this.GameState.IsPaused) 
			{
				MediaPlayer.Resume();
			}
			else
			{
				MediaPlayer.Pause();
			}
			
			this.GameState.IsPaused = !this.GameState.IsPaused;
			
			for (int i = 0; i < this.componentAwarenessList.Count; i++)
				this.componentAwarenessList[i].Enabled = !this.componentAwarenessList[i].Enabled;
		}
	}
}
