/*
 * Lists the six doctrines; Count is six and Undefined comes after it.
 */
using System;

[Serializable]
public enum DoctrineType : int {
	Hegemony,
	Profiteers,
	United,
	Maintainers,
	Flexible,
	Preservers,
	Count,
	Undefined,
}
