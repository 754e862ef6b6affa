using UnityEngine;
public class CityReactions : MonoBehaviour { }
