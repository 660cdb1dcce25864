/*
 * A pickup that reuses Money's drifting movement; an active player who touches it switches to arc
 * fire, and the player's arc fire length drops by two seconds.
 */
using System;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense.Entities {
	public class ArcFirePowerup : Money {
		public ArcFirePowerup (GameState state) : base(state)
		{
			FrameInformation = new Rectangle(450,5,50,50);
			RotationOrigin = new Vector2(25,25);
		}

		public static TimeSpan Duration = new TimeSpan(0,0,2);

		public override void HandleCollision (Entity e)
		{
			if(e is Player && e.IsActive)
			{
				var player = e as Player;
				player.ArcFireActivationLength -= Duration;
				e.FiringType = FirePattern.Arc;		                             	
				IsActive = false;
			}
		}
	}
}
