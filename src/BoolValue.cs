/*
 * Stores a single bool as a shared ScriptableObject asset, and SetValue overwrites it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BoolValue", menuName = "Shared Variables/Bool Value")]
public class BoolValue : ScriptableObject {
	public bool Value;

	#region Events

	public void SetValue(bool val) => Value = val;

	#endregion
	
}
