/*
 * Plays a worker's sound effects through the AudioSource components on the same object, using
 * clips held in the shared GlobalSFXStore. Most public methods take a volume where 0 means unset
 * and is replaced by a per-sound default. They then route the clip along one of two paths:
 * PlaySound uses the first source and stamps the play time, while PlaySoundPrio prefers a second
 * source and falls back to PlaySound. Both paths play only when the main camera is within the
 * first source's maxDistance. Thought sounds are driven by the parent Follower's OnNewThought
 * event, subscribed while the component is enabled, and priest praise is throttled by clip length.
 */
using UnityEngine;

public class WorkerSound : MonoBehaviour {

    /// <summary>
    /// Updated only by PlaySound, and only when a clip actually played; clips sent to the second
    /// source do not touch it.
    /// </summary>
    float lastPlayedTimestamp = 0f;

	/// <summary>
	/// Time of the last praise attempt, read by PriestPraising.
	/// </summary>
	float lastPraiseTimestamp = 0f;
	
	AudioSource[] audiosource;
	/// <summary>
	/// Main camera transform cached in Awake and read by Distance; PlaySound and PlaySoundPrio
	/// query Camera.main again on each call instead.
	/// </summary>
	Transform camera;
	Follower follower;

	/// <summary>
	/// Range in world units within which BirthGlobal plays its global sound.
	/// </summary>
	const float perceptiondistance = 40f;

	const float maxpitchrange = 0.4f;

    /// <summary>
    /// Seconds since the last PlaySound playback; before any playback it equals Time.time, because
    /// the timestamp starts at 0.
    /// </summary>
    public float TimeSinceLastPlayed
    {
        get
        {
            return Time.time - lastPlayedTimestamp;
        }
    }

	private void Awake()
	{
		audiosource = GetComponents<AudioSource> ();
		// The pitch shift is a random draw in [0, 0.4] minus 0.2, so it lies between -0.2 and
		// +0.2; with a base pitch of 1 and a draw of 0.1, the first source ends at 0.9. The second
		// source copies that pitch so both sources play at the same pitch.
		var pitch = UnityEngine.Random.Range (0f, maxpitchrange);
		if (audiosource.Length > 0) {
			audiosource[0].pitch = audiosource[0].pitch - 0.2f + pitch;
            if (audiosource.Length > 1)
            {
                audiosource[1].pitch = audiosource[0].pitch;
            }
        }
		camera = Camera.main.transform;
		// Expects a parent transform; the Follower on it supplies the OnNewThought event.
		follower = transform.parent.GetComponent<Follower> ();
	}

	private void OnEnable()
	{
		// When no Follower is cached, this branch only looks one up; the handler is attached on a
		// later OnEnable that finds it.
		if (follower) {
			follower.OnNewThought += NewThought;
		}
		else
		{
			follower = transform.parent.GetComponent<Follower> ();
		}
	}

	private void OnDisable()
	{
		// Detaches the handler so the Follower does not call into this component while it is
		// disabled.
		if (follower) {
			follower.OnNewThought -= NewThought;
		}
	}

	void PlaySound (AudioClip clip, float volume)
	{
		if (audiosource.Length > 0) {
			// Uses the first source's maxDistance as the audible range; a sound beyond it is
			// dropped and the timestamp is left unchanged.
			if (Vector3.Distance (transform.position, Camera.main.transform.position) < audiosource [0].maxDistance) {
				audiosource [0].PlayOneShot (clip, volume);
                lastPlayedTimestamp = Time.time;
            }
		} else {
			Debug.LogError ("Cannot play sound, no audio source.");
		}
	}

	void PlaySoundPrio(AudioClip clip, float volume){

        if (clip == null)
        {
            Debug.LogWarning("Clip missing");
            return;
        }

		// Same range test as PlaySound, done first so an out-of-range sound skips both sources.
		if (audiosource.Length > 0 && Vector3.Distance (transform.position, Camera.main.transform.position) < audiosource [0].maxDistance) {

			// Uses the second source when present; without it the clip falls back to PlaySound,
			// which repeats the range test and stamps lastPlayedTimestamp.
			if (audiosource.Length > 1 && audiosource[1] != null) {
				audiosource [1].PlayOneShot (clip, volume);
			} else {
				PlaySound (clip, volume);
			}
		}
	}

	float Distance()
	{
		var distance = Vector3.Distance (transform.position, camera.position);
		return distance;
	}

