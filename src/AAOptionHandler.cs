/*
 * On Start, enables or disables the required Antialiasing effect to match Options.Antialias.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Antialiasing))]
public class AAOptionHandler : MonoBehaviour
{
    private void Start()
    {
        var antialiasing = GetComponent<Antialiasing>();
        antialiasing.enabled = Options.Antialias;
    }
}
