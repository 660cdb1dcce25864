/*
 * An enemy ship that, on each Update, ages its cannon cooldown, tints itself by damage taken,
 * steers toward the player's position and may fire from its own bullet pool. Damage counts up from
 * zero against Health. Once it reaches Health, the enemy raises OnEntityDestroyed, deactivates and
 * may drop money or an arc-fire powerup from GameState's pools. HandleCollision pushes it away
 * from other enemies and shields, and applies damage and knockback from player or turret bullets.
 * A hit leaves a Damaged state that the next Update clears.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ArcadeTowerDefense.Extensions;
using ArcadeTowerDefense.Components.Video;

namespace ArcadeTowerDefense.Entities
{
	public class Enemy : Entity
	{
		public static float DefaultHealth = 30;
		public static float DefaultDamage = 0;
		public static float DefaultSpeedModifier = 1.5f;

		public static EntityState DefaultState = EntityState.Idle;
		public static EntityVariant DefaultVariant = EntityVariant.A;

		public int PathPointIndex;
		public float ChanceToDropPowerup;

		public float Health = DefaultHealth;
		public float Damage = DefaultDamage;
		public float SpeedModifier = DefaultSpeedModifier;
		public float DecelerationRate = 0.5f;
        public float ChanceToFire = 0.00075f;

		public Enemy (GameState state) : base(state)
		{
			Id = "Enemy";
			RadiusSquared = 500;

			// Every enemy gets its own pool of five bullets with a different sprite frame;
			// GameState.GetEnemyFromDefinition can grow this pool but never shrink it.
			Bullets = new BulletPool (this.GameState);
			Bullets.Allocate (5);
			Bullets.ForEach (b => 
			{
				b.Owner = this;
				b.FrameInformation = new Rectangle (142, 17, 32, 32);
                b.RenderColor = Color.White;
			});

			FrameInformation = new Rectangle (4, 77, 50, 50);
			RotationOrigin = new Vector2 (25, 25);
		}

		public override void Reset ()
		{
			base.Reset ();
			PathPointIndex = 0;
			SpriteEffect = SpriteEffects.None;
			Variant = DefaultVariant;
			Health = DefaultHealth;
			Damage = DefaultDamage;
			SpeedModifier = DefaultSpeedModifier;
			State = EntityState.PursuingNodePath;
		}

		public override void Update (Microsoft.Xna.Framework.GameTime gameTime, GameState gameState)
		{
			CannonLastFired += gameTime.ElapsedGameTime;
			// Brightness falls as Damage nears Health, and Color clamps values above 1. With
			// Health 30, no damage gives 1.5 (full white), Damage 15 gives 1.0 and Damage 30 gives
			// 0.5.
			float f = 1.5f - (Damage / Health);

			RenderColor = new Color (f, f, f, 1);

			// The red tint shows only on the Update right after a hit, because the Damaged state
			// is cleared further down in this same call.
			if (State == EntityState.Damaged) 
			{
				RenderColor.G = 0;
				RenderColor.B = 0;
			}

			if (AnimatedSprite != null)
			{
				AnimatedSprite.Update (gameTime);
				AnimatedSprite.Position = Position;
			}

			for (int i = 0; i < Bullets.Count; i++) 
			{
				Bullets [i].Update (gameTime, gameState);
			}
			
			if (Damage >= Health)
			{
				State = EntityState.Destroyed;

				// OnEntityDestroyed runs before IsActive is cleared, so its handlers still see the
				// enemy as active.
				if (OnEntityDestroyed != null)
				{
					OnEntityDestroyed (this);
				}

				IsActive = false;
				Damage = 0;
				PathPointIndex = 0;

                // Money and powerup drops are rolled independently, so one kill can yield both.
                if (this.GameState.Random.NextFloat() < this.GameState.DifficultySettings.MoneySpawnRate)
                {
                    Vector2 randomVelocity = this.GameState.Random.NextVector2();
                    Money pickup = this.GameState.GetMoney();

                    pickup.Velocity = randomVelocity;
                    pickup.Position = Position;
                    pickup.RenderColor = Color.GreenYellow;

                    // The rare roll multiplies the MoneyValue that GetMoney just assigned, so a
                    // rare pickup is worth four times a normal one.
                    if ((float) this.GameState.Random.NextDouble() < this.GameState.DifficultySettings.RareMoneyDropRate)
                    {
                        //RARE!
                        pickup.Value *= 4.0f;
                        pickup.RenderColor = Color.Gold;
                    }
                }

				if (this.GameState.Random.NextFloat() < ChanceToDropPowerup) 
				{
					Vector2 randomVelocity = this.GameState.Random.NextVector2();
					ArcFirePowerup pickup = this.GameState.GetArcFirePowerup ();

                    pickup.Velocity = randomVelocity;
                    pickup.Position = Position;
				}
			}

			Vector2 direction = Vector2.Zero;
			Vector2 pursuitPoint = Vector2.Zero;

			// Restores the state that HandleCollision saved, so Damaged lasts for a single Update.
			if (State == EntityState.Damaged) 
			{
				State = PreviousState;
			}

			// When the player is gone, a pursuing enemy returns to its node path one point further
			// along.
			if (State == EntityState.PursuingPlayer && !this.GameState.Player.IsActive) 
			{
				State = EntityState.PursuingNodePath;
				PathPointIndex++;
			}

			// The steering target is the player's position in every state.
			pursuitPoint = this.GameState.Player.Position;

			// Firing needs the cooldown to have elapsed plus a random roll on each update. With
			// ChanceToFire 0.00075, an eligible enemy fires about once every 1,333 updates on
			// average.
			if (this.GameState.Player.IsActive && CannonLastFired >= CannonCooldown 
				&& this.GameState.Random.NextFloat() < ChanceToFire)
			{
				Vector2 delta = Vector2.Normalize(this.GameState.Player.Position - Position);
				// Y is negated to match the Y-up convention used for the steering normal below.
				delta.Y = -delta.Y;

                if (FiringType == FirePattern.Arc)
                {
                    float radians = delta.ToRadians();

                    // The arc spans plus and minus pi/3 around the aim in 0.1 radian steps, giving
                    // 21 bullets per burst, each drawn from the round-robin pool in turn.
                    for (float angle = radians - MathHelper.Pi / 3f; angle < radians + MathHelper.Pi / 3f; angle += 0.1f)
                    {
                        Vector2 fireDelta = angle.ToVector2();

                        Bullet bullet = Bullets.Get();
                        bullet.IsActive = true;
                        bullet.Position = Position;
                        bullet.Direction = fireDelta;
                        bullet.Velocity = fireDelta * BulletSpeedModifier;
                        bullet.Owner = this;

                        OnBulletFired (bullet);
                    }
                }
                else
                {
                    Bullet bullet = Bullets.Get();

                    bullet.Direction = delta;
                    bullet.Velocity = bullet.Direction * BulletSpeedModifier;
                    bullet.Position = Position;
                    bullet.IsActive = true;
                    bullet.Owner = this;

                    OnBulletFired (bullet);
                }

				CannonLastFired = TimeSpan.Zero;
			}

			// Normalizing a zero vector yields NaN when the enemy sits exactly on the target;
			// direction and acceleration then keep their previous values.
			Vector2 normal = Vector2.Normalize (new Vector2 (pursuitPoint.X - Position.X, Position.Y - pursuitPoint.Y));

			if (!Single.IsNaN (normal.X) && !Single.IsNaN (normal.Y)) 
			{
				Direction = normal;
				// Acceleration and velocity are both damped on every update. With SpeedModifier
				// 1.5 and DecelerationRate 0.5, acceleration settles at 1.5 along the normal, and
				// velocity settles at 1.5 as well.
				Acceleration = (normal * SpeedModifier + Acceleration) * DecelerationRate;
			}

			Velocity += Acceleration;
			Velocity *= DecelerationRate;
		}

		public override void HandleCollision (Entity collidingEntity)
		{
			if (collidingEntity as Enemy != null || collidingEntity as Shield != null)
			{
				if (collidingEntity == this) 
				{
					return;
				}

				// An enemy with a knockback factor under 0.05 is not pushed by other enemies or
				// shields.
				if (KnockBackFactor < 0.05f) 
				{
					return;
				}

				Vector2 repulsion = Vector2.Zero;

				if (collidingEntity.Position != Position) 
				{
					repulsion = Vector2.Normalize (collidingEntity.Position - Position);
					// Other enemies push with strength 0.25; shields push twenty times harder, at
					// 5.
					repulsion *= 0.25f;

                    if (collidingEntity as Shield != null)
                    {
                        repulsion *= 20f;
                    }
				
					if (!Single.IsNaN (repulsion.X) && !Single.IsNaN (repulsion.Y)) 
					{
						// X is subtracted and Y added, so the push points away from the other
						// entity under the flipped-Y convention used for movement.
						Acceleration = new Vector2 (Acceleration.X - repulsion.X, Acceleration.Y + repulsion.Y);
					}
				} 
				else if (collidingEntity.Position == Position)
				{ 
					// Coincident positions have no direction to normalize, so the enemy is moved
					// directly by a random offset scaled by 15 times KnockBackFactor.
					repulsion = this.GameState.Random.NextVector2() * 15 * KnockBackFactor;
					Position.X += repulsion.X;
					Position.Y += repulsion.Y;  
				}

            }
			else if (collidingEntity as Bullet != null) 
			{
				// Only bullets owned by the player or a turret hurt enemies; this method ignores
				// other bullets.
				if (collidingEntity.Owner as Player != null || collidingEntity.Owner as Turret != null) 
				{
					// PreviousState is saved only on the first hit, so two hits before the next
					// Update still return the enemy to its pre-hit state rather than to Damaged.
					if (State != EntityState.Damaged) 
					{
						PreviousState = State;
					}

					State = EntityState.Damaged;
					Damage += (collidingEntity as Bullet).Damage;
					// Deactivating the bullet keeps it from being counted again on a later
					// collision pass.
					collidingEntity.IsActive = false;

					Vector2 normal = Vector2.Normalize (collidingEntity.Position - Position);
					normal *= KnockBackFactor;

					Velocity.X -= normal.X;
					Velocity.Y += normal.Y;

					if (!Single.IsNaN (normal.X) && !Single.IsNaN (normal.Y)) 
					{
						Acceleration.X -= normal.X;
						Acceleration.Y += normal.Y;
					}
                }
			}
		}
    }
}
