namespace Sylatro {
	using System;

	using ProtoBuf;

	using UnityEngine;

	[ProtoContract(AsReferenceDefault = true)]
	public class AnimalAgent : Agent {


		/// <summary>
		/// Animal controller
		/// </summary>
		private Animal animal;


		/// <summary>
		/// Must be public for ProtoBuf. Don't use this constructor to create an action, use Action.Create&lt;AnimalAgent&gt;() instead.
		/// </summary>
		public AnimalAgent() { }


		public override IActionPerformer ActionPerformer { get { return animal; } }

		public override IWalkable Walkable { get { return animal; } }


		private void Awake() {
			// The animal component is looked up on Awake, so it must exist on the same game
			// object.
			animal = GetComponent<Animal>();
		}


		public override void Init() {
			//Add First order to OrderQueue
			if (animal != null && orderQueue.Count == 0) {
				Order startOrder = Order.Create().SetAndClear(Task.Rest, null);
				animal.AddDecideActionToOrder(startOrder);
				AddOrder(startOrder);
				// Starts the order at once rather than waiting for the first time-unit update.
				NextOrder();
			}
		}


		protected override void OnQueueEmpty() {
			Debug.LogWarningFormat(this, "OrderQueue empty ({0} - {1})", GetType(), animal.GetType());
		}


	}
}
