/*
 * Provides semaphore-based coordination between actions. A Semaphore is a shared status cell that
 * starts as Running. SignalSemaphore sets it to Success, or to Failure when it is skipped.
 * ResetSemaphore puts it back to Running. WaitForSemaphore and WaitForSemaphores keep a walkable
 * waiting, reporting that status as their own. The semaphore fields are serialized as references,
 * so every action holding the same Semaphore still shares one object after a save is loaded.
 */
using System;
using System.Collections.Generic;

namespace Sylatro.Actions
{
  /// <summary>
  /// AsReferenceDefault keeps one shared instance across serialization, so waiters and signallers
  /// stay linked. SkipConstructor means a loaded Semaphore takes its status from member 1 rather
  /// than from the constructor.
  /// </summary>
  [ProtoBuf.ProtoContract(AsReferenceDefault = true, SkipConstructor = true)]
  public class Semaphore
  {
    [ProtoBuf.ProtoMember(1)]
    public Action.Status status;

    /// <summary>
    /// A new semaphore is unsignalled: waiters keep running until a SignalSemaphore or skip changes
    /// this.
    /// </summary>
    public Semaphore() { status = Action.Status.Running;}

    /// <summary>
    /// The hash code identifies the instance in debug output, so two actions can be checked for
    /// sharing one semaphore.
    /// </summary>
    public override string ToString() => $"{GetHashCode()} ({status})";
  }

  [ProtoBuf.ProtoContract]
  public class WaitForSemaphore : WalkableAction
  {
    [ProtoBuf.ProtoMember(1, AsReference = true)]
    private Semaphore semaphore;
    [ProtoBuf.ProtoMember(2)]
    public bool cancelAnimation = true;
    [ProtoBuf.ProtoMember(6)]
    public ITarget targetToLookAt;

    public WaitForSemaphore() { }

    public override string ToString() => $"{GetType().Name} - {semaphore}";

    [ProtoBuf.ProtoBeforeSerialization]
    private void OnSerialization()
    {
      if (semaphore == null)
        semaphore = null;
      if (targetToLookAt == null)
        targetToLookAt = null;
    }

    public WaitForSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false, bool cancelAnimation = true, ITarget lookTowards = null)
    {
      this.semaphore = semaphore;
      this.skipIfFailure = skipIfFailure;
      this.cancelAnimation = cancelAnimation;
      this.targetToLookAt = lookTowards;
      return this;
    }

    public override void OnClear()
    {
      semaphore = null;
      targetToLookAt = null;
    }

    /// <summary>
    /// Stops the current animation (unless cancelAnimation is false) and turns towards the look
    /// target before checking the semaphore. A missing semaphore or one already failed ends the
    /// wait at once with Failure.
    /// </summary>
    protected override Status Begin()
    {
      AnimationBase animation = walkable.animation;
      if (cancelAnimation && animation) animation.Stop();
      if (targetToLookAt != null && animation) animation.LookToPoint(targetToLookAt.centerTile.point);
      if (semaphore == null || semaphore.status == Status.Failure)
        return Status.Failure;
      return Status.Running;
    }

    /// <summary>
    /// Refreshes the look direction each tick, since the target may move. It then mirrors the
    /// semaphore: Running keeps waiting, and Success or Failure ends this action with that result.
    /// </summary>
    public override Status Update()
    {
      if (targetToLookAt != null)
      {
        AnimationBase animation = walkable.animation;
        if (animation) animation.LookToPoint(targetToLookAt.centerTile.point);
      }
      return semaphore.status;
    }

    /// <summary>
    /// Only clears the look target if one was set, leaving any other look target untouched.
    /// </summary>
    protected override void End()
    {
      AnimationBase animation = walkable.animation;
      if (targetToLookAt != null && animation) animation.RemoveLookTarget();
    }

