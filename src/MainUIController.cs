/*
 * Each frame, refreshes three UI texts with the global faith total, the current map's follower
 * count and GameTime's totalAges.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUIController : MonoBehaviour
{
    public Text faithAmountText;
    public Text followersAmountText;
    public Text playedTimeText;

    void Update ()
    {
        faithAmountText.text = GlobalFaith.instance.GetGlobalFaith().ToString();
        followersAmountText.text = Map.current.followers.Count.ToString();
        playedTimeText.text = GameTime.GetInstance().totalAges.ToString();
    }
}
