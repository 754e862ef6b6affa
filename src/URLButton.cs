/*
 * Opens the configured URL on click, skipping null or empty values.
 */
using UnityEngine;

public class URLButton : MonoBehaviour
{
	public string url;

	public void OnClick()
	{
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
	}
}
