using System;

namespace HuntersAndPrey
{
    public static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Disposing the game releases graphics and content once Run returns.
            using (var game = new Game1())
                game.Run();
        }
    }
}
