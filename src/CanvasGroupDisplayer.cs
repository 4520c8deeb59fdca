/// <summary>
/// Shows or hides a UI CanvasGroup as a whole: full opacity with input and raycasts on, or
/// invisible with both switched off.
/// </summary>
public static class CanvasGroupDisplayer
{
    public static void Show(UnityEngine.CanvasGroup canvasGroup)
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public static void Hide(UnityEngine.CanvasGroup canvasGroup)
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }
}
