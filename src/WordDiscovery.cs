using UnityEngine;
public class WordDiscovery : MonoBehaviour { public static WordDiscovery instance; }
