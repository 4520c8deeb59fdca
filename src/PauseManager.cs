using UnityEngine;

/// <summary>
/// Stops and restarts game time, for example while a crash panel is shown.
/// </summary>
public class PauseManager : MonoBehaviour
{
    public void PauseGame()
    {
        Time.timeScale = 0;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;
    }
}
