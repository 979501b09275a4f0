namespace ProtocolX14.Example
{
    public static partial class GameScene
    {
        private static void BuildEnemies()
        {
        }
    }
}
