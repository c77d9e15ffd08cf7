/*
 * Creates the game, runs its loop until exit, then disposes it.
 */
namespace TestChamber
{
    static class Program
    {
        static void Main()
        {
            using var game = new TestChamberGame();
            game.Run();
        }
    }
}
