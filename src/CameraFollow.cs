/*
 * Keeps a 2D camera trailing whichever aircraft is in the scene, clamped to bounds, with a random
 * shake, and zooms it in once at start. Start picks the target by object name, sets the starting
 * size and launches the zoom coroutine. LateUpdate then follows and shakes after the aircraft has
 * moved that frame.
 */
using System.Collections;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [Header("Target")]
    private Transform target;

    [Header("Bounds")]
    [SerializeField] private Vector2 minBounds;
    [SerializeField] private Vector2 maxBounds;

    [Header("Misc")]
    [SerializeField] private float smoothSpeed = 0.125f;
    public float shakeDuration = 100f;
    public float shakeAmount = 2f;
    public float decreaseFactor = 1f;

    [Header("Zoom Settings")]
    [SerializeField] private float initialOrthographicSize = 900f;
    [SerializeField] private float targetOrthographicSize = 539f;
    [SerializeField] private float zoomDuration = 1.5f;
    private Camera cam;

    private void Start()
    {
        // Later matches overwrite earlier ones, so if several aircraft exist AW139M wins; with
        // none found the camera does not follow.
        if(GameObject.Find("DC10M") != null)
        {
            target = GameObject.Find("DC10M").transform;
        }
        if (GameObject.Find("P3M") != null)
        {
            target = GameObject.Find("P3M").transform;
        }
        if (GameObject.Find("AW139M") != null)
        {
            target = GameObject.Find("AW139M").transform;
        }

        cam = GetComponent<Camera>();
        cam.orthographicSize = initialOrthographicSize;

        StartCoroutine(ZoomIn());
    }

    void LateUpdate()
    {
        if (target != null)
        {
            Vector3 targetPosition = target.position;
            // Closes 0.125 of the remaining gap per frame, so catch-up speed depends on frame
            // rate; z is pinned at -10.
            Vector3 smoothedPosition = Vector3.Lerp(transform.position, targetPosition, smoothSpeed);

            float clampedX = Mathf.Clamp(smoothedPosition.x, minBounds.x, maxBounds.x);
            float clampedY = Mathf.Clamp(smoothedPosition.y, minBounds.y, maxBounds.y);

            transform.position = new Vector3(clampedX, clampedY, -10);
        }

        // With the defaults the shake lasts 100 seconds of scaled time and adds up to 2 units of
        // random offset each frame, which the next follow step pulls back.
        if (shakeDuration > 0)
        {
            transform.localPosition += Random.insideUnitSphere * shakeAmount;
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
    }

    private IEnumerator ZoomIn()
    {
        float elapsed = 0f;
        float startSize = cam.orthographicSize;

        while (elapsed < zoomDuration)
        {
            // Elapsed advances by scaled deltaTime, so the zoom from 900 to 539 stalls while
            // Time.timeScale is 0; the final assignment lands exactly on the target size.
            cam.orthographicSize = Mathf.Lerp(startSize, targetOrthographicSize, elapsed / zoomDuration);
            elapsed += Time.deltaTime;
            yield return null;
        }

        cam.orthographicSize = targetOrthographicSize;
    }
}
