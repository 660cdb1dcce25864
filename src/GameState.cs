/*
 * Holds the shared game world: the player, the level sequence driven by LevelDirector, money and
 * turret costs, and a single Entities list that pools enemies, bosses and pickups. Factory methods
 * reuse the first inactive entity of the wanted type before creating a new one, and report new
 * ones through OnNewEntityCreated. AssignActiveEntities gathers the active player, shield,
 * bullets, pooled entities and path nodes into a list. CheckAndHandleCollisions buckets such a
 * list into CollisionGrid cells and calls HandleCollision on overlapping pairs. The constructor
 * must create LevelDirector before setting the first level, and set ActiveScene before centering
 * the player and building the grid.
 */
using System;
using System.Collections.Generic;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Screens;
using Microsoft.Xna.Framework.Input.Touch;
using ArcadeTowerDefense.Extensions;
using Microsoft.Xna.Framework.Graphics;
using ArcadeTowerDefense.Components.Video;
using Microsoft.Xna.Framework;

namespace ArcadeTowerDefense
{
	public class GameState
	{
		public int CurrentHighScore;
        public float HealthMin;
		public float HealthMax = 100;
		public float CurrentHealth = 100;
        public float Money = 500;
        public float CurrentTurretCost;
        public float CurrentMissileTurretCost;

		public Player Player;
        public Random Random;
        public Level ActiveScene;
        public LevelDirector LevelDirector;
		public DifficultySettings DifficultySettings;

		public List<Entity> Entities;
        /// <summary>
        /// Replaced by the list passed to AssignActiveEntities on each call.
        /// </summary>
        public List<Entity> ActiveEntities;

		public Action<Entity> OnNewEntityCreated = null;
		public Action<BigBad> OnBigBadCreated = null;
        public Action OnLevelCompleted = null;
        public Action<Entity> OnMoneyPickup = null;
        public Action OnNewWaveQueued = null;
        public Action OnGameCompleted = null;

        public int ActiveEnemyCount;
        public CollisionGrid CollisionGrid;
        public bool IsPaused;

        /// <summary>
        /// Index into Level.LevelSequence of the active level; only GameState_OnLevelCompleted
        /// advances it.
        /// </summary>
        private int levelIndex = 0;

		public GameState()
		{
            Player = new Player (this);
			Player.OnEntityDestroyed += Player_OnEntityDestroyed; 

			DifficultySettings = DifficultySettings.Normal;

			CurrentTurretCost = DifficultySettings.InitialStandardTurretCost;
			CurrentMissileTurretCost = DifficultySettings.InitialMissileTurretCost;

            // SetActiveLevel calls LevelDirector.Reset, so the director has to be created first.
            LevelDirector = new LevelDirector(this);
            // Reads OnNewWaveQueued when the wave comes, so a handler assigned to it later is
            // still called.
            LevelDirector.OnWaveSpawned = () => { if (OnNewWaveQueued != null) OnNewWaveQueued(); };
            LevelDirector.OnLevelCompleted = GameState_OnLevelCompleted;

            SetActiveLevel(Level.LevelSequence[0]);

            // Needs ActiveScene, so it comes after SetActiveLevel.
            Player.Position = new Vector2(ActiveScene.Boundary.Center.X, ActiveScene.Boundary.Center.Y);

            Entities = new List<Entity>();
            ActiveEntities = new List<Entity>();
            // The grid is sized from the first level and is not rebuilt when SetActiveLevel
            // changes scenes.
            CollisionGrid = new CollisionGrid(ActiveScene);
            
			Random = new Random ();
		}

        /// <summary>
        /// Advances to the next level. Past the last one, it raises OnGameCompleted and leaves
        /// ActiveScene on the final level. OnLevelCompleted is raised in both cases, after any
        /// switch. With three levels, finishing the third sets levelIndex to 3, raises
        /// OnGameCompleted, then OnLevelCompleted.
        /// </summary>
        private void GameState_OnLevelCompleted()
        {
            levelIndex++;

            if (levelIndex < Level.LevelSequence.Count)
            {
                SetActiveLevel (Level.LevelSequence [levelIndex]);
            }
            else if (OnGameCompleted != null)
            {
                OnGameCompleted();
            }

            if (OnLevelCompleted != null)
            {
                OnLevelCompleted();
            }
        }

        private void SetActiveLevel(Level level)
        {
            LevelDirector.Reset();

            // Level.Initialize runs while ActiveScene still holds the previous level; ActiveScene
            // points at the new one only afterwards.
            level.Initialize(this);
            ActiveScene = level;
        }

