/*
 * A turret that launches pooled missiles at its target entity instead of bullets, one every four
 * seconds at its default rate of 0.25 per second. Fire times shots from elapsed game time and
 * sends a missile from the turret's position. GetMissile reuses an inactive missile or grows the
 * pool. Each missile's detonation is forwarded to OnEntityDestroyed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Entities {
	public class MissileTurret : Turret {
		public List <Missile> Missiles;
		public float SplashDamageModifierPerKill = 0.1f;
		TimeSpan cannonLastFired = TimeSpan.Zero;
		public Action <Entity> OnMissileDestroyed;

		public MissileTurret (GameState state) : base(state)
		{
			BulletsPerSecond = 0.25f;
			Missiles = new List <Missile>(10);
			for (int i = 0; i < 10; i++) {
				var missile = new Missile (GameState);
				missile.OnDetonation += Missile_OnDetonate;
				missile.IsActive = false;
					Missiles.Add (missile);
			}
	    FrameInformation = new Rectangle (7, 408, 50, 50);
		}

		public override void Update (GameTime gameTime, GameState gameState)
		{
			base.Update (gameTime, gameState);
			Missiles.ForEach ((m) => {
				m.Update (gameTime, gameState);
			});
		}

		public override void Fire (GameTime gameTime, GameState state)
		{
			if (BulletsPerSecond <= 0)
				return;
	    cannonLastFired += gameTime.ElapsedGameTime;
	    // At 0.25 per second this is 1000 / 0.25 = 4000 ms between missiles.
	    var milliseconds = (int)(1000 / (BulletsPerSecond));

			if (milliseconds == 0)
				milliseconds += 1;
			// Unlike the base turret, at most one missile launches per interval, however long the
			// gap.
			if (cannonLastFired.TotalMilliseconds > milliseconds) {
				var missile = GetMissile ();

				missile.IsActive = true;
				missile.Position = Position;
				missile.TargetEntity = TargetEntity;

				cannonLastFired = TimeSpan.Zero;
			}
		}


		Missile GetMissile()
		{
			for (int i = 0; i < Missiles.Count; i++) {
				var m = Missiles[i];
					// Splash damage and owner are refreshed on every missile scanned, up to the
					// first inactive one, so kills raise later shots: 10 kills add 0.1 × 10 = 1 to
					// the default.
					m.SplashDamage = Missile.DefaultSplashDamage+(SplashDamageModifierPerKill*KillCount);
					m.Owner = this;
					if (!m.IsActive) {
						return m;
					}
			}
			var newMissile = new Missile (GameState);
			newMissile.OnDetonation += Missile_OnDetonate;
			newMissile.SplashDamage = Missile.DefaultSplashDamage+(SplashDamageModifierPerKill*KillCount);
			newMissile.Owner = this;
			Missiles.Add (newMissile);
			return newMissile;
		}

		void Missile_OnDetonate (Entity e)
		{
			if (OnEntityDestroyed != null)
				OnEntityDestroyed (e);

		}
	}
}
