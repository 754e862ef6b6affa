/*
 * Shows one randomly chosen entry from keys in the required Text component, on Start or whenever
 * SetRandom is called again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Smooth.Collections;
using Smooth.Algebraics;

[RequireComponent(typeof(Text))]
public class RandomText : MonoBehaviour
{
    [SerializeField]
    private bool localize;

    [SerializeField]
    private string[] keys;

    // Start is called before the first frame update
    void Start()
    {
        SetRandom();
    }

    public void SetRandom()
    {
        // An empty or unset keys array gives None, which leaves the current text unchanged.
        Option<string> randomText = IListExtensions.Random(keys);

        if(randomText.isSome)
        {
            // When localize is set, the entry is a lookup key; otherwise it is shown as written.
            string displayText = localize ? LocalizationUtility.GetTextValue(randomText.value) : randomText.value;
            GetComponent<Text>().text = displayText;
        }
    }
}
