/*
 * Pans an orthographic camera with WASD toward a target position clamped to bounds, and switches
 * between two fixed zoom levels with the scroll wheel, each with its own bounds and a click sound.
 * Panning and smoothing use unscaled time, so they still run while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class CameraController : MonoBehaviour
{
    [FormerlySerializedAs("camera")]
    [SerializeField]
    private Camera mainCamera;

    private Vector3 velocity = Vector3.zero;
    private Vector3 targetPos;

    [SerializeField]
    private Vector2 minBound = new Vector2(-1320, -1640);
    [SerializeField]
    private Vector2 maxBound = new Vector2(1320, 1640);

    // Pan speed for keyboard
    [SerializeField]
    private float panSpeed = 10f;
    [SerializeField]
    private float smoothTime = 0.2f;
    [SerializeField]
    private float bounceDamping = 0.3f;


    private AudioSource audioSource;
    private AudioClip zoomTick;

    /// <summary>
    /// Last zoom state, 1 for zoomed in and 0 for zoomed out; scrolling again the same way only
    /// rewrites it, so the click and size change happen once per switch, and from the starting 0 a
    /// first scroll down does nothing.
    /// </summary>
    private int zoomIndex;

    private void Start()
    {
        mainCamera = GetComponent<Camera>();
        targetPos = mainCamera.transform.position;

        audioSource = new GameObject().AddComponent<AudioSource>();
        zoomTick = (AudioClip)Resources.Load("Sound/Overworld/Effects/click");
    }


    // Update is called once per frame
    void Update()
    {
        Vector3 inputDelta = Vector3.zero;
        // Get movement input using WASD keys
        if (Input.GetKey(KeyCode.W))
        {
            inputDelta.y += panSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.S))
        {
            inputDelta.y -= panSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.A))
        {
            inputDelta.x -= panSpeed * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.D))
        {
            inputDelta.x += panSpeed * Time.unscaledDeltaTime;
        }

            // Zoom in and out using the scroll wheel
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (zoomIndex != 1)
            {
                ZoomIn();
            }
            zoomIndex = 1;
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (zoomIndex != 0)
            {
                ZoomOut();
            }
            zoomIndex = 0;

        }

        // Clamping the target rather than the camera makes the camera glide back inside when
        // zooming out shrinks the bounds.
        targetPos += inputDelta;

        // Bind camera within the bounds
        targetPos.x = Mathf.Clamp(targetPos.x, minBound.x, maxBound.x);
        targetPos.y = Mathf.Clamp(targetPos.y, minBound.y, maxBound.y);

        mainCamera.transform.position = Vector3.SmoothDamp(mainCamera.transform.position, targetPos, ref velocity, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);

        // With the default damping of 0.3 each frame keeps 70% of SmoothDamp's velocity, softening
        // the approach further.
        velocity = velocity * (1f - bounceDamping);
    }

    private void ZoomOut()
    {
        audioSource.PlayOneShot(zoomTick);
        
        // Half-height 700 plus bound 1345 puts the farthest visible edge at 2045, close to 400
        // plus 1640 = 2040 when zoomed in, so both levels reach about the same outer edge.
        mainCamera.orthographicSize = 700;
        minBound = new Vector2(-800f, -1345f);
        maxBound = new Vector2(800f, 1345f);
    }

    private void ZoomIn()
    {
        audioSource.PlayOneShot(zoomTick);
        
        mainCamera.orthographicSize = 400;
        minBound = new Vector2(-1320f, -1640f);
        maxBound = new Vector2(1320f, 1640f);
    }
}
