/*
 * Shows a floating notification. Show picks the prefix and type icons, places the object at its
 * parent's position plus a height offset, and starts a coroutine chain. That chain fades the
 * CanvasGroup in, holds, fades it out, and optionally destroys the object. On every frame of the
 * tween the object rises at upwardsVelocity and copies the main camera's rotation so it faces the
 * viewer. All timing uses unscaled time, so it runs while the game is paused.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A lightweight notification that tweens in unscaled time.
/// </summary>
public class TweenedNotification : MonoBehaviour
{
	public bool IsTweening
	{
		get;
		private set;
	}
	private bool destroy;
	private Camera camera;
	private float upwardsVelocity;


	[Tooltip("Add Images, text or other UI elements under the canvas group in the hierarchy.")]
	[SerializeField]
	private CanvasGroup canvasGroup = null;

	[SerializeField] 
	private Image prefixImage = null;
	[SerializeField] 
	private Image image = null;

	[SerializeField]
	private float alphaFadeSpeed = 0f;

	[SerializeField]
	private float upwardsVelocityMin = 0f;
	[SerializeField]
	private float upwardsVelocityMax = 0f;

	[Tooltip("How much higher from the spawn position that the Image should start.")]
	[SerializeField]
	private float startHeightOffset = 0f;

	[Header("CONSTANT VALUES IF SET TO NOT RANDOMIZED MOVEMENT")]
	[SerializeField]
	private float upwardsSpeed = 3f;
	[SerializeField] 
	private float lifeTime = 3f;

	[SerializeField]
	private Sprite[] prefixIcons = null;
	[SerializeField]
	private Sprite[] notificationTypeIcons = null;

	[SerializeField]
	Vector2 spawnOffset = Vector2.zero;

	[SerializeField]
	private Text[] infoText = null;

	void Awake ()
	{
        camera = Camera.main;
		canvasGroup.alpha = 0f;
		// The random rise speed is chosen once here; a non-randomized Show replaces it with
		// upwardsSpeed.
		upwardsVelocity = Random.Range(upwardsVelocityMin, upwardsVelocityMax);
	}

	void OnDisable ()
	{
		// A notification marked for destruction is destroyed when disabled; otherwise alpha is
		// reset so it starts hidden when shown again.
		if (destroy) 
		{
			Destroy(gameObject);
		}
		else
		{
			canvasGroup.alpha = 0f;
		}
	}

	public void Show (NotificationType notificationType, Prefix prefix, bool destroyAfter = false, float displayTime = 0f, string text = "", bool randomizeMovement = true, float scale = 1f)
	{
		SetGraphics (notificationType, prefix);
		// Multiplies the current scale, so repeated Show calls on one object compound it.
		transform.localScale *= scale;

        Vector3 parentPos = transform.parent != null ? transform.parent.position : transform.position; 

		if (randomizeMovement) 
		{
			// Random spread runs along the object's own right axis within plus or minus
			// spawnOffset.x, and along world up within plus or minus spawnOffset.y. The hold time
			// comes from displayTime, so with its default of 0 only the extra 0.3 second hold
			// remains.
			transform.position = new Vector3 (parentPos.x, parentPos.y + startHeightOffset, parentPos.z) +   transform.right *   Random.Range (-spawnOffset.x, spawnOffset.x) +		  Vector3.up *      Random.Range (-spawnOffset.y, spawnOffset.y);
			lifeTime = displayTime;
		}
		else
		{
			// Without randomizing, the serialized lifeTime is kept and displayTime is ignored.
			transform.position = new Vector3 (parentPos.x, parentPos.y + startHeightOffset, parentPos.z);
			upwardsVelocity = upwardsSpeed;
		}

		destroy = destroyAfter;
		canvasGroup.alpha = 0f;
		IsTweening = true;

		for (int i = 0; i < infoText.Length; i++)
		{
			if(infoText[i] != null)
			{
				infoText[i].text = text;
			}
		}

        StartCoroutine(Appear(lifeTime));
	}

	private IEnumerator Appear (float displayTime)
	{
		float fullAlphaTimer = 0f;

		// Alpha grows by alphaFadeSpeed per second; at speed 4 the fade-in takes about a quarter
		// second.
		while (canvasGroup.alpha < 1f) 
		{
			canvasGroup.alpha += Time.unscaledDeltaTime * alphaFadeSpeed;
            UpdateTransform();
			yield return null;
		}

		while (displayTime > 0f) 
		{
			displayTime -= Time.unscaledDeltaTime;
            UpdateTransform();
			yield return null;
		}

		// Keeps full alpha for another 0.3 seconds after the display time.
		while (fullAlphaTimer < .3f) 
		{
			fullAlphaTimer += Time.unscaledDeltaTime;
            UpdateTransform();
			yield return null;
		}

        // Disappear runs as its own coroutine and Appear ends here.
        StartCoroutine(Disappear());
	}

	private IEnumerator Disappear ()
	{
		while (canvasGroup.alpha > 0f) 
		{
			canvasGroup.alpha -= Time.unscaledDeltaTime * alphaFadeSpeed;
            UpdateTransform();
			yield return null;
		}

		IsTweening = false;

		if (destroy)
			Destroy(gameObject);
	}

	void UpdateTransform()
	{
		transform.position += Vector3.up * upwardsVelocity * Time.unscaledDeltaTime;
        transform.rotation = camera.transform.rotation;
	}

	private void SetGraphics (NotificationType notificationType, Prefix prefix)
	{
		Sprite preIcon = null;
		Sprite notIcon = null;

		// Add takes the first prefix icon and Subtrakt the second; any other prefix hides the
		// prefix image.
		switch (prefix)
		{
			case Prefix.Add:
				preIcon = prefixIcons[0];
				break;

			case Prefix.Subtrakt:
				preIcon = prefixIcons[1];
				break;
		}

		if (preIcon != null) 
		{
			prefixImage.gameObject.SetActive (true);
			prefixImage.sprite = preIcon;
		}
		else 
		{
			prefixImage.gameObject.SetActive (false);
		}

		// Types map to notificationTypeIcons in the order listed, from Metal at index 0 through
		// Thought at index 13; other types leave the image as it was.
		switch (notificationType)
		{
			case NotificationType.Metal:
				notIcon = notificationTypeIcons[0];
				break;
			case NotificationType.Food:
				notIcon = notificationTypeIcons[1];
				break;
			case NotificationType.Gems:
				notIcon = notificationTypeIcons[2];
				break;
			case NotificationType.Gold:
				notIcon = notificationTypeIcons[3];
				break;
			case NotificationType.Obsidian:
				notIcon = notificationTypeIcons[4];
				break;
			case NotificationType.Expertise:
				notIcon = notificationTypeIcons[5];
				break;
			case NotificationType.Faith:
				notIcon = notificationTypeIcons[6];
				break;
			case NotificationType.Sustenance:
				notIcon = notificationTypeIcons[7];
				break;
			case NotificationType.Offspring:
				notIcon = notificationTypeIcons[8];
				break;
			case NotificationType.Fellowship:
				notIcon = notificationTypeIcons[9];
				break;
			case NotificationType.Abundance:
				notIcon = notificationTypeIcons[10];
				break;
			case NotificationType.Esteem:
				notIcon = notificationTypeIcons[11];
				break;
			case NotificationType.Safety:
				notIcon = notificationTypeIcons[12];
				break;
			case NotificationType.Thought:
				notIcon = notificationTypeIcons[13];
				break;
		}
		if (notIcon != null) 
		{
			image.gameObject.SetActive (true);
			image.sprite = notIcon;
		}
	}
}