		public void Player_OnEntityDestroyed (Entity sender)
		{
            // The score multiplier survives a death: it is saved before Player.Reset and restored
            // afterwards.
            var multiplier = Player.Multiplier;
			Player.Reset();
            LevelDirector.BackOff();

			// Every pooled enemy, boss and pickup is reset and switched off, clearing the field
			// for the next life.
			for (int i = 0; i < Entities.Count; i++) 
			{
				Entities[i].Reset ();
				Entities[i].IsActive = false;
			}

            Player.Multiplier = multiplier;
            // After BackOff, the director stays paused until something sets IsActive again.
            LevelDirector.IsActive = false;
		}
        		
		/// <summary>
		/// Restores the starting Money of 500, and keeps levelIndex and ActiveScene as they are.
		/// </summary>
		public void Reset()
		{
            IsPaused = false;
            CurrentHealth = 100;

			LevelDirector.Reset();
			Player.Score = 0;
			Player.Reset ();

			Entities.ForEach (e => 
			{
				e.IsActive = false;
				e.Reset ();
			});

			Money = 500;
			CurrentTurretCost = DifficultySettings.InitialStandardTurretCost;
			CurrentMissileTurretCost = DifficultySettings.InitialMissileTurretCost;
		}

		/// <summary>
		/// Pre-creates inactive enemies so that later GetEnemyFromPool calls reuse them; each one
		/// is still announced through OnNewEntityCreated.
		/// </summary>
		public void Allocate(int entityCount)
		{
			for (int i = 0; i < entityCount; i++) 
			{
				Enemy e = new Enemy (this);
				e.IsActive = false;
				Entities.Add (e);

				if (OnNewEntityCreated != null) 
				{
					OnNewEntityCreated (e);
				}
			}
		}

		/// <summary>
		/// Scales the Health and SpeedModifier already set by the caller and sets the fire and drop
		/// chances. A and B keep both values; C doubles health; D doubles health and multiplies
		/// speed by 5. S halves health, multiplies speed by 5 and has a powerup chance of 1. Any
		/// other variant leaves the enemy unchanged.
		/// </summary>
		private void SetEnemyVariantModifiers(EntityVariant variant, Enemy e)
		{
			switch (variant) 
			{
				case EntityVariant.A: 
					e.Health = e.Health * 1;
					e.SpeedModifier = e.SpeedModifier * 1;

					e.ChanceToFire = 0;
					e.ChanceToDropPowerup = 0.1f;
				break;

				case EntityVariant.B: 
					e.Health = e.Health * 1;
					e.SpeedModifier = e.SpeedModifier * 1;
					e.ChanceToFire = 0.00075f;
					e.ChanceToDropPowerup = 0.0001f;
				break;

				case EntityVariant.C: 
					e.Health = e.Health * 2;
					e.SpeedModifier = e.SpeedModifier * 1;
					e.ChanceToFire = 0.00075f;
					e.ChanceToDropPowerup = 0.0001f;
				break;

				case EntityVariant.D: 
					e.Health = e.Health * 2;
					e.SpeedModifier = e.SpeedModifier * 5;
					e.ChanceToFire = 0.00075f;
					e.ChanceToDropPowerup = 0.0001f;
				break;

				case EntityVariant.S: 	
					e.Health = e.Health * 0.5f;
					e.SpeedModifier = e.SpeedModifier * 5;
					e.ChanceToFire = 0f;
					e.ChanceToDropPowerup = 1;
				break;
			}
		}

        /// <summary>
        /// Copies a data-driven definition onto a pooled enemy. Damage starts at 0 because Update
        /// treats Damage reaching Health as destruction.
        /// </summary>
        public Enemy GetEnemyFromDefinition(EnemyDefinition definition)
        {
            Enemy e = GetEnemyFromPool (); 

            e.Health = definition.Health;
            e.SpeedModifier = definition.AccelerationRate;
            e.Damage = 0;
            e.DecelerationRate = definition.DecelerationRate;
            e.AnimationType = definition.AnimationType;
            e.AnimatedSprite = definition.SpriteInformation;

            e.FiringType = definition.FireType;
            e.BulletSpeedModifier = definition.BulletSpeedModifier;
            e.CannonCooldown = definition.CannonCooldown;

            // Allocate only adds bullets until the count is reached, so a reused enemy keeps a
            // larger pool from an earlier definition.
            e.Bullets.Allocate (definition.BulletPoolSize);

            e.DamageToBase = definition.DamageToBase;
            e.RadiusSquared = definition.HitRadiusSquared;
            e.RenderColor = Color.White;
            e.RenderScale = definition.RenderScale;
            e.FrameInformation = definition.SourceRectangle;
            e.ChanceToFire = definition.ChanceToFire;
            e.RotationOrigin =definition.RotationOrigin;
            e.KnockBackFactor = definition.KnockbackFactor;
            e.SpriteEffect = definition.SpriteEffects;
            e.PointValue = definition.PointValue;
            e.ChanceToDropPowerup = definition.ChanceToDropPowerup;

            // The pursue-player roll happens once at spawn; otherwise the enemy keeps the state
            // its Reset gave it.
            if (Random.NextFloat () < definition.ChanceToPursuePlayer)
            {
                e.State = EntityState.PursuingPlayer;
            }

            if (e.AnimationType == AnimationType.Animated) 
            {
                e.AnimatedSprite.Play();
            }

            return e;
        }

