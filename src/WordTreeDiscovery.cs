/*
 * Subscribes Init to the map's world-loaded event at Start, and OnDeserialized unsubscribes that
 * handler again. Init calls AddConditionalStartWords, which reads the first city of the map.
 * AddFirstAnimalStartWord finds the nearest antelope or ostrich habitat on a city's island and
 * marks that animal's identity word as both discovered and a start word. ConfirmPurchaseOfWord
 * spends god currency to unlock a word, or logs a warning when the player cannot pay.
 */
using UnityEngine;
using ProtoBuf;
using System.Collections.Generic;

[DisallowMultipleComponent]
[RequireComponent(typeof(WordDiscovery))]
[ProtoContract(AsReferenceDefault = true)]
public class WordTreeDiscovery : GameTimeSystem, ITimeUnitUpdate, ICycleUpdate
{
	#region SERIALIZED
	[ProtoMember(1, AsReference = true)]
	public WordTreeData _NOT_USED_data = null;
	#endregion

	void Start()
    {
        Map.current.OnWorldFinishedLoading += Init;
	}

	public void Init()
    {
		AddConditionalStartWords();
	}

	public void OnDeserialized ()
    {
        Map.current.OnWorldFinishedLoading -= Init;
	}

	#region THE WORD TREE

    #region Conditional start words
	void AddConditionalStartWords ()
	{
		// This indexing requires the map to have at least one city.
		City city = Map.current.cities [0];
	}

	void AddFirstAnimalStartWord (City city)
	{
		// The list is borrowed from a shared pool and must be released after the scan.
		List<Habitat> potentialHabitats = Smooth.Pools.ListPool<Habitat>.Instance.Borrow ();
		potentialHabitats.AddRange (Map.current.antelopeHabitats);
		potentialHabitats.AddRange (Map.current.ostrichHabitats);
		float miniDist = float.MaxValue;
		Habitat closestHabitat = null;
		foreach (Habitat h in potentialHabitats) {
			if (h.island == city.island) {
				int dist = TileHelpers.Distance (h.centerTile, city.centerTile);
				// The integer distance is compared as a float against MaxValue, so the first
				// habitat on the island always replaces the initial value, and later habitats
				// replace it only when strictly closer.
				if ((float)dist < miniDist) {
					miniDist = (float)dist;
					closestHabitat = h;
				}
			}
		}
		// This needs at least one antelope or ostrich habitat on the city's island, because
		// otherwise closestHabitat is still null here.
		WordDiscovery.instance.SetWordToDiscovered (closestHabitat.AnimalValues.identityWord, true);
		WordDiscovery.instance.SetWordAsStartWord (closestHabitat.AnimalValues.identityWord);

		Smooth.Pools.ListPool<Habitat>.Instance.Release (potentialHabitats);
	}
    #endregion

	#region GameTimeSystem implementation
	public void TimeUnitUpdate()
    {
	}

	public void CycleUpdate()
    {
	}
	#endregion
	#endregion

	#region Godcurrency use
	public void ConfirmPurchaseOfWord (Word word, int cost)
	{
		// Influence is read before any spending and is used only in the warning message.
		int influence = GodCurrency.instance.CurrentInfluence;
		if (GodCurrency.instance.HasCurrency (cost)) {
			// The currency is spent before the word is marked discovered, and here discovery is
			// passed false, whereas the start word path passes true.
			GodCurrency.instance.SpendCurrency (cost, true);
			WordDiscovery.instance.SetWordToDiscovered (word, false);
		} else {
			Debug.LogWarningFormat ("Tried to confirm purchase of {0} but do not have enouch currency. (has {1}, need {2})", word, influence, cost);
		}
	}
	#endregion

}
