/*
 * Shows global faith, rounded up and wrapped in the prefix and suffix, in the attached Text,
 * rewriting it only when the timer's AddTime reports that its updateInterval delay has passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalFaithPercentText : MonoBehaviour {
    [SerializeField]
    private GlobalFaith globalFaith;
    [SerializeField]
    private string prefix;
    [SerializeField]
    private string suffix;
    [SerializeField]
    private float updateInterval;


    private Text globalFaithText;
    private Timer textUpdateTimer = new Timer();

    private void Start()
    {
        if ( !globalFaith )
        {
            // When no GlobalFaith is assigned in the inspector, the one on the current map is
            // used.
            globalFaith = Map.current.GetComponent<GlobalFaith>();
        }

        globalFaithText = GetComponent<Text>();

        textUpdateTimer.delay = updateInterval;
    }

    private void Update()
    {
        if (textUpdateTimer.AddTime(Time.deltaTime))
        {
            // CeilToInt shows 12.1 as 13.
            globalFaithText.text = string.Format(prefix + "{0}" + suffix, Mathf.CeilToInt(globalFaith.GetGlobalFaith()));
        }
    }
}
