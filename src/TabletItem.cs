using UnityEngine;
public class TabletItem : MonoBehaviour { }