        public Enemy GetCargoEnemy(EntityVariant variant)
        {
            Enemy e = GetEnemyFromPool (); 
            // Health is set before the variant modifiers and speed is scaled after them. For a
            // reused enemy with both difficulty modifiers at 1 and variant C, Health becomes 400
            // and SpeedModifier stays at its reset value of 1.5.
            e.Health = 200 * DifficultySettings.CargoEnemyHealthModifier;
            SetEnemyVariantModifiers (variant, e);

            e.SpeedModifier = e.SpeedModifier * DifficultySettings.CargoEnemySpeedModifier;
            e.AnimationType = AnimationType.Static;

            return e;
        }

        public Enemy GetShip2Enemy(EntityVariant variant)
        {
            Enemy e = GetEnemyFromPool (); 
            e.Health = 80 * DifficultySettings.Ship2EnemyHealthModifier;
            SetEnemyVariantModifiers (variant, e);
    
            e.SpeedModifier = e.SpeedModifier * DifficultySettings.Ship2EnemySpeedModifier;
            e.AnimationType = AnimationType.Static;

            return e;
        }

        public Enemy GetShip3Enemy(EntityVariant variant)
        {
            Enemy e = GetEnemyFromPool (); 
            e.Health = 80 * DifficultySettings.Ship3EnemyHealthModifier;
            SetEnemyVariantModifiers (variant, e);

            e.SpeedModifier = e.SpeedModifier * DifficultySettings.Ship3EnemySpeedModifier;
            e.AnimationType = AnimationType.Static;

            return e;
        }

        public Enemy GetShip6Enemy(EntityVariant variant)
        {
            Enemy e = GetEnemyFromPool (); 
            e.Health = 80 * DifficultySettings.StandardEnemyHealthModifier;
            SetEnemyVariantModifiers (variant, e);

            e.SpeedModifier = e.SpeedModifier * DifficultySettings.StandardEnemySpeedModifier;
            e.AnimationType = AnimationType.Static;

            return e;
        }


        public Enemy GetHunterEnemy(EntityVariant variant)
        {
            Enemy e = GetEnemyFromPool ();
            e.Health = 20 * DifficultySettings.HunterEnemyHealthModifier;
            SetEnemyVariantModifiers (variant, e);

            // Speed is assigned outright after the variant modifiers, so the fivefold speed of D
            // or S variants does not apply to hunters.
            e.SpeedModifier = 1.9f * DifficultySettings.HunterEnemySpeedModifier;
            e.AnimationType = AnimationType.Static;

            return e;
        }
	
        public Enemy GetStandardEnemy(EntityVariant variant)
		{
			Enemy e = GetEnemyFromPool ();
			e.Health = 80 * DifficultySettings.StandardEnemyHealthModifier;
			SetEnemyVariantModifiers (variant, e);

			e.SpeedModifier = e.SpeedModifier * DifficultySettings.StandardEnemySpeedModifier;
			e.AnimationType = AnimationType.Static;

			return e;
		}

		public Enemy GetSpeedyEnemy(EntityVariant variant)
		{
			Enemy e = GetEnemyFromPool ();
			e.Health = 40 * DifficultySettings.SpeedyEnemyHealthModifier;
			SetEnemyVariantModifiers (variant, e);

			// As with hunters, this assignment overrides any variant speed multiplier;
			// GetBeefyEnemy below does the same.
			e.SpeedModifier = 5 * DifficultySettings.SpeedyEnemySpeedModifier;

			e.AnimationType = AnimationType.Static;

			return e;
		}

