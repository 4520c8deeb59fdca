using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Fire tile whose heat climbs on a timer, whose sprite shows its heat band, and which picks a
/// wind-weighted neighbouring cell to spread into.
/// </summary>
public class FireObject : MonoBehaviour
{
    private float heatIncreaseInterval = 5f;
    private int heatIncreaseAmount = 100;
    public int Heat { get; private set; }
    public int Oxygen { get; private set; }

    public bool flaggedInDrop = false;

    private FireObject[] _neighbors;
    private SpriteRenderer _spriteRenderer;

    private bool _isDying = false;

    private float timeSinceLastHeatIncrease = 0f; // Timer to track when heat increase should occur

    [SerializeField] Sprite fireRedSprite;
    [SerializeField] Sprite fireOrangeSprite;
    [SerializeField] Sprite fireYellowSprite;

    TextMeshProUGUI text;

    private void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Starting heat comes from the sprite placed in the scene: 1500 for FireRed, 800 for
        // FireOrange, 500 for anything else. The assigned sprite assets must keep these exact
        // names.
        switch (_spriteRenderer.sprite.name)
        {
            case "FireRed":
                Heat = 1500;
                break;
            case "FireOrange":
                Heat = 800;
                break;
            default:
                Heat = 500;
                break;
        }
        Oxygen = 100;
    }

    private void Update()
    {
        //will update and determine if it is killed by the atmosphere. 
        if (!_isDying)
        {
            // Once _isDying is set, nothing in this class clears it, so from then on the fire only
            // burns out.
            CheckIfShouldDie();
            HandleHeatIncrease();
            Spread();
        }
        else
        {
            BurnOut();
        }
        
    }

    private void HandleHeatIncrease()
    {
        // This should only execute when heat is not at max and enough time has passed AND the fire has enough oxygen to increase heat
        if (Heat < 1500 && Oxygen > 10)
        {
            timeSinceLastHeatIncrease += Time.deltaTime;
            if (timeSinceLastHeatIncrease >= heatIncreaseInterval)
            {
                Heat += heatIncreaseAmount;
                timeSinceLastHeatIncrease = 0f; // Reset the timer
                // Keeps Heat at or below 1500 even when a step would overshoot it.
                if (Heat > 1500)
                {
                    Heat = 1500; // Cap the heat at 1500
                }
                UpdateSpriteBasedOnHeat();
            }
        }
    }

    /// <summary>
    /// The bands are red at 1500 or more, orange at 800 or more, and yellow below that. Comparing
    /// names skips reassigning a sprite that is already shown.
    /// </summary>
    private void UpdateSpriteBasedOnHeat()
    {
        if (Heat >= 1500) //> hottest fire (red)
        {
            if(_spriteRenderer.sprite.name != "FireRed")
            {
                _spriteRenderer.sprite = fireRedSprite;
            }
        }
        else if (Heat >= 800) // > hot fire (orange)
        {
            if (_spriteRenderer.sprite.name != "FireOrange")
            {
                _spriteRenderer.sprite = fireOrangeSprite;
            }
        }
        else //> warm fire (yellow)
        {
            if (_spriteRenderer.sprite.name != "FireYellow")
            {
                _spriteRenderer.sprite = fireYellowSprite;
            }
        }
    }
    private void Spread()
    {
        if (Heat > 100)
        {
            if (Oxygen > 10)
            {
            }
        }
    }

    private void CheckIfShouldDie()
    {
        // These thresholds are the same ones CanSpread uses, so a fire that cannot spread is
        // marked dying.
        if (Oxygen <= 10 || Heat <= 100)
        {
            _isDying = true;
        }
    }

    private void BurnOut()
    {
        // Removal waits 3 seconds of scaled game time.
        Destroy(gameObject, 3);
    }

    public bool CanSpread()
    {
        return Heat > 100 && Oxygen > 10; //< heat and ox conditions
    }

    public Vector3 GetSpreadPosition()
    {

        // Requires Service.Instance and its windController to exist before any fire spreads.
        Wind windDirection = Service.Instance.windController.currentDirection; //< get current wind direction
        int windSpeed = Service.Instance.windController.currentSpeed; //< get the current speed of wind

        Vector3 spreadPosition = transform.position; //< get current position for spread calculations

        // Each cardinal direction gets 0.4 when the wind has a component toward it, otherwise 0.1.
        // A Northeast wind gives N 0.4, E 0.4, S 0.1, W 0.1.
        float chanceNorth = (windDirection == Wind.North || windDirection == Wind.Northeast || windDirection == Wind.Northwest) ? 0.4f : 0.1f;
        float chanceEast = (windDirection == Wind.East || windDirection == Wind.Northeast || windDirection == Wind.Southeast) ? 0.4f : 0.1f;
        float chanceSouth = (windDirection == Wind.South || windDirection == Wind.Southeast || windDirection == Wind.Southwest) ? 0.4f : 0.1f;
        float chanceWest = (windDirection == Wind.West || windDirection == Wind.Northwest || windDirection == Wind.Southwest) ? 0.4f : 0.1f;

        // The speed boost only applies to pure cardinal winds. A North wind at speed 5 gives a
        // multiplier of 1.5, so N = 0.6.
        float speedMultiplier = 1 + windSpeed * .1f;
        chanceNorth *= (windDirection == Wind.North) ? speedMultiplier : 1f;
        chanceEast *= (windDirection == Wind.East) ? speedMultiplier : 1f;
        chanceSouth *= (windDirection == Wind.South) ? speedMultiplier : 1f;
        chanceWest *= (windDirection == Wind.West) ? speedMultiplier : 1f;

        // Normalising makes the four chances sum to 1, so the cumulative checks below split
        // Random.value cleanly. In the North-at-5 case the total is 0.9, giving N ≈ 0.667 and ≈
        // 0.111 for each other direction.
        float total = chanceNorth + chanceEast + chanceSouth + chanceWest;
        chanceNorth /= total;
        chanceEast /= total;
        chanceSouth /= total;
        chanceWest /= total;

        float rand = Random.value;
        if (rand < chanceNorth)
        {
            // Each spread step moves 12 units along a single axis.
            spreadPosition.y += 12;
        }
        else if (rand < chanceNorth + chanceEast)
        {
            spreadPosition.x += 12;
        }
        else if (rand < chanceNorth + chanceEast + chanceSouth)
        {
            spreadPosition.y -= 12;
        }
        else
        {
            spreadPosition.x -= 12;
        }
        return spreadPosition;
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        // The tag checks are independent, so one collider could match more than one of them.
        if (other.gameObject.CompareTag("Drop"))
        {
            flaggedInDrop = true;
            // flaggedInDrop is set at once, but EnterDrop is called 0.1 s later with the drop
            // object's name.
            StartCoroutine(DelaySceneTransition(other));
        }
        if (other.gameObject.CompareTag("Water"))
        {
            // Destroy takes effect at the end of the frame, so the Town check below still runs
            // during this call.
            Destroy(gameObject);
        }
        if (other.gameObject.CompareTag("Town"))
        {
            string message = other.gameObject.name.ToUpper() + " IS BURNING. MAY GOD HELP ANYONE WHO STAYED BEHIND.";
            StartCoroutine(FlashText(message));
        }


    }

    /// <summary>
    /// Flash pattern: on 0.1 s, off 0.1 s, on 0.2 s, off 0.1 s, then on for 5 s. WaitForSeconds
    /// uses scaled time, so the pattern freezes while timeScale is 0. All fires write to the same
    /// text object, found at each flash, as GameView is rebuilt after every drop.
    /// </summary>
    IEnumerator FlashText(string message)
    {
        text = GameObject.Find("Text-Burn").GetComponent<TextMeshProUGUI>();
        text.text = message;
        text.enabled = true;
        
        yield return new WaitForSeconds(.1f);
        text.enabled = false;

        yield return new WaitForSeconds(.1f);

        text.enabled = true;
        yield return new WaitForSeconds(.2f);

        text.enabled = false;
        yield return new WaitForSeconds(.1f);

        text.enabled = true;
        yield return new WaitForSeconds(5f);

        text.enabled = false;
    }

    IEnumerator DelaySceneTransition(Collider2D other)
    {
        yield return new WaitForSeconds(0.1f);

        Service.Instance.gameManager.EnterDrop(other.gameObject.name);
    }
}
