namespace Smooth.Delegates {
	/// <summary>
	/// Defines a simple delegate declaration for easier creation of managed events.
	/// </summary>
	/// <typeparam name="T1">The first input parameter for invocation.</typeparam>
	/// <typeparam name="T2">The second input parameter for invocation.</typeparam>
	public delegate void DelegateAction<in T1, in T2>(T1 _1, T2 _2);
}
