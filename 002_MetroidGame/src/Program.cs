namespace MetroidGame
{
    public static class Program
    {
        /// <summary>
        /// The game's start. The XML data and maps are read relative to the working directory, so
        /// the game runs from its output folder.
        /// </summary>
        public static void Main(string[] args)
        {
            using (GameMain game = new GameMain())
            {
                game.Run();
            }
        }
    }
}
