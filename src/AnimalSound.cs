using UnityEngine;

/// <summary>
/// The public methods are called by name from animation events, so renaming one breaks the event
/// that calls it.
/// </summary>
public class AnimalSound : MonoBehaviour
{
	private AudioSource[] audiosource;

	private GameObject camera;

	private float distance;

	private float pitch;

	private const float maxpitchrange = 0.4f;

	private const float perceptiondistance = 25f;

	private int soundloop;

	private void Awake()
	{
		this.audiosource = base.GetComponents<AudioSource>();
		// The offset is in 0..0.4 and is shifted down by 0.2, so a base pitch of 1 becomes 0.8 to
		// 1.2. A second source takes the same pitch so both voices match.
		this.pitch = UnityEngine.Random.Range(0f, 0.4f);
		this.audiosource[0].pitch = this.audiosource[0].pitch - 0.2f + this.pitch;
		if (this.audiosource.Length > 1)
		{
			this.audiosource[1].pitch = this.audiosource[0].pitch;
		}
		// Camera.main must exist at Awake. Only Distance uses this cached camera, while the play
		// methods look up Camera.main on each call.
		this.camera = Camera.main.gameObject;
	}

	private void PlaySound(AudioClip clip)
	{
		// This overload skips the clip while source 0 is already playing. The overload with a
		// volume does not check.
		if (this.audiosource != null && !this.audiosource[0].isPlaying)
		{
			if (Vector3.Distance(base.transform.position, Camera.main.transform.position) < this.audiosource[0].maxDistance)
			{
				this.audiosource[0].PlayOneShot(clip);
			}
		}
	}

	private void PlaySoundPrio(AudioClip clip, float volume)
	{
		// Zero means unset, as in an animation event with no float given, and becomes full volume.
		volume = ((volume != 0f) ? volume : 1f);
		// With a second source, prio sounds go there, but the distance limit still comes from
		// source 0's maxDistance.
		if (this.audiosource.Length > 1)
		{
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
			this.PlaySound(clip, volume);
		}
	}

	/// <summary>
	/// This plays over whatever source 0 already has running, since PlayOneShot does not cut
	/// earlier one-shots.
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

	private float Distance()
	{
		this.distance = Vector3.Distance(base.transform.position, this.camera.transform.position);
		return this.distance;
	}

	public void Watusi_WalkL()
	{
		// Integer Random.Range excludes the max, so every index is valid. An empty clip array
		// throws here.
		AudioClip clip = GlobalSFXStore.Store.animalWatusiWalk[UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalWatusiWalk.Length)];
		this.PlaySound(clip, 0.6f);
	}

	public void Watusi_WalkR()
	{
		// Both feet share one randomized step sound.
		this.Watusi_WalkL();
	}

	public void AntelopeDieFall(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieFall, volume2);
	}

	public void AntelopeDieScream(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieScream, volume2);
	}

	public void AntelopeEat(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeEat, volume2);
	}

	public void AntelopeIdle(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalAntelopeIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeIdle[num], volume2);
	}

	public void AntelopeMate(float volume)
	{
		// Mating calls default quieter and play only on a roll, so repeated events are not heard
		// every time.
		float volume2 = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeMate, volume2);
		}
	}

	public void AntelopeWalk(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalAntelopeWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalAntelopeWalk[num], volume2);
	}

	public void HippoDie(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoDie, volume2);
	}

	public void HippoEat(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoEat, volume2);
	}

	public void HippoFight(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoFight, volume2);
	}

	public void HippoMate(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoMate, volume2);
		}
	}

	public void HippoMatingClimax(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHippoMatingClimax, volume2);
	}

	public void HippoWalk(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHippoWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHippoWalk[num], volume2);
	}

	public void HyenaDie(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaDie, volume2);
	}

	public void HyenaEat(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaEat.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaEat[num], volume2);
	}

	public void HyenaFight(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaFight, volume2);
	}

	public void HyenaIdle(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaIdle.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaIdle[num], volume2);
	}

	public void HyenaMate(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 0.5f;
		// Hyenas roll 15, so 16 of 101 values pass, about 16%.
		if (this.RandomizeTrue(15))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalHyenaMate, volume2);
		}
	}

	public void HyenaWalk(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalHyenaWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalHyenaWalk[num], volume2);
	}

	public void LionDie(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionDie, volume2);
	}

	public void LionEat(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionEat, volume2);
	}

	public void LionFight(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionFight, volume2);
	}

	public void LionIdle(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalLionIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionIdle[num], volume2);
	}

	public void LionMate(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalLionMate, volume2);
		}
	}

	public void LionWalk(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalLionWalk.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalLionWalk[num], volume2);
	}

	public void OstrichDieBodyFall(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieBodyFall, volume2);
	}

	public void OstrichDieSigh(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieSigh, volume2);
	}

	public void OstrichEat(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichEat.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichEat[num], volume2);
	}

	public void OstrichFight(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichFight, volume2);
	}

	public void OstrichIdle(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichIdle.Length);
		this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichIdle[num], volume2);
	}

	public void OstrichMate(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 0.6f;
		if (this.RandomizeTrue(30))
		{
			this.PlaySoundPrio(GlobalSFXStore.Store.animalOstrichMate, volume2);
		}
	}

	public void OstrichWalk(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		int num = UnityEngine.Random.Range(0, GlobalSFXStore.Store.animalOstrichWalk.Length);
		this.PlaySound(GlobalSFXStore.Store.animalOstrichWalk[num], volume2);
	}

	/// <summary>
	/// There is no volume parameter, so this always plays at full volume and never uses the prio
	/// source.
	/// </summary>
	public void WatusiMoo()
	{
		this.PlaySound(GlobalSFXStore.Store.animalWatusiMoo, 1f);
	}

	public void WhaleSplash(float volume)
	{
		float volume2 = (volume != 0f) ? volume : 1f;
		this.PlaySound(GlobalSFXStore.Store.animalWhaleSplash, volume2);
	}

	public bool RandomizeTrue(int chance = 30)
	{
		// Range(0, 101) yields 0 to 100, which is 101 values. A chance of 30 passes 31 of them,
		// about 31%.
		int num = UnityEngine.Random.Range(0, 101);
		return (num <= chance) ? true : false;
	}
}
