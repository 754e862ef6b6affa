namespace Sylatro.Actions {
	using ProtoBuf;

	/// <summary>
	/// A wait action that waits a number of time units, or until further orders.
	/// </summary>
	[ProtoContract]
	public class Wait : WalkableAction {

		/// <summary>
		/// Should the walkable continue to wait after the timeUnitsAvailable has been spent (default: false)?
		/// </summary>
		[ProtoMember(1)]
		public bool untilFurtherOrders;

		/// <summary>
		/// Something to look at while waiting
		/// </summary>
		[ProtoMember(2)]
		public ITarget lookAt;


		/// <summary>
		/// Must be public for ProtoBuf. Don't use this constructor to create an action, use Action.Create&lt;Wait&gt;() instead.
		/// </summary>
		public Wait() { }

		/// <summary>
		/// Makes the walkable wait the provided timeUnitsAvailable. 
		/// </summary>
		public Wait Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, bool untilOrder = false, ITarget lookAt = null) {
			this.skipIfFailure = skipIfFailure;
			this.lookAt = lookAt;
			SetTimeUnits(timeUnitsAvailable);
			untilFurtherOrders = untilOrder;
			return this;
		}


		protected override Action.Status Begin() {
			
			// Begin only turns the animation toward the target; Running tells the agent this
			// action started, and any other status makes the agent skip straight to the next
			// action.
			if (lookAt != null && walkable.animation) {
				walkable.animation.LookToPoint(lookAt.centerTile.point);
			}

			return Status.Running;
		}


		public override Action.Status Update() {
			// The time units are spent even when waiting until further orders, so such a wait
			// keeps returning Running after its budget is gone and only ends when the order is
			// cancelled.
			if (UpdateTimeUnits() || untilFurtherOrders) {		// Update time units (Returns true if not done, false if we are done)
				return Status.Running;
			}
			// Waited through all time, we're done
			return Status.Success;
		}


		public override void OnClear() { }


		protected override void End() {
			// Removes the look target only when Begin could have set one, so a wait without lookAt
			// leaves other look targets alone.
			if (lookAt != null && walkable.animation) {
				walkable.animation.RemoveLookTarget();
			}
		}


		public override ITarget GetTarget() {
			return lookAt;
		}
	}
}
