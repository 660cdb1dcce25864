/*
 * Holds the four difficulty presets as static instances of a class with a private constructor, so
 * outside code can only pick Easy, Normal, Hard or Wtf. Field initializers run before each object
 * initializer, so a preset overrides only the values it lists and keeps the defaults below for the
 * rest; Normal lists only its name and is therefore the baseline.
 */
namespace ArcadeTowerDefense
{
    public class DifficultySettings
    {
        private DifficultySettings() 
        { 
        }
        public string Name;

        /// <summary>
        /// Easy lowers wave size, every listed speed and standard and beefy health, and its turret
        /// costs of 15 and 30 undercut Normal's 25 and 50.
        /// </summary>
        public static DifficultySettings Easy = new DifficultySettings { 
            Name = "Easy", 
            EntitiesPerWaveModifier = 0.6f,
            StandardEnemySpeedModifier = 0.75f, 
            BeefyEnemySpeedModifier = 0.75f,
            StandardEnemyHealthModifier = 0.75f,
            SpeedyEnemySpeedModifier = 0.75f,
            BeefyEnemyHealthModifier = 0.5f,
            InitialStandardTurretCost = 15f,
            InitialMissileTurretCost = 30f
        };
        
        public static DifficultySettings Normal = new DifficultySettings { Name = "Normal" };

        /// <summary>
        /// Hard is the only preset that changes SpeedyEnemyHealthModifier, raising it to 1.35.
        /// </summary>
        public static DifficultySettings Hard = new DifficultySettings
        {
            Name = "Hard", 
            EntitiesPerWaveModifier = 1.25f,
            StandardEnemySpeedModifier = 1.35f, 
            SpeedyEnemyHealthModifier = 1.35f,
            BeefyEnemySpeedModifier = 1.35f, 
            StandardEnemyHealthModifier = 1.35f,
            SpeedyEnemySpeedModifier = 1.35f,
            BeefyEnemyHealthModifier = 1.35f,
            InitialStandardTurretCost = 30f,
            InitialMissileTurretCost = 60f
        };

        /// <summary>
        /// Wtf leaves SpeedyEnemyHealthModifier at 1, so speedy enemies move at twice the Normal
        /// speed modifier but keep Normal health.
        /// </summary>
        public static DifficultySettings Wtf = new DifficultySettings
        {
            Name = "WTF", 
            EntitiesPerWaveModifier = 2f,
            StandardEnemySpeedModifier = 1.6f, 
            BeefyEnemySpeedModifier = 1.5f, 
            StandardEnemyHealthModifier = 2f, 
            SpeedyEnemySpeedModifier = 2f, 
            BeefyEnemyHealthModifier = 3f,
            InitialStandardTurretCost = 45f,
            InitialMissileTurretCost = 80f
        };

        public float EntitiesPerWaveModifier = 1f;

        public float StandardEnemySpeedModifier = 1f;
        public float BeefyEnemySpeedModifier = 1f;
        public float SpeedyEnemySpeedModifier = 1.0f;
        /// <summary>
        /// The Ship2, Ship3, Ship6, Hunter and Cargo speed modifiers are set by no preset, so they
        /// stay 1 at every difficulty.
        /// </summary>
        public float Ship2EnemySpeedModifier = 1f;
        public float Ship3EnemySpeedModifier = 1f;
        public float Ship6EnemySpeedModifier = 1f;
        public float HunterEnemySpeedModifier = 1f;
        public float CargoEnemySpeedModifier = 1f;

        public float StandardEnemyHealthModifier = 1f;
        public float BeefyEnemyHealthModifier = 1f;
        public float SpeedyEnemyHealthModifier = 1.0f;
        /// <summary>
        /// Like the matching speed modifiers, these health modifiers stay 1 in all four presets.
        /// </summary>
        public float Ship2EnemyHealthModifier = 1f;
        public float Ship3EnemyHealthModifier = 1f;
        public float Ship6EnemyHealthModifier = 1f;
        public float HunterEnemyHealthModifier = 1f;
        public float CargoEnemyHealthModifier = 1f;

        /// <summary>
        /// No preset changes the money fields, so drop rates and value are the same at every
        /// difficulty.
        /// </summary>
        public float MoneySpawnRate = 0.25f;
        public float RareMoneyDropRate = 0.1f;
        public float MoneyValue = 15f;

        public float InitialStandardTurretCost = 25f;
        public float InitialMissileTurretCost = 50f;
    }
}
