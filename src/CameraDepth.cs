/*
 * Makes sure the camera on this object renders a depth texture, both in the editor and in play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CameraDepth : MonoBehaviour
{
    Camera curCam = null;

	void Start ()
    {
	}
	
	void Update ()
    {
        // The first frame only fetches the camera, so the depth mode is set from the next frame
        // on.
        if (!curCam)
        {
            curCam = GetComponent<Camera>();
            return;
        }
        if(curCam.depthTextureMode == DepthTextureMode.None)
        {
            curCam.depthTextureMode = DepthTextureMode.Depth;
        }
	}
}
