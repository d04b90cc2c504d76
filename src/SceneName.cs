/// <summary>
/// Scene names in build order: Bootstrap is index 0, Game index 1.
/// </summary>
public enum SceneName
{
    Bootstrap,
    Game
}
