using UnityEngine;
public class SimpleFollower : MonoBehaviour { public enum Model { Warrior } }
