/*
 * Three season types, with Temperate as the zero default.
 */
using System;

[Serializable]
public enum SeasonType : int {
	Temperate,
	Rain,
	Dry,
}
