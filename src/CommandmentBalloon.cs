using UnityEngine;
public class CommandmentBalloon : MonoBehaviour { }
