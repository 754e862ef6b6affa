/*
 * Shows a progress fraction, optionally with a sprite and text, and can reset.
 */
using UnityEngine;

public interface IProgressDisplay {
	void Set(float f);
	void Set(float f, Sprite sprite, string p_text = "");
	void StopReset();
}
