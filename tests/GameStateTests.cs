/*
 * Checks the fight's rules on GameState objects built directly, with no running game behind them.
 * Pooled enemies, pickups and bullets are reused before new ones are made, and each variant getter
 * sets fixed stats. Collisions are found through CollisionGrid cells and their neighbours, and
 * LevelDirector's spawn budget grows, backs off and is spent over time. Each test makes its own
 * GameState, so nothing carries between tests. The director is advanced by hand with Step.Of,
 * which builds a GameTime whose elapsed time is the given number of milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Screens;
using Microsoft.Xna.Framework;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// GameState, LevelDirector, CollisionGrid and BulletPool: the rules under the fight.
    /// </summary>
    public class GameStateTests
    {
        [Fact]
        public void EnemyPoolReusesInactiveEnemiesAndGrowsWhenAllAreActive()
        {
            var state = new GameState();
            var created = new List<Entity>();
            // The handler fires once for each entity the pool makes, so created records creations
            // in order: the two from Allocate, then any the pool adds later.
            state.OnNewEntityCreated = created.Add;
            state.Allocate(2);

            // Allocate makes both entities at once, and each stays inactive until a getter hands
            // it out.
            Assert.Equal(2, created.Count);
            Assert.All(state.Entities, e => Assert.False(e.IsActive));

            // Three requests against two free slots: the first two reuse the allocated entities in
            // list order, and the third finds none free, so it appends a new one, which the
            // handler hears as its third creation.
            Enemy first = state.GetStandardEnemy(EntityVariant.A);
            state.GetStandardEnemy(EntityVariant.A);
            Enemy third = state.GetStandardEnemy(EntityVariant.A);

            Assert.Same(state.Entities[0], first);
            Assert.True(first.IsActive);
            Assert.Equal(3, state.Entities.Count);
            Assert.Same(third, created[2]);
        }

        [Fact]
        public void PickupsAreReusedWithTheirValueReset()
        {
            var state = new GameState();
            Money money = state.GetMoney();
            // The value is scaled and the pickup dropped so that the next GetMoney must reuse this
            // object; the reuse has to put Value back to the difficulty's MoneyValue rather than
            // keep four times it.
            money.Value *= 4;
            money.IsActive = false;

            Assert.Same(money, state.GetMoney());
            Assert.Equal(state.DifficultySettings.MoneyValue, money.Value);
            Assert.True(money.IsActive);

            // The arc-fire powerup follows the same reuse rule, and only identity and activation
            // are checked.
            ArcFirePowerup arc = state.GetArcFirePowerup();
            arc.IsActive = false;
            Assert.Same(arc, state.GetArcFirePowerup());
            Assert.True(arc.IsActive);
        }

        [Fact]
        public void VariantModifiersScaleOnlyWhatEachGetterKeeps()
        {
            var state = new GameState();

            // Variant D gives 160 health, five times the default speed modifier and a fire chance
            // of 0.00075.
            Enemy d = state.GetStandardEnemy(EntityVariant.D);
            Assert.Equal(160, d.Health);
            Assert.Equal(Enemy.DefaultSpeedModifier * 5, d.SpeedModifier);
            Assert.Equal(0.00075f, d.ChanceToFire);

            // A reused enemy is reset first, so the variant's factor does not compound.
            d.IsActive = false;
            // Without the reset, a second D made from the same object would get 5 × 5 = 25 times
            // the default speed.
            Assert.Equal(Enemy.DefaultSpeedModifier * 5, state.GetStandardEnemy(EntityVariant.D).SpeedModifier);

            // Variant S always drops a powerup and never fires.
            Enemy s = state.GetStandardEnemy(EntityVariant.S);
            Assert.Equal(1, s.ChanceToDropPowerup);
            Assert.Equal(0, s.ChanceToFire);

            // Each getter applies its own variant values: 1.9 speed for a D hunter and 400 health
            // for a C cargo.
            Assert.Equal(1.9f, state.GetHunterEnemy(EntityVariant.D).SpeedModifier);
            Assert.Equal(400, state.GetCargoEnemy(EntityVariant.C).Health);

            // The beefy enemy draws from an animated sprite rather than a still one.
            Enemy beefy = state.GetBeefyEnemy(EntityVariant.A);
            Assert.Equal(AnimationType.Animated, beefy.AnimationType);
            Assert.NotNull(beefy.AnimatedSprite);

            // A boss keeps its own health and speed through a reset.
            BigBad boss = state.SpawnBigBad();
            boss.Reset();
            Assert.Equal(15000, boss.Health);
            Assert.Equal(0.5f, boss.SpeedModifier);
        }

        [Fact]
        public void CollisionsGoThroughTheGridToTheNeighbouringCells()
        {
            var state = new GameState();
            Player player = state.Player;
            // 30 px apart, under the ship's radius of 15 plus the pickup's of about 22.4.
            Money near = state.GetMoney();
            near.Position = player.Position + new Vector2(30, 0);
            Money far = state.GetMoney();
            far.Position = player.Position + new Vector2(300, 0);

            // Only near lies within 15 + 22.4 = 37.4 px of the ship, so it alone is collected: the
            // multiplier reaches 2 and near goes inactive, while far, at 300 px, stays.
            state.CheckAndHandleCollisions(new List<Entity> { player, near, far });

            Assert.Equal(2, player.Multiplier);
            Assert.False(near.IsActive);
            Assert.True(far.IsActive);

            // Cells are 185 wide: the enemy is in column 8, the shot in column 9.
            Enemy enemy = state.GetStandardEnemy(EntityVariant.A);
            // 1660 / 185 ≈ 8.97 and 1670 / 185 ≈ 9.03, so the pair straddles a cell border; the
            // hit can only register if each cell is checked against its neighbours.
            enemy.Position = new Vector2(1660, 100);
            Bullet shot = player.Bullets.Get();
            shot.Position = new Vector2(1670, 100);

            state.CheckAndHandleCollisions(new List<Entity> { enemy, shot });

            // The enemy takes one bullet's DefaultDamage, and the bullet is spent.
            Assert.Equal(Bullet.DefaultDamage, enemy.Damage);
            Assert.False(shot.IsActive);
        }

        [Fact]
        public void ResetClearsTheRoundAndTheDirectorsQueueAndKeepsTheLevelAndTheStartingMoney()
        {
            var state = new GameState();
            // Money starts at 20 so that the 500 after Reset shows the starting money being
            // restored.
            state.Money = 20;
            state.Allocate(2);
            state.GetStandardEnemy(EntityVariant.A);
            state.Player.Score = 70;
            state.IsPaused = true;
            Level scene = state.ActiveScene;
            // A 2000 ms step fills the director's queue, giving Reset something to throw away.
            state.LevelDirector.Update(Step.Of(2000));
            Assert.True(state.LevelDirector.SpawnQueuePointValue > 0);

            state.Reset();

            // Nothing queued in the old round comes out in the new one.
            state.LevelDirector.Update(Step.Of(500));
            // The new round has 500 money, no score, no pause and no active pooled entity, while
            // the same Level object stays active.
            Assert.Equal(500, state.Money);
            Assert.Equal(0, state.Player.Score);
            Assert.False(state.IsPaused);
            Assert.All(state.Entities, e => Assert.False(e.IsActive));
            Assert.Same(scene, state.ActiveScene);
        }

        [Fact]
        public void PlayerDeathClearsTheFieldBacksOffAndKeepsTheMultiplier()
        {
            var state = new GameState();
            Enemy enemy = state.GetStandardEnemy(EntityVariant.A);
            state.Player.Multiplier = 3;
            state.LevelDirector.DesiredSpawnQueuePointValue = 11;

            // With the shield on, touching an enemy leaves the ship alive.
            state.Player.Shield.IsActive = true;
            state.Player.HandleCollision(enemy);
            Assert.True(state.Player.IsActive);

            state.Player.Shield.IsActive = false;
            // An unshielded hit deactivates the ship and the enemy and stops the director, while
            // the multiplier stays at 3 and the desired budget backs off from 11 to 9.
            state.Player.HandleCollision(enemy);

            Assert.False(state.Player.IsActive);
            Assert.False(enemy.IsActive);
            Assert.Equal(3, state.Player.Multiplier);
            Assert.False(state.LevelDirector.IsActive);
            Assert.Equal(9, state.LevelDirector.DesiredSpawnQueuePointValue);
        }

        [Fact]
        public void BudgetRisesWithTimeAndEachFiftyPointsAndBacksOffToItsFloor()
        {
            var state = new GameState();
            LevelDirector director = state.LevelDirector;

            // The first 2000 ms step sets the desired budget to 7; a score of 30 adds nothing,
            // while reaching 50 adds 2, for 9.
            director.Update(Step.Of(2000));
            Assert.Equal(7, director.DesiredSpawnQueuePointValue);
            state.Player.Score = 30;
            director.Update(Step.Of(2000));
            Assert.Equal(7, director.DesiredSpawnQueuePointValue);
            state.Player.Score = 50;
            director.Update(Step.Of(2000));
            Assert.Equal(9, director.DesiredSpawnQueuePointValue);

            // Three back-offs from 9 must land exactly on DefaultBudget, not below it.
            director.BackOff();
            director.BackOff();
            director.BackOff();
            Assert.Equal(LevelDirector.DefaultBudget, director.DesiredSpawnQueuePointValue);
        }

        [Fact]
        public void DirectorSpendsItsBudgetAndSpawnsEnemiesAwayFromThePlayer()
        {
            var state = new GameState();
            LevelDirector director = state.LevelDirector;

            // A 2000 ms step fills the queue up to the desired budget but spawns nothing yet.
            director.Update(Step.Of(2000));
            Assert.Equal(director.DesiredSpawnQueuePointValue, director.SpawnQueuePointValue);
            Assert.Empty(state.Entities);

            // Another 500 ms brings out exactly one active enemy, between 300 and 500 px from the
            // ship and inside the level's boundary.
            director.Update(Step.Of(500));
            Enemy spawned = Assert.Single(state.Entities.OfType<Enemy>(), e => e.IsActive);
            Assert.InRange(Vector2.Distance(spawned.Position, state.Player.Position), 300, 500);
            Assert.True(state.ActiveScene.Boundary.Contains(spawned.Position.ToPoint()));

            // A stopped director spawns nothing, even over 5000 ms, so the list keeps only its one
            // enemy.
            director.IsActive = false;
            director.Update(Step.Of(5000));
            Assert.Single(state.Entities);

            // A handler set after the state was made still hears of a wave.
            int waves = 0;
            // The handler is attached only now and the wave is signalled by a direct call, so it
            // must be read when the wave comes rather than copied when the state was built.
            state.OnNewWaveQueued = () => waves++;
            director.OnWaveSpawned();
            Assert.Equal(1, waves);
        }

        [Fact]
        public void GridCoversTheLevelAndLinksEveryInnerCellToItsNeighbours()
        {
            // LevelOne splits into 13 columns by 7 rows of 185 × 159 px cells; a corner cell has 3
            // neighbours and an inner cell has 8.
            var grid = new CollisionGrid(Level.LevelOne);

            Assert.Equal(13, grid.Width);
            Assert.Equal(7, grid.Height);
            Assert.Equal(new Rectangle(0, 0, 185, 159), grid.CellDimensions);
            Assert.Equal(3, grid.Array[0, 0].AdjacentCells.Count);
            Assert.Equal(8, grid.Array[3, 5].AdjacentCells.Count);
            Assert.Equal(8, grid.Array[3, 9].AdjacentCells.Count);
            Assert.Contains(grid.Array[3, 10], grid.Array[3, 9].AdjacentCells);

            // Clear empties each cell's entity list but keeps the neighbour links the grid was
            // built with.
            grid.Array[3, 9].Entities.Add(new Entity(null));
            grid.Clear();
            Assert.Empty(grid.Array[3, 9].Entities);
            Assert.Equal(8, grid.Array[3, 9].AdjacentCells.Count);
        }

        [Fact]
        public void BulletPoolHandsOutBulletsInTurnAndOnlyGrows()
        {
            var pool = new BulletPool(new GameState());
            // Allocate only grows the pool: asking for 3 and then 2 leaves 3, not 5 or 2.
            pool.Allocate(3);
            pool.Allocate(2);
            Assert.Equal(3, pool.Count);

            // Get hands out the three bullets in turn, and the fourth call returns the first again
            // although it is still active.
            Bullet first = pool.Get();
            Assert.True(first.IsActive);
            Assert.NotSame(first, pool.Get());
            pool.Get();
            Assert.Same(first, pool.Get());
        }
    }
}
