/*
 * Keeps the current wind direction and speed and, every 20 seconds while GameView is active, picks
 * new ones and refreshes the wind display. Refreshing beeps, writes the speed and lights and
 * flashes the one dot whose WindInt matches the direction. Awake looks up the scene's UI objects
 * by name, and the sceneLoaded hook repeats it for each GameView load because those objects come
 * with the scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WindController : MonoBehaviour
{
    public Wind currentDirection;

    public int currentSpeed;


    private float windChangeInterval = 20f;
    private float timeSinceLastWindChange = 0f;


    private AudioSource audioSource;
    [SerializeField]
    private AudioClip longBeep;

    [SerializeField]
    private Sprite windDotLit;
    [SerializeField]
    private Sprite windDotUnlit;

    [SerializeField]
    private GameObject windText;

    [SerializeField]
    private GameObject[] windDots = new GameObject[8];

    void Awake()
    {
        print("WIND AWAKE");
        // Awake runs again on every GameView load, so the source is added only the first time.
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        longBeep = Resources.Load<AudioClip>("Sound/Overworld/Effects/LongBeep");

        windDotLit = Resources.Load<Sprite>("Art/Sprites/UI Buttons/Game/windDotLit");
        windDotUnlit = Resources.Load<Sprite>("Art/Sprites/UI Buttons/Game/windDotStd");

        windText = GameObject.Find("WindText");
        for(int i = 0; i < 8; i++)
        {
            windDots[i] = GameObject.Find("Canvas-UI").transform.Find("WindDots").GetChild(i).gameObject;
        }


        UpdateUI();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("GameView"))
        {
            // The timer only advances in GameView, so time spent in other scenes does not count
            // toward the next change.
            timeSinceLastWindChange += Time.deltaTime;
            if(timeSinceLastWindChange > windChangeInterval)
            {
                ChangeWinds();
                timeSinceLastWindChange = 0;
            }
        }
        else
        {
            StopAllCoroutines();
        }
    }

    private void ChangeWinds()
    {
        NewDirection();
        NewSpeed();
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (!audioSource.isPlaying)
        {
            audioSource.PlayOneShot(longBeep);
        }
        
        // Shows the speed between dashes, for example 12 becomes "-12-".
        windText.GetComponent<TextMeshProUGUI>().text = "-" + currentSpeed.ToString() + "-";

        // Stopping every coroutine ends the previous dot's flash; the loop then makes every dot
        // active and unlit again, because a stopped flash can leave its dot hidden.
        StopAllCoroutines();
        
        foreach (GameObject dot in windDots)
        {
            dot.SetActive(true);
            dot.GetComponent<Image>().sprite = windDotUnlit;
            if (dot.GetComponent<WindInt>().windInt == (int)currentDirection)
            {
                dot.GetComponent<Image>().sprite = windDotLit;
                StartCoroutine(DotFlash(dot));
            }


        }
    }

    private void NewDirection()
    {
        int maxDif = 2;
        // The int overload of Random.Range excludes its max, giving 0 to 7, all eight directions.
        int newDir = Random.Range(0, 8);
        // Redraws until the new index is within 2 of the current one, compared as plain numbers
        // with no wrap-around: from 1 it accepts 0 to 3, from 7 only 5 to 7, and keeping the same
        // direction is allowed.
        while(System.Math.Abs((int)currentDirection - newDir) > maxDif)
        {
            newDir = Random.Range(0, 8);
        }
        currentDirection = (Wind)newDir;
    }

    private void NewSpeed()
    {
        // Each bound lies 8 to 11 from the current speed; speed 10 with draws 9 and 10 gives 1 and
        // 20, so the exclusive max yields 1 to 19, and from speed 3 a result of -6 becomes 6
        // through Math.Abs.
        int lowestSpeed = currentSpeed - Random.Range(8, 12);
        int highestSpeed = currentSpeed + Random.Range(8, 12);
        currentSpeed = System.Math.Abs(Random.Range(lowestSpeed, highestSpeed));
    }

    private IEnumerator DotFlash(GameObject dot)
    {
        // Toggles the dot every quarter second, a half-second blink, until UpdateUI or Update
        // stops all coroutines.
        while(true)
        {
            yield return new WaitForSeconds(.25f);
            dot.SetActive(false);
            yield return new WaitForSeconds(.25f);
            dot.SetActive(true);
        }
    }

    private void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // Call the Awake function when the new scene is loaded
        if (scene.name == "GameView")
        {
            Awake();
        }
    }
}
