/*
 * Holds one condition, action and target and compares them by value through ==, which checks all
 * three parts. The default constructor and Reset set every part to Unassigned. IsInterpreted finds
 * the commandment that currently holds an equal foundation and reports whether it has been
 * interpreted. FollowerIsTarget decides from the verb group and the target word whether a follower
 * is affected.
 */
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class CommandmentFoundation
{
	[ProtoMember(5)]
	public DoctrineManager.DoctrineNeedsFocus needsFocus = Memory.New<DoctrineManager.DoctrineNeedsFocus>();

	[ProtoMember(1)]
	public Word condition;

	[ProtoMember(3)]
	public Verb action;

	[ProtoMember(4)]
	public Word target;

	/// <summary>
	/// Matches by value with ==, not by reference, and returns the result for the first matching
	/// commandment; false when none matches.
	/// </summary>
	public bool IsInterpreted
	{
		get
		{
			foreach (Commandment commandment in CommandmentManager.instance.commandments)
			{
				if (commandment.CurrentFoundation == this)
				{
					return commandment.HasBeenInterpreted;
				}
			}
			return false;
		}
	}

	public string Description
	{
		get
		{
			return TabletGUI.CreateTextFromCommandment(condition, action, target);
		}
	}

	/// <summary>
	/// A foundation with only some parts assigned is neither reset nor valid.
	/// </summary>
	public bool IsReset
	{
		get
		{
			return condition == Word.Unassigned && action == Verb.Unassigned && target == Word.Unassigned;
		}
	}

	public bool IsValid
	{
		get
		{
			return condition != Word.Unassigned && action != Verb.Unassigned && target != Word.Unassigned;
		}
	}

	public enum Part
	{
		None,
		Condition,
		Action,
		Target
	}

	public CommandmentFoundation()
	{
		condition = Word.Unassigned;
		action = Verb.Unassigned;
		target = Word.Unassigned;
	}

	public CommandmentFoundation(Word condition, Verb action, Word target)
	{
		this.condition = condition;
		this.action = action;
		this.target = target;
	}

	public void Reset()
	{
		condition = Word.Unassigned;
		action = Verb.Unassigned;
		target = Word.Unassigned;
	}

	public override string ToString()
	{
		return $"{condition} {action} {target}";
	}

	public override bool Equals(object obj)
	{
		CommandmentFoundation commandmentFoundation = obj as CommandmentFoundation;
		if ((object)commandmentFoundation == null)
		{
			return false;
		}
		return base.Equals(obj) && this == commandmentFoundation;
	}

	public override int GetHashCode()
	{
		// Equal parts give equal hashes, which keeps this consistent with ==.
		return (int)condition ^ (int)action ^ (int)target;
	}

	public static bool operator ==(CommandmentFoundation a, CommandmentFoundation b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		// Both null was handled above, so one null side means unequal. The is-null tests do not
		// call this operator again.
		if (a is null || b is null)
		{
			return false;
		}
		return a.condition == b.condition && a.action == b.action && a.target == b.target;
	}

	public static bool operator !=(CommandmentFoundation a, CommandmentFoundation b)
	{
		return !(a == b);
	}

	public bool FollowerIsTarget(Follower follower)
	{
		return FollowerIsTarget(action, target, follower);
	}

	/// <summary>
	/// Produce and distribute verbs never target followers. Migrate, war, alliance and trade verbs
	/// use IsApplicable alone. Consume and destroy also need one of the listed target words. Praise
	/// needs Socialise. Any other verb value throws through the Error helper.
	/// </summary>
	public static bool FollowerIsTarget(Verb action, Word target, Follower follower)
	{
		switch (action)
		{
		case Verb.Unassigned:
		case Verb.Produce:
		case Verb.Distribute:
		case Verb.NotProduce:
		case Verb.NotDistribute:
			return false;
		case Verb.Migrate:
		case Verb.War:
		case Verb.Alliance:
		case Verb.Trade:
		case Verb.NotMigrate:
		case Verb.NotWar:
		case Verb.NotAlliance:
		case Verb.NotTrade:
			return follower.IsApplicable(target);
		case Verb.Consume:
		case Verb.Destroy:
		case Verb.NotConsume:
		case Verb.NotDestroy:
			if (follower.IsApplicable(target))
			{
				if (target != Word.Desert && target != Word.Savannah && target != Word.Jungle && target != Word.Birth && target != Word.Old && target != Word.Young && target != Word.MiddleAged && target != Word.Hungry)
				{
					return target == Word.Overfed;
				}
				return true;
			}
			return false;
		case Verb.Praise:
		case Verb.NotPraise:
			if (follower.IsApplicable(target))
			{
				return target == Word.Socialise;
			}
			return false;
		default:
			return Error.ThrowNotImplementedException<bool>();
		}
	}
}
