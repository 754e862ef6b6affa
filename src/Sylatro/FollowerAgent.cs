namespace Sylatro {
	using System;
	using System.Linq;

	using ProtoBuf;

	using UnityEngine;

	[ProtoContract(AsReferenceDefault = true)]
	public class FollowerAgent : Agent {
		
		[ProtoMember(1)]
		public float CurrentStamina { get; private set; }

		public float MaxStamina { get { return Values.follower.maxStamina; } }

		/// <summary>
		/// Available reserves of stamina left.
		/// CurrentStamina - (Sum of all FollowerOrder StaminaCost in the orderQueue but not the currentOrder )	
		/// </summary>
		public float StaminaAvailable { get { return CurrentStamina - StaminaReserved; } }

		/// <summary>
		/// Part of stamina thats reserved for orders
		/// Sum of all FollowerOrder StaminaCost in the orderQueue but not the currentOrder
		/// </summary>
		public float StaminaReserved { get { return orderQueue.Count == 0 ? 0f : orderQueue.Select(o => ((FollowerOrder)o).StaminaCost).Sum(); } }


		public void SetCurrentStamina(float value) {
			// Stamina always stays between 0 and MaxStamina, so walking costs cannot make it
			// negative.
			CurrentStamina = Mathf.Clamp(value, 0, MaxStamina);
		}

		public void ModifyCurrentStamina(float value) {
			SetCurrentStamina(CurrentStamina + value);
		}


		/// <summary>
		/// Follower controller
		/// </summary>
		private Follower follower;


		/// <summary>
		/// FollowerOrderExtras
		/// </summary>
		private FollowerModels models;


		/// <summary>
		/// Must be public for ProtoBuf. Don't use this constructor to create an action, use Action.Create&lt;FollowerAgent&gt;() instead.
		/// </summary>
		public FollowerAgent() { }


		//Following Action performer is null
		public override IActionPerformer ActionPerformer { get { return null; } }

		public override IWalkable Walkable { get { return follower; } }


		protected void Awake() {
			follower = GetComponent<Follower>();
			models = GetComponent<FollowerModels>();
		}


		public override void Init() {
			//Add First order to OrderQueue
			if (follower != null && orderQueue.Count == 0) {
				// The first order enters a hut, rests, decides the next work, then leaves the hut.
				FollowerOrder startOrder = FollowerOrder.Create().SetAndClear(Task.Rest, null, null, FollowerModel.None, FollowerOrder.Reason.Tired, Need.Unassigned);
				startOrder.AddAction(Action.Create<Sylatro.Actions.SwitchHut>().Set(false, Sylatro.Actions.SwitchHut.Mode.Enter));
				startOrder.AddAction(Action.Create<Sylatro.Actions.Rest>().Set(follower));
				startOrder.AddAction(Action.Create<Sylatro.Actions.FollowerDecide>());
				startOrder.AddAction(Action.Create<Sylatro.Actions.SwitchHut>().Set(true, Sylatro.Actions.SwitchHut.Mode.Exit));
				AddOrder(startOrder);
				NextOrder();
			}
		}


		public override void AddOrder(Order order) {
			// The stamina check applies even through the base signature; a rejected order is
			// dropped silently.
			AddOrder((FollowerOrder)order);
		}


		public bool AddOrder(FollowerOrder order) {
			// An order is accepted only if its cost fits in stamina not yet reserved by queued
			// orders.
			if (StaminaAvailable >= order.StaminaCost) {
				base.AddOrder(order);
				return true;
			}
			return false;
		}


		/// <summary>
		/// Skips the stamina check, so StaminaAvailable can fall below zero.
		/// </summary>
		public void AddOrderNoStaminaCost(FollowerOrder order) {
			base.AddOrder(order);
		}


		protected override void OnQueueEmpty() {
			if (follower != null) {
				Debug.LogWarningFormat(this, "{0}: OrderQueue empty - running Rest & Decide action", GetType());
				// Stamina is restored to full before the fallback rest-and-decide order is set as
				// current.
				follower.SetStamina(follower.MaxStamina);
				currentOrder = FollowerOrder.Create().SetAndClear(Task.Rest, null, null, FollowerModel.None, FollowerOrder.Reason.Default, Need.Unassigned);
				currentOrder.AddAction(Action.Create<Sylatro.Actions.Rest>().Set(follower));
				currentOrder.AddAction(Action.Create<Sylatro.Actions.FollowerDecide>());
			} else {
				Debug.LogWarningFormat(this, "{0}: OrderQueue empty - NOT running Decide action", GetType());
			}
		}


		protected override void OnNewOrderSet() {
			try {
				FollowerOrder followerOrder = (FollowerOrder)currentOrder;
				if (models) {
					models.Switch(followerOrder.model, false);
				}
				if (followerOrder.HasFrustrationNeed) {
					follower.EnableFrustration(followerOrder.frustrationNeed);
					// A frustrated follower's reason is switched to its frustrated form, and is
					// changed only when the order starts.
					followerOrder.reason = followerOrder.reason.GetFrustratedReason();
				} else {
					follower.DisableFrustration();
				}
			} catch (Exception ex) {
				// Any error here is logged so a bad model or need does not block the order from
				// running.
				Debug.LogErrorFormat("{0}: OnNewOrderSet error. {1}", this, ex.Message);
			}
		}


		/// <summary>
		/// Get the target from the current action and makes it targetable as a threat
		/// </summary>
		public void MarkCurrentActionTargetAsThreat() {
			Action currentAction = CurrentAction;
			if (currentAction != null) {
				ITarget target = currentAction.GetTarget();
				// Tiles are never marked as threats; only targets that implement IDangerous are.
				if (target != null && !(target is Tile)) {
					IDangerous dangerous = target as IDangerous;
					if (dangerous != null) {
						dangerous.SetAsThreat();
					}
				}
			}
		}
	}
}
