namespace Smooth.Delegates {
	/// <summary>
	/// Defines a simple delegate declaration for easier creation of managed events.
	/// </summary>
	/// <typeparam name="T1">The first input parameter for invocation.</typeparam>
	public delegate void DelegateAction<in T1>(T1 _1);
}
