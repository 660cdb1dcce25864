namespace ArcadeTowerDefense
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (ArcadeTowerDefenseGame game = new ArcadeTowerDefenseGame())
            {
                game.Run();
            }
        }
    }
#endif
}