		public Enemy GetBeefyEnemy(EntityVariant variant)
		{
			Enemy e = GetEnemyFromPool ();
			e.Health = 160 * DifficultySettings.BeefyEnemyHealthModifier;
			SetEnemyVariantModifiers (variant, e);

			e.SpeedModifier = 1 * DifficultySettings.BeefyEnemySpeedModifier;

			e.AnimationType = AnimationType.Animated;
			// A sprite is built only when the enemy has none, so a reused enemy keeps whatever
			// sprite it already carries. The new sprite loops four 100x103 frames, advancing every
			// 64 ms.
			if (e.AnimatedSprite == null) 
			{
				e.AnimatedSprite = new AnimatedSprite () 
				{
					IsLooping = true,
					IsPlaying = true,
					FrameUpdateInterval = new TimeSpan (0, 0, 0, 0, 64),
					FrameDimensions = new Rectangle (0, 0, 100, 103),
					Position = e.Position,
					AnimationDuration = new TimeSpan (1, 0, 0),
					FrameCount = 4
				};
			}

			return e;
		}

		public BigBad SpawnBigBad()
		{
			// Bosses are always created new and added to Entities, never drawn from the pool.
			BigBad bigBad = new BigBad (this);
			Entities.Add (bigBad);

			if (OnBigBadCreated != null) 
			{
				OnBigBadCreated (bigBad);
			}

			return bigBad;
		}

		public ArcFirePowerup GetArcFirePowerup()
		{
			// Returns the first inactive ArcFirePowerup with its value, color and frame restored.
			// Otherwise it creates one and announces it before adding it to Entities.
			for (int i = 0; i < Entities.Count; i++) 
			{
				if (!Entities [i].IsActive && (Entities [i] as ArcFirePowerup) != null) 
				{
					ArcFirePowerup pickup = Entities [i] as ArcFirePowerup;
					pickup.Value = 0;
					pickup.IsActive = true;
					pickup.RenderColor = Color.White;
					pickup.FrameInformation = new Rectangle (450, 5, 50, 50);

					return pickup;
				}
			}

			ArcFirePowerup newPickup = new ArcFirePowerup (this);
			newPickup.RenderColor = Color.White;
			newPickup.FrameInformation = new Rectangle (450, 5, 50, 50);
			newPickup.IsActive = true;

			if (OnNewEntityCreated != null) 
			{
				OnNewEntityCreated (newPickup);
			}

			Entities.Add (newPickup);

			return newPickup;
		}

		public Money GetMoney()
		{
			for (int i = 0; i < Entities.Count; i++) 
			{
				if (!Entities [i].IsActive && (Entities [i] as Money) != null) 
				{
					Money pickup = Entities [i] as Money;
					// Value is reassigned on reuse so that a rare multiplier from an earlier drop
					// does not carry over.
					pickup.Value = DifficultySettings.MoneyValue; 
					pickup.IsActive = true;
					pickup.RenderColor = Color.GreenYellow;
					pickup.FrameInformation = new Rectangle (397, 5, 50, 50);

					return pickup;
				}
			}

			// A new Money is added to Entities before OnNewEntityCreated is raised.
			Money newPickup = new Money (this);
			Entities.Add (newPickup);

			if (OnNewEntityCreated != null) 
			{
				OnNewEntityCreated (newPickup);
			}

			newPickup.Value = DifficultySettings.MoneyValue;
			newPickup.RenderColor = Color.GreenYellow;
			newPickup.FrameInformation = new Rectangle (397, 5, 50, 50);

			return newPickup;
		}

        public void CheckAndHandleCollisions(List<Entity> entityList)
        {
			CollisionGrid.Clear ();

            for (int i = 0; i < entityList.Count; i++)
            {
                Entity entity = entityList[i];

                // Cell indices come from truncating position divided by cell size, with negatives
                // clamped to 0. With 64-wide cells, X = 200 maps to column 3 and X = -70 to column
                // 0.
                int x = (int) (entity.Position.X / CollisionGrid.CellDimensions.Width);
                int y = (int) (entity.Position.Y / CollisionGrid.CellDimensions.Height);
                
                if (y < 0) y = 0;
                if (x < 0) x = 0;

                CollisionGridCell cell = CollisionGrid.Array[y, x];
                
				// A null cell returns from the whole method, so no collisions are handled on that
				// call.
				if (cell == null) 
				{
					return;
				}

                // Path nodes and bullets always join their cell. Other entities are left out of
                // this pass once the cell already holds more than MaximumEntitiesPerGridCell
                // entries of any kind.
                if (entity as EntityPathNode != null || entity as Bullet != null || cell.Entities.Count <= CollisionGrid.MaximumEntitiesPerGridCell)
                {
                    cell.Entities.Add(entity);
                }
            }

            // Iterates over Height + 1 rows and Width + 1 columns of CollisionGrid.Array.
            for (int Y = 0; Y < CollisionGrid.Height + 1; Y++)
            {
                for (int X = 0; X < CollisionGrid.Width + 1; X++)
                {
                    CollisionGridCell c = CollisionGrid.Array[Y, X];

					if (c == null) 
					{
						return;
					}

                    for (int i = 0; i < c.Entities.Count; i++)
                    {
                        Entity entity = c.Entities[i];

                        // Each entity is tested against every entity in its own cell, itself
                        // included, and then against those in each adjacent cell. Each entity of a
                        // colliding pair in one cell gets its own HandleCollision call when
                        // CollidesWith holds both ways.
                        for (int j = 0; j < c.Entities.Count; j++)
                        {
                            Entity e = c.Entities[j];
                            if (entity.CollidesWith(e))
                            {
                                entity.HandleCollision(e);
                            }
                        }

                        for (int a = 0; a < c.AdjacentCells.Count; a++)
                        {
                            CollisionGridCell adjacentCell = c.AdjacentCells[a];

                            for (int z = 0; z < adjacentCell.Entities.Count; z++)
                            {
                                Entity e = adjacentCell.Entities[z];

                                if (entity.CollidesWith(e))
                                {
                                    entity.HandleCollision(e);
                                }
                            }
                        }
                    }
                }
            }
        }

