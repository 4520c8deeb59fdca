/*
 * Holds one integer set from the Inspector or by other scripts.
 */
using UnityEngine;

public class WindInt : MonoBehaviour
{
    public int windInt;
}
