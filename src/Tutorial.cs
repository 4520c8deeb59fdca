/*
 * Plays an intro over a paused game. Start sets Time.timeScale to 0, starts looping minigame music
 * and a slide sound, and hides the resume button. Update slides two background panels toward each
 * other, then drops an info panel into view and shows the button. ResumeGame restores time, hides
 * this object and plays the drop-start cue.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{

    public RectTransform leftBackground;
    public RectTransform rightBackground;
    public RectTransform info;
    public GameObject resumeButton;
    public float moveSpeed = 200f;
    public float stopDistance = 100f;
    public AudioClip collisionSound;
    public AudioClip slide;
    
    private Vector2 leftStartPos;
    private Vector2 rightStartPos;
    private bool isMoving = true;
    private bool isInfoMoving;
    AudioSource src;
    AudioSource music;

    void Start()
    {
        leftStartPos = leftBackground.anchoredPosition;
        rightStartPos = rightBackground.anchoredPosition;

        Time.timeScale = 0;
        music = new GameObject("Music").AddComponent<AudioSource>();
        music.clip = Resources.Load<AudioClip>("Sound/MiniGame/miniGameMusic");
        music.loop = true;
        music.Play();

        resumeButton.SetActive(false);

        src = gameObject.AddComponent<AudioSource>();
        src.PlayOneShot(slide);
    }

    void Update()
    {
        if (isMoving)
        {
            // Each step is a fixed moveSpeed times 0.02 per frame, 4 units at the default 200,
            // instead of being scaled by deltaTime, which is 0 while time is paused.
            leftBackground.anchoredPosition += Vector2.right * moveSpeed * 0.02f;
            rightBackground.anchoredPosition += Vector2.left * moveSpeed * 0.02f;

            float distanceBetween = Vector2.Distance(leftBackground.anchoredPosition, rightBackground.anchoredPosition);

            // Past 299.9 the panels' children are hidden, and this repeats every frame until the
            // slide stops.
            if (leftBackground.anchoredPosition.x > 299.9f)
            {
                DeactivateChildImages(leftBackground);
                DeactivateChildImages(rightBackground);
            }

            // At 479.9 the slide ends once: isMoving turns false, so the collision sound and the
            // button activation do not repeat.
            if (leftBackground.anchoredPosition.x > 479.9f)
            {
                isMoving = false;

                if(collisionSound != null)
                {
                    src.PlayOneShot(collisionSound);
                }

                isInfoMoving = true;
                resumeButton.SetActive(true);
            }
        }

        if (isInfoMoving)
        {
            info.anchoredPosition += Vector2.down * moveSpeed * 0.02f;
            // Info moves down 4 units per frame at the default speed until its y passes -15.
            if (info.anchoredPosition.y < -15)
            {
                isInfoMoving = false;
            }
        }
    }

    void DeactivateChildImages(RectTransform background)
    {
        foreach (RectTransform child in background)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void ResumeGame()
    {
        Time.timeScale = 1;

        resumeButton.SetActive(false);

        // Deactivating this object stops its Update; the music plays from a separate object and
        // keeps going.
        gameObject.SetActive(false);
        Service.Instance.audioManager.PlayDropStart();
    }
}
