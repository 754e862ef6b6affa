/*
 * On start, picks one random weight between min and max, optionally snaps it to whichever end is
 * nearer, and applies it to one blend shape on every listed mesh.
 */
using UnityEngine;

public class BlendShapeRandomizer : MonoBehaviour
{
	[SerializeField]
	private int blendShape = 0;
	[SerializeField]
	private float min = 0.0f;
	[SerializeField]
	private float max;
	[SerializeField]
	private bool extremesOnly = false;

	[SerializeField]
	private SkinnedMeshRenderer[] meshes;

	private void Start()
	{
		float value = Random.Range( min, max );

		if( extremesOnly )
		{
			float half = (min+max)/2.0f;
			if( value < half )
				value = min;
			else
				value = max;
		}

		foreach( var mesh in meshes )
		{
			// Skips null entries and meshes that lack that blend shape index.
			if( mesh && blendShape < mesh.sharedMesh.blendShapeCount )
				mesh.SetBlendShapeWeight( blendShape, value );
		}
	}
}