	public void BirthGlobal()
	{
	// Plays through the shared SFXPlayer instead of this worker's sources, and is gated by
	// distance to the cached camera rather than by maxDistance.
	if (Distance () <= perceptiondistance) {
			SFXPlayer.Instance.PlayOneShot (GlobalSFXStore.Store.eventBirth, 1);
		}
	}

	/// <summary>
	/// Handler for the Follower's OnNewThought event, attached in OnEnable.
	/// </summary>
	public void NewThought()
	{
		PlaySoundPrio (GlobalSFXStore.Store.humanThought, 1);
	}

    public void WalkAll(float volume)
    {
        // A volume of 0 is read as unset and replaced by a default, 1.0 here; most methods below
        // follow the same rule with a default of 1.0 or 0.6. Each clip array must hold at least
        // one entry, since index 0 is used even when Length is 0.
        var storeVolume = volume != 0f ? volume : 1.0f;
        var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanAllWalk.Length);
		if (audiosource.Length > 0)
		{
			// Each step overwrites the first source's pitch with a random value in [0.8, 1.1],
			// which replaces the offset set in Awake for every later sound on that source; the
			// second source keeps the pitch from Awake.
			audiosource[0].pitch = UnityEngine.Random.Range(0.8f, 1.1f);
		}
        PlaySound(GlobalSFXStore.Store.humanAllWalk[selectedIndex], storeVolume);        
    }

    public void WalkAdvisor(float volume)
    {
        // Ignores its volume argument and plays at the first source's own volume, with no range
        // check and without stamping lastPlayedTimestamp.
        var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.advisorWalkSplash.Length);

		if (audiosource.Length > 0) {
			audiosource[0].PlayOneShot(GlobalSFXStore.Store.advisorWalkSplash[selectedIndex], audiosource[0].volume);
		}
		else
		{
			Debug.LogError ("Cannot play sound, no audio source.");
		}
    }

	public void BuilderBuild(float volume)
	{
        // Ignores its volume argument and always plays at 0.6.
        PlaySoundPrio(GlobalSFXStore.Store.humanBuilderBuild, 0.6f);
	}

	public void CannibalDieBodyFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDieBodyFall, storeVolume);
	}

	public void CannibalDieKneeFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDieKneeFall, storeVolume);
	}

	public void CannibalDiePainRoar(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDiePainRoar, storeVolume);
	}

	public void CannibalEat(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanCannibalEat, storeVolume);
	}

	public void ExplorerDieKneeFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanExplorerDieKneeFall, storeVolume);
	}

	public void ExplorerDieSigh(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanExplorerDieSigh, storeVolume);
	}

	public void FarmerBuild(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerBuild, storeVolume);
	}

	public void FarmerDieBodyFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerDieBodyFall, storeVolume);
	}

	public void FarmerDiePainSigh(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerDiePainSigh, storeVolume);
	}

	public void FarmerFarmHoeDrag(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerFarmHoeDrag, storeVolume);
	}

	public void FarmerFarmHoeHit(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerFarmHoeHit, storeVolume);
	}

	public void FarmerBerryPicking(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanFarmerBerryPicking, storeVolume);
	}

	public void HunterHuntSuccess(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanHunterHuntSuccess, storeVolume);
	}

	public void LovemakerRite(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		// Picks one clip at random, but unlike the other random picks it goes through the priority
		// path.
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanLovemakerRite.Length);
		PlaySoundPrio(GlobalSFXStore.Store.humanLovemakerRite[selectedIndex], storeVolume);
	}

	public void MinerBuild(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanMinerBuild, storeVolume);
	}

	public void MinerDieBodyFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanMinerDieBodyFall, storeVolume);
	}

	public void MinerDieSigh(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanMinerDieSigh, storeVolume);
	}

	public void MinerMine(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanMinerMine, storeVolume);
	}

	public void PriestPraising(float volume)
	{
	    var clip = GlobalSFXStore.Store.humanPriestPraise;

		// Skips the praise while the last PlaySound clip or the last praise is younger than the
		// praise clip's length, so repeated events do not stack it.
		if (TimeSinceLastPlayed >= clip.length && Time.time - lastPraiseTimestamp >= clip.length)
		{
			var storeVolume = volume != 0f ? volume : 1.0f;
			PlaySoundPrio(clip, storeVolume);
			// Stamped even when PlaySoundPrio drops the clip for distance, so a missed praise
			// still blocks the next one; with a 3 s clip, a praise at t = 10 blocks others until t
			// = 13.
			lastPraiseTimestamp = Time.time;
		}
	}

	public void SettlerBuild(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanSettlerBuild, storeVolume);
	}

	public void SettlerDieBodyFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieBodyFall, storeVolume);
	}

	public void SettlerDieKneeFall(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieKneeFall, storeVolume);
	}

	public void SettlerDieSigh(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieSigh, storeVolume);
	}

	public void TerraformerDigHoeDrag(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerDigHoeDrag, storeVolume);
	}

	public void TerraformerDigHoeHit(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerDigHoeHit, storeVolume);
	}

	public void TerraformerPlant(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanTerraformerPlant.Length);
		// This random variant goes through PlaySound, so it uses the first source and updates
		// lastPlayedTimestamp; TerraformerWoodcut, WarriorRun, WarriorSiegeClang and WarriorWalk
		// do the same.
		PlaySound(GlobalSFXStore.Store.humanTerraformerPlant[selectedIndex], storeVolume);
	}

	public void TerraformerWater(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerWater, storeVolume);
	}

	public void TerraformerWoodcut(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanTerraformerWoodcut.Length);
		PlaySound(GlobalSFXStore.Store.humanTerraformerWoodcut[selectedIndex], storeVolume);
	}

	public void BagSound(float volume)
	{
		// Defaults to 0.6 rather than 1.0 when the volume is 0.
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanTraderBag, storeVolume);
	}

	public void WarriorCheer(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorCheer, storeVolume);
	}

	public void WarriorDefend (float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDefend, storeVolume);
	}

	public void WarriorDieBodyFall (float volume)
	{
		// Each warrior sound has its own default of 0.6 or 1.0, applied only when the caller
		// passes 0.
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDieBodyFall, storeVolume);
	}

	public void WarriorDieKneeFall (float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDieKneeFall, storeVolume);
	}

	public void WarriorDiePainSigh (float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDiePainSigh, storeVolume);
	}

	public void WarriorFightImpact (float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightImpact, storeVolume);
	}

	public void WarriorFightSwordCling (float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightSwordCling, storeVolume);
	}

	public void WarriorFightSwordSwoosh (float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightSwordSwoosh, storeVolume);
	}

	public void WarriorFightYell (float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightYell, storeVolume);
	}

	public void WarriorRun (float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanWarriorRun.Length);
		PlaySound(GlobalSFXStore.Store.humanWarriorRun[selectedIndex], storeVolume);
	}

	public void WarriorShieldBashImpact(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShieldBashImpact, storeVolume);
	}

	public void WarriorShieldBashRoar(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShieldBashRoar, storeVolume);
	}

	public void WarriorShout(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShout, storeVolume);
	}

	public void WarriorSiegeClang(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanWarriorSiegeClang.Length);
		PlaySound(GlobalSFXStore.Store.humanWarriorSiegeClang[selectedIndex], storeVolume);
	}

	public void WarriorSiegeHiaa(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorSiegeHiaa, storeVolume);
	}

	public void WarriorSiegeHuaa(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorSiegeHuaa, storeVolume);
	}

	public void WarriorStompRoar(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorStompRoar, storeVolume);
	}

	public void WarriorStompStomp(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorStompStomp, storeVolume);
	}

	public void WarriorThreatenGrowl(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenGrowl, storeVolume);
	}

	public void WarriorThreatenSwordSwoosh(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenSwordSwoosh, storeVolume);
	}

	public void WarriorThreatenYell(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenYell, storeVolume);
	}

	public void WarriorVictoryRoarRuaaa(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorVictoryRoarRuaaa, storeVolume);
	}

	public void WarriorVictoryRoarWhah(float volume)
	{
		var storeVolume = volume != 0f ? volume : 0.6f;
		PlaySoundPrio(GlobalSFXStore.Store.humanWarriorVictoryRoarWhah, storeVolume);
	}

	public void WarriorWalk(float volume)
	{
		var storeVolume = volume != 0f ? volume : 1.0f;
		var selectedIndex = UnityEngine.Random.Range(0, GlobalSFXStore.Store.humanWarriorWalk.Length);
		// Footsteps go through PlaySound, so each step refreshes TimeSinceLastPlayed, which can
		// hold back PriestPraising on the same worker.
		PlaySound(GlobalSFXStore.Store.humanWarriorWalk[selectedIndex], storeVolume);
	}
}
