/*
 * A homing projectile: while active with a live target, Update steers and moves it toward that
 * target at Speed. Without one it keeps its last velocity and resets once it leaves the scene
 * boundary. Hitting an Enemy detonates it, which damages every active enemy within the blast; it
 * then fires OnDetonation and resets.
 */
using System;
using ArcadeTowerDefense.Extensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ArcadeTowerDefense.Entities
{
    public class Missile : Entity
    {
        public static float DefaultSplashDamage = 5f;

        public Entity TargetEntity;
        public Action<Entity> OnDetonation;
        /// <summary>
        /// Both radii are squared and compared against squared distances; 75 squared is 5625.
        /// </summary>
        public float BlastRadiusSquared = 75f * 75f;
        public float SplashDamage = DefaultSplashDamage;
        public float Speed = 5f;

        public Missile( GameState state )
            : base( state )
        {
            Id = "Missile";
            IsActive = false;
            RadiusSquared = 10f * 10f;
            FrameInformation = new Rectangle( 110, 42, 32, 32 );
            RotationOrigin = new Vector2( 16f, 16f );
            SpriteEffect = SpriteEffects.FlipHorizontally;
        }

        public override void HandleCollision( Entity e )
        {
            if( e is Enemy )
            {
                Detonate();

                if( OnDetonation != null )
                {
                    // The callback runs after Detonate and before Reset, so it still sees the
                    // missile's position and target.
                    OnDetonation( this );
                }
                Reset();
            }
        }

        public override void Update( GameTime gameTime, GameState gameState )
        {
            if( IsActive && TargetEntity != null && TargetEntity.IsActive )
            {
                var normalized = Vector2.Normalize( TargetEntity.Position - Position );
                // Direction flips Y relative to the movement vector: a normalized (0.6, 0.8) gives
                // Direction (0.6, -0.8) and, at Speed 5, a step and Velocity of (3, 4).
                Direction = new Vector2( normalized.X, -normalized.Y );
                normalized = normalized * Speed;
                Position += normalized;
                Velocity = normalized;
            }
            else
            {
                Position += Velocity;

                // Position is cut to whole pixels for the test, and the boundary is checked only
                // in this branch, never while homing.
                if( !GameState.ActiveScene.Boundary.Contains( new Point( (int) Position.X, (int) Position.Y ) ) )
                {
                    Reset();
                }
            }
        }

        public void Detonate()
        {
            GameState.Entities.ForEach( e =>
                {
                    if( e.IsActive && e is Enemy )
                    {
                        if( ( e.Position - Position ).LengthSquared() < BlastRadiusSquared )
                        {
                            var enemy = e as Enemy;
                            if( enemy.State != EntityState.Damaged )
                            {
                                // PreviousState is saved only on the first hit, so repeated blasts
                                // keep the state the enemy had before it was damaged.
                                enemy.PreviousState = enemy.State;
                            }
                            enemy.State = EntityState.Damaged;
                            enemy.Damage += SplashDamage;

                            // Counts a kill only on the hit that takes damage to or past health, so
                            // later blasts on the same enemy do not count it again.
                            if( enemy.Damage >= enemy.Health && enemy.Damage - SplashDamage < enemy.Health )
                            {
                                Owner.KillCount += 1;
                            }
                        }
                    }
                } );
        }

        public override void Reset()
        {
            base.Reset();
            TargetEntity = null;
            // Reset restores the current static default, so a changed DefaultSplashDamage applies
            // to each missile from its next reset.
            SplashDamage = DefaultSplashDamage;
            IsActive = false;
        }
    }
}
