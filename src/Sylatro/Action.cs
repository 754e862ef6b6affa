using Sylatro.Actions;
using ProtoBuf;
using UnityEngine;
using System.ComponentModel;
using System;
using Smooth.Pools;
using System.Reflection;

#pragma warning disable 0612
#pragma warning disable 0618

namespace Sylatro
{
	/// <summary>
	/// ProtoInclude tags identify subtypes in save files, so an existing tag must not be renumbered
	/// or reused.
	/// </summary>
	[ProtoContract(ImplicitFields=ImplicitFields.None)]
	[ProtoInclude(10, typeof(AnimalAction))]
	[ProtoInclude(11, typeof(FollowerAction))]
	[ProtoInclude(12, typeof(GeneralFollowerAction))]
	[ProtoInclude(13, typeof(PerformerAction))]
	[ProtoInclude(14, typeof(SimpleFollowerAction))]
	[ProtoInclude(15, typeof(WalkableAction))]
	[ProtoInclude(16, typeof(CreateNewFollower))]
	[ProtoInclude(17, typeof(DestroySelf))]
	[ProtoInclude(18, typeof(DestroyTarget))]
	[ProtoInclude(19, typeof(ResetSemaphore))]
	[ProtoInclude(20, typeof(SignalSemaphore))]
	[ProtoInclude(21, typeof(WaitForever))]
	public abstract class Action
	{
		public enum Status
		{
			Success,
			Failure,
			Running
		}

		// Used to propagate conditional actions
		[ProtoMember(1)]
		public bool skipIfFailure;

		/// <summary>
		/// DefaultValue is not written by protobuf when the field equals it.
		/// </summary>
		[ProtoMember(5)] // Serialized
		[DefaultValue(1f)]
		private int timeUnits = 1;
		public int TimeUnits { get { return timeUnits; } }

		[ProtoMember(3)] // Serialized
		protected bool hasBegun = false;
		protected Order order;
		protected Agent agent;

		/// <summary>
		/// Returns this instance to the pool of its concrete type; set by Create and again on
		/// deserialization.
		/// </summary>
		private Action<Action> release;

		/// <summary>
		/// Borrow from the type's pool; pooled instances are cleared on release.
		/// </summary>
		public static T Create<T>() where T : Action, new()
		{
			var action = PoolHolder<T>.pool.Borrow();
			action.release = PoolHolder<T>.release;
			return action;
		}

		private static class PoolHolder<T> where T : Action, new()
		{
			public static Pool<T> pool = new Pool<T>(Memory.New<T>, delegate (T action) {
				action.Clear();
			});

			public static Action<Action> release = Release;
			public static void Release(Action action)
			{
				pool.Release((T)action);
			}
		}

		public virtual void Clear()
		{
			order = null;
			agent = null;
			OnClear();
		}

		public abstract void OnClear();

		public abstract ITarget GetTarget();

		public virtual void OnSuccess() 
		{
		}

		public virtual void OnFailure() 
		{
		}


		/// <summary>
		/// Called when action is initialized.
		/// Called once.
		/// </summary>
		public virtual Status Init(Status lastStatus, Order order, Agent agent)
		{
			// A conditional action after a failure skips and passes the failure on without
			// beginning.
			if (skipIfFailure && lastStatus == Status.Failure)
			{
				Skip();
				return Status.Failure;
			}

			this.order = order;
			this.agent = agent;
			hasBegun = true;
			return Begin();
		}

		/// <summary>
		/// Called after order/agent action deinitializes.
		/// Called once.
		/// </summary>
		public void Deinit()
		{
			// End runs only for actions that actually began.
			if (hasBegun)
				End();
			hasBegun = false;
		}

		/// <summary>
		/// Called when action was deserialized.
		/// </summary>
		public virtual void OnDeserialized(Order order, Agent agent)
		{
			this.order = order;
			this.agent = agent;
			// Deserialized instances were not made by Create, so the release delegate is found by
			// reflection for the runtime type.
			release = (Action<Action>) typeof(PoolHolder<>).MakeGenericType(GetType()).GetField("release", BindingFlags.Public | BindingFlags.Static).GetValue(null);
		}

		public void Destroy()
		{
			// Instances without a pool are only cleared.
			if (release != null)
				release(this);
			else
				Clear();
		}

		/// <summary>
		/// Called once when action is initialized the first time
		/// </summary>
		protected virtual Status Begin()
		{
			return Status.Running;
		}

		/// <summary>
		/// Called once when action is deinitialized
		/// </summary>
		protected virtual void End()
		{
		}

		/// <summary>
		/// Called if action was not force-skipped.
		/// </summary>
		public virtual Status Update()
		{
			return Status.Success;
		}

		#region Time
		/// <summary>
		/// Skip action at current speed.
		/// </summary>
		public void Skip()
		{
			OnSkipped();
		}

		/// <summary>
		/// Called if action was force-skipped.
		/// </summary>
		protected virtual void OnSkipped()
		{
		}

		/// <summary>
		/// Called if action was not force-skipped.
		/// </summary>
		/// <returns><c>true</c>, if there is any time left over in time cycle.</returns>
		protected virtual bool UpdateTimeUnits()
		{
			// Don't immediately return, but tick everything out
			// This will be true if there is time left over at the
			// end of the time cycle
			if (timeUnits > 0)
				ModifyTimeUnits(-1);

			// Decrements by at most one per call and never below zero.
			return timeUnits > 0;
		}

		public void ModifyTimeUnits(int value)
		{
			timeUnits = Mathf.Max(0, timeUnits + value);
		}

		public void SetTimeUnits(int value)
		{
			timeUnits = Mathf.Max(0, value);
		}
		#endregion

		public virtual object GetTargetObject()
		{
			return null;
		}

		public override string ToString()
		{
			var targetObj = GetTargetObject();
			return GetType().Name + (targetObj != null ? " - " + targetObj.ToString() : "");
		}
	}
}
