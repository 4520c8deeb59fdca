/// <summary>
/// Severity of an alert on the warning panel.
/// </summary>
public enum WarningType
{
    CAUTION,
    DANGER
}
