/*
 * Makes a character wander inside a horizontal circle around a center point, resting between
 * walks. It also turns its name plate and speech bubble to match the billboard camera. Radius and
 * CenterPos must be set before SetRandomPosition or StartWalking, since both read them. All timing
 * uses unscaled time, so walking and fading continue while Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;

public class FreeWalker : MonoBehaviour
{
	[SerializeField]
	private GameObject canSpeakBubble;

	[SerializeField]
	private GameObject namePlate;

	[SerializeField]
	private float walkSpeed;

	[SerializeField]
	private float rotationSpeed;

	[SerializeField]
	private float walkDistance;

	[SerializeField]
	private float restTime;

	[SerializeField]
	private bool billBoard;

	private float radius;

	private Vector3 centerPos;

	private Animator anim;

	[SerializeField]
	private string[] idleAnimationKeys;

	public Camera billBoardCamera;

	public GameObject CanSpeakBubble
	{
		get
		{
			return this.canSpeakBubble;
		}
	}

	public GameObject NamePlate
	{
		get
		{
			return this.namePlate;
		}
	}

	public float Radius
	{
		set
		{
			this.radius = value;
		}
	}

	public Vector3 CenterPos
	{
		set
		{
			this.centerPos = value;
		}
	}

	private void Awake()
	{
		this.anim = base.GetComponent<Animator>();
	}

	public void SetRandomPosition()
	{
		// The point lands within radius of the center in x and z, e.g. radius 5 around (10, 2, -3)
		// gives x in 5..15, z in -8..2 and y = 2.
		Vector3 position = UnityEngine.Random.insideUnitSphere * this.radius;
		position.y = this.centerPos.y;
		position += new Vector3(this.centerPos.x, 0f, this.centerPos.z);
		base.transform.position = position;
	}

	public void StartWalking()
	{
		// Clearing coroutines first prevents two walk loops from running at once. It also stops a
		// running Fade, which leaves the plate half-faded and still active.
		base.StopAllCoroutines();
		base.StartCoroutine(this.WalkAround());
	}

	private void Update()
	{
		if (this.billBoard && this.namePlate.activeSelf && this.billBoardCamera != null)
		{
			// Copying the camera's forward keeps the plate parallel to the view plane rather than
			// pointing at the camera.
			this.namePlate.transform.forward = this.billBoardCamera.transform.forward;
		}
		if (this.billBoard && this.canSpeakBubble.activeSelf && this.billBoardCamera != null)
		{
			this.canSpeakBubble.transform.forward = this.billBoardCamera.transform.forward;
		}
	}

	private IEnumerator WalkAround()
	{
		for (;;)
		{
			this.anim.SetBool("Walk", false);
			this.anim.SetFloat("Offset", 1f);
			yield return new WaitForSecondsRealtime(this.restTime);
			Vector3 newPos = UnityEngine.Random.insideUnitSphere * this.radius;
			// The walk target keeps the current height, whereas SetRandomPosition uses the
			// center's height.
			newPos.y = base.transform.position.y;
			newPos += new Vector3(this.centerPos.x, 0f, this.centerPos.z);
			// The direction is fixed when the walk starts. If the target equals the current
			// position, normalized yields zero.
			Vector3 newDirection = (newPos - base.transform.position).normalized;
			for (int i = 0; i < this.idleAnimationKeys.Length; i++)
			{
				this.anim.SetBool(this.idleAnimationKeys[i], false);
			}
			this.anim.SetBool("Walk", true);
			// Exact equality ends the loop because MoveTowards lands exactly on the target once
			// within one step; a walkSpeed of zero would never arrive.
			while (base.transform.position != newPos)
			{
				base.transform.position = Vector3.MoveTowards(base.transform.position, newPos, this.walkSpeed * Time.unscaledDeltaTime);
				base.transform.forward = Vector3.MoveTowards(base.transform.forward, newDirection, this.rotationSpeed * Time.unscaledDeltaTime);
				yield return null;
			}
			yield return null;
		}
	}

	public void FadeName()
	{
		if (this.namePlate.activeSelf)
		{
			base.StartCoroutine(this.Fade());
		}
	}

	private IEnumerator Fade()
	{
		// The name plate must carry a CanvasGroup.
		CanvasGroup cg = this.namePlate.GetComponent<CanvasGroup>();
		float fraction = 0f;
		while (fraction < 1f)
		{
			// Alpha drops at one unit per second, so the fade takes about one second; Lerp clamps
			// the last step to 0.
			fraction += 1f * Time.unscaledDeltaTime;
			cg.alpha = Mathf.Lerp(1f, 0f, fraction);
			yield return null;
		}
		this.NamePlate.SetActive(false);
		yield break;
	}
}
