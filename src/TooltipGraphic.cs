/*
 * Draws one shared hover tooltip that Tooltip components push onto and remove from a list, with
 * the last entry counting as the top. Each push or removal clears the display. After a half-second
 * unscaled delay it sets the label, places the box above or below the mouse depending on which
 * screen half it is in, clamps it inside the canvas, and fades a CanvasGroup in over 0.2 seconds.
 * The shown flag marks a pending or displayed tooltip and blocks new ones until ClearTooltip
 * resets it, while visible only turns true once the delay has passed.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TooltipGraphic : MonoBehaviour
{
	public bool visible { get; private set; }
	
	private static TooltipGraphic instance;

	[SerializeField]
	protected Text label;
	[SerializeField]
	private RectTransform rectTrans;
	
	private const float showDelay = .5f;
	private const float fadeTime = .2f;

	[SerializeField]
	private Vector2 upOffset  = new Vector2( 0f, 20f);
	[Space(10)]
	[SerializeField]
	private Vector2 downOffset  = new Vector2( 0f, -60f);

	[SerializeField]
	private Vector2 upPivot;
	[SerializeField]
	private Vector2 downPivot;

	private RectTransform canvasTransform;
	
	private CanvasGroup group;

	private Coroutine delayRoutine;
	private Coroutine fadeRoutine;

	private Tooltip currentTooltip;
	
	List<Tooltip> _tooltipStack = new List<Tooltip>();

	bool shown;

	/// <summary>
	/// Caches the object found through Tag.GetComponent; OnDestroy clears the cache so a later call
	/// looks it up again.
	/// </summary>
	public static TooltipGraphic GetInstance()
	{
		if(!instance)
		{
			instance = Tag.GetComponent<TooltipGraphic>("TooltipGraphic");
		}
		return instance;
	}

	public Tooltip GetCurrentTooltip()
	{
		return currentTooltip;
	}
	
	public virtual void SetLabel(string text)
	{
		label.text = text;
	}
	
	public void ShowTooltipAtPosition (Tooltip tooltip, string text, Vector2  position)
	{
		currentTooltip = tooltip;
		if( Options.Tooltips && !shown && !string.IsNullOrEmpty(text))
		{
			if( delayRoutine != null )	StopCoroutine( delayRoutine );
			delayRoutine = StartCoroutine( EnableTooltip( text, position ) );
			shown = true;
		}
	}

	public void ShowTooltipAtMouse (Tooltip tooltip, string text)
	{
		currentTooltip = tooltip;
		if( Options.Tooltips && !shown && !string.IsNullOrEmpty(text) && gameObject.activeInHierarchy )
		{
			if( delayRoutine != null )	StopCoroutine( delayRoutine );
			delayRoutine = StartCoroutine( EnableTooltipAtMouse( text ) );
			shown = true;
		}
	}

	public void ClearTooltip ()
	{
		currentTooltip = null;
		if(delayRoutine != null)
		{
			StopCoroutine(delayRoutine);
			delayRoutine = null;
		}
		if(shown)
		{
			CrossFadeAlpha(0f, fadeTime, true);
			shown = false;
			visible = false;
		}
	}
	
    void Awake()
	{
		Canvas canvas = transform.root.GetComponent<Canvas> ();
		if (canvas != null) {
			canvasTransform = canvas.transform as RectTransform;
		} else {
			canvas = FindObjectOfType<Canvas> ();
			if (canvas != null)
				canvasTransform = canvas.transform as RectTransform;
		}

		group = GetComponent<CanvasGroup>();
		// A CanvasGroup is required on this object; alpha starts at zero so the tooltip stays
		// hidden until faded in.
		group.alpha = 0f;
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Keeps the box 2 pixels inside the canvas, with sizes scaled by the canvas scale. For
	/// example, with scale 1 and a 200-wide box at x 50, xMin is -50, so x moves to 102. Vertically
	/// the box is taken to span upward from position.y by its full height.
	/// </summary>
	private Vector2 ClampPosition (Vector2 position)
	{
		Canvas.ForceUpdateCanvases();
		
		Vector2 scale = canvasTransform.localScale;
		Vector2 panelSize = canvasTransform.sizeDelta;

		panelSize.x *= scale.x;
		panelSize.y *= scale.y;
		
		RectTransform rt = transform as RectTransform;
		Vector2 size = rt.sizeDelta;
		
		float actualX = size.x * scale.x;
		float halfX = actualX / 2f;

		float xMin = position.x - halfX;
		if( xMin < 2f )
		{
			position.x += 2f - xMin;
		}
		
		float xMax = position.x + halfX;
		if( xMax > panelSize.x-2f )
		{
			position.x += (panelSize.x-2f) - xMax;
		}
		
		
		float actualY = size.y * scale.y;
		float yTop = position.y + actualY;
		if( yTop > panelSize.y-2f )
		{
			position.y += (panelSize.y-2f) - yTop;
		}
		
		float yBot = position.y;
		if( yBot < 2 )
		{
			position.y += 2f - yBot;
		}
		
		return position;
	}
	
	private IEnumerator EnableTooltip (string text, Vector2 position)
	{	
		float wait = showDelay;
		while( wait > 0f )
		{
			yield return null;
			wait -= Time.unscaledDeltaTime;
		}

		SetLabel(text);

		// A position in the lower half uses the up offset and pivot so the box sits above it; the
		// upper half uses the down ones.
		bool flipOffset = position.y > Screen.height*.5f;
		SetFocusPos(position, !flipOffset);

		CrossFadeAlpha( 1f, fadeTime, true );
		visible = true;
	}

	private IEnumerator EnableTooltipAtMouse (string text)
	{	
		float wait = showDelay;
		while( wait > 0f )
		{
			yield return null;
			wait -= Time.unscaledDeltaTime;
		}

		SetLabel(text);

		Vector2 mousePos = UnityEngine.Input.mousePosition;
		bool flipOffset = mousePos.y > Screen.height*.5f;
		SetFocusPos(mousePos, !flipOffset);

		CrossFadeAlpha( 1f, fadeTime, true );
		visible = true;
	}

	private void SetFocusPos (Vector2 pos, bool up)
	{
		Vector2 piv = up ? upPivot : downPivot;
		rectTrans.pivot = piv;
		
		transform.position = (Vector3)ClampPosition( pos + (up ? upOffset : downOffset) );
	}
	
	public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale)
	{
		// Stopping the running fade keeps two fades from writing alpha at once.
		if(fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
		}
		fadeRoutine = StartCoroutine( FadeRunner(alpha, duration, ignoreTimeScale ));
	}
	private IEnumerator FadeRunner(float alpha, float duration, bool ignoreTimeScale)
	{
		float fromAlpha = group.alpha;
		float time = 0f;

		while (time < duration)
		{
			yield return null;
			time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			// Lerp clamps its factor, so the final step lands exactly on the target alpha.
			group.alpha = Mathf.Lerp (fromAlpha, alpha, time / duration);
		}
	}	
	
	public void PushTooltip(Tooltip tooltip)
	{
		// An entry already in the list keeps its place and is not moved to the end.
		if(!_tooltipStack.Contains(tooltip))
		{
			_tooltipStack.Add(tooltip);
		}
		
		ClearTooltip();
		
		ShowTooltipAtMouse(tooltip, tooltip._text);
		
	}

	public void RemoveTooltip(Tooltip tooltip)
	{
		_tooltipStack.Remove(tooltip);
		ClearTooltip();

		if(_tooltipStack.Count > 0)
		{
			// The new top entry is shown again, with a fresh delay.
			Tooltip tool = _tooltipStack.Last();
			
			ShowTooltipAtMouse(tool, tool._text);
		}
		
	}
    public bool IsTooltipShown(Tooltip tooltip)
    {
		return (_tooltipStack.Count > 0 && _tooltipStack.Last() == tooltip);
	}
}
