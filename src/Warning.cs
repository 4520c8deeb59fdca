/// <summary>
/// What an alert on the warning panel is about; each has its own label.
/// </summary>
public enum Warning
{
    FUEL,
    WIND,
    MORALE
}
