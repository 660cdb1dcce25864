using System;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ArcadeTowerDefense.Extensions;
using ArcadeTowerDefense.Components.Video;
using ArcadeTowerDefense.Entities;

namespace ArcadeTowerDefense {
    /// <summary>
    /// Properties for the physical representation of an entity, void of
    /// logic constructs, ai, etc. Entity is meant to be the base instance
    /// that any active game sprite or element is derived from.
    /// </summary>
    public class Entity {
        /// <summary>
        /// Gets the entity's id.
        /// </summary>
        public string Id = string.Empty;

        public BulletPool Bullets;
        public bool IsActive = true;

        /// <summary>
        /// Gets/sets the entity's position.
        /// </summary>
        public Vector2 Position = Vector2.Zero;

        /// <summary>
        /// Gets/sets the entity's direction vector.
        /// </summary>
        public Vector2 Direction = Vector2.UnitY;

        /// <summary>
        /// Gets/sets the entity's rotation origin.
        /// </summary>
        public Vector2 RotationOrigin;

        /// <summary>
        /// Gets/sets the entity's acceleration vector.
        /// </summary>
        public Vector2 Acceleration = Vector2.Zero;

        /// <summary>
        /// Gets/sets the entity's velocity vector.
        /// </summary>
        public Vector2 Velocity = Vector2.Zero;

        /// <summary>
        /// Gets/sets the entity's encompassing radius squared.
        /// </summary>
        public float RadiusSquared = 225F;

        /// <summary>
        /// Gets/sets the entity's previous state.
        /// </summary>
        public EntityState PreviousState;

        /// <summary>
        /// Gets/sets the entity's current state.
        /// </summary>
        public EntityState State = Enemy.DefaultState;

        /// <summary>
        /// Gets/sets the game's state for access within the entity.
        /// </summary>
        public GameState GameState;

        /// <summary>
        /// Gets/sets the entity's capacity to earn points.
        /// </summary>
        public int PointValue = 10;

        /// <summary>
        /// Gets/sets the entity's kill count, eg the number of enemies destroyed by a turret entity.
        /// </summary>
        public float KillCount = 0F;

        /// <summary>
        /// Gets/sets the entity's sprite sheet frame information.
        /// </summary>
        public Rectangle FrameInformation = new Rectangle(0, 0, 64, 64);

        public SpriteEffects SpriteEffect;

        /// <summary>
        /// Gets/sets the entity's current rendering color.
        /// </summary>
        public Color RenderColor = Color.White;

        /// <summary>
        /// Gets/sets the entity's current rendering scale.
        /// </summary>
        public float RenderScale = 1F;

        /// <summary>
        /// Gets/sets the current total distance traveled.
        /// </summary>
        public float DistanceTraveled;

        /// <summary>
        /// Gets/sets the entity that owns the step from which the entity originated.
        /// </summary>
        public Entity Owner;

        /// <summary>
        /// The time the entity last fired.
        /// </summary>
        public TimeSpan CannonLastFired = TimeSpan.Zero;

        /// <summary>
        /// The time that must elapse before the entity may fire again.
        /// </summary>
        public TimeSpan CannonCooldown = new TimeSpan(0, 0, 0, 5, 750);

        public Action<Entity> OnEntityDestroyed;
        public Action<Bullet> OnBulletFired;
        public Action<Entity> OnEntityFinishedPath;

        public EntityVariant Variant;

        public FirePattern FiringType;

        public float KnockBackFactor = 1F;

        public float DamageToBase = 2.5F;

        public float BulletSpeedModifier = 6.0F;

        public AnimationType AnimationType;

        public AnimatedSprite AnimatedSprite;

        /// <summary>
        /// Instantiates a new instance of the Entity class.
        /// </summary>
        public Entity(GameState state) {
            this.GameState = state;
            Reset();
        }

        /// <summary>
        /// Update the entity.
        /// </summary>
        /// <param name="gameTime">Game clock timing.</param>
        /// <param name="gameState">Gamestate instance.</param>
        public virtual void Update(GameTime gameTime, GameState gameState) { }

        /// <summary>
        /// Updates the entity's position.
        /// </summary>
        /// <param name="gameTime">Game clock timing.</param>
        public virtual void UpdatePosition(GameTime gameTime) {
            if (!IsActive) {
                return;
            }

            // Y is subtracted because velocity uses Y-up while screen Y points down.
            Position = new Vector2(this.Position.X + Velocity.X, this.Position.Y - Velocity.Y);
            // Adds the per-frame step length; with fixed steps, velocity is in pixels per update.
            DistanceTraveled += Velocity.Length();
        }

        /// <summary>
        /// Handles something starts to collide with another entity.
        /// </summary>
        public virtual void HandleCollision(Entity e) { }

        public virtual void Reset() {
            // The field initializer uses Enemy.DefaultState, but the constructor's Reset overrides
            // it with Idle.
            State = EntityState.Idle;
            AnimationType = AnimationType.Static;
            RenderScale = 1F;
            // Uses the current FrameInformation, so subclasses that change the frame after Reset
            // must set the origin again. Example: 64x64 gives (32,32).
            RotationOrigin = new Vector2(FrameInformation.Width / 2, FrameInformation.Height / 2);
            this.KnockBackFactor = 1F;
        }

        public bool CollidesWith(Entity e2) {
            // Compares squared values against the square of the summed radii. Example: two radii
            // of 15 collide under 30 px.
            float dist = (this.Position - e2.Position).LengthSquared();
            float radii = (float)(Math.Sqrt(this.RadiusSquared) + Math.Sqrt(e2.RadiusSquared));
            if (dist < radii * radii) {
                return true;
            }

            return false;
        }
    }
}
