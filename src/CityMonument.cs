using UnityEngine;
public class CityMonument : MonoBehaviour { }
