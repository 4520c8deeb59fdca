/*
 * Controls one selectable aircraft on a 2D map: clicks select it and queue waypoints, and each
 * moving frame it turns toward the current target, steps along its heading, burns fuel and heads
 * back to the hq object once the route runs dry. Take-off and landing are coroutines that play
 * tag-specific sound sequences and then set the state flags Update reads, so isLanded,
 * isDeparting, isMoving and rtb together decide which branch runs. While it is moving and
 * selected, Left Control starts and then locks a drop marker that slides along the planned path,
 * and reaching the marker hands the unit name and payload to the game manager. Fuel and payload
 * are drawn as ten-bar gauges, a ring shows how far the remaining fuel reaches, low fuel raises
 * warnings through WarningManager, and an empty tank runs a crash sequence that pauses the game
 * through PauseManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Needs at least two AudioSource components on the same object: index 0 plays one-shot effects and
/// index 1 loops the cruising sound. The crash code also reads a CanvasGroup and a BoxCollider2D on
/// this object.
/// </summary>
public class UnitSelectManager : MonoBehaviour
{
    /// <summary>
    /// Holds the waypoints after the current one. targetPosition is the point being flown to and is
    /// not in the queue, so the full route is targetPosition followed by the queue in order.
    /// </summary>
    public Queue<Vector2> movementQueue = new Queue<Vector2>(); // Queue for movement commands
    public Vector2 targetPosition;   // Internal target position
    public bool unitSelected;
    /// <summary>
    /// Starts true, so the first move order runs TakeOff instead of flying off at once.
    /// </summary>
    public bool isLanded = true;
    public bool isMoving;            // Tracks whether the unit is moving
    /// <summary>
    /// Set once the hq position has been queued. MoveUnit uses it to tell an arrival at hq, which
    /// lands, from the end of an ordinary route, which sends the unit home.
    /// </summary>
    public bool rtb;
    /// <summary>
    /// Drives the looping engine sound on audioSources[1] in Update; cleared by Land and by both
    /// crash paths.
    /// </summary>
    public bool isCruising;
    /// <summary>
    /// Once set, Update stops refuelling and hides the range ring, and Deselect shows the destroyed
    /// sprite.
    /// </summary>
    public bool isDestroyed;
    /// <summary>
    /// True for the whole take-off sound sequence. It blocks a second TakeOff and keeps move orders
    /// from setting isMoving before the sequence ends.
    /// </summary>
    public bool isDeparting;

    [SerializeField] private float moveSpeed = 5f;   // Speed at which the unit moves
    /// <summary>
    /// Used as the Slerp fraction per frame, which Slerp clamps to 0–1: 1 snaps to the target
    /// heading each frame, and 0.1 covers a tenth of the remaining angle.
    /// </summary>
    [SerializeField] private float turnSpeed = 1f;

    /// <summary>
    /// Fuel units per second while moving. At 0.05 a full tank lasts 2000 seconds of flight.
    /// </summary>
    [SerializeField] private float burnRate = 0.05f; // Rate of fuel consumption
    [SerializeField] private Sprite selectedSprite; // Sprite when the unit is selected
    [SerializeField] private Sprite defaultSprite; // Default sprite when not selected
    [SerializeField] private Sprite destroyedSprite; // Sprite when the unit is destroyed

    public float fuel = 100f;             // Fuel level (0 to 100)
    public float payload = 0f;
    public SpriteRenderer spriteRenderer;   // Reference to the unit's SpriteRenderer
    [SerializeField] private GameObject unitCanvas;

    public LineRenderer lineRenderer;           // For the movement path
    public LineRenderer circleRenderer;           // For the fuel range circle
    /// <summary>
    /// Landing target: ReturnToBase queues its position, and MoveUnit lands when the unit ends a
    /// return-to-base route within 0.5 of it.
    /// </summary>
    public GameObject hq;
    /// <summary>
    /// Parent the unit is put back under by Land; TakeOff moves it out of its parent.
    /// </summary>
    [SerializeField] private GameObject grid;

    public float fixedZPosition = -1f; // Configurable Z-position

    [SerializeField] private Material lineMaterial; // Material for the line renderer

    private AudioSource[] audioSources;
    
    [SerializeField] private AudioClip staticJump;
    [SerializeField] private AudioClip warbleAlarm;
    [SerializeField] private AudioClip switch1;
    [SerializeField] private AudioClip switch2;
    [SerializeField] private AudioClip radioClick;
    /// <summary>
    /// One entry of departureClips or arrivalClips is picked at random per call. Random.Range with
    /// ints excludes the upper bound, so every index from 0 to Length − 1 can be chosen.
    /// </summary>
    [SerializeField] private AudioClip[] departureClips = new AudioClip[3];
    [SerializeField] private AudioClip[] arrivalClips = new AudioClip[3];
    [SerializeField] private AudioClip explosion;
    [SerializeField] private AudioClip quarterTick;

    [SerializeField] private AudioClip helicopterTakeOff;
    [SerializeField] private AudioClip helicopterLanding;
    [SerializeField] private AudioClip turbopropTakeOff;
    [SerializeField] private AudioClip turbopropLanding;
    [SerializeField] private AudioClip jetTakeOff;
    [SerializeField] private AudioClip jetLanding;

    [SerializeField] private WarningManager warningManager;
    [SerializeField] private PauseManager pauseManager;
    
    [SerializeField] private Canvas crashCanvas;
    [SerializeField] private Button returnFromCrashButton;

    // Drop mechanic variables
    public bool isDropping = false;       // State to track drop mode
    public bool dropLocked = false;       // Whether drop position is locked
    [SerializeField] private GameObject dropEllipsisPrefab; // Prefab for the drop ellipsis
    public GameObject dropEllipsisInstance;  // Instance of the ellipsis for the unit
    public Vector3 dropPosition; 
    [SerializeField] private Sprite dropLock; 
    [SerializeField] private AudioClip dropLockClip;

    /// <summary>
    /// At the default moveSpeed of 5, 80 units is 16 seconds of flight ahead.
    /// </summary>
    public float minDropDistance = 80f;  // Minimum distance ahead of the unit for drop
    /// <summary>
    /// MoveUnit overwrites this with 999 on every moving frame, so this starting value only holds
    /// until the unit first moves.
    /// </summary>
    public float maxDropDistance = 999999f; // Maximum distance ahead of the unit for drop

    // Fuel UI
    public Transform[] fuelBars = new Transform[10]; // Array of fuel bars
    /// <summary>
    /// Starts at -1, a count no fuel reading can produce, so the first UpdateFuelGraphic always
    /// redraws.
    /// </summary>
    public int previousBarIndex = -1;          // Tracks the last updated bar index

    // Payload UI
    public Transform[] payloadBars = new Transform[10];
    /// <summary>
    /// Last payload bar count drawn, or -1 before the first draw.
    /// </summary>
    public int payloadIndex = -1;

    /// <summary>
    /// Collider of the current drop marker: off while placing and on during ExecuteDrop. Drop reads
    /// it to tell whether a drop is already running.
    /// </summary>
    public CapsuleCollider2D capsuleCollider2D;


    /// <summary>
    /// Puts the unit straight into cruising flight without TakeOff and clears any drop, crash or
    /// return-to-base state. With isLanded false, refuelling stops.
    /// </summary>
    public void OnSceneLoad()
    {
        isMoving = true;
        isLanded = false;
        isCruising = true;
        isDeparting = false;
        isDropping = false;
        isDestroyed = false;
        rtb = false;
    }

    void Awake()
    {
        // Get the instance fields
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The path line is added at run time. Its two starting points are replaced by the full
        // route count on each UpdateLine.
        lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.startWidth = 0.5f;
        lineRenderer.endWidth = 0.5f;
        lineRenderer.positionCount = 2;
        lineRenderer.material = lineMaterial;
        // Color takes 0–1 floats, so the gold's byte components are divided by 255.
        lineRenderer.startColor = new Color(242 / 255f, 197 / 255f, 73 / 255f);
        lineRenderer.endColor = new Color(242 / 255f, 197 / 255f, 73 / 255f);
        lineRenderer.loop = false;

        // Create a child GameObject to manage the circle renderer
        GameObject circleObject = new GameObject("CircleRenderer");
        circleObject.transform.SetParent(this.transform);
        circleRenderer = circleObject.AddComponent<LineRenderer>();
        circleRenderer.startWidth = 1f;
        circleRenderer.endWidth = 1f;
        // UpdateCircle spaces these 500 points 0.72 degrees apart, and loop joins the last point
        // back to the first.
        circleRenderer.positionCount = 500;
        circleRenderer.material = lineMaterial;
        circleRenderer.startColor = new Color(242 / 255f, 197 / 255f, 73 / 255f);
        circleRenderer.endColor = new Color(242 / 255f, 197 / 255f, 73 / 255f);
        circleRenderer.loop = true;

        // Audio sources
        audioSources = GetComponents<AudioSource>();

        // Fuel UI
        InitializeBars();

        // Units start fully loaded. Afterward payload only rises by refilling while landed or
        // through SetPayload.
        payload = 100f;

    }

    void Update()
    {
        // Runs first, so a click this frame selects, deselects or retargets before movement and
        // drawing read the state.
        HandleMouseInput();

        // During take-off the unit is not moving yet, so the ordered route is drawn here while the
        // sounds play.
        if (isDeparting) UpdateLine();

        if (isMoving)
        {
            MoveUnit();
            UpdateLine();
            UpdateUI();
            
            // The first Left Control press while selected starts placing a marker and the second
            // locks it. Further presses do nothing until the drop ends or is cancelled.
            if (Input.GetKeyDown(KeyCode.LeftControl) && unitSelected)
            {
                if (!isDropping)
                {
                    StartDropPlacement();
                }
                else if (!dropLocked)
                {
                    LockDropPosition();
                }
            }

            // The marker follows the cursor only until it is locked. StartDropPlacement is
            // followed by this update on the same frame.
            if (isDropping && !dropLocked)
            {
                UpdateDropPosition();

                // Cancel drop placement if needed
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    CancelDropOnReposition();
                }
            }

            // Check if the unit has reached the drop position
            if (isMoving && dropLocked && Vector2.Distance(transform.position, dropPosition) < .9f)
            {
                // Called on every frame the unit is within 0.9 units of the marker, so Drop itself
                // has to skip calls while a drop is running.
                Drop();
            }
        }

        // Handle looping movement and stopping logic for audioSources[1]
        if (unitSelected && isCruising)
        {
            // Play is only called when the clip is not already playing, since calling it each
            // frame would restart the clip.
            if (!audioSources[1].isPlaying)
            {
                audioSources[1].loop = true;
                audioSources[1].Play(); // Start looping the clip
            }
        }
        else
        {
            // Runs on every frame the unit is unselected or not cruising, including after landing
            // or a crash.
            audioSources[1].loop = false;
            audioSources[1].Stop(); // Stop the clip when deselected
        }
        
        // Landed units refuel at twice the burn rate and reload payload at the burn rate. At 0.05
        // an empty tank fills in 1000 seconds and an empty payload in 2000, and both are capped at
        // 100.
        if (isLanded && !isDestroyed)
        {
            fuel += burnRate * 2f * Time.deltaTime;
            if (fuel > 100)
            {
                fuel = 100;
            }

            payload += burnRate * Time.deltaTime;
            if (payload > 100)
            {
                payload = 100;
            }
            
            UpdateUI();
        }

        // The ring is redrawn every frame because fuel and position change in flight; destroyed or
        // unselected units hide it.
        if (unitSelected && !isDestroyed)
        {
            UpdateCircle();
        }
        else
        {
            circleRenderer.enabled = false;
        }
    }

    void HandleMouseInput()
    {
        if (Input.GetMouseButtonDown(0)) // Left-click to select
        {
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // With a zero direction the raycast only reports a collider lying under the clicked
            // point.
            RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject == gameObject)
            {
                Select();
            }
            else
            {
                // Any left click that misses this unit's collider deselects it, including a click
                // on another unit or on empty space.
                Deselect();
            }
        }

        // Shift + right-click appends a waypoint behind the existing ones. The return skips the
        // plain right-click branch below, which would otherwise also fire for the same press.
        if (unitSelected && Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.LeftShift)) // Shift + right-click to queue a waypoint
        {
            EnqueueMoveOrder();
            return;
        }

        // A plain right-click replaces the route: the queue is emptied, the new point is added and
        // then taken out at once as the current target, so the unit turns toward it this frame
        // instead of finishing its old leg.
        if (unitSelected && Input.GetMouseButtonDown(1))
        {
            movementQueue.Clear();
            EnqueueMoveOrder();
            ForceTargetPositionUpdate();
        }
    }

    private void Deselect()
    {
        unitSelected = false;
        spriteRenderer.sprite = defaultSprite; // Revert to original sprite (or another deselected sprite)
        // A crashed unit shows the destroyed sprite rather than the default one.
        if (isDestroyed) spriteRenderer.sprite = destroyedSprite;

        CanvasGroupDisplayer.Hide(unitCanvas.GetComponent<CanvasGroup>());

        // Deselecting also silences any running warning flash and its labels.
        warningManager.Stop();
        
        // Mode 1 hides both fuel and payload bars.
        HideBars(1);

    }

    public void Select()
    {
        unitSelected = true;
        spriteRenderer.sprite = selectedSprite;
        CanvasGroupDisplayer.Show(unitCanvas.GetComponent<CanvasGroup>());

        // UpdateFuelGraphic draws nothing while the unit is unselected, so the last stored count
        // is redrawn here. At -1, before any draw, all bars are hidden and previousBarIndex stays
        // -1, so the next update redraws from the real fuel.
        ForceFuelBarUpdate(previousBarIndex);
        UpdatePayloadGraphic();
    }
    
    /// <summary>
    /// Only called right after EnqueueMoveOrder, so the queue holds at least the point just added.
    /// </summary>
    void ForceTargetPositionUpdate()
    {
        targetPosition = movementQueue.Dequeue();
    }

    /// <summary>
    /// Adds the clicked world point to the route and then acts on it: a landed unit starts TakeOff,
    /// a flying one resumes moving, and during take-off the point is only stored.
    /// </summary>
    private void EnqueueMoveOrder()
    {
        Vector3 mousePosition = Input.mousePosition;
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
        // Only the x and y of the converted point are kept for the route.
        movementQueue.Enqueue(new Vector2(worldPosition.x, worldPosition.y));

        lineRenderer.enabled = true;

        
        // isDeparting stops repeated right-clicks during the take-off sounds from starting a
        // second TakeOff.
        if (isLanded && !isDeparting)
        {
            StartCoroutine(TakeOff());
           
        }
        else if (!isDeparting)
        {
            isMoving = true;
            
            // cancel drop if there is one
            if (dropLocked)
            {
                // A new order changes the path the locked marker was placed on.
                CancelDropOnReposition();
            }
        }
    }

    /// <summary>
    /// Runs once per moving frame: it advances the route when the target is near, burns fuel and
    /// raises warnings, then turns toward the target and steps forward along its heading.
    /// </summary>
    void MoveUnit()
    {
        Vector3 currentPosition = transform.position;
        // Move towards the target position
        if (Vector2.Distance(currentPosition, targetPosition) < 0.5f)
        {
            // Within 0.5 units the target counts as reached. A queued point becomes the next
            // target, and an empty queue ends the route.
            if (movementQueue.Count > 0)
            {

                // Move to the next point in the queue
                targetPosition = movementQueue.Dequeue();
            }
            else
            {
                isMoving = false;
                // A route that ends away from base sends the unit home. ReturnToBase queues hq and
                // sets isMoving again, so on the next frame the queue branch picks hq as the
                // target.
                if (!rtb)
                {
                    ReturnToBase();
                }
                else
                {
                    // At the end of a return-to-base route the unit lands only within 0.5 of hq.
                    // Otherwise, as when new orders were given on the way home, hq is queued
                    // again.
                    if (Vector3.Distance(currentPosition, hq.transform.position) < 0.5)
                    {
                        StartCoroutine(Land());
                    }
                    else
                    {
                        ReturnToBase();
                    }
                }

            }

        }

        // Reduce fuel over time (or based on distance)
        fuel -= burnRate * Time.deltaTime;
        // Fuel drains only in this method, so only while moving. Alert is called every frame in
        // these bands and WarningManager ignores repeats while a flash runs: fuel 40 gives a
        // caution, 20 a danger and 60 nothing.
        switch (fuel)
        {
            case > 30 and < 50:
                warningManager.Alert(WarningType.CAUTION, Warning.FUEL);
                break;
            case < 30:
                warningManager.Alert(WarningType.DANGER, Warning.FUEL);
                break;
        }

        if (fuel < 0)
        {
            // Crash clears isMoving before its first yield, so MoveUnit stops being called and the
            // crash sequence starts once.
            StartCoroutine(Crash());
        }

        Vector2 direction = targetPosition - (Vector2)currentPosition;
        maxDropDistance = 999f;
        // Atan2 gives the heading in degrees from the x axis, so rotating about z by it points
        // transform.right at the target; a direction of (0, 1) gives 90.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        Quaternion targetRotation = Quaternion.Euler(0, 0, angle);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, turnSpeed);
        // The unit moves along its current heading, not straight at the target, so with turnSpeed
        // below 1 it flies a curve. Each step is moveSpeed × deltaTime, about 0.083 units at speed
        // 5 and 60 frames per second, and z is reset to fixedZPosition.
        Vector2 movementDirection = transform.right;
        Vector3 newPosition = (Vector2)transform.position + movementDirection * (moveSpeed * Time.deltaTime);
        transform.position = new Vector3(newPosition.x, newPosition.y, fixedZPosition);
    }
    
    /// <summary>
    /// Plays the tag's take-off sounds and then hands over to DepartureSoundEffects, which starts
    /// the flight. Counting every wait, the AW139 leaves after 11.6 s, the P3 after 9.6 s and the
    /// DC10 after 17.6 s.
    /// </summary>
    IEnumerator TakeOff()
    {
        isDeparting = true;
        // Moves the unit up one level in the hierarchy, out of the parent it sits under while
        // landed; Land puts it back under grid.
        gameObject.transform.parent = gameObject.transform.parent.parent;
        
        if (gameObject.CompareTag("AW139")){
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.1f);
            audioSources[0].PlayOneShot(helicopterTakeOff);
            yield return new WaitForSeconds(5f);
            StartCoroutine(DepartureSoundEffects());
        }

        if (gameObject.CompareTag("P3")){
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.1f);
            audioSources[0].PlayOneShot(turbopropTakeOff);
            yield return new WaitForSeconds(3f);
            StartCoroutine(DepartureSoundEffects());

        }


        if (gameObject.CompareTag("DC10")){
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.1f);
            audioSources[0].PlayOneShot(jetTakeOff);
            yield return new WaitForSeconds(11f);
            StartCoroutine(DepartureSoundEffects());
        }
    }

    /// <summary>
    /// The state flags change only after the last wait, so the unit stays put until the radio
    /// sequence ends. PlayDepartureAudio is started first and keeps playing while the unit flies.
    /// </summary>
    IEnumerator DepartureSoundEffects()
    {
            audioSources[0].PlayOneShot(warbleAlarm);
            yield return new WaitForSeconds(5f);
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.5f);
            audioSources[0].PlayOneShot(switch1);
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.5f);
            audioSources[0].PlayOneShot(switch2);
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(PlayDepartureAudio());
            UpdateDepartureBooleans();
    }

    void UpdateDepartureBooleans()
    {
        isLanded = false;
        isMoving = true;
        isCruising = true;
        isDeparting = false;
    }

    /// <summary>
    /// Sets the landed state at once, so refuelling starts on the next frame, while the arrival
    /// chatter and the tag's landing sounds play on their own timers.
    /// </summary>
    IEnumerator Land()
    {
        // Points queued during the final approach are dropped, and rtb is reset so the next route
        // again ends with an automatic return.
        movementQueue.Clear();
        gameObject.transform.parent = grid.transform;
        rtb = false;
        isLanded = true;
        isCruising = false;
        
        StartCoroutine(PlayArrivalAudio());

        if (gameObject.CompareTag("AW139"))
        {
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.25f);
            audioSources[0].PlayOneShot(helicopterLanding);
            yield return new WaitForSeconds(8f);
        }

        if (gameObject.CompareTag("P3"))
        {
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.25f);
            audioSources[0].PlayOneShot(turbopropLanding);
            yield return new WaitForSeconds(5f);
        }

        if (gameObject.CompareTag("DC10"))
        {
            audioSources[0].PlayOneShot(staticJump);
            yield return new WaitForSeconds(0.25f);
            audioSources[0].PlayOneShot(jetLanding);
            yield return new WaitForSeconds(8f);
        }
        
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// The hq position is appended behind any queued points rather than replacing them.
    /// </summary>
    void ReturnToBase()
    {
        isMoving = true;
        rtb = true;
        movementQueue.Enqueue(hq.transform.position);
    }

    /// <summary>
    /// Point 0 is the unit and point 1 the current target, and the queued waypoints follow in
    /// order, so two queued points give four line points.
    /// </summary>
    void UpdateLine()
    {
        // Convert Queue to a List
        List<Vector2> queuedPoints = new List<Vector2>(movementQueue);
        
        // Update the LineRenderer
        lineRenderer.positionCount = queuedPoints.Count + 2;
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, targetPosition);
        
        for (int i = 0; i < queuedPoints.Count; i++)
        {
            Vector3 linePoint = new Vector3(queuedPoints[i].x, queuedPoints[i].y, -1f);
            lineRenderer.SetPosition(i + 2, linePoint);
        }
        
    }

    // Update the circle renderer to visualize fuel range
    void UpdateCircle()
    {
        circleRenderer.enabled = true;
        // fuel / burnRate is the seconds of flight left, and multiplying by moveSpeed gives the
        // distance covered: 100 / 0.05 × 5 = 10000 units on a full tank.
        float radius = (fuel / burnRate) * moveSpeed; // Calculate the fuel range radius
        int segments = circleRenderer.positionCount; // Number of points in the circle
        float angleStep = 360f / segments; // Angle between each segment
        
        Vector3 unitPosition = transform.position;

        for (int i = 0; i < segments; i++)
        {
            float angle = i * angleStep;
            float radians = Mathf.Deg2Rad * angle;

            // Sine for x and cosine for y start the ring at the top, at (0, radius), and run
            // clockwise.
            float x = Mathf.Sin(radians) * radius;
            float y = Mathf.Cos(radians) * radius;

            Vector3 circlePosition = new Vector3(x, y, -1f) + unitPosition;
            circleRenderer.SetPosition(i, circlePosition);
        }
    }
    
    // ----- Fuel & Drop Payload UI -----

    void UpdateUI()
    {
        UpdateFuelGraphic();
        UpdatePayloadGraphic();
    }

    void UpdateFuelGraphic()
    {
        if (!unitSelected)
        {
            return;
        }
        
        // One bar per full 10 fuel, clamped to 0–10: fuel 47.3 gives 4 bars, 100 gives all 10, and
        // negative fuel gives none.
        int currentBarIndex = Mathf.Clamp(Mathf.FloorToInt(fuel / 10), 0, 10);

        // Bars are rebuilt only when the count changes.
        if (currentBarIndex != previousBarIndex)
        {
            ForceFuelBarUpdate(currentBarIndex);
        }
    }

    public void UpdatePayloadGraphic()
    {
        if (!unitSelected)
        {
            return;
        }

        // Same scale as fuel: payload 100 gives 10 bars, and 9.9 gives none.
        int currentBarIndex = Mathf.Clamp(Mathf.FloorToInt(payload / 10), 0, 10);

        print("current bar index: " + currentBarIndex);
        if (currentBarIndex != payloadIndex  || unitSelected)
        {
            ForcePayloadBarUpdate(currentBarIndex);
            print("force update");
        }

    }

    /// <summary>
    /// Stores the value as given, with no clamping or redraw; the bars change on the next
    /// UpdatePayloadGraphic.
    /// </summary>
    public void SetPayload(float newPayload)
    {
        payload = newPayload;
    }

    /// <summary>
    /// Draws the given count and stores it, so Select can redraw it later without reading fuel.
    /// </summary>
    void ForceFuelBarUpdate(int currentBarIndex)
    {
        EnableFuelBar(currentBarIndex);
        previousBarIndex = currentBarIndex;
    }

    void ForcePayloadBarUpdate(int currentBarIndex)
    {
        EnablePayloadBar(currentBarIndex);
        payloadIndex = currentBarIndex;
    }
        
    /// <summary>
    /// Hides every fuel bar and then shows the first count of them. A count of 0 or less leaves all
    /// hidden, and count must not exceed the 10 entries of the array.
    /// </summary>
    private void EnableFuelBar(int count)
    {
        HideBars(0);
        for (int i = 0; i < count; i++)
        {
            fuelBars[i].gameObject.SetActive(true);
        }
    }

    private void EnablePayloadBar(int count)
    {
        HideBars(2);
        for (int i = 0; i < count; i++)
        {
            payloadBars[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Mode 0 hides fuel bars and mode 1 hides fuel and payload bars; any other value, as with 2,
    /// hides payload bars only.
    /// </summary>
    private void HideBars(int mode)
    {
        if (mode == 0)
        {
            SetFuelInactive();
            return;
        }

        if (mode == 1)
        {
            SetFuelInactive();
            SetPayloadInactive();
            return;
        }
        
        SetPayloadInactive();
    }
    

    private void SetPayloadInactive()
    {
        foreach (Transform bar in payloadBars)
        {
            bar.gameObject.SetActive(false);
        }
    }

    private void SetFuelInactive()
    {
        foreach (Transform bar in fuelBars)
        {
            bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the first ten children of the canvas's Fuel and Payload objects as bars in child
    /// order, so the gauges fill from the first child. Each group needs at least ten children.
    /// </summary>
    private void InitializeBars()
    {
        for (int i = 0; i < 10; i++)
        {
            fuelBars[i] = unitCanvas.transform.Find("Fuel").GetChild(i);
            fuelBars[i].gameObject.SetActive(false); // Initialize as inactive
            
            payloadBars[i] = unitCanvas.transform.Find("Payload").GetChild(i);
            payloadBars[i].gameObject.SetActive(false); // Initialize as inactive
        }
    }

    /// <summary>
    /// Plays the explosion and blinks the unit's own CanvasGroup off, on and off again with ticks.
    /// After 3.2 s it pauses the game and shows the crash canvas; the unit is marked destroyed only
    /// when the button calls ReturnFromCrash.
    /// </summary>
    IEnumerator Crash()
    {
        transform.LookAt(transform.position);
        isMoving = false;
        audioSources[0].PlayOneShot(explosion);
        yield return new WaitForSeconds(2f);
        CanvasGroupDisplayer.Hide(GetComponent<CanvasGroup>());
        audioSources[0].PlayOneShot(quarterTick);
        yield return new WaitForSeconds(0.1f);
        CanvasGroupDisplayer.Show(GetComponent<CanvasGroup>());
        yield return new WaitForSeconds(0.1f);
        CanvasGroupDisplayer.Hide(GetComponent<CanvasGroup>());
        audioSources[0].PlayOneShot(quarterTick);
        yield return new WaitForSeconds(1f);
        
        pauseManager.PauseGame();
        // Stops the looping engine sound on the next Update.
        isCruising = false;
        CanvasGroupDisplayer.Show(crashCanvas.GetComponent<CanvasGroup>());
        
        // Clearing the listeners first keeps repeated crashes from stacking several
        // ReturnFromCrash handlers on the button.
        returnFromCrashButton.onClick.RemoveAllListeners();
        returnFromCrashButton.onClick.AddListener(ReturnFromCrash);
        
    }

    /// <summary>
    /// Turning off the BoxCollider2D keeps the click raycast in HandleMouseInput from hitting the
    /// wreck, so it can no longer be selected. isDestroyed stops refuelling and the range ring.
    /// </summary>
    private void ReturnFromCrash()
    {
        CanvasGroupDisplayer.Hide(crashCanvas.GetComponent<CanvasGroup>());
        spriteRenderer.sprite = destroyedSprite;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        GetComponent<BoxCollider2D>().enabled = false;
        isDestroyed = true;
        lineRenderer.enabled = false;
        pauseManager.ResumeGame();
        HideBars(1);
    }

    /// <summary>
    /// Reaches in one call the same destroyed state as Crash followed by ReturnFromCrash, without
    /// the sounds, pause or crash canvas.
    /// </summary>
    public void CrashNoCoroutine()
    {
        isMoving = false;
        CanvasGroupDisplayer.Hide(GetComponent<CanvasGroup>());
        isCruising = false;
        spriteRenderer.sprite = destroyedSprite;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        GetComponent<BoxCollider2D>().enabled = false;
        isDestroyed = true;
        lineRenderer.enabled = false;
        HideBars(1);
    }

     // ----- Audio ------ //
    
     private IEnumerator PlayDepartureAudio()
     {
         // A click, a random departure message, then a closing click 2 seconds later. The message
         // is not waited on, so a clip longer than 2 s overlaps the final click.
         audioSources[0].PlayOneShot(radioClick);
         yield return new WaitForSeconds(0.2f);
         audioSources[0].PlayOneShot(departureClips[UnityEngine.Random.Range(0, departureClips.Length)]);
         yield return new WaitForSeconds(2);
         audioSources[0].PlayOneShot(radioClick);
     }
     
     private IEnumerator PlayArrivalAudio()
     {
         // Same pattern with an arrival message; Land starts this alongside its landing sounds.
         audioSources[0].PlayOneShot(radioClick);
         yield return new WaitForSeconds(0.2f);
         audioSources[0].PlayOneShot(arrivalClips[UnityEngine.Random.Range(0, arrivalClips.Length)]);
         yield return new WaitForSeconds(2);
         audioSources[0].PlayOneShot(radioClick);

     }

     // ----- Drop Mechanic Code ----- //

     void StartDropPlacement()
     {
         isDropping = true;
         dropLocked = false;

         // A marker removed by ExecuteDrop or CancelDropOnReposition compares equal to null once
         // destroyed, so a fresh one is created for the next placement.
         if (dropEllipsisInstance == null)
         {
             // Spawn a new ellipsis directly at the unit's position
             dropEllipsisInstance = Instantiate(dropEllipsisPrefab, transform);
             // Detaching the marker means it no longer moves or turns with the unit.
             dropEllipsisInstance.transform.SetParent(null); // Container has no parent
             
             capsuleCollider2D = dropEllipsisInstance.GetComponent<CapsuleCollider2D>(); //Container will drop with no colllider that could cause collision at the egg stage
             capsuleCollider2D.enabled = false;
         }

         // Set the ellipsis active and initialize its position
         dropEllipsisInstance.SetActive(true);
         // With minDropDistance 80 the marker starts 80 units along the unit's heading, and
         // UpdateDropPosition moves it onto the path on the same frame.
         dropPosition = transform.position + transform.right * minDropDistance; // Default forward position is first path before fisrt target position
         dropEllipsisInstance.transform.position = dropPosition;
     }

     /// <summary>
     /// Builds the route as unit, current target and queued points, projects the cursor onto each
     /// segment and keeps the nearest projection. It then places the marker at that distance from
     /// the unit, kept between the minimum and maximum drop distances.
     /// </summary>
     void UpdateDropPosition()
     {
         // Build the path
         List<Vector3> path = new List<Vector3>
             {
                 transform.position // Unit's current position (plane)
             };

         // Both branches add the current target, so path always has at least two points and
         // path[1] is the target.
         if (movementQueue.Count > 0)
         {
             path.Add(targetPosition); // Add the next triangle position
             // Queued points take the unit's z so that every distance is measured in the same
             // plane.
             path.AddRange(movementQueue.Select(point => new Vector3(point.x, point.y, transform.position.z))); // Add other triangle position
         }
         else
         {
             path.Add(targetPosition); // Add the single target position
         }
         
         // Find the point on the path closest to the cursor
         var mouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
         mouseWorldPosition.z = transform.position.z;
         Vector3 closestPoint = path[0];
         float closestDistance = Vector3.Distance(mouseWorldPosition, closestPoint);
         for (int i = 0; i < path.Count - 1; i++)
         {
             Vector3 segmentStart = path[i];
             Vector3 segmentEnd = path[i + 1];

             // Find the closest point on each segment
             Vector3 segmentDirection = (segmentEnd - segmentStart).normalized;
             float segmentLength = Vector3.Distance(segmentStart, segmentEnd);
             float projectionDistance = Vector3.Dot(mouseWorldPosition - segmentStart, segmentDirection);
             Vector3 projectedPoint = segmentStart + segmentDirection * Mathf.Clamp(projectionDistance, 0, segmentLength);

             // Find the closest point by distance
             float distance = Vector3.Distance(mouseWorldPosition, projectedPoint);
             if (distance < closestDistance)  
             {
                 closestDistance = distance;
                 closestPoint = projectedPoint;
             }
         }
         
         // Clamp the final drop position based on max distance
         float finalDistance = Mathf.Clamp(Vector3.Distance(transform.position, closestPoint), minDropDistance, maxDropDistance);
         // The point is rescaled along the line from the unit. It can leave the path when
         // minDropDistance forces it farther out than the projected point. With the cursor behind
         // the unit the closest point is the unit itself, so the line toward the target is used.
         Vector3 direction = (closestPoint == transform.position ? path[1] : closestPoint) - transform.position;
         dropPosition = transform.position + direction.normalized * finalDistance;
         
         // Update the ellipsis position
         if (!dropLocked)
         {
             dropEllipsisInstance.transform.position = dropPosition;
         }
     }




     /// <summary>
     /// Freezes the marker where UpdateDropPosition last left it, since that method stops running
     /// once dropLocked is set, and swaps in the locked sprite.
     /// </summary>
     void LockDropPosition()
     {
         // Ensure the drop position is correctly updated before locking
         Vector3 pos = dropEllipsisInstance.transform.position;
         // z -1 puts the marker at the same depth as the path line's queued points.
         pos.z = -1;
         dropEllipsisInstance.transform.position = pos;

         dropLocked = true;
         dropEllipsisInstance.GetComponent<SpriteRenderer>().sprite = dropLock;
         audioSources[0].PlayOneShot(dropLockClip);
     }

     /// <summary>
     /// Records on the shared game manager which unit drops and how much payload it carries, then
     /// starts the drop, which ExecuteDrop finishes.
     /// </summary>
     void Drop()
     {
      
         // Check if dropEllipsisInstance exists and is not already dropping, as its collider is on
         // while a drop runs
         if (dropEllipsisInstance != null && !capsuleCollider2D.enabled)
         {
             Service.Instance.gameManager.activeUnit = gameObject.name;
             Service.Instance.gameManager.activePayload = payload;

             StartCoroutine(ExecuteDrop());
        
         }
     }

     /// <summary>
     /// Drop mode stays active for these 0.5 s, so Update keeps calling Drop until the flags clear
     /// and the marker is destroyed.
     /// </summary>
     IEnumerator ExecuteDrop()
     {
         Debug.Log("Dropping at: " + dropPosition);

         // Enable the collider
         capsuleCollider2D.enabled = true;

         // Wait for 0.5 seconds
         yield return new WaitForSeconds(0.5f);

         // Perform the drop actions
         isDropping = false;
         dropLocked = false;

         // Destroy the ellipsis instance
         Destroy(dropEllipsisInstance);
     }
     
     /// <summary>
     /// Called by Escape during placement and by a new move order. The next Left Control press then
     /// starts a fresh marker.
     /// </summary>
     void CancelDropOnReposition()
     {
         Destroy(dropEllipsisInstance); // Remove ellipsis
         isDropping = false;            // Exit drop mode
     }
}
