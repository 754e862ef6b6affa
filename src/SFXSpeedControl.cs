/*
 * Maps a speed level from 0 to 3 to exposed mixer parameters: pitch is set to the level, a
 * highpass cutoff rises from 10 to 2000 for levels 1 to 3, and the level is stored for
 * MusicManager.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;

public class SFXSpeedControl : MonoBehaviour
{
	
	public AudioMixer audioMixer;

	[NonSerialized]
	public int speed;

	public void SetSpeed(int _speed)
	{
		audioMixer.SetFloat("3dWorldPitch", 1.0f*_speed);
		speed = _speed;
		switch (_speed) {
			case 0:
				break;
			case 1:
				audioMixer.SetFloat("3dWorldHighpassCutoff", 10.0f);
				break;
			case 2:
				audioMixer.SetFloat("3dWorldHighpassCutoff", 500.0f);
				break;
			case 3:
				audioMixer.SetFloat("3dWorldHighpassCutoff", 2000.0f);
				break;
		}
	}

}
