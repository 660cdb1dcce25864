/*
 * A collectible that turns its direction a little each update and has its velocity nudged while
 * outside the level boundary. When it touches an active player, it raises the player's multiplier,
 * deactivates and raises OnMoneyPickup.
 */
using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Entities {
	public class Money : Entity {
	public float Value;
		private float rotation = 0f;
		public Money (GameState state) : base(state)
		{
			Id = "Money";
			Bullets = null;
			RadiusSquared = 500;
			Value = GameState.DifficultySettings.MoneyValue;
			FrameInformation = new Rectangle(397,5,50,50);
			RotationOrigin = new Vector2(25,25);
			RenderScale = 0.6f;
		}

		public override void Reset ()
		{
			base.Reset ();
			RenderScale = 0.6f;
		}

		public override void Update (GameTime gameTime, GameState gameState)
		{
			// 0.01 radians per update, so a full turn takes about 628 updates.
			rotation += 0.01f;
			Direction.X = -(float)Math.Cos (rotation);
			Direction.Y = (float)Math.Sin (rotation);

			// Each axis past an edge changes velocity by 0.1 per update, and the change builds up
			// while it stays outside.
			if(!GameState.ActiveScene.Boundary.Contains((int)Position.X,(int)Position.Y))
			{
				if(Position.X > gameState.ActiveScene.Boundary.Right)
					Velocity.X -= 0.1f;
				if(Position.X < gameState.ActiveScene.Boundary.Left)
					Velocity.X += 0.1f;
				if(Position.Y < gameState.ActiveScene.Boundary.Top)
					Velocity.Y -= 0.1f;
				if(Position.Y > gameState.ActiveScene.Boundary.Bottom)
					Velocity.Y += 0.1f;
			}
		}

		public override void HandleCollision (Entity e)
		{
			if(IsActive && (e is Player))
			{
				(e as Player).Multiplier++;
				IsActive = false;

				if(GameState.OnMoneyPickup != null)
					GameState.OnMoneyPickup(this);
			}
		}
	}
}
