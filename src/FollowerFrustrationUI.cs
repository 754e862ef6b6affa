/*
 * Shows a text label either at the top of a commandment balloon or at a fixed height above its
 * parent, and turns it to face the camera each frame. Showing and hiding also set or clear a
 * tutorial flag and register or clear this object as a dynamic target. Init must run before the
 * first LateUpdate, since only Init assigns the camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowerFrustrationUI : MonoBehaviour
{
	[SerializeField] Text text;
	[SerializeField] CommandmentBalloon balloon;
	[SerializeField] float baseHeight = 6; //platform height
	new Camera camera;

	Vector3 BaseOffset {
		get { return new Vector3 (0f, baseHeight, 0f); }
	}

	public void Init ()
	{
		camera = Camera.main;
	}

	public void SetAndShow (string textString)
	{
		text.text = textString;
		Show ();
	}

	void Show (bool show = true)
	{
		gameObject.SetActive (show);

		if (show)
        {
            UpdatePosition();
            TutorialFlags.Set(TutorialFlags.Flag.FrustrationBalloonShows);
            DynamicTargetFinder.instance.SetTarget(DynamicTargetFinder.DynamicTarget.FrustrationBalloon, gameObject);
        }
		else
        {
            TutorialFlags.Clear(TutorialFlags.Flag.FrustrationBalloonShows);
            DynamicTargetFinder.instance.ClearTarget(DynamicTargetFinder.DynamicTarget.FrustrationBalloon);
        }
	}

	public void Hide ()
	{
		Show (false);
	}

	void UpdatePosition ()
	{
		if (balloon && balloon.IsActive) {
			transform.position = balloon.HeighestWorldPosition;
		}
		else {
			transform.localPosition = BaseOffset;
		}
	}

	void LateUpdate ()
	{
		// Without a balloon, the position is set only once, when the label is shown.
		if (balloon) {
			UpdatePosition ();
		} 
		transform.rotation = camera.transform.rotation;
	}
}