		private Enemy GetEnemyFromPool()
		{
			// A reused enemy is Reset and activated; a newly created one is appended to Entities
			// and announced through OnNewEntityCreated.
			for (int i = 0; i < Entities.Count; i++) 
			{
				if (!Entities [i].IsActive && (Entities [i] as Enemy) != null) 
				{
					Enemy e = Entities [i] as Enemy;
					e.Reset ();
					e.IsActive = true;

					return e;
				}
			}

			Enemy newEnemy = new Enemy (this);
			Entities.Add (newEnemy);

			if (OnNewEntityCreated != null) 
			{
				OnNewEntityCreated (newEnemy);
			}

			return newEnemy;
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, then keeps that list as ActiveEntities
		/// and updates ActiveEnemyCount.
		/// </summary>
		public void AssignActiveEntities(List<Entity> list)
		{
            if (Player.IsActive)
            {
				list.Add(Player);
			}

			if (Player.Shield.IsActive) 
			{
				list.Add (Player.Shield);
			}
			
			for (int i = 0; i < Player.Bullets.Count; i++)
			{
				Bullet bullet = Player.Bullets[i];

				if (bullet.IsActive) 
				{
					list.Add(bullet);
				}
			}

            int enemies = 0;
			for (int i = 0; i < Entities.Count; i++) 
			{
				Entity entity = Entities [i];

				if (entity.IsActive) 
				{
                    // Counts active enemies and bosses only, not pickups.
                    if (entity is Enemy)
                        enemies++;
					list.Add (entity);
				}
				
                // Bullets are gathered even when their owner is inactive, so shots already fired
                // stay in play after the shooter is destroyed.
                if (entity.Bullets != null)
                {
                    for (int j = 0; j < entity.Bullets.Count; j++)
                    {
                        Bullet bullet = entity.Bullets[j];

                        if (bullet.IsActive)
                        {
                            list.Add(bullet);
                        }
                    }
                }
			}
            
            ActiveEnemyCount = enemies;

            // Every path node is added on each call, so nodes always take part in collision
            // checks.
            for (int i = 0; i < ActiveScene.Paths.Count; i++) 
			{
				EntityPath path = ActiveScene.Paths [i];

				for (int j = 0; j < path.Nodes.Count; j++) 
				{
					list.Add (ActiveScene.Paths [i] [j]);
				}
			}

            ActiveEntities = list;
		}

		/// <summary>
		/// Visits every entity regardless of its IsActive flag: the player, the shield, all player
		/// bullets, each pooled entity with its bullets, then every path node.
		/// </summary>
		public void ForEachEntity(Action<Entity> action)
		{
			action (Player);
			action (Player.Shield);

			for (int i = 0; i < Player.Bullets.Count; i++) 
			{
				action (Player.Bullets [i]);
			}

			for (int i = 0; i < Entities.Count; i++) 
			{
				Entity entity = Entities [i];
				action (entity);
			
				if (entity.Bullets != null)
				{
					for (int j = 0; j < entity.Bullets.Count; j++)
					{
						action(entity.Bullets[j]);
					}
				}
			}

			for (int i = 0; i < ActiveScene.Paths.Count; i++)
			{
				EntityPath path = ActiveScene.Paths[i];

				for (int j = 0; j < path.Nodes.Count; j++)
				{
					action(ActiveScene.Paths[i][j]);
				}
			}
		}
	}
}
