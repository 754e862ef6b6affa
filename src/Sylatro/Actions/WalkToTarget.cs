namespace Sylatro.Actions {
	using System.Collections.Generic;
	using System.ComponentModel;

	using ProtoBuf;

	using UnityEngine;

	using Smooth.Pools;
	using Smooth.Slinq;

	/// <summary>
	/// A walk action for a walkable to walk towards a target.
	/// </summary>
	[ProtoContract]
	public class WalkToTarget : WalkableAction {

		/// <summary>
		/// The target the walkable should walk towards
		/// </summary>
		[ProtoMember(1)]
		private ITarget target;

		/// <summary>
		/// Should the walkable run
		/// </summary>
		[ProtoMember(2)]
		private bool run;

		/// <summary>
		/// Should the walkable walk all the way till it has reached it's target, or is it allowed to stop when near it's target
		/// </summary>
		[ProtoMember(3)]
		private bool precise;

		/// <summary>
		/// Should the follower balloon be shown if the target is a island
		/// </summary>
		[ProtoMember(4), DefaultValue(true)]
		private bool showBalloon = true;

		/// <summary>
		/// Current path to the target (if any)
		/// </summary>
		private List<Tile> path;

		private float previousMovedDistance;

		/// <summary>
		/// Must be public for ProtoBuf. Don't use this constructor to create an action, use Action.Create&lt;WalkToTarget&gt;() instead.
		/// </summary>
		public WalkToTarget() { }

		/// <summary>
		/// Estimated path length. As this is proportional with time-units required for the walkable to reach the target,
		/// it should be used to determine the time-units available for walkable to spend on this action (can also be 0).
		/// </summary>
		public int PathLength { get; private set; }


		/// <summary>
		/// Makes the walkable walk to the target specified
		/// </summary>
		public WalkToTarget Set(int pathLength, bool skipIfFailure = false, ITarget target = null, bool run = false, bool precise = false, bool showBalloon = true) {
			PathLength = pathLength;
			path = null;
			this.skipIfFailure = skipIfFailure;
			this.target = target;
			this.run = run;
			this.precise = precise;
			this.showBalloon = showBalloon;
			return this;
		}


		public override void OnClear() {
			target = null;
			if (path != null) {
				ListPool<Tile>.Instance.Release(path);
			}
			path = null;
		}


		/// <summary>
		/// Runs before protobuf writes this action.
		/// </summary>
		[ProtoBeforeSerialization]
		private void OnSerialize() {
			if (target == null) {
				target = null;
			}
		}


		public override void OnDeserialized(Order order, Agent agent) {
			base.OnDeserialized(order, agent);
			if (hasBegun) {
				if (WalkableIsFollower) {
					ShowFollowerBalloon(true);
				}
				// The path is not saved, so a resumed walk starts with an empty pooled list;
				// PathIsValid rejects an empty list, so the next Update finds a fresh path.
				path = ListPool<Tile>.Instance.Borrow();
				AnimationBase animation = walkable.animation;
				if (!animation) {
					Debug.LogWarning("No animation in Deserialized()", agent);
					return;
				}
				if (target == null) {
					Debug.LogWarning("No target in Deserialized()", agent);
					return;
				}
				animation.EnableRun(run);
				// Turns instantly rather than animating so a loaded walker does not visibly spin
				// toward its target.
				animation.InstantLookToPoint(target.centerTile.point);
			}
		}


		private void ShowFollowerBalloon(bool show = true) {
			Follower follower = (Follower)walkable;
			if (show) {
				FollowerOrder order = (FollowerOrder)this.order;
				if (showBalloon && follower.balloon) {
					follower.balloon.Show(order.affectedBy);
				}
			} else {
				if (follower.balloon) {
					follower.balloon.Hide();
				}
			}
		}


		private bool PathIsValid() {
			if (path == null || path.Count == 0) {
				return false;
			}
			// A precise walk must end exactly on the target tile; otherwise ending within a real
			// distance of 2 tiles counts as arriving.
			if (precise && path.Last() != target.centerTile) {
				return false;
			} else if (!precise && TileHelpers.RealDistance(path.Last(), target.centerTile) > 2) {
				return false;
			}
			// Any tile on the path that has become unwalkable forces a new path search.
			foreach (Tile tile in path) {
				if (!TileHelpers.IsWalkable(tile)) {
					return false;
				}
			}
			return true;
		}



		private void FindPath() {
			List<Point> result = ListPool<Point>.Instance.Borrow();
			walkable.island.FindPath(walkable.centerTile, target.centerTile, result, false);
			// Point results are turned into tiles and the pooled point list is returned at once,
			// so only the tile list outlives this call.
			path = result.Slinq().Select(p => walkable.island.GetTile(p)).ToList();
			ListPool<Point>.Instance.Release(result);
			List<Vector3> points = path.Slinq().Select(t => t.point).ToList();
			// Sometimes we can't SetPath so let us try to find out why
			if (walkable.animation) {
				walkable.animation.SetPath(points);
			} else {
				// Without an animation the path cannot be walked, so it is dropped and the next
				// validity check fails.
				path = null;
				Debug.LogWarningFormat("AnimationBase is null when wanting to SetPath in {0}" , walkable.gameObject);
			}
			ListPool<Vector3>.Instance.Release(points);

		}


		protected override Status Begin() {
			if (walkable.animation == null) {
				return Status.Failure;
			}
			if (target == null) {
				return Status.Failure;
			}
			if (!PathIsValid()) {
				FindPath();
				// If the walker already stands on the target, the walk succeeds even when no valid
				// path was found.
				if (target.centerTile == walkable.centerTile) {
					return Status.Success;
				}
				if (!PathIsValid()) {
					return Status.Failure;
				}
			}

			if (WalkableIsFollower) {
				ShowFollowerBalloon(true);
				(walkable.animation as FollowerAnimation).ActivateBoat(false);
			}

			walkable.animation.RemoveLookTarget();
			walkable.animation.EnableRun(run);
			previousMovedDistance = 0;
			// A zero-length path means the walk is already done.
			return path.Count == 0 ? Status.Success : Status.Running;
		}


		protected override void End() {
			if (walkable != null) {
				if (walkable.animation) {
					walkable.animation.Stop();
					// Stamina is settled once more on end so distance moved since the last Update
					// is still charged.
					UpdateFollowerStamina();
				}
				if (WalkableIsFollower) {
					ShowFollowerBalloon(false);
				}
			}
		}


		protected override void OnSkipped() {
			if (walkable != null) {
				if (walkable.animation) {
					walkable.animation.Stop();
				}
				if (WalkableIsFollower) {
					ShowFollowerBalloon(false);
				}
			}
		}


		public override Status Update() {

			if (walkable == null || target == null) {
				Debug.LogWarningFormat("walkable or target is null in action: {0}", GetType().ToString());
				return Status.Failure;
			}

			// Stamina is charged before the centre tile and path are refreshed, using distance
			// covered since the last call.
			UpdateFollowerStamina();
			UpdateCenterTile();
			if (!PathIsValid()) {
				FindPath();
				if (!PathIsValid()) {
					return Status.Failure;
				}
			}
			// Finishes when the animation stops moving along the path.
			return walkable.animation.IsMoving ? Status.Running : Status.Success;
		}


		private void UpdateCenterTile() {
			if (path.Count == 0) {
				return;
			}
			Island island = walkable.island;
			Vector3 position = walkable.animation.target.position;
			// The closest path tile to the animated position becomes the walker's centre tile;
			// squared distances avoid square roots.
			Tile closestTile = island.GetTile((Point)path[0]);
			for (int i = 1; i < path.Count; i++) {
				Tile tile = path[i];
				if ((tile.point - position).sqrMagnitude < (closestTile.point - position).sqrMagnitude)
					closestTile = tile;
			}
			walkable.centerTile = closestTile;
		}


		private void UpdateFollowerStamina() {
			if (agent.GetType() == typeof(FollowerAgent)) {
				if (walkable.animation == null) {
					Debug.LogError("Walkable.animation is null");
					return;
				}
				float movedDistanceDelta = walkable.animation.MovedDistance - previousMovedDistance;
				((FollowerAgent)agent).ModifyCurrentStamina((movedDistanceDelta / walkable.animation.PathDistance) * walkable.animation.PathCount * (Values.follower.staminaModificationPerWalkedTile + TechTree.Bonuses.StaminaWalkingCostReduction()));
				// Stored so the next call charges only the new distance.
				previousMovedDistance = walkable.animation.MovedDistance;
			}
		}


		private static bool TilePointCloseEnough(Tile a, Point b) {
			return Mathf.Abs(a.x - b.x) <= 1 && !(Mathf.Abs(a.y - b.y) > 1);
		}


		public override object GetTargetObject() {
			return target;
		}


		public override ITarget GetTarget() {
			return target;
		}

	}
}