    public override ITarget GetTarget() => null;
  }

  [ProtoBuf.ProtoContract]
  public class WaitForSemaphores : WalkableAction
  {
    /// <summary>
    /// All waits for every semaphore to settle on the same result; One finishes on the first
    /// semaphore that settles.
    /// </summary>
    public enum State
    {
      All,
      One
    }

    [ProtoBuf.ProtoMember(1, AsReference = true)]
    private List<Semaphore> semaphores;
    [ProtoBuf.ProtoMember(2)]
    private WaitForSemaphores.State state;
    [ProtoBuf.ProtoMember(3)]
    private ITarget lookTowards;
    [ProtoBuf.ProtoMember(4)]
    private System.Action doOnEnd;

    public WaitForSemaphores() { }

    public override string ToString() => $"{GetType().Name} - {semaphores}";

    [ProtoBuf.ProtoBeforeSerialization]
    private void OnSerialization()
    {
      if (lookTowards == null)
        lookTowards = null;
    }

    public WaitForSemaphores Set(List<Semaphore> semaphores = null, WaitForSemaphores.State state = WaitForSemaphores.State.All, bool skipIfFailure = false, bool cancelAnimation = true, ITarget lookTowards = null, System.Action doOnEnd = null)
    {
      this.semaphores = semaphores;
      this.state = state;
      this.skipIfFailure = skipIfFailure;
      this.lookTowards = lookTowards;
      this.doOnEnd = doOnEnd;
      return this;
    }

    public override void OnClear() => semaphores = null;

    /// <summary>
    /// Faces the look target and may finish immediately if the semaphores are already settled or
    /// the list is null or empty.
    /// </summary>
    protected override Status Begin()
    {
      AnimationBase animation = walkable.animation;
      if (lookTowards != null && animation) animation.LookToPoint(lookTowards.centerTile.point);
      return GetSempahoresStatus();
    }

    /// <summary>
    /// Null or empty lists fail. For All, the first semaphore's status is the candidate, and any
    /// mismatch keeps waiting: [Success, Success] gives Success, [Success, Running] gives Running,
    /// and [Success, Failure] stays Running while the statuses differ. For One, the first
    /// non-Running status in list order wins: [Running, Failure, Success] gives Failure. If every
    /// semaphore is still Running, the result is Running.
    /// </summary>
    private Status GetSempahoresStatus()
    {
      if (semaphores == null || semaphores.Count == 0)
        return Status.Failure;
      switch (state)
      {
        case State.All:
          Semaphore semaphore1 = semaphores[0];
          if (semaphore1.status == Status.Running)
            return Status.Running;
          Status status = semaphore1.status;
          foreach (Semaphore semaphore2 in semaphores)
          {
            if (semaphore2.status != status)
              return Status.Running;
          }
          return status;
        case State.One:
          foreach (Semaphore semaphore in semaphores)
          {
            if (semaphore.status != Status.Running)
              return semaphore.status;
          }
          break;
      }
      return Status.Running;
    }

    public override Status Update()
    {
      AnimationBase animation = walkable.animation;
      if (lookTowards != null && animation) animation.LookToPoint(lookTowards.centerTile.point);
      return GetSempahoresStatus();
    }

    /// <summary>
    /// Clears the look target only if this action set one, then runs the callback given to Set.
    /// </summary>
    protected override void End()
    {
      AnimationBase animation = walkable.animation;
      if (lookTowards != null && animation) animation.RemoveLookTarget();
      doOnEnd.SafeInvoke();
    }

    public override ITarget GetTarget() => null;
  }

  [ProtoBuf.ProtoContract]
  public class SignalSemaphore : Action
  {
    [ProtoBuf.ProtoMember(1, AsReference = true)]
    private Semaphore semaphore;

    public SignalSemaphore() { }

    public override string ToString() => $"{GetType().Name} - {semaphore}";

    public SignalSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false)
    {
      this.semaphore = semaphore;
      this.skipIfFailure = skipIfFailure;
      return this;
    }

    public override void OnClear() => semaphore = null;

    /// <summary>
    /// A semaphore that has already failed is not overwritten, so waiters that saw Failure are not
    /// switched to Success.
    /// </summary>
    protected override Status Begin()
    {
      if (semaphore == null || semaphore.status == Status.Failure)
        return Status.Failure;
      semaphore.status = Status.Success;
      return Status.Success;
    }

    /// <summary>
    /// A skipped signal marks the semaphore as failed, so waiters on it return Failure on their
    /// next Update instead of staying Running.
    /// </summary>
    protected override void OnSkipped()
    {
      if (semaphore != null)
        semaphore.status = Status.Failure;
    }

    public override ITarget GetTarget() => null;
  }

  [ProtoBuf.ProtoContract]
  public class ResetSemaphore : Action
  {
    [ProtoBuf.ProtoMember(1, AsReference = true)]
    private Semaphore semaphore;

    public ResetSemaphore() { }

    public override string ToString() => $"{GetType().Name} - {semaphore}";

    public ResetSemaphore Set(Semaphore semaphore = null, bool skipIfFailure = false)
    {
      this.semaphore = semaphore;
      this.skipIfFailure = skipIfFailure;
      return this;
    }

    public override void OnClear() => semaphore = null;

    /// <summary>
    /// Unlike SignalSemaphore, this resets the status whatever it was, including Failure, so the
    /// same semaphore can be waited on and signalled again.
    /// </summary>
    protected override Status Begin()
    {
      if (semaphore == null)
        return Status.Failure;
      semaphore.status = Action.Status.Running;
      return Status.Success;
    }

    public override ITarget GetTarget() => null;
  }
}
