/*
 * Three game phases, Early, Mid and Late, numbered 0 to 2.
 */
using UnityEngine;
using System;

[Serializable]
public enum GamePacing : int {
	Early,
	Mid,
	Late,
}
