/*
 * Lists four kinds of food collector: gatherers, hunters, fishermen and farmers.
 */
using UnityEngine;
using System;

[Serializable]
public enum FoodCollectorType : int {
	Gatherers,
	Hunters,
	Fisherman,
	Farmer,
}
