/*
 * Level holds the data for one stage: play area, enemy definitions, path node lists, waves,
 * messages, a victory test and starting money. LevelOne is a static instance built with an object
 * initializer, which runs after the constructor and so replaces its default boundary. Initialize
 * takes a GameState and rebuilds Paths from PathNodes, so it must run before Paths is read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ArcadeTowerDefense.Entities;
using Microsoft.Xna.Framework.Graphics;
using ArcadeTowerDefense.Components.Video;

namespace ArcadeTowerDefense.Screens
{
    public class Level
    {
        /// <summary>
        /// The 2000 by 780 boundary starting at y 20 replaces the constructor's 1600 by 960 one.
        /// EnemyTypes is set only here, since the constructor leaves it null.
        /// </summary>
        public static Level LevelOne = new Level()
        {
            Boundary = new Rectangle(0, 20, 2000, 780),
            EnemyTypes = new List<EnemyDefinition>()
            {
                new EnemyDefinition()
                {
                    Health = 120f,
                    KnockbackFactor = 1f,
                    SourceRectangle = new Rectangle(4, 77, 50, 50),
                    RotationOrigin = new Vector2(25f, 25f),
                    AnimationType = AnimationType.Static,
                    DecelerationRate = 0.5f,
                    ChanceToFire = 0f,
                    AccelerationRate = 1.5f,
                    PointValue = 20,
                },
                new EnemyDefinition()
                {
                    Health = 60f,
                    KnockbackFactor = 1f,
                    SourceRectangle = new Rectangle(66, 77, 50, 50),
                    RotationOrigin = new Vector2(25f, 25f),
                    AnimationType = AnimationType.Static,
                    DecelerationRate = 0.6f,
                    ChanceToFire = 0f,
                    AccelerationRate = 1.5f,
                },
                new EnemyDefinition()
                {
                    Health = 15f,
                    KnockbackFactor = 1f,
                    SourceRectangle = new Rectangle(450, 745, 50, 50),
                    RotationOrigin = new Vector2(25f, 25f),
                    AnimationType = AnimationType.Static,
                    DecelerationRate = 0.7f,
                    ChanceToFire = 0f,
                    AccelerationRate = 1.5f,
                },
                new EnemyDefinition()
                {
                    Health = 15f,
                    KnockbackFactor = 1f,
                    SourceRectangle = new Rectangle(512, 798, 50, 50),
                    RotationOrigin = new Vector2(25f, 25f),
                    AnimationType = AnimationType.Static,
                    DecelerationRate = 0.0f,
                    ChanceToFire = 0.001856f,
                    SpriteEffects = SpriteEffects.FlipHorizontally,
                    AccelerationRate = 3f,
                }
            }
        };

        /// <summary>
        /// Static initializers run in source order, so LevelOne exists before this list is built;
        /// placing this line above LevelOne would put null in the list.
        /// </summary>
        public static List<Level> LevelSequence = new List<Level>() { LevelOne };

        public Rectangle Boundary;
        
        public List<EntityPath> Paths;
        /// <summary>
        /// Each inner list is the ordered node list for one path; entry i becomes Paths[i] in
        /// Initialize.
        /// </summary>
        public List<List<Vector2>> PathNodes;
        public List<EnemyDefinition> EnemyTypes;
        public List<WaveDefinition> Waves;
        public List<GameMessage> Messages;
        /// <summary>
        /// Neither the constructor nor LevelOne assigns this, so it stays null for LevelOne.
        /// </summary>
        public Func<GameState, bool> IsVictoryConditionMet;

        /// <summary>
        /// Not set by LevelOne, so it keeps the float default of 0 there.
        /// </summary>
        public float InitialMoney;

        public Level()
        {
            Paths = new List<EntityPath>();

            PathNodes = new List<List<Vector2>>();

            Messages = new List<GameMessage>();
            Waves = new List<WaveDefinition>();

            Boundary = new Rectangle(0, 0, 1600, 960);
        }

        public void Initialize(GameState state)
        {
            // Clearing first means repeated calls rebuild Paths instead of appending duplicates.
            // An empty PathNodes leaves Paths empty.
            Paths.Clear();
            for (int i = 0; i < PathNodes.Count; i++)
            {
                EntityPath path = new EntityPath(state);
                List<Vector2> nodes = PathNodes[i];
                for (int j = 0; j < nodes.Count; j++)
                {
                    // Nodes are added in list order.
                    path.Add(nodes[j]);
                }
                Paths.Add(path);
            }
        }
    }
}
