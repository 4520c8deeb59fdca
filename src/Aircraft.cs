/*
 * Drives a keyboard-flown aircraft in a side-on payload-drop minigame over burning terrain. Each
 * frame Update turns input into pitch and speed changes, writes the speed and altitude texts and
 * moves the body along its nose. It then starts or stops the drop particles and drains the payload
 * held by the game manager. Speed and pitch together decide a stall, which ramps up gravity. Below
 * altitude 30 the run crashes, while the first trigger contact waits two seconds and judges the
 * fire alpha left in the TerrainManager; each outcome shows a canvas, plays a sound and records a
 * DropState that Return hands back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public abstract class Aircraft : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float minSpeed;
    [SerializeField] private float maxSpeed;
    [SerializeField] private float defaultSpeed;
    [SerializeField] private float speed;
    [SerializeField] private float speedCoefficient;
    [SerializeField] private float altitude;
    [SerializeField] private float pitchCoefficient;

    [Header("Drop")]
    [SerializeField] private int minDropDistance;
    [SerializeField] private int maxDropDistance;

    [Header("Audio")]
    [SerializeField] private AudioClip spoolUp;
    [SerializeField] private AudioClip spoolDown;
    [SerializeField] protected AudioClip ambient;
    protected AudioClip dropStart;
    protected AudioClip dropStop;
    protected AudioSource effectAudio;

    private TextMeshProUGUI speedText;
    private TextMeshProUGUI altText;

    [Header("UI")]
    [SerializeField] private Canvas successCanvas;
    [SerializeField] private Canvas failCanvas;
    [SerializeField] private Canvas crashCanvas;
    [Header("Components")]
    private Rigidbody2D rb;

    [Header("Stall")]
    [SerializeField] private float stallCoefficient;
    /// <summary>
    /// Seconds over which a stall ramps gravity from 0 to full; currentStallTime is capped at this
    /// value.
    /// </summary>
    private float stallDuration = 3f;
    private float currentStallTime = 0f;
    private bool isStalling = false;

    [Header("Particles")]
    [SerializeField] private ParticleSystem startParticles;
    private ParticleSystem.EmissionModule startEmissionModule;
    [SerializeField] private ParticleSystem continueParticles;
    private ParticleSystem.EmissionModule continueEmissionModule;

    [Header("Misc")]
    [SerializeField] private TerrainManager terrainManager;
    private DropState state;
    private bool hasCrashed = false;
    private bool hasFinished = false;
    private Image payloadImage;
    private bool firstDropRelease = true;
    /// <summary>
    /// Set by each subclass before base.Start; flying slower than this counts as a stall in
    /// MoveAircraft.
    /// </summary>
    protected float stallSpeed;

    protected virtual void Start()
    {
        // Button wiring relies on child order in every result canvas: child 3 returns to the game
        // manager and child 4 reloads the scene.
        successCanvas.gameObject.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(Return);
        failCanvas.gameObject.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(Return);
        crashCanvas.gameObject.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(Return);

        successCanvas.gameObject.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(Retry);
        failCanvas.gameObject.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(Retry);
        crashCanvas.gameObject.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(Retry);

        // Children 0 and 1 each hold a readout text as their first child; UpdateBracketRotation
        // counter-rotates these same children so the readouts stay level.
        speedText = gameObject.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
        altText = gameObject.transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>();

        rb = GetComponent<Rigidbody2D>();

        // Emission starts switched off and is only enabled by StartDrop.
        startEmissionModule = startParticles.emission;
        startEmissionModule.enabled = false;

        continueEmissionModule = continueParticles.emission;
        continueEmissionModule.enabled = false;

        dropStart = Resources.Load<AudioClip>("Sound/MiniGame/dropstart");
        dropStop = Resources.Load<AudioClip>("Sound/MiniGame/dropstop");

        payloadImage = transform.Find("Payload").GetComponent<Image>();
        // A payload of 100 fills the bar; a payload of 50 shows it half full.
        payloadImage.fillAmount = Service.Instance.gameManager.activePayload / 100f;
    }

    protected virtual void Update()
    {
        HandleInput();
        UpdateUI();
        MoveAircraft();

        // Holding Space restarts emission every frame while payload is left; the first frame
        // without it, on release or once the payload is empty, stops it, so StopDrop plays its
        // sound once per release.
        if (Input.GetKey(KeyCode.Space) && Service.Instance.gameManager.activePayload > 0)
        {
            StartDrop();
        }
        else if (startEmissionModule.enabled)
        {
            StopDrop();
        }

        // altitude was refreshed by MoveAircraft earlier in this frame; Crash guards itself, so
        // repeated calls while low do nothing more.
        if (altitude < 30)
        {
            Crash();
        }

        // Payload drains one unit per second of emission, down to zero.
        if (startParticles.isEmitting || continueParticles.isEmitting)
        {
            Service.Instance.gameManager.activePayload = Mathf.Max(0, Service.Instance.gameManager.activePayload - Time.deltaTime);
            payloadImage.fillAmount = Service.Instance.gameManager.activePayload / 100f;
        }
    }

    private void StopDrop()
    {
        startEmissionModule.enabled = false;
        continueEmissionModule.enabled = false;

        effectAudio.Stop();
        effectAudio.PlayOneShot(dropStop);
    }

    /// <summary>
    /// Called on every frame Space is held, so Play is reissued each frame. The drop-release cue
    /// plays only on the first drop made after the start canvas is gone, and dropStart only starts
    /// when the effect source is idle.
    /// </summary>
    private void StartDrop()
    {
        startEmissionModule.enabled = true;
        continueEmissionModule.enabled = true;

        startParticles.Play();
        continueParticles.Play();

        if (firstDropRelease && GameObject.Find("Canvas-Start") == null)
        {
            Service.Instance.audioManager.PlayDropRelease();
            firstDropRelease = false;
        }

        if (!effectAudio.isPlaying)
        {
            effectAudio.PlayOneShot(dropStart);
        }
    }

    /// <summary>
    /// A pitches nose up and D nose down at half of pitchCoefficient per second, so holding both
    /// cancels out. W speeds up at full rate and S slows at half. Key-up branches run only on the
    /// release frame, so they nudge pitch or speed one step toward default rather than restoring
    /// it.
    /// </summary>
    private void HandleInput()
    {
        if (Input.GetKey(KeyCode.A))
        {
            Pitch(2, 1);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            RevertDefaultPitch();
        }

        if (Input.GetKey(KeyCode.D))
        {
            Pitch(2, -1);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            RevertDefaultPitch();
        }

        if (Input.GetKey(KeyCode.W))
        {
            SpeedUp(1);
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            RevertDefaultSpeed();
        }
        if (Input.GetKey(KeyCode.S))
        {
            Slow(2);
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            RevertDefaultSpeed();
        }
    }

    private void Slow(float divisor)
    {
        // With speedCoefficient 20, divisor 2 and a 0.1 s frame, speed drops by 1; minSpeed is the
        // floor.
        speed -= speedCoefficient / divisor * Time.deltaTime;

        if (speed < minSpeed)
        {
            speed = minSpeed;
        }
    }

    private void SpeedUp(float divisor)
    {
        speed += speedCoefficient / divisor * Time.deltaTime;

        if (speed > maxSpeed)
        {
            speed = maxSpeed;
        }
    }

    /// <summary>
    /// divisor divides the rate and direction is +1 nose up and -1 nose down.
    /// </summary>
    private void Pitch(float divisor, float direction)
    {
        float max = 45;
        float min = -45;
        // eulerAngles.z is reported in 0 to 360, so a 10 degree nose-down tilt reads 350 and is
        // shifted to -10 before the clamp to plus or minus 45.
        float z = transform.eulerAngles.z + pitchCoefficient / divisor * Time.deltaTime * direction;

        if (z > 180)
        {
            z -= 360;
        }

        if (z > max)
        {
            z = max;
        }
        if (z < min)
        {
            z = min;
        }

        // Rebuilding the rotation from the clamped angle keeps the x and y rotations at zero.
        transform.rotation = Quaternion.Euler(0f, 0f, z);

        UpdateBracketRotation(z);
    }

    private void UpdateBracketRotation(float z)
    {
        // Rotating these children by -z cancels the body's pitch, so they stay upright on screen.
        gameObject.transform.GetChild(0).localRotation = Quaternion.Euler(0f, 0f, -z);
        gameObject.transform.GetChild(1).localRotation = Quaternion.Euler(0f, 0f, -z);
        gameObject.transform.GetChild(4).localRotation = Quaternion.Euler(0f, 0f, -z);
        gameObject.transform.GetChild(5).localRotation = Quaternion.Euler(0f, 0f, -z);
    }

    private void RevertDefaultSpeed()
    {
        if (speed > defaultSpeed)
        {
            Slow(4);
        }

        if (speed < defaultSpeed)
        {
            SpeedUp(2);
        }
    }

    private void RevertDefaultPitch()
    {
        // Only the sign of the rotation's z component is used, to choose which way a single Pitch
        // step turns.
        float z = transform.rotation.z;

        if (z > 0)
        {
            Pitch(2, -1);
        }
        else if (z < 0)
        {
            Pitch(2, 1);
        }
    }

    private void UpdateUI()
    {
        speedText.text = Mathf.RoundToInt(speed) + "";
        altText.text = Mathf.RoundToInt(altitude) + "";
    }

    private void MoveAircraft()
    {
        // Nose down gains half a unit of speed per degree per second and nose up loses it; holding
        // -20 degrees for 1 s raises speed by 10 before the clamp.
        float pitchAngle = transform.eulerAngles.z;

        if (pitchAngle > 180)
        {
            pitchAngle -= 360;
        }

        if (pitchAngle < 0)
        {
            speed += Mathf.Abs(pitchAngle) * Time.deltaTime / 2;
        }
        else if (pitchAngle > 0)
        {
            speed -= pitchAngle * Time.deltaTime / 2;
        }


        speed = Mathf.Clamp(speed, minSpeed, maxSpeed);

        // A stall begins when the angle-to-speed ratio passes 0.12, as with 30 degrees at speed
        // 200 giving 0.15, or when speed is below stallSpeed. Gravity scale then rises linearly to
        // 1000 over stallDuration, so 1.5 s in it is 500. Leaving the stall drops gravity back to
        // zero at once.
        if (pitchAngle / speed > 0.12f || speed < stallSpeed)
        {
            isStalling = true;
            currentStallTime += Time.deltaTime;
            rb.gravityScale = Mathf.Lerp(0f, 1000f, currentStallTime / stallDuration);
            // Capping after use holds gravity at 1000 through a long stall and stops the timer
            // from growing.
            currentStallTime = Mathf.Min(currentStallTime, stallDuration);
        }
        else
        {
            isStalling = false;
            currentStallTime = 0f;
            rb.gravityScale = 0f;
        }

        // Velocity is rewritten along the nose every frame, so gravity only bends the path within
        // the physics steps between these writes.
        rb.velocity = transform.right * speed;
        altitude = transform.position.y;
    }

    /// <summary>
    /// The first trigger contact ends the run after 2 seconds; the fires are then judged by their
    /// summed alpha, unless the aircraft has crashed by then.
    /// </summary>
    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        // hasFinished is set before the wait, so any later contact exits at once; a crash during
        // the two seconds cancels the verdict.
        if (hasFinished || hasCrashed)
        {
            yield break;
        }
        hasFinished = true;

        yield return new WaitForSeconds(2);

        if (hasCrashed)
        {
            yield break;
        }

        // A static body freezes the aircraft while the result canvas is shown.
        rb.bodyType = RigidbodyType2D.Static;

        // Three fully lit tiles sum to exactly 3, so that run fails; success needs less than three
        // tiles' worth of alpha left.
        if (CheckTotalAlpha() < 3)
        {
            Success();
        }
        else
        {
            Fail();
        }
    }

    private float CheckTotalAlpha()
    {
        float alpha = 0;

        // Tiles that were never lit or are fully doused add 0, and partly doused ones add their
        // remaining fraction.
        foreach (GameObject g in terrainManager.GetTerrObj())
        {
            alpha += g.GetComponent<CanvasGroup>().alpha;
        }

        print("alpha: " + alpha);

        return alpha;
    }

    private void Success()
    {
        state = DropState.SUCCESS;

        ShowCanvas(successCanvas);
        StartCoroutine(SuccessAudio());
    }

    private void Fail()
    {
        state = DropState.FAIL;

        ShowCanvas(failCanvas);
        StartCoroutine(FailAudio());
    }

    private void Crash()
    {
        if (!hasCrashed)
        {
            state = DropState.CRASH;

            ShowCanvas(crashCanvas);
            StartCoroutine(CrashAudio());

            hasCrashed = true;
        }
    }

    private void ShowCanvas(Component canvas)
    {
        CanvasGroupDisplayer.Show(canvas.GetComponent<CanvasGroup>());
    }

    /// <summary>
    /// Each audio routine makes one audio manager call and ends, so StartCoroutine runs that call
    /// immediately.
    /// </summary>
    private IEnumerator SuccessAudio()
    {
        Service.Instance.audioManager.PlayGoodDrop();
        yield break;
    }

    private IEnumerator FailAudio()
    {
        Service.Instance.audioManager.PlayBadDrop();
        yield break;
    }

    private IEnumerator CrashAudio()
    {
        Service.Instance.audioManager.PlayCrashDrop();
        yield break;
    }

    private void Retry()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void Return()
    {
        // Passes the DropState set by the last Success, Fail or Crash to the game manager.
        Service.Instance.gameManager.ReturnFromDrop(state);
    }
}
