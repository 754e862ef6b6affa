/*
 * Plays animal sound effects taken from GlobalSFXStore through the AudioSource components on this
 * object, and skips any clip when the main camera is at or beyond the first source's maxDistance.
 * Awake gives each instance a random pitch offset, and both sources share it. The public
 * per-animal methods replace a zero volume with a default and sometimes pick a random clip from an
 * array. They then call either PlaySound on the first source or PlaySoundPrio, which uses a second
 * source when one exists. Mating sounds play only when a RandomizeTrue roll succeeds.
 */
using UnityEngine;

public class AnimalSound : MonoBehaviour
{
	private AudioSource[] audiosource;

	private GameObject camera;

	/// <summary>
	/// Holds the last value computed by Distance().
	/// </summary>
	private float distance;

	/// <summary>
	/// Random pitch offset for this instance, drawn once in Awake.
	/// </summary>
	private float pitch;

	private const float maxpitchrange = 0.4f;

	private const float perceptiondistance = 25f;

	private int soundloop;

	private void Awake()
	{
		// Element 0 is indexed with no length check throughout, so the object needs at least one
		// AudioSource.
		this.audiosource = base.GetComponents<AudioSource>();
		this.pitch = UnityEngine.Random.Range(0f, 0.4f);
		// The offset is recentred to the range -0.2 to +0.2, e.g. a base pitch of 1 with a roll of
		// 0.1 gives 1 - 0.2 + 0.1 = 0.9.
		this.audiosource[0].pitch = this.audiosource[0].pitch - 0.2f + this.pitch;
		if (this.audiosource.Length > 1)
		{
			// The second source copies the already adjusted pitch so both voices sound alike.
			this.audiosource[1].pitch = this.audiosource[0].pitch;
		}
		// The camera is cached only for Distance(); the play methods look up Camera.main on every
		// call instead.
		this.camera = Camera.main.gameObject;
	}

	private void PlaySound(AudioClip clip)
	{
		// This overload drops the clip while the first source is still playing, so one-shots on it
		// never overlap.
		if (this.audiosource != null && !this.audiosource[0].isPlaying)
		{
			if (Vector3.Distance(base.transform.position, Camera.main.transform.position) < this.audiosource[0].maxDistance)
			{
				this.audiosource[0].PlayOneShot(clip);
			}
		}
	}

	/// <summary>
	/// Uses the second source when there is one. The range check still reads the first source's
	/// maxDistance, so both sources share one cutoff.
	/// </summary>
	private void PlaySoundPrio(AudioClip clip, float volume)
	{
		// A zero volume becomes 1, a second time after the callers' own substitution.
		volume = ((volume != 0f) ? volume : 1f);
		if (this.audiosource.Length > 1)
		{
			// If a second slot exists but holds null, nothing plays and there is no fallback to
			// the first source.
			if (this.audiosource[1] != null)
			{
				if (Vector3.Distance(base.transform.position, Camera.main.transform.position) < this.audiosource[0].maxDistance)
				{
					this.audiosource[1].PlayOneShot(clip, volume);
				}
			}
		}
		else
		{
			// With a single source this falls back to the first source, without the busy check of
			// the one-argument overload.
			this.PlaySound(clip, volume);
		}
	}

	/// <summary>
	/// Unlike PlaySound(clip), this has no isPlaying check, so clips can layer on the first source.
	/// </summary>
	private void PlaySound(AudioClip clip, float volume)
	{
		if (this.audiosource != null)
		{
			if (Vector3.Distance(base.transform.position, Camera.main.transform.position) < this.audiosource[0].maxDistance)
			{
				this.audiosource[0].PlayOneShot(clip, volume);
			}
		}
	}

	/// <summary>
	/// Measures the distance to the camera cached in Awake and also stores it in the distance
	/// field.
	/// </summary>
	private float Distance()
	{
		this.distance = Vector3.Distance(base.transform.position, this.camera.transform.position);
		return this.distance;
	}

