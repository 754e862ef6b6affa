/*
 * Picks one of three tiers from the home city's metal per follower: index 2 at or above the
 * abundance level, 1 at or above the satisfied level, and 0 otherwise.
 */
using UnityEngine;

[AddComponentMenu("Feedback/FollowerMetal")]
public class FollowerMetalTiers : GameObjectArray 
{
	protected override void Start ()
	{		
		
		Follower follower = GetComponentInParent<Follower> ();
		if (follower) {
			if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsAbundanceLevel) {
				SetIndex (2);
			}
			else if(follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsSatisfiedLevel) {
				SetIndex (1);
			}
			else {
				SetIndex (0);
			}
		}
		base.Start ();
	}
}
