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
                // The phone's touch screen and Back button, played with the mouse and Escape.
                game.Components.Add(new Stubs.PhoneInput(game));
                game.Run();
            }
        }
    }
#endif
}