	public void Watusi_WalkL()
	{
		// The integer Random.Range excludes its upper bound, so any index is valid. The array must
		// be non-empty, though, because Range(0, 0) returns 0.
		AudioClip clip = GlobalSFXStore.Store.animalWatusiWalk[UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalWatusiWalk.Length)];
		this.PlaySound(clip, 0.6f);
	}

	public void Watusi_WalkR()
	{
		// Both feet draw from the same walk clip pool.
		this.Watusi_WalkL();
	}

	public void AntelopeDieFall(float volume)
	{
		// Zero stands for "use the default"; the default is 1 here and 0.6 or 0.5 in the mating
		// methods.
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieFall, storeVolume);
	}

	public void AntelopeDieScream(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieScream, storeVolume);
	}

	public void AntelopeEat(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeEat, storeVolume);
	}

	public void AntelopeIdle(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalAntelopeIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeIdle[clipIndex], storeVolume);
	}

	public void AntelopeMate(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 0.6f;
		// This plays on a roll of 30 or less out of 0–100, about 31% of calls.
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeMate, storeVolume);
		}
	}

	public void AntelopeWalk(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalAntelopeWalk.Length);
		// Walk steps for this animal go through the first source, leaving the second free for the
		// PlaySoundPrio sounds.
		this.PlaySound(GlobalSFXStore.Store.animalAntelopeWalk[clipIndex], storeVolume);
	}

	public void HippoDie(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoDie, storeVolume);
	}

	public void HippoEat(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoEat, storeVolume);
	}

	public void HippoFight(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoFight, storeVolume);
	}

	public void HippoMate(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoMate, storeVolume);
		}
	}

	public void HippoMatingClimax(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoMatingClimax, storeVolume);
	}

	public void HippoWalk(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHippoWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHippoWalk[clipIndex], storeVolume);
	}

	public void HyenaDie(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaDie, storeVolume);
	}

	public void HyenaEat(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaEat.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaEat[clipIndex], storeVolume);
	}

	public void HyenaFight(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaFight, storeVolume);
	}

	public void HyenaIdle(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaIdle.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaIdle[clipIndex], storeVolume);
	}

	public void HyenaMate(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 0.5f;
		// This threshold is lower than the other mating sounds: 16 of 101 outcomes, about 16%.
		if (this.RandomizeTrue(15))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaMate, storeVolume);
		}
	}

	public void HyenaWalk(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaWalk[clipIndex], storeVolume);
	}

	public void LionDie(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionDie, storeVolume);
	}

	public void LionEat(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionEat, storeVolume);
	}

	public void LionFight(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionFight, storeVolume);
	}

	public void LionIdle(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalLionIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionIdle[clipIndex], storeVolume);
	}

	public void LionMate(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalLionMate, storeVolume);
		}
	}

	public void LionWalk(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalLionWalk.Length);
		// Lion walk and idle clips use the second source, unlike the other animals' walk sounds.
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionWalk[clipIndex], storeVolume);
	}

	public void OstrichDieBodyFall(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieBodyFall, storeVolume);
	}

	public void OstrichDieSigh(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieSigh, storeVolume);
	}

	public void OstrichEat(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichEat.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichEat[clipIndex], storeVolume);
	}

	public void OstrichFight(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichFight, storeVolume);
	}

	public void OstrichIdle(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichIdle[clipIndex], storeVolume);
	}

	public void OstrichMate(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichMate, storeVolume);
		}
	}

	public void OstrichWalk(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		int clipIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalOstrichWalk[clipIndex], storeVolume);
	}

	public void WatusiMoo()
	{
		// The volume is fixed at 1, with no zero substitution and no busy check.
		this.PlaySound(GlobalSFXStore.Store.animalWatusiMoo, 1f);
	}

	public void WhaleSplash(float volume)
	{
		float storeVolume = (volume != 0f) ? volume : 1f;
		this.PlaySound(GlobalSFXStore.Store.animalWhaleSplash, storeVolume);
	}

	public bool RandomizeTrue(int chance = 30)
	{
		// The roll takes one of 101 values (0 to 100 inclusive) and returns true for roll <=
		// chance, so chance 30 gives 31/101 ≈ 30.7%, 0 still gives about 1%, and 100 or more
		// always succeeds.
		int roll = UnityEngine.Random.Range(0, 101);
		return roll <= chance;
	}
}
