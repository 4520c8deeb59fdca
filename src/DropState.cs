/// <summary>
/// How a drop minigame ended, handed back to the overworld on return.
/// </summary>
public enum DropState
{
    SUCCESS,
    FAIL,
    CRASH
}
