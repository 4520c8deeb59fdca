/*
 * Jitters the object by up to 2 units on each axis around its starting position every frame,
 * without drift.
 */
using UnityEngine;

public class TextVibrate : MonoBehaviour
{
    private Vector3 ogPos;

    private void Start()
    {
        ogPos = transform.position;
    }

    private void Update()
    {
        Vector3 randPos = new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f), Random.Range(-2f, 2f));
        transform.position = ogPos + randPos;
    }
}
