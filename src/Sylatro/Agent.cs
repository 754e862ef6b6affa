namespace Sylatro {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using ProtoBuf;
	using ProtoWrap;

	using UnityEngine;

	/// <summary>
	/// Agents are entities that are able to perform orders and actions, like animals and followers.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(100, typeof(AnimalAgent))]
	[ProtoInclude(101, typeof(FollowerAgent))]
	[ProtoInclude(102, typeof(SimpleFollowerAgent))]

	public abstract class Agent : GameTimeSystem, ITimeUnitUpdate {

		/// <summary>
		/// The Order Queue that determines what orders this agent should perform
		/// </summary>
		[ProtoMember(1)]
		protected ProtoWrap.Queue<Order> orderQueue = Memory.New<ProtoWrap.Queue<Order>>();

		/// <summary>
		/// The current order
		/// </summary>
		[ProtoMember(2)]
		protected Order currentOrder;

		/// <summary>
		/// What action should be peformed (if there is a current order running)
		/// </summary>
		[ProtoMember(3)]
		protected int actionIndex;

		/// <summary>
		/// The status of last performed action
		/// </summary>
		[ProtoMember(4)]
		private Action.Status lastStatus;


		/// <summary>
		/// Returns the IActionPerformer
		/// </summary>
		public abstract IActionPerformer ActionPerformer { get; }


		/// <summary>
		/// Returns the IWalkable
		/// </summary>
		public abstract IWalkable Walkable { get; }


		/// <summary>
		/// The number of orders this agent has in its queue (not counting the current order)
		/// </summary>
		public int orderCount { get { return orderQueue.Count; } }


		/// <summary>
		/// The current action or null. There is always a current action during normal operation.
		/// </summary>
		public Action CurrentAction { get {
				// Yields null when actionIndex is -1, so callers must handle the gap between
				// orders or after the last action.
				return actionIndex > -1 && currentOrder != null && currentOrder.actions != null && actionIndex < currentOrder.actions.Count ? currentOrder.actions[actionIndex] : null;
			} }


		/// <summary>
		/// Queues an order for the agent to execute
		/// </summary>
		public virtual void AddOrder(Order order) {
			// Queued orders keep their claim from the moment they are added, so other agents
			// cannot claim the same work twice.
			orderQueue.Enqueue(order);
			if (order.claim != null) {
				TakeClaim(order.claim);
			}
		}


		/// <summary>
		/// Returns the order furthest back in the queue or null if queue is empty
		/// </summary>
		public Order PeekLastOrder() {
			// Returns the front of the queue, which is the order that will be dequeued next.
			return orderQueue.Peek();
		}


		/// <summary>
		/// Initialized all agents
		/// </summary>
		public virtual void Init() {}


		/// <summary>
		/// Called after agent is deserialized to perform deserialization tasks that can't be done automatically by Protobuf
		/// </summary>
		public void OnDeserialized() {
			if (currentOrder != null) {
				currentOrder.OnDeserialized(this);
			}
			foreach (Order order in orderQueue) {
				order.OnDeserialized(this);
			}
		}


		/// <summary>
		/// Skips all queued orders and clears claims
		/// </summary>
		public void CancelAllOrders() {
			if (currentOrder != null) {
				if (currentOrder.claim != null) {
					ReturnClaim(currentOrder.claim);
				}
				Action currentAction = CurrentAction;
				if (currentAction != null) {
					currentAction.Deinit();
				}
				// Every other action is skipped; each failure is logged so one bad action does not
				// stop the rest from being cleaned up.
				foreach (Action action in currentOrder.actions) {
					if (action == currentAction) {
						continue;
					}
					try {
						action.Skip();
					} catch (Exception e) {
						Debug.LogException(e);
					}
				}
				// The current order's claim is returned before destruction, as are the claims of
				// queued orders below.
				currentOrder.Destroy();
				currentOrder = null;
			}
			while (orderQueue.Count > 0) {
				Order order = orderQueue.Dequeue();
				if (order.claim != null) {
					ReturnClaim(order.claim);
				}
				foreach (Action action in order.actions) {
					try {
						action.Skip();
					} catch (Exception e) {
						Debug.LogException(e);
					}
				}
				order.Destroy();
			}
		}


		/// <summary>
		/// Updates the action in the current order or starts a new order if current order is finished
		/// </summary>
		public void TimeUnitUpdate() {
			// Moves on when there is no order or when the current order has run out of actions.
			if (currentOrder == null || OrderUpdate()) {
				NextOrder();
			}
		}


		/// <summary>
		/// Claims an order so others agents doesn't claim it, must be called before adding orders that have claimable actions
		/// </summary>
		/// <param name="claim">An action or an order that should be claimed</param>
		private void TakeClaim(IClaimable claim) {
			claim.isClaimed = true;
		}

		/// <summary>
		/// Unclaims an order so others agents can claim it once more
		/// </summary>
		private void ReturnClaim(IClaimable claim) {
			if (claim == null) {
				return;
			}
			claim.isClaimed = false;
		}


		/// <summary>
		/// Gets the next order if possible and sets it as current
		/// </summary>
		public virtual bool NextOrder() {
			// Each order's claim is returned before it is destroyed, as the loop may destroy
			// several orders in a row.
			bool orderInitFailed = false;
			do {
				if (currentOrder != null) {
					if (currentOrder.claim != null) {
						ReturnClaim(currentOrder.claim);
					}
					currentOrder.Destroy();
					currentOrder = null;
				}
				if (orderQueue.Count == 0) {
					// OnQueueEmpty may build a fresh currentOrder; if it does not, the agent stays
					// idle and false is returned.
					OnQueueEmpty();
				} else {
					currentOrder = orderQueue.Dequeue();
				}
				// Each new order starts as if the previous action succeeded, so its first action's
				// Init sees Success.
				lastStatus = Action.Status.Success;
				if (currentOrder == null) {
					return false;
				}
				OnNewOrderSet();
				actionIndex = -1;
				// Orders whose actions all fail to start are destroyed and the next queued order
				// is tried.
				orderInitFailed = !NextAction();
			} while (orderInitFailed);
			return true;
		}


		/// <summary>
		/// Called when an agent has an empty order queue and no current order.
		/// </summary>
		protected virtual void OnQueueEmpty () {
			Debug.LogWarningFormat(this, "OrderQueue empty ({0})", GetType());
		}


		protected virtual void OnNewOrderSet() {}


		/// <summary>
		/// Gets the next action from the current order if possible and sets it it as current
		/// </summary>
		private bool NextAction() {
			if (currentOrder == null) {
				Debug.LogError("No order", gameObject);
				return false;
			}
			List<Action> actions = currentOrder.actions;
			if (actions.Count == 0) {
				Debug.LogErrorFormat(gameObject, "{0} has no actions", currentOrder.ToString());
				return false;
			}
			bool actionInitFailed = false;
			do {
				// The previous action is deinitialised before advancing; -1 means no action has
				// begun yet.
				if (actionIndex > -1) {
					Action deinitAction = actions[actionIndex];
					try {
						deinitAction.Deinit();
					} catch (Exception e) {
						Debug.LogException(e);
					}
				}
				if (++actionIndex >= actions.Count) {
					actionIndex = -1;
					return false;
				}
				Action initiAction = actions[actionIndex];
				try {
					// Each action receives the status of the action before it, which lets it
					// decide whether to skip.
					lastStatus = initiAction.Init(lastStatus, currentOrder, this);
				} catch (Exception e) {
					Debug.LogException(e);
					lastStatus = Action.Status.Failure;
				}
				// Any non-Running result at Init counts as finished, so the loop moves on to the
				// next action.
				actionInitFailed = lastStatus != Action.Status.Running;
			} while (actionInitFailed);
			return true;
		}


		/// <summary>
		/// Performs an update to the current action
		/// </summary>
		/// <returns>True if the current order is finished and we should move on to the next order, false if we should continue with the current order</returns>
		private bool OrderUpdate() {

			if (currentOrder == null) {
				Debug.LogError("No order", gameObject);
				return true;
			}
			List<Action> actions = currentOrder.actions;
			if (actions.Count == 0) {
				Debug.LogErrorFormat(gameObject, "{0} has no actions", currentOrder.ToString());
				return true;
			}

			Action action = actions[actionIndex];
			try {
				lastStatus = action.Update();
			} catch (Exception e) {
				Debug.LogException(e);
				lastStatus = Action.Status.Failure;
			}
			bool actionEnded = lastStatus != Action.Status.Running;
			if (actionEnded) {
				if (lastStatus == Action.Status.Failure) {
					action.OnFailure();
				} else if (lastStatus == Action.Status.Success) {
					action.OnSuccess();
				}
			}
			// An ended action advances the index; the order is done only when no later action
			// could start.
			return actionEnded && !NextAction();
		}


		/// <summary>
		/// Returns the current Action
		/// </summary>
		public string GetCurrentActionString() {
			if (currentOrder != null && actionIndex >= 0 && actionIndex < currentOrder.actions.Count && currentOrder.actions[actionIndex] != null) {
				return currentOrder.actions[actionIndex].ToString();
			} else {
				return string.Empty;
			}
		}


		/// <summary>
		/// Gets the current main action from the order, but also attaches WordType if the order is praising a Follower
		/// </summary>
		public string GetCurrentOrderString() {
			if (currentOrder == null) {
				return Task.DoNothing.ToString();
			}
			if (currentOrder.actionType == Task.Praise) {

				Word praiseWord = Word.Unassigned;
				Sylatro.Actions.Praise praiseAction = null;
				int count = currentOrder.actions.Count;
				for (int i = 0; i < count; i++) {
					praiseAction = currentOrder.actions[i] as Sylatro.Actions.Praise;
					if (praiseAction != null) {
						praiseWord = praiseAction.PraiseWord;
						break;
					}
				}
				return string.Format("{0}_{1}", currentOrder.actionType, praiseWord);
			}
			return currentOrder.actionType.ToString();
		}


		/// <summary>
		/// Gets the current main action from the order
		/// </summary>
		public Task GetCurrentTask() {
			return currentOrder != null ? currentOrder.actionType : Task.Unassigned;
		}


		/// <summary>
		/// Returns the Reason for the current FollowerOrder, or Default if this is not a FollowerOrder
		/// </summary>
		public string GetCurrentOrderReasonString() {
			bool isFollowerOrder = currentOrder != null ? currentOrder.GetType() == typeof(FollowerOrder) : false;
			return isFollowerOrder ? ((FollowerOrder)currentOrder).reason.ToString() : FollowerOrder.Reason.Default.ToString();
		}


		/// <summary>
		/// If current order is a follower order AND has a Commandment reason returns the commandment associated with the order (there can only be one associated commandment)
		/// </summary>
		public CommandmentFoundation DoingActionFromCommandment() {
			if (currentOrder == null || currentOrder.GetType() != typeof (FollowerOrder)) {
				return null;
			}
			FollowerOrder followerOrder = (FollowerOrder)currentOrder;
			if (followerOrder.reason != FollowerOrder.Reason.Commandment) {
				return null;
			}		
			// A commandment order's first affectedBy entry is treated as its only commandment.
			return followerOrder.affectedBy[0];
		}

		/// <summary>
		/// Gets the last action, but if the order is only centered around a type like "Socialize" the type is returned.
		/// </summary>
		public Task GetLastMainActionType() {
			// Reads the last enqueued order, the one furthest back, so the whole queue is copied
			// to an array.
			return orderQueue.Count == 0 ? Task.Unassigned : orderQueue.ToArray()[orderQueue.Count - 1].actionType;
		}


		public void GetAgentInfoString(StringBuilder b, string linePrefix) {
			if (currentOrder != null) {
				// Assumes every order is a FollowerOrder; the cast throws for other order types.
				b.AppendFormat("{0}Current order: {1}\n", linePrefix, ((FollowerOrder)currentOrder).model);
				List<Action> actions = currentOrder.actions;
				for (int i = 0, max = actions.Count; i < max; i++) {
					Action action = actions[i];
					b.AppendFormat("{0}{0}{1} {2}\n", linePrefix, i == actionIndex ? "*" : "-", action.ToString());
				}
			}
			b.AppendFormat("{0}Order queue:\n", linePrefix);
			foreach (Order order in orderQueue) {
				b.AppendFormat("{0}Order: {1}\n", linePrefix, ((FollowerOrder)order).model);
				foreach (Action action in order.actions) {
					b.AppendFormat("{0}{0}- {1}\n", linePrefix, action.ToString());
				}
			}
		}


	}
}
