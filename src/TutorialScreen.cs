/*
 * Runs a paged tutorial over the game scene: messages are loaded from numbered text resources,
 * each page is revealed letter by letter with a looping typewriter sound, and each page index sets
 * which blocker panels and which looping video are shown. The Next button either completes the
 * current reveal or advances the page; on pages 3, 5 and 8 it lifts the overlay and resumes time
 * for 10 s of play before the next page appears. Pressing T or running out of messages ends the
 * tutorial, and while the game manager's flag is off the overlay stays hidden.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialScreen : MonoBehaviour
{
    /// <summary>
    /// Filled by Initialize with one entry per resource, in index order.
    /// </summary>
    List<string> messages = new List<string>();
    TextMeshProUGUI text;
    /// <summary>
    /// True while the reveal coroutine is running; Update keys the typewriter sound on it and Next
    /// uses it to choose between completing and advancing.
    /// </summary>
    bool isWriting;
    Coroutine writing;
    Canvas blockerCanvas;
    Button button;

    /// <summary>
    /// Page index shared by UpdateText, which picks the message, and UpdateState, which picks the
    /// panels and video.
    /// </summary>
    int currentIndex;
    AudioClip typewriter;
    AudioSource audioSource;

    CanvasGroup FullBlock;
    CanvasGroup UIBlock;
    CanvasGroup ClockBlock;
    CanvasGroup WindBlock;
    CanvasGroup UnitBlock;
    CanvasGroup WarningBlock;

    string moveClip = "https://media.example/assets/Move.mp4";
    string dropClip = "https://media.example/assets/Drop.mp4";
    string queueClip = "https://media.example/assets/Queue.mp4";
    string windClip = "https://media.example/assets/Wind.mp4";
    string fireClip = "https://media.example/assets/Fire.mp4";
    string panClip = "https://media.example/assets/Pan.mp4";

    VideoPlayer videoPlayer;
    void Start()
    {

        // Messages must be loaded before ShowFirstScreen below reads them.
        Initialize();
        videoPlayer = GameObject.Find("Video").GetComponent<VideoPlayer>();
        videoPlayer.isLooping = true;
        videoPlayer.playOnAwake = false;

        FullBlock = GameObject.Find("FullBlock").GetComponent<CanvasGroup>();
        UIBlock = GameObject.Find("UIBlock").GetComponent<CanvasGroup>();
        ClockBlock = GameObject.Find("ClockBlock").GetComponent<CanvasGroup>();
        WindBlock = GameObject.Find("WindBlock").GetComponent<CanvasGroup>();
        UnitBlock = GameObject.Find("UnitBlock").GetComponent<CanvasGroup>();
        WarningBlock = GameObject.Find("WarningBlock").GetComponent<CanvasGroup>();

        audioSource = new GameObject("TutorialAudioSource").AddComponent<AudioSource>();
        typewriter = Resources.Load<AudioClip>("Sound/Overworld/Effects/typewriter");
        audioSource.clip = typewriter;
        audioSource.loop = true;
        audioSource.playOnAwake = false;


        blockerCanvas = GameObject.Find("Canvas-Blocker").GetComponent<Canvas>();
        text = GameObject.Find("Text-Tutorial").GetComponent<TextMeshProUGUI>();
        button = GameObject.Find("NextButton").GetComponent<Button>();
        button.onClick.AddListener(() => Next());

        if (Service.Instance.gameManager.isTutorialActive)
        {
            ShowCanvas();
            ShowFirstScreen();
            Time.timeScale = 0;
        }
        else
        {
            HideCanvas();
        }
    }

    void Update()
    {
        if (Service.Instance.gameManager.isTutorialActive)
        {
            if (isWriting)
            {
                // The clip loops, so it is started once and kept running until the reveal ends.
                if (!audioSource.isPlaying)
                {
                    audioSource.Play();
                }
            }
            else
            {
                audioSource.Stop();
            }

            //skip tutorial
            if (Input.GetKeyDown(KeyCode.T))
            {
                Finish();
            }
        }

        else
        {
            // This runs every frame while the tutorial is inactive, so it only hides the panel and
            // leaves timeScale alone; HideCanvas would undo every pause, such as a crash's.
            CanvasGroupDisplayer.Hide(blockerCanvas.GetComponent<CanvasGroup>());
        }
    }

    void ShowFirstScreen() 
    {
        UpdateText();
        UpdateState();
    }

    private void UpdateText()
    {
        if (currentIndex < messages.Count)
        {
            text.text = messages[currentIndex];
            text.maxVisibleCharacters = 0;

            isWriting = true;

            writing = StartCoroutine(IncreaseMaxVisibleCharacters());
        }
        else
        {
            // Running past the last message ends the tutorial, so the message count decides where
            // it stops.
            Finish();
        }
    }

    IEnumerator IncreaseMaxVisibleCharacters()
    {
        // At one character per 0.05 s of real time, a 40-character message takes about 2 s;
        // realtime waits keep the reveal going while timeScale is 0.
        while (text.maxVisibleCharacters < text.text.Length)
        {
            
            text.maxVisibleCharacters++;
            yield return new WaitForSecondsRealtime(.05f);
        }
        isWriting = false;
    }

    private void UpdateState()
    {
        switch (currentIndex)
        {
            case 0:
                {
                    // Page 0 lifts the text by 200 units and page 1 moves it back, so these two
                    // pages must be entered in order for the text to return to its place.
                    text.transform.position += new Vector3(0, 200, 0);
                    DisableAllBlockers();
                    ShowBlocker(FullBlock); ShowBlocker(UIBlock);
                    break;
                }
            
            case 1:
                {
                    text.transform.position -= new Vector3(0, 200, 0);

                    videoPlayer.url = fireClip; 
                    videoPlayer.Play();
                    // Pages 1 to 5 hide the four gameplay blockers and keep only UIBlock, each
                    // with its own looping clip.
                    DisableAllBlockers(); ShowBlocker(UIBlock);
                    
                    break;
                }
            case 2:
                {
                    videoPlayer.url = panClip; videoPlayer.Play();
                    DisableAllBlockers(); ShowBlocker(UIBlock);
                    break;
                }

            case 3:
                {
                    videoPlayer.url = moveClip; videoPlayer.Play();
                    DisableAllBlockers(); ShowBlocker(UIBlock);
                    break;
                }
            case 4:
                {
                    videoPlayer.url = queueClip; videoPlayer.Play();
                    DisableAllBlockers(); ShowBlocker(UIBlock);
                    break;
                }
            case 5:
                {
                    videoPlayer.url = dropClip; videoPlayer.Play();
                    DisableAllBlockers(); ShowBlocker(UIBlock);
                    
                    break;
                }

            case 6:
                {
                    videoPlayer.url = windClip; videoPlayer.Play();
                    // Pages 6 and 7 cover the clock, unit and warning areas while leaving the wind
                    // area open. Page 7 keeps the wind clip from page 6, as it sets no new URL.
                    EnableAllBlockers(); HideBlocker(FullBlock); HideBlocker(UIBlock); HideBlocker(WindBlock);
                    break;
                }

            case 7:
                {
                    EnableAllBlockers(); HideBlocker(FullBlock); HideBlocker(UIBlock); HideBlocker(WindBlock);
                    break;
                }
        }
    }

    private void EnableAllBlockers()
    {
        CanvasGroupDisplayer.Show(ClockBlock);
        CanvasGroupDisplayer.Show(UnitBlock);
        CanvasGroupDisplayer.Show(WarningBlock);

        CanvasGroupDisplayer.Show(WindBlock);


    }

    private void DisableAllBlockers()
    {
        CanvasGroupDisplayer.Hide(ClockBlock);

        CanvasGroupDisplayer.Hide(UnitBlock);
        CanvasGroupDisplayer.Hide(WarningBlock);

        CanvasGroupDisplayer.Hide(WindBlock);

    }

    private void HideBlocker(CanvasGroup canvasGroup)
    {
        CanvasGroupDisplayer.Hide(canvasGroup);
    }

    private void ShowBlocker(CanvasGroup canvasGroup)
    {
        CanvasGroupDisplayer.Show(canvasGroup);
    }

    private void Next()
    {
        // A click during the reveal only finishes the current message; a second click advances.
        if (isWriting)
        {
            ForceComplete();
        }
        else
        {
            currentIndex++;

            // Each pause page hides the overlay, which sets timeScale to 1, and Invoke runs on
            // scaled time, so the next page appears after 10 s of gameplay.
            if (currentIndex == 3)
            {
                HideCanvas();
                Invoke(nameof(ShowCanvas), 10);
                Invoke(nameof(UpdateState), 10);
                Invoke(nameof(UpdateText), 10);
            }          
            else if (currentIndex == 5)
            {
                HideCanvas();
                Invoke(nameof(ShowCanvas), 10);
                Invoke(nameof(UpdateState), 10);
                Invoke(nameof(UpdateText), 10);
            }
            else if (currentIndex == 8)
            {
                HideCanvas();
                Invoke(nameof(ShowCanvas), 10);
                Invoke(nameof(UpdateState), 10);
                Invoke(nameof(UpdateText), 10);
            }
            else
            {
                UpdateText();
                UpdateState();
            }
        }
    }

    private void ForceComplete()
    {
        isWriting = false;
        // The reveal loop is stopped, so it cannot run on into the next message.
        StopCoroutine(writing);
        text.maxVisibleCharacters = text.text.Length;
    }

    /// <summary>
    /// Ends the tutorial for good by clearing the flag, cancelling the steps it has scheduled and
    /// restoring normal time.
    /// </summary>
    private void Finish()
    {
        StopAllCoroutines();
        // Without CancelInvoke, a pending pause step would show the canvas again and freeze time
        // after the tutorial ended.
        CancelInvoke();
        HideCanvas();
        Service.Instance.gameManager.isTutorialActive = false;
        Time.timeScale = 1;
        audioSource.Stop();
    }

    private void HideCanvas()
    {
        CanvasGroupDisplayer.Hide(blockerCanvas.GetComponent<CanvasGroup>());
        // Every hide resumes normal time and every show pauses it, so the overlay and the pause
        // change together.
        Time.timeScale = 1;
    }

    private void ShowCanvas()
    {
        CanvasGroupDisplayer.Show(blockerCanvas.GetComponent<CanvasGroup>());
        Time.timeScale = 0;
    }

    private void Initialize()
    {
        int index = 0;
        while (true)
        {
            // Resources are read as TutorialMessages/0, 1, 2 and so on; the first missing index
            // stops the loop, so a gap drops all later messages.
            TextAsset textAsset = Resources.Load<TextAsset>("TutorialMessages/" + index);
            if (textAsset == null)
            {
                break;
            }
            else
            {
                messages.Add(textAsset.text);
            }        
            index++;
        }
    }
}
