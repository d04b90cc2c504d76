/// <summary>
/// Assets gives each of these values one AlertTypeData entry.
/// </summary>
public enum AlertType
{
    Info,
    Warning,
    Error
}
