/*
 * Spawns enemies for the current level from a point budget. Every 2 seconds Update recomputes the
 * point value of the queued enemies, adjusts the desired budget from score gained, and spends the
 * difference on randomly drawn enemy definitions. Separately, it releases the head of the queue as
 * a live enemy every 430 ms, placed at a random spot around the player inside the level boundary.
 * BackOff lowers the desired budget, and Reset clears the queue and restores the default.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Extensions;

namespace ArcadeTowerDefense.Screens
{
    public class LevelDirector
    {
        public Action OnWaveSpawned;
        public Action OnLevelCompleted;

        public static int DefaultBudget = 5;
        public int DesiredSpawnQueuePointValue = DefaultBudget;
        public bool IsActive = true;

        public int CurrentWave;
        public int SpawnQueuePointValue;

        private GameState gameState;
        private int playerScoreAccountedFor;
        
        private Queue<EnemyDefinition> spawnQueue;
        private List<EnemyDefinition> budgetSortedSpawnQueue;

        protected TimeSpan TimeSinceLastBudgetUpdate = TimeSpan.Zero;
        protected TimeSpan TimeElapsed = TimeSpan.Zero;
        private TimeSpan budgetUpdateInterval = new TimeSpan(0, 0, 2);

        private TimeSpan timeBetweenSpawnDequeue = new TimeSpan(0, 0, 0, 0, 430);
        private TimeSpan timeSinceLastSpawnDequeue = TimeSpan.Zero;

        private Level currentLevel { get; set; }

        public LevelDirector(GameState currentState)
        {
            this.gameState = currentState;
            this.CurrentWave = 0;
            this.spawnQueue = new Queue<EnemyDefinition>();
            this.currentLevel = Level.LevelOne;
            // Enemy definitions of the level, ordered from highest to lowest budget value;
            // TrySpendBudget draws from this list at random.
            this.budgetSortedSpawnQueue = currentLevel.EnemyTypes.OrderByDescending(e => e.BudgetValue).ToList();
        }

        public void Update(GameTime gameTime)
        {
            if (!IsActive)
                return;

            this.TimeElapsed += gameTime.ElapsedGameTime;

            this.TimeSinceLastBudgetUpdate += gameTime.ElapsedGameTime;
            this.timeSinceLastSpawnDequeue += gameTime.ElapsedGameTime;

            // At most one enemy is released per update, once more than 430 ms have passed since
            // the last release.
            if (spawnQueue.Count > 0 && timeSinceLastSpawnDequeue > timeBetweenSpawnDequeue)
            {
                var topDefinition = spawnQueue.Dequeue();
                var enemy = gameState.GetEnemyFromDefinition(topDefinition);
                SetEnemyPosition(enemy);
                enemy.IsActive = true;

                timeSinceLastSpawnDequeue = TimeSpan.Zero;
            }
            
            if (this.TimeSinceLastBudgetUpdate >= budgetUpdateInterval)
            {
                // UpdateBudget runs first because TrySpendBudget spends against the queue value it
                // recomputes.
                UpdateBudget();
                TrySpendBudget();
                this.TimeSinceLastBudgetUpdate = TimeSpan.Zero;
            }
        }

        public void Reset()
        {
            this.CurrentWave = 1;
            this.TimeElapsed = TimeSpan.Zero;
            this.TimeSinceLastBudgetUpdate = TimeSpan.Zero;
            this.spawnQueue.Clear();

            this.DesiredSpawnQueuePointValue = DefaultBudget;
        }

        private void UpdateBudget()
        {
            SpawnQueuePointValue = 0;

            foreach (var def in spawnQueue)
            {
                SpawnQueuePointValue += def.BudgetValue;
            }

            int scoreGained = gameState.Player.Score - playerScoreAccountedFor;

            if (scoreGained % 50 == 0)
            {
                DesiredSpawnQueuePointValue += 2;
                playerScoreAccountedFor = gameState.Player.Score;
            }
        }



        public void BackOff()
        {
            // Lowers the target by 2 without going below DefaultBudget: 8 becomes 6, and 6 becomes
            // 5.
            DesiredSpawnQueuePointValue = Math.Max(DesiredSpawnQueuePointValue - 2, DefaultBudget);
        }

        void TrySpendBudget()
        {
            // availableBudget only drops by values no larger than itself, so it never goes
            // negative and the loop ends only at the try cap. Draws happen while currentCount is 1
            // to 9, so at most nine. For example, a target of 9 with 4 queued leaves 5 to spend;
            // drawing a 3 leaves 2, and a later 3 is skipped.
            int availableBudget = DesiredSpawnQueuePointValue-SpawnQueuePointValue;
            int maximumTries = 10;
            int currentCount = 1;

            while (availableBudget >= 0)
            {
                int randomIndex = gameState.Random.Next(0, budgetSortedSpawnQueue.Count);
                var definition = budgetSortedSpawnQueue[randomIndex];

                if (definition.BudgetValue <= availableBudget)
                {
                    availableBudget -= definition.BudgetValue;
                    SpawnQueuePointValue += definition.BudgetValue;
                    spawnQueue.Enqueue(definition);
                    
                }

                currentCount++;

                if (currentCount >= maximumTries)
                    return;
            }
        }

        /// <summary>
        /// Picks a random direction and a distance from 300 to 499 away from the player, retrying
        /// until the point falls inside the level boundary.
        /// </summary>
        void SetEnemyPosition(Enemy e)
        {
            bool keepGoing = true;

            while (keepGoing)
            {
                var direction = Vector2.Normalize(gameState.Random.NextVector2());
                int randomValue = gameState.Random.Next(300, 500);
                direction *= randomValue;

                e.Position = gameState.Player.Position + direction;

                keepGoing = !currentLevel.Boundary.Contains(new Point((int)e.Position.X, (int)e.Position.Y));
            }
        }
    }
}
