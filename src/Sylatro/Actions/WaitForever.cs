namespace Sylatro.Actions {
	using ProtoBuf;

	/// <summary>
	/// A wait action that never ends by itself.
	/// </summary>
	[ProtoContract]
	public class WaitForever : Action {


		/// <summary>
		/// Must be public for ProtoBuf. Don't use this constructor to create an action, use Action.Create&lt;WaitForever&gt;() instead.
		/// </summary>
		public WaitForever() { }

		/// <summary>
		/// Makes the walkable wait forever
		/// </summary>
		public WaitForever Set(bool skipIfFailure = false) {
			// Nothing else is configured; the action has no target and no time budget.
			this.skipIfFailure = skipIfFailure;
			return this;
		}


		/// <summary>
		/// Waits forever
		/// </summary>		
		public override Action.Status Update() {
			// Never returns Success or Failure, so the order can only leave this action by being
			// cancelled or destroyed.
			return Status.Running;
		}


		public override void OnClear() { }


		public override ITarget GetTarget() {
			return null;
		}

	}
}
