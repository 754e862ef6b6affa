using UnityEngine;
public class CityTiers : MonoBehaviour { }
