using UnityEngine;
public class WordArray : MonoBehaviour { }
