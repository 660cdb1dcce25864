/*
 * A projectile entity that starts inactive. On each Update while active, it switches itself off
 * once its truncated position leaves the active scene's boundary widened by a 30-unit margin.
 * Reset restores Damage to the shared DefaultDamage.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Entities
{
	public class Bullet : Entity
	{
		public static float DefaultDamage = 5;
		public float Damage = DefaultDamage;

		public Bullet (GameState state) : base(state)
		{
			Id = "Bullet";
			IsActive = false;
			RadiusSquared = 100;
			RenderColor = Color.White;
			FrameInformation = new Rectangle (76, 17, 32, 32);
			RotationOrigin = new Vector2 (FrameInformation.Width / 2, FrameInformation.Height / 2);
            SpriteEffect = SpriteEffects.FlipVertically;
		}

		public override void Reset ()
		{
			base.Reset ();

			Damage = DefaultDamage;
		}

		public override void Update (Microsoft.Xna.Framework.GameTime gameTime, GameState gameState)
		{
			if (IsActive) 
			{
				// Each side grows by 30, so width and height grow by 60. With Left at 0, a bullet
				// at X = -29 stays active and one at X = -31 is deactivated.
				Rectangle bounds = new Rectangle (this.GameState.ActiveScene.Boundary.Left - 30, this.GameState.ActiveScene.Boundary.Top - 30, 
				                                  this.GameState.ActiveScene.Boundary.Width + 60, this.GameState.ActiveScene.Boundary.Height + 60);

				if (!bounds.Contains (new Microsoft.Xna.Framework.Point () { X = (int)Position.X, Y = (int)Position.Y })) 
				{
					IsActive = false;
				}
			}
		}
	}
}
