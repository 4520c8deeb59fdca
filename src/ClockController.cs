/*
 * Spins the minute and hour hands about z at 6 and 0.5 degrees per scaled second times timeScale,
 * a 12-to-1 ratio.
 */
using UnityEngine;

public class ClockController : MonoBehaviour
{
    [SerializeField]
    private GameObject minuteHand, hourHand;

    [SerializeField]
    private float timeScale;

    private void Start()
    {
    }

    private void Update()
    {
        minuteHand.transform.Rotate(new Vector3(0, 0, -6f * timeScale * Time.deltaTime));
        hourHand.transform.Rotate(new Vector3(0, 0, -0.5f * timeScale * Time.deltaTime));
    }
}
