/// <summary>
/// Each value but None names the Animator trigger that plays it.
/// </summary>
public enum EntityExpressionType
{
    None,
    Happy,
    Sad,
    Angry,
    Love
}
