/*
 * The player's ship. Each Update aims the cannon at the nearest active enemy within 300 units,
 * runs the shield and dash timers, applies movement physics and fires whenever a target was found.
 * Movement follows ProposedMovementDirection: the ship turns toward it and accelerates along it,
 * and velocity is zeroed on any axis that would leave the scene boundary. HandleCollision destroys
 * the ship on enemy contact unless the shield is up, or on an enemy bullet, and raises
 * OnEntityDestroyed. Reset restores the tunable rates to their static defaults and readies the
 * shield.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Extensions;

namespace ArcadeTowerDefense
{
    public class Player : Entity
    {
        public int Score;
        public Shield Shield;
        public TimeSpan ArcFireActivationLength = TimeSpan.Zero;

        public static float DefaultTurnRatePerSecond = 20;
        public float MaximumTurnRatePerSecond = DefaultTurnRatePerSecond;

        public static float DefaultAccelerationPerSecond = 40;
        public float MaximumAccelerationPerSecond = DefaultAccelerationPerSecond;
        public Vector2 MaximumVelocity;
        public float DecelerationPerSecond = DefaultDecelerationPerSecond;

        public static float DefaultDecelerationPerSecond = 17.5f;

        public static float DefaultBulletsPerSecond = 8.0f;
        public float BulletsPerSecond = DefaultBulletsPerSecond;

        public static float DefaultBulletSpeed = 25;
        public float BulletSpeed = DefaultBulletSpeed;

        public static float DefaultCannonEmitVariance = 0.05f;
        public float CannonEmitVariance = DefaultCannonEmitVariance;

        public static float DefaultMultiplier = 1.0f;
        public float Multiplier = DefaultMultiplier;

        public Vector2 CannonDirection;
        public Vector2 ProposedMovementDirection;
        
        public TimeSpan ShieldActivationLength;
        public float DashDamage = 80;

        public float BulletsPerCrystalModifier = .5f;

        /// <summary>
        /// Time since the last volley; Fire accumulates it and clears it when bullets go out.
        /// </summary>
        TimeSpan cannonLastFired = TimeSpan.Zero;
        TimeSpan timeSinceDash = TimeSpan.Zero;
        /// <summary>
        /// Time since the shield last expired. It grows only while the shield is off and must reach
        /// shieldCooldown before ActivateShield works.
        /// </summary>
        TimeSpan shieldLastUsed = TimeSpan.Zero;

        TimeSpan dashDuration = TimeSpan.FromMilliseconds(320);
        TimeSpan arcFireDuration = TimeSpan.FromSeconds(0);
        TimeSpan shieldCooldown = TimeSpan.FromSeconds(1);
        public TimeSpan ShieldDuration = TimeSpan.FromSeconds(2);

        Random random = new Random();

        public Player(GameState state) : base(state)
        {
            this.Id = "Player1";
            // Every pooled bullet is owned by the player and drawn cyan; the 64 by 64 frame gives
            // a rotation origin of (32, 32).
            this.Bullets = new Entities.BulletPool(this.GameState);
            this.Bullets.Allocate();
            this.Bullets.ForEach(b => {
                b.Owner = this;
                b.RenderColor = Color.Cyan;
            });

            this.SpriteEffect = SpriteEffects.FlipHorizontally;
            this.FrameInformation = new Rectangle(0, 0, 64, 64);
            this.RotationOrigin = new Vector2(FrameInformation.Width / 2, FrameInformation.Height / 2);
            this.Shield = new Shield(this.GameState);
            this.Shield.Owner = this;
            this.Shield.IsActive = false;
        }

        public void Update(GameTime gameTime, GameState gameState)
        {
            // The shield updates before the IsActive check. An inactive player has its shield
            // forced off and skips the rest of the frame.
            this.Shield.Update(gameTime, gameState);

            if (FiringType == FirePattern.Arc)
            {
                ArcFireActivationLength += gameTime.ElapsedGameTime;
            }

            if(!IsActive)
            {
                DeactivateShield();
                return;
            }
   
            // Only enemies closer than 300 count, and each nearer one replaces the current pick.
            // The closest enemy in range wins; with none in range the direction stays zero, and
            // Fire is not called below.
            float distance = 300;
            Vector2 targetDirection = Vector2.Zero;

            foreach (var target in gameState.ActiveEntities.OfType<Entities.Enemy>())
            {
                if (!target.IsActive)
                    continue;

                Vector2 otherDirection = this.Position - target.Position;
                // With X negated the vector is (target X minus player X, player Y minus target Y).
                otherDirection.X = -otherDirection.X;

                float len = otherDirection.Length();

                if (len < distance)
                {
                    distance = len;
                    targetDirection = otherDirection;
                }
            }

            if (targetDirection != Vector2.Zero)
                targetDirection.Normalize();

            this.CannonDirection = targetDirection;

            if (Shield.IsActive)
            {
                // Scale uses the length from before this frame is added. With the 2 s duration it
                // stays clamped at 0.65 until 0.8 s, then shrinks to 0.55 at 1 s and to 0.05 at 2
                // s.
                this.Shield.RenderScale = MathHelper.Clamp(1.05f - (float)(ShieldActivationLength.TotalMilliseconds / ShieldDuration.TotalMilliseconds), .05f, .65f);
                this.ShieldActivationLength += gameTime.ElapsedGameTime;
                if (ShieldActivationLength >= ShieldDuration)
                {
                    ShieldActivationLength = TimeSpan.Zero;
                    DeactivateShield();
                    // Restarting the cooldown clock means the shield cannot be raised again until
                    // shieldCooldown has passed since it expired.
                    shieldLastUsed = TimeSpan.Zero;
                }
            }
            else
            {
                shieldLastUsed += gameTime.ElapsedGameTime;
            }
            
            if (this.State == EntityState.Dashing)
            {
                this.timeSinceDash+=gameTime.ElapsedGameTime;
                
                // A dash lasts 320 ms before the state returns to Idle.
                if (timeSinceDash >= dashDuration)
                {
                    timeSinceDash = TimeSpan.Zero;
                    this.State = EntityState.Idle;
                }
            }
           
            this.UpdatePhysics(gameTime, gameState);

            if (Math.Abs(CannonDirection.Length()) > 0f)
            {
                Fire(gameTime, gameState);
            }
            
        }

        public override void HandleCollision(Entity e)
        {
            // Enemy contact is ignored while the shield is active; otherwise the player and its
            // shield go inactive.
            if (e is Entities.Enemy)
            {
                if (this.Shield.IsActive)
                    return;

                IsActive = false;
                this.Shield.IsActive = false;

                if (OnEntityDestroyed != null)
                    OnEntityDestroyed(this);
            }
            else if (e is Entities.Bullet && (e as Entities.Bullet).Owner is Entities.Enemy)
            {
                // An enemy bullet is consumed and destroys the player; this branch does not check
                // the shield.
                e.IsActive = false;
                IsActive = false;

                if (OnEntityDestroyed != null)
                    OnEntityDestroyed(this);
            }
        }

        public void ActivateShield()
        {
            // Requires the player to be alive and at least shieldCooldown since the shield last
            // expired.
            if (IsActive && shieldLastUsed >= shieldCooldown)
            {
                this.Shield.IsActive = true;
            }
        }

        public void DeactivateShield()
        {
            this.Shield.IsActive = false;
        }

        public override void Reset()
        {
            this.MaximumTurnRatePerSecond = DefaultTurnRatePerSecond;
            this.MaximumAccelerationPerSecond = DefaultAccelerationPerSecond;
            this.DecelerationPerSecond = DefaultDecelerationPerSecond;
            this.BulletsPerSecond = DefaultBulletsPerSecond;
            this.BulletSpeed = DefaultBulletSpeed;
            this.CannonEmitVariance = DefaultCannonEmitVariance;
            this.Multiplier = DefaultMultiplier;
            this.State = EntityState.Idle;

            this.timeSinceDash = TimeSpan.Zero;
            this.ShieldActivationLength = TimeSpan.Zero;
            // Setting the clock to the full cooldown makes the shield available as soon as Reset
            // returns.
            this.shieldLastUsed = shieldCooldown;
            this.Velocity = Vector2.Zero;

            if (this.Shield != null)
                this.Shield.IsActive = false;
        }

        protected void Fire(GameTime gameTime, GameState gameState)
        {
            if (BulletsPerSecond <= 0)
                return;

            this.cannonLastFired += gameTime.ElapsedGameTime;


            if (ArcFireActivationLength > arcFireDuration)
            {
                FiringType = FirePattern.Standard;
                ArcFireActivationLength = TimeSpan.Zero;
            }

            FiringType = FirePattern.Arc;

            // A volley of two bullets goes out once more than 60 ms has accumulated; the counter
            // is then cleared, so leftover time is dropped.
            if (this.FiringType == FirePattern.Arc && this.cannonLastFired.TotalMilliseconds > 60)
            {
                this.cannonLastFired = TimeSpan.Zero;

                var bulletCount = 2;

                // OnBulletFired is raised once per volley, with null rather than a bullet.
                if (OnBulletFired != null)
                    OnBulletFired(null);

                for (int index = 0; index < bulletCount; index++)
                {
                    //fire yo!
                    var bullet = Bullets.Get();
                    bullet.IsActive = true;

                    var normalized = Vector2.Normalize(CannonDirection);
                    // Each bullet's velocity is the aimed direction at BulletSpeed minus ToVector2
                    // of a spread value: random.NextFloat() doubled, with its sign flipped when
                    // Next(0, 2) returns 1.
                    var baseDegree = (random.NextFloat() * 2.0f);

                    if (random.Next(0, 2) == 1)
                        baseDegree *= -1;

                    var emissionValue = (normalized * BulletSpeed) - (baseDegree.ToVector2());

                    bullet.Velocity = emissionValue;
                    bullet.Direction = emissionValue;
                    bullet.Position = this.Position;
                }
            }
        }

        private void UpdatePhysics(GameTime gameTime, GameState gameState)
        {
            // Rates are scaled by a fixed 0.016 step, not by the frame's elapsed time. The default
            // deceleration of 17.5 gives 0.28, so acceleration and velocity keep 72% each update.
            float deceleration = DecelerationPerSecond * 0.016f;

            if (ProposedMovementDirection != Vector2.Zero && Direction != ProposedMovementDirection)
            {
                float maxTurnRate = MaximumTurnRatePerSecond * 0.016f;
                // The difference is nonzero here, so its normalized length is 1 and the factor is
                // 2. The default step becomes 20 × 0.016 × 2 = 0.64 of the proposed direction
                // added to the current one.
                float turnVariance = 1 + Vector2.Normalize(ProposedMovementDirection - Direction).Length();
                maxTurnRate *= turnVariance;
                var newDirection = Vector2.Normalize(new Vector2(Direction.X + ProposedMovementDirection.X * maxTurnRate, Direction.Y + ProposedMovementDirection.Y * maxTurnRate));

                // Normalizing a zero sum yields NaN; this check keeps the previous Direction in
                // that case.
                if (!float.IsNaN(newDirection.X) && !float.IsNaN(newDirection.Y))
                    Direction = newDirection;
            }

            // Input adds to acceleration and acceleration adds to velocity, with Y subtracted at
            // each step, before both are damped.
            Acceleration = new Vector2(Acceleration.X + (this.ProposedMovementDirection.X), Acceleration.Y - (this.ProposedMovementDirection.Y));

            Velocity = new Vector2(Velocity.X + Acceleration.X, Velocity.Y - Acceleration.Y );

            Acceleration *= (1.0f - deceleration);
            Velocity *= (1.0f - deceleration);
            
            // Any axis whose next step would reach or pass the scene boundary has its velocity
            // zeroed; the Y test subtracts velocity, in line with the Y sign used above.
            if (Position.X + Velocity.X <= gameState.ActiveScene.Boundary.Left || Position.X + Velocity.X >= gameState.ActiveScene.Boundary.Right)
                Velocity.X = 0;
            if(Position.Y - Velocity.Y <= gameState.ActiveScene.Boundary.Top || Position.Y - Velocity.Y >= gameState.ActiveScene.Boundary.Bottom)
                Velocity.Y = 0;

            this.UpdatePosition(gameTime);
        }
    }
}
