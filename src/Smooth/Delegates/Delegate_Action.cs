namespace Smooth.Delegates {
	/// <summary>
	/// Defines a simple delegate declaration for easier creation of managed events.
	/// </summary>
	public delegate void DelegateAction();
}
