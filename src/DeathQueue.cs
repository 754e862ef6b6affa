using UnityEngine;
public class DeathQueue : MonoBehaviour { public static DeathQueue instance; public class DeadFollower {} public class DeathCounts {} }
