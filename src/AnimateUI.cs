/*
 * Scales a RectTransform evenly in x and y by sampling an AnimationCurve against unscaled time in
 * a coroutine, keeping z at 1. Play restarts the coroutine from time zero. Pause halts it and
 * leaves the current scale. Stop halts it and resets the scale to the first key's value, and
 * disabling the component also resets the scale that way. The last key's time sets the cycle
 * length, which either repeats or holds at its end.
 */
using System.Collections;

using UnityEngine;

[RequireComponent (typeof (RectTransform))]
public class AnimateUI : MonoBehaviour {
	//+++++++++++++++++++++++++++++++++++++++++
	#region Variables

	[Tooltip ("Will be this RectTransform if left as null")]
	[SerializeField]
	RectTransform _animatedRect = null;


	[Space]
	[SerializeField]
	bool _playOnAwake = default (bool);

	[SerializeField]
	bool _loop = default (bool);

	[SerializeField]
	AnimationCurve _scale = new AnimationCurve ( 
		new Keyframe (0f, 1f, 1f, 1f), 
		new Keyframe (1f, 1f, 1f, 1f));

	#endregion

	//+++++++++++++++++++++++++++++++++++++++++
	#region Properties

	public bool Loop { get { return _loop; } set { _loop = value; } }

	#endregion

	//+++++++++++++++++++++++++++++++++++++++++
	#region Mono
	void Awake () {
		// Uses this object's own RectTransform when none was assigned in the inspector.
		if (!_animatedRect)
			_animatedRect = transform as RectTransform;
	}

	void OnEnable () {
		if (_playOnAwake)
			Play ();
	}

	void OnDisable () {
		if (_animatedRect) {
			var scale = _scale.keys [0].value;
			_animatedRect.localScale = new Vector3 (scale, scale, 1f);
		}
	}
	#endregion

	//+++++++++++++++++++++++++++++++++++++++++
	#region Public Functions
	public void Play () {
		StopAllCoroutines ();
		StartCoroutine (Animate ());
	}

	public void Stop () {
		StopAllCoroutines ();
		if (_animatedRect) {
			var scale = _scale.keys [0].value;
			_animatedRect.localScale = new Vector3 (scale, scale, 1f);
		}
	}

	public void Pause () {
		StopAllCoroutines ();
	}
	#endregion

	//+++++++++++++++++++++++++++++++++++++++++
	#region Implementation
	IEnumerator Animate () {
		var time = 0f;
		while (true) {
			var lastKeyFrameTime = _scale.keys [_scale.keys.Length - 1].time;
			time += Time.unscaledDeltaTime;

			// With the last key at 1 s and 1.3 s elapsed, looping samples the curve at 0.3, while
			// non-looping clamps to 1.
			var currentTime = (!Loop && time >= lastKeyFrameTime) ? lastKeyFrameTime : time % lastKeyFrameTime;
			var scale = _scale.Evaluate (currentTime);
			_animatedRect.localScale = new Vector3 (scale, scale, 1f);

			// Without looping, the frame reaching the end shows the last key and then stops.
			if (!Loop && time >= lastKeyFrameTime)
				yield break;

			yield return null;
		}
	}
	#endregion
}
