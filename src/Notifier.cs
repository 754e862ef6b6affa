using ProtoBuf;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A badge showing how many things wait for the player; hidden while there are none.
/// </summary>
[ProtoContract]
public class Notifier : MonoBehaviour
{
    [SerializeField]
    private GameObject badge;
    [SerializeField]
    private Text countText;

    private int notifications;

    [ProtoMember(1)]
    public int Notifications
    {
        get { return notifications; }
        set
        {
            notifications = value;
            badge.SetActive(notifications > 0);
            countText.text = notifications.ToString();
        }
    }
}
