/*
 * Draws a horizontal row of dot images across the width of borderGraphic and slides them up and
 * down to mark a maximum level on a meter. Start caches the prefab's dot width, which BuildDotLine
 * needs, so the line must not be built before Start runs. ShowLine builds the dots the first time
 * it is asked to show them and then enables or disables them. SetLineHeightByPercentage moves
 * every dot to the height for a 0..1 fraction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class CityButtonMeterMaxLine : MonoBehaviour
{
	//DotLine graphic instance variables
	[Tooltip("Prefab is required to have an UI.Image component.")]
	public GameObject dotGraphicPrefab;


	public enum DotAlignment { OverLine, Centered, UnderLine }
	public DotAlignment dotsAlignment = DotAlignment.Centered;
	public float DotHorizontalSpacing = 1.1f;
	public Vector2 dotInstanceOffset = Vector2.zero;

	/// <summary>
	/// Filled only by BuildDotLine; it holds the Image of each spawned dot, and all show, hide and
	/// move operations loop over it.
	/// </summary>
	List<Image> Dots = new List<Image>();



	//State Info
	float lastMaxPercent = -1;

	//Image to where place the max line
	public Image borderGraphic;
	/// <summary>
	/// Fraction of the border's height cut from both the top and the bottom of the range the dots
	/// can travel.
	/// </summary>
	public float borderGraphicHeightOffsetScale;

	/// <summary>
	/// Set by BuildDotLine and added by SetLineHeightByPercentage, so a height set before the line
	/// is built uses 0.
	/// </summary>
	float alignmentHeightOffset;

	float dotWidth;

	bool lineIsShown;

	bool lineIsBuilt;

	// Use this for initialization
	void Start() {
		dotWidth = (dotGraphicPrefab.transform as RectTransform).rect.width;
	}

	//Execute after instantiated on screen
	public void BuildDotLine() {
		int dotsCapacity;
		RectTransform borderRect;

		borderRect = borderGraphic.transform as RectTransform;
		// Dots that fit across the border; example: width 100, dot width 10 and spacing 1.1 give
		// 100/11.1 ≈ 9.0, truncated to 9.
		dotsCapacity = (int)(borderRect.rect.width / (this.dotWidth + DotHorizontalSpacing));

		int middleIndex;
		// The loop below runs from -middleIndex to middleIndex, giving 2*middleIndex+1 dots, so an
		// even capacity loses one. Capacity 9 gives middleIndex 4 and 9 dots; capacity 8 gives 3
		// and 7 dots.
		middleIndex = (dotsCapacity - 1) / 2;

		// Centered uses dotInstanceOffset.y. OverLine and UnderLine replace it with plus or minus
		// half the dot height, so the dot sits wholly above or below the line.
		alignmentHeightOffset = this.dotInstanceOffset.y;
		if (this.dotsAlignment == DotAlignment.OverLine) {
			RectTransform dotRect;
			dotRect = dotGraphicPrefab.transform as RectTransform;
			alignmentHeightOffset = dotRect.rect.height / 2;
		}
		if (this.dotsAlignment == DotAlignment.UnderLine) {
			RectTransform dotRect;
			dotRect = dotGraphicPrefab.transform as RectTransform;
			alignmentHeightOffset = -dotRect.rect.height / 2;
		}


		for (int i = -middleIndex; i < middleIndex + 1; i++) {
			GameObject dotInstance;
			dotInstance = GameObject.Instantiate(dotGraphicPrefab, this.transform.position, Quaternion.identity);
			dotInstance.transform.SetParent(this.transform);


			float widthOffset;
			widthOffset = (dotWidth + DotHorizontalSpacing) * i;

			Transform instanceTransform = dotInstance.transform;
			RectTransform instanceRect = instanceTransform as RectTransform;

			// Positions are symmetric around the parent's centre, with index 0 at
			// dotInstanceOffset.x and each step one dot width plus spacing away.
			instanceRect.localPosition = new Vector3(widthOffset + dotInstanceOffset.x, alignmentHeightOffset);
			instanceTransform.localScale = Vector3.one;

			this.Dots.Add(dotInstance.GetComponent<Image>());

		}

		// ShowLine checks this flag; calling BuildDotLine again would add a second full set of
		// dots to the list.
		this.lineIsBuilt = true;
	}



	//heightPercent expected to be between 0 and 1
	public void SetLineHeightByPercentage(float p_heightPercent) {
		// Values outside 0..1 and repeats of the last value return at once, before lineIsShown or
		// any dot is touched.
		if (p_heightPercent < 0 || p_heightPercent > 1 || p_heightPercent == lastMaxPercent) {
			return;
		}
		lastMaxPercent = p_heightPercent;

		RectTransform borderRect = borderGraphic.transform as RectTransform;


		// Example: border height 100 and scale 0.1 give offset 10, top 40 and bottom -40, so a
		// fraction of 0.25 lands at -20 plus the alignment offset.
		float offset = (borderRect.rect.height * borderGraphicHeightOffsetScale);
		float top = (borderRect.rect.height / 2);

		top -= offset;
		float bot = -top;

		float pointOnLine = Mathf.Lerp(bot, top, p_heightPercent) + alignmentHeightOffset;


		// Enables the dots directly rather than through ShowLine, marking the line shown so a
		// following ShowLine(true) returns early.
		this.lineIsShown = true;
		for (int i = 0; i < this.Dots.Count; i++) {
			this.Dots[i].transform.localPosition = new Vector3(this.Dots[i].transform.localPosition.x, pointOnLine);
			this.Dots[i].enabled = true;
		}


	}

	public void ShowLine(bool p_show = true) {
		// Repeating the current state returns early, so ShowLine(false) on a line never shown does
		// not build it.
		if (this.lineIsShown == p_show) {
			return;
		}
		this.lineIsShown = p_show;
		if (p_show && !this.lineIsBuilt) {
			this.BuildDotLine();
		}

		for (int i = 0; i < this.Dots.Count; i++) {
			this.Dots[i].enabled = p_show;
		}
	}
}
