/*
 * Entry point: it builds the game, runs its loop, and disposes of it when Run returns.
 */
using System;

namespace LightningCommand
{
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (LightningCommand game = new LightningCommand())
            {
                game.Run();
            }
        }
    }
}
