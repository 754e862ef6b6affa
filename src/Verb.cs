/*
 * Encodes each verb in the low bits and marks its negation with DontFlag, bit 12; NotWar is 4096 +
 * 7 = 4103, and VerbMask, 8191, keeps both the verb and the flag.
 */
using UnityEngine;

public enum Verb : int {
	Unassigned = 0,
	DontFlag = 1 << 12,
	VerbMask = (1 << 13) - 1,

	Produce = 1,
	NotProduce = DontFlag + Produce,

	Consume = 2,
	NotConsume = DontFlag + Consume,

	Destroy = 3,
	NotDestroy = DontFlag + Destroy,

	Migrate = 4,
	NotMigrate = DontFlag + Migrate,

	Distribute = 5,
	NotDistribute = DontFlag + Distribute,

	Praise = 6,
	NotPraise = DontFlag + Praise,

	War = 7,
	NotWar = DontFlag + War,

	Alliance = 8,
	NotAlliance = DontFlag + Alliance,

	Trade = 9,
	NotTrade = DontFlag + Trade,
}
