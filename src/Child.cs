using UnityEngine;
public class Child : MonoBehaviour { }
