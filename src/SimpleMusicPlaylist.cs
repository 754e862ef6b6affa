/*
 * Fades the attached AudioSource out and then stops it. Starting from volume 1 and falling by
 * 1/0.8 per second, it reaches 0.1 in about 0.72 seconds, and the volume is not restored
 * afterwards.
 */
using System.Collections;
using UnityEngine;

public class SimpleMusicPlaylist : MonoBehaviour
{
	private AudioSource source;

	private void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	public void StartFadeOut()
	{
		StartCoroutine( FadeOut() );
	}

	private IEnumerator FadeOut()
	{
		const float time = 0.8f;

		while( source.volume > 0.1f )
		{
			source.volume -= Time.deltaTime / time;
			yield return null;
		}
		source.Stop();
	}
}
