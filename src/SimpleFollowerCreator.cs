using UnityEngine;
public class SimpleFollowerCreator : MonoBehaviour { public static SimpleFollowerCreator instance; }
