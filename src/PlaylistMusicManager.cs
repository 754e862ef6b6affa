/*
 * Plays the SimpleMusicState entries in order, starting the next from 0 once the current one is
 * within two seconds of its end and wrapping after the last. FadeOutAndSavePosition stops the
 * current state and records its position; FadeInFromSavedPosition resumes the same state there.
 */
using UnityEngine;

public class PlaylistMusicManager : MonoBehaviour
{
	
	[SerializeField]
	SimpleMusicState[] MusicStates;
	int stateplaying = 0;
	float songPosition;
	bool Playing = true;
	
	public void FadeOutAndSavePosition()
	{
		Playing = false;
		songPosition = MusicStates[stateplaying].getSongPosition();
		MusicStates[stateplaying].Stop();
	}

	public void FadeInFromSavedPosition()
	{
		Playing = true;
		MusicStates[stateplaying].Play(songPosition);
	}

	void Update()
	{
		if (Playing && (MusicStates[stateplaying].nearlydone())) {
			MusicStates[stateplaying].Stop();
			if (stateplaying < MusicStates.Length-1) {
				stateplaying++;
			} else {
				stateplaying = 0;
			}
			MusicStates[stateplaying].Play(0.0f);
		}
	}

	void Start()
	{
		MusicStates[0].Play(0.0f);
	}

}
