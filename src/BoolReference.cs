using System;

[Serializable] 
public struct BoolReference {
	public bool _isConst;
	public bool _constValue;
	public BoolValue _reference; //scriptable object declared as a child class

	/// <summary>
	/// The constant is used when _isConst is set or when no asset is assigned.
	/// </summary>
	public bool Value => !_isConst && _reference != null ? _reference.Value : _constValue;
}
