/*
 * A slow, high-health enemy with a pool of 50 tomato-coloured bullets that it owns and updates
 * alongside itself each frame.
 */
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Entities {
	public class BigBad : Enemy {
		public BigBad(GameState state) : base(state) {
			FrameInformation = new Rectangle(213,3,177,201);
			SpeedModifier = 0.5f;
			RadiusSquared = 400000;
			Bullets = new BulletPool(state);
			Bullets.Allocate(50);
			Bullets.ForEach((b) => {
				b.Owner = this;
				b.RenderColor = Color.Tomato;
			});
			Health = 15000f;
			RenderScale = 1f;
			// Centre of the frame using integer halves: 177/2 = 88, 201/2 = 100.
			RotationOrigin = new Vector2(FrameInformation.Width/2,FrameInformation.Height/2);
			KnockBackFactor = 0.02f;
			DamageToBase = 100;
			ChanceToFire = 0;
		}

		public override void Reset ()
		{
			// Base reset runs first so these values override whatever it restores.
			base.Reset ();
			Health = 15000f;
			SpeedModifier = 0.5f;
			RenderScale = 1f;
		}

		public override void Update (GameTime gameTime, GameState gameState)
		{
			base.Update (gameTime, gameState);
			for(int i = 0; i < Bullets.Count; i++)
			{
				var bullet = Bullets[i];
				bullet.Update(gameTime,gameState);
				bullet.UpdatePosition (gameTime);
			}
		}
	}
}
