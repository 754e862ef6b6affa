using UnityEngine;
public class TabletGUI : MonoBehaviour { }
