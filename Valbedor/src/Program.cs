namespace Valbedor
{
    /// <summary>
    /// The main class.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game and its graphics resources once Run returns, which
            // happens when the window closes.
            using (ValbedorGame game = new ValbedorGame())
            {
                game.Run();
            }
        }
    }
}
