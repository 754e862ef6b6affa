/*
 * Lists the animal kinds, and the trailing Count member equals their number, five.
 */
using System;

[Serializable]
public enum AnimalType : int {
	Antelope,
	Lion,
	Ostrich,
	Hyena,
	Hippo,
	Count,
}
