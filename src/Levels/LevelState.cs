namespace TestChamber.Levels
{
    /// <summary>
    /// The stages a chamber passes through, driven by Level and GameplayScreen.
    /// </summary>
    public enum LevelState
    {
        Loading,
        WaitingForLoad,
        FadingIn,
        Waiting,
        Playing,
        Dead,
        ScoreScreen,
        FadingOut,
        GameOver
    }
}
