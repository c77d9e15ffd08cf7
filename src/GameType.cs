namespace TestChamber
{
    /// <summary>
    /// Game modes. The first three follow the order of the mode menu, whose index is cast to this.
    /// </summary>
    public enum GameType { Casual, Standard, Hardcore, Kids, Boost }
}
