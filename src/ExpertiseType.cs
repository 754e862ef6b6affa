/*
 * Lists six expertise areas, with None as the last value, six.
 */
using System;

[Serializable]
public enum ExpertiseType : int {
	Diplomacy,   
	Granary,     
	Trading,     
	Warfare,
	Mining, 
	Construction,
	None,
}
