/*
 * Draws one 512-pixel square region of the sprite sheet, stretched over the whole viewport and
 * tinted white at 0.95 alpha, as a screen overlay on every Draw call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ArcadeTowerDefense.Components.Video
{
	/// <summary>
	/// Provides a light overlay over the top of the game, dimming corners, and sides and providing
	/// the "center white" gradient effect.
	/// </summary>
	public class ViewportGradientComponent : DrawableGameComponent
	{
		private Texture2D spriteSheet;
		private SpriteBatch spriteBatch;
		/// <summary>
		/// Source region on the sprite sheet; it is scaled to fill the viewport whatever its size.
		/// </summary>
		private Rectangle srcRect = new Rectangle(1457,4,512,512);
		private Color overlayColor = new Color(1f,1f,1f,0.95f);
		
		public ViewportGradientComponent (Game game, Texture2D spriteSheet) : base (game)
		{
			this.spriteSheet = spriteSheet;
		}
		
		protected override void LoadContent ()
		{
			// Draw uses this batch, so LoadContent must run before any Draw.
			spriteBatch = new SpriteBatch(GraphicsDevice);
		}
		
		public override void Draw (GameTime gameTime)
		{
			spriteBatch.Begin ();
			// The destination is rebuilt from the current viewport on each call, so a resize is
			// followed.
			spriteBatch.Draw(spriteSheet,
			                   new Rectangle(0,0,GraphicsDevice.Viewport.Width,GraphicsDevice.Viewport.Height),
			                   srcRect,
			                   overlayColor);
			spriteBatch.End ();
		}
	}
}
