/*
 * Clears all association card highlights whenever this object is disabled.
 */
using UnityEngine;
public class OnUIDisabled : MonoBehaviour
{
	[SerializeField]
	private AssociationTreeUI tree;

	private void OnDisable()
	{
		tree.DisableHighlights();
	}
}
