namespace GodWhoIsHated
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// Hlavní vstup pro aplikaci.
        /// </summary>
        static void Main(string[] args)
        {
            using (GodWhoIsHatedGame game = new GodWhoIsHatedGame())
            {
                game.Run();
            }
        }
    }
#endif
}
