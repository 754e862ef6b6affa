/*
 * Each frame maps the hut's follower's food, or its home city's metals per follower, to a tier of
 * 0, 1 or 2 and passes it to the inherited SetIndex. When SetIndex returns true, an animator
 * exists and the parameter hash is nonzero, the tier is also written to that animator integer.
 */
using UnityEngine;

[AddComponentMenu("Feedback/HutTiers")]
[RequireComponent(typeof(Hut))]
public class HutTiers : GameObjectArray {

	[Tooltip("Leave empty if not used")]
	[SerializeField] private string animatorName;
	[SerializeField] private Type type;

	private Hut				hut;
	private Animator 		animator;
	private int 			animatorID;

	private void Awake() {
		hut = GetComponent<Hut>();
		animator = GetComponent<Animator>();
		animatorID = Animator.StringToHash(animatorName);
	}

	private void Update () {
		Follower follower = hut.follower;
		int value = 0;

		switch (type) {
			case Type.Food: {
					// Abundance is tested before satisfied; for example, food at or above the
					// abundance level gives 2, food between the satisfied and abundance levels
					// gives 1, and anything lower stays 0.
					if (follower.food >= follower.foodAbundanceLevel) {
						value = 2;
					}
					else if (follower.food >= follower.foodSatisfiedLevel) {
						value = 1;
					}
					break;
				}
			case Type.Metal: {
					if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsAbundanceLevel) {
						value = 2;
					}
					else if (follower.homeCity.cProps.storage.GetMetalsPerFollower() >= follower.metalsSatisfiedLevel) {
						value = 1;
					}
					break;
				}
		}

		if (SetIndex(value) && animator != null && animatorID != 0) {
			animator.SetInteger(animatorID, value);
		}
	}

	enum Type {
		Food,
		Metal
	}
}
