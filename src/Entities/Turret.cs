/*
 * A turret that each update picks the nearest active enemy within 75 pixels, turns toward it and
 * fires from a pool of 100 bullets at a rate that rises with kills. Touching an enemy or an
 * enemy-owned bullet disables it for ten seconds, during which it is greyed and skips targeting.
 * Fire sets the Firing state for the frame a shot is taken, and the missile turret overrides Fire.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Extensions=ArcadeTowerDefense.Extensions;

namespace ArcadeTowerDefense.Entities {
	/// <summary>
	/// Represents the base-class of both the Machinegun and Artillery turrets that are available
	/// for placement on the player field.  In terms of technical implementation, they operate very similiarly
	/// and share this much code.
	/// </summary>
	public class Turret : Entity {
		public static TimeSpan TurretDisabledDuration = new	TimeSpan(0,0,10);
		
		public Vector2 CannonDirection;
		public Entity TargetEntity;
		
		
		public float BulletSpeed = 25.0f;
		public float CannonEmitVariance = .09f;
		public float MaximumTurnRatePerSecond=10.0f;
		public float BulletsPerSecond = 0.75f;
		public float BulletDamage = 40.0f;
		public float ActivationRadiusSquared = (75*75); //Activate when something is within 75 pixels.                     	                            
		public float BulletsPerKillModifier = 0.05f;
		private TimeSpan timeSpentDisabled = TimeSpan.Zero;
		TimeSpan cannonLastFired = TimeSpan.Zero;

		Random random=new Random();

		public Turret(GameState state) : base(state) {
			Bullets = new BulletPool(GameState);
			Bullets.Allocate(100);
			Bullets.ForEach((b) => {
				// Damage is copied at construction, so a later change to BulletDamage leaves these
				// bullets unchanged.
				b.Damage = BulletDamage;
				b.Owner = this;
			});
			SpriteEffect = SpriteEffects.FlipHorizontally;
			FrameInformation = new Rectangle(65,408,50,50);			
			RotationOrigin = new Vector2(25,25);

		}

		public override void HandleCollision (Entity e)
		{
			if(e is Enemy || (e is Bullet && (e as Bullet).Owner is Enemy))
			{
				State = EntityState.Disabled;
			}
		}
		
		public override void Update (GameTime gameTime, GameState gameState)
		{
			if(State == EntityState.Disabled)
			{
				RenderColor = Color.Gray;
				timeSpentDisabled += gameTime.ElapsedGameTime;
				// Time builds up only while the turret is disabled and returns to zero on
				// recovery, so a disabling lasts just over ten seconds.
				if(timeSpentDisabled > TurretDisabledDuration)
				{
					timeSpentDisabled = TimeSpan.Zero;
					State = EntityState.Idle;
				}
				return;
			}
			if(!IsActive) return;

			RenderColor = Color.White;

			// Reset to Idle each update, so Firing lasts only for the frame a shot is taken.
			State = EntityState.Idle;
			
			TargetEntity = null;
			var minDistance = ActivationRadiusSquared;

			// Process the list, setting which entity is the target entity!
			for(int i = 0 ; i < gameState.Entities.Count; i++)
			{
				var ent = gameState.Entities[i];
				// Just Enemies.
				if(ent.IsActive && (ent is Enemy))
				{
					var gap = Position-ent.Position;
					// The bound starts at the activation radius squared and shrinks with each
					// closer enemy, so the target ends up being the nearest enemy in range.
					if(gap.LengthSquared() < minDistance)
					{
						State = EntityState.Targetting;
						minDistance = Vector2.DistanceSquared(Position,ent.Position);
						TargetEntity = ent;
					}
				}
			}

			// Face the target and fire at it.
			if(TargetEntity != null && TargetEntity.IsActive)
			{
				State = EntityState.Targetting;

				// Y is taken as position minus target, the reverse of X.
				var dir = new Vector2(TargetEntity.Position.X - Position.X, Position.Y - TargetEntity.Position.Y);

				Direction = Vector2.Normalize (dir);

				Fire (gameTime,gameState);
				
			}
			

			base.Update (gameTime, gameState);
		}

		public virtual void Fire(GameTime gameTime, GameState gameState)
		{  
			if(BulletsPerSecond <= 0) return; 

		    cannonLastFired += gameTime.ElapsedGameTime;
		    // Rate is BulletsPerSecond plus 0.05 per kill, capped at 1.5. With 5 kills, 0.75 +
		    // 0.25 = 1.0 gives 1000 ms; with 20 kills the cap gives 666 ms.
		    var milliseconds = (int)(1000/(Math.Min(1.5,BulletsPerSecond+(this.KillCount*BulletsPerKillModifier))));

			if(milliseconds == 0) milliseconds+=1;
			if(cannonLastFired.TotalMilliseconds > milliseconds)
			{
				// A long gap fires several bullets at once: 1400 ms elapsed over a 666 ms interval
				// gives 2.
				var bulletCount = 
					(int)(cannonLastFired.TotalMilliseconds/milliseconds);		                         
				State = EntityState.Firing;
				if(OnBulletFired != null)
					OnBulletFired.Invoke(null);
				for(int n = 0; n < bulletCount; n++)
				{
					var b = Bullets.Get();
				
					b.Position = Position;

					// Each bullet's angle varies by up to 0.09 radians either way, and its speed
					// by up to 5 either side of 25.
					var dev = ((float)random.NextDouble()) * CannonEmitVariance;
					if(random.Next (0,2)==1) dev = -dev;
	
					var angle = Extensions.Vector2Extensions.ToRadians(Direction)+dev;

					var direction = Extensions.FloatExtensions.ToVector2(angle);
					
					dev = ((float)random.NextDouble()) * 5;
					
					if(random.Next (0,2)==1)dev=-dev;
						
					b.Velocity = direction*(BulletSpeed+(dev));
					b.Direction = direction;
				}
				cannonLastFired = TimeSpan.Zero;
			}
		}
	}
}
