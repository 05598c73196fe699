namespace LootGrinder
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game when Run returns or throws.
            using (Base game = new Base())
            {
                game.Run();
            }
        }
    }
}
