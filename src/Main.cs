/// <summary>
/// Holds the running GameC, set in its Start, for global access.
/// </summary>
public static class Main
{
    public static GameC Game;
}
