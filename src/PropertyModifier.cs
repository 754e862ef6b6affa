/*
 * Pairs an int modifier amount with an int tick count.
 */
using UnityEngine;

public struct PropertyModifier {
	public int ticks, modifier;
}
