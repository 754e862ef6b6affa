/*
 * Marks a UI element as having hover text. On pointer enter it pushes itself onto a
 * TooltipGraphic, falling back to the shared instance if none is assigned. On pointer exit or
 * disable it removes itself again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

[DisallowMultipleComponent]
public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public TooltipGraphic tooltip;	
	
	/// <summary>
	/// FormerlySerializedAs lets data saved under the name text load into this field.
	/// </summary>
	[Multiline]
	[FormerlySerializedAs("text")]
	public string _text;

	public string text
	{
		get
		{
			return _text;
		}
		set
		{
			_text = value;
			// Only the tooltip at the top of the graphic's list relabels the graphic.
			if (IsShown)
			{
				tooltip.SetLabel(_text);
			}
		}
	}

	[Tooltip("Higher layers overrides lower ones")]
	public int Layer = 1;

	public bool showing;

	private bool IsShown
	{
		get{ return tooltip != null && tooltip.IsTooltipShown(this); }
	}

	void Start ()
	{
		if(!tooltip)
		{
			SetTooltipGraphicToDefault();
		}
	}

	private void SetTooltipGraphicToDefault()
	{
		TooltipGraphic tooltipInstance = TooltipGraphic.GetInstance();
		if(!tooltip && tooltipInstance)
			tooltip = tooltipInstance;
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		tooltip.PushTooltip (this);
	}

	public void OnPointerExit (PointerEventData eventData)
	{
        if (tooltip)
        {
            tooltip.RemoveTooltip(this);
        }
	}

	void OnDisable ()
	{
        if (tooltip)
        {
            tooltip.RemoveTooltip(this);
        }
	}
}
