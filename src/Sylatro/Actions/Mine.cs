/*
 * Runs a follower's mining shift on a mine, crediting metal, gems, gold or obsidian each time
 * unit. Static validity checks and their cached Predicate fields let callers filter mines, and Set
 * records the mine, the ore, its type and a frustrated flag. Begin resolves the mine from the ore
 * and records association words. Update works the mine tick by tick and adds yield scaled by
 * festival, expertise and traits. End reveals a Surplus trait or raises an out-of-ore event.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class Mine : FollowerAction
	{
		/// <summary>
		/// Metal ore is its own action type; every other ore, NoOre included, counts as
		/// MineOther.
		/// </summary>
		public override FollowerActionType Type { get { return oreType == OreType.Metal ? FollowerActionType.Mine : FollowerActionType.MineOther; } }
		/// <summary>
		/// Both overrides scale the base value by the overgrowth multiplier of the ore's center
		/// tile, so ore must be set before they are read. For example, a base of 10 time units with
		/// a 1.5 multiplier becomes RoundToInt(15) = 15.
		/// </summary>
		public override int TimeUnitsRequired { get { return Mathf.RoundToInt(base.TimeUnitsRequired * GetTimeCostByOvergrowth(ore.centerTile.overgrowth)); } }
		public override float TotalStaminaModification { get { return base.TotalStaminaModification * GetTimeCostByOvergrowth(ore.centerTile.overgrowth); } }

		[ProtoMember(1)]
		public global::Mine target;

		[ProtoMember(2)]
		public OreType oreType;

		[ProtoMember(3)]
		public bool frustrated;

		[ProtoMember(4)]
		public Ore ore;

		public Mine() { }

		public override void OnClear()
		{
			target = null;
			ore = null;
		}

		/// <summary>
		/// A mine is valid while it exists and has not been razed; the start checks below add
		/// conditions on top of this one.
		/// </summary>
		public static bool IsValidTarget(global::Mine target)
		{
			bool valid = false;

			if(target != null && !target.isRaized)
			{
				valid = true;
			}

			return valid;
		}

		public static bool IsValidStartTarget(global::Mine target)
		{
			bool valid = false;

			// To start, no more than one unit of work time may already be reserved, and the ore
			// must hold at least minWorkTime chunks.
			if(target != null && IsValidTarget(target) && target.reservedWorkTime <= 1 && target.ore.chunks >= Values.follower.minWorkTime)
			{
				valid = true;
			}

			return valid;
		}

		/// <summary>
		/// The overgrowth variants also reject mines with Extreme overgrowth; the AmountIgnored
		/// variants skip the chunk count.
		/// </summary>
		public static bool IsValidStartTargetWithOvergrowth(global::Mine target)
		{
			bool valid = false;
			if(target != null && IsValidStartTarget(target) && target.overgrowth != Tile.Overgrowth.Extreme)
			{
			valid = true;
			}

			return valid;
		}

		public static bool IsValidStartTargetAmountIgnored(global::Mine target)
		{
			bool valid = false;

			if(target != null && IsValidTarget(target) && target.reservedWorkTime <= 1)
			{
				valid = true;
			}

			return valid;
		}

		public static bool IsValidStartTargetAmountIgnoredWithOvergrowth(global::Mine target)
		{
			bool valid = false;
			if(target != null && IsValidStartTargetAmountIgnored(target) && target.overgrowth != Tile.Overgrowth.Extreme)
			{
			valid = true;
			}

			return valid;
		}

		/// <summary>
		/// These delegate instances of the checks above are created once; passing the method group
		/// at each call would build a new delegate every time.
		/// </summary>
		public static Predicate<global::Mine> isValidTarget = IsValidTarget;
		public static Predicate<global::Mine> isValidStartTarget = IsValidStartTarget;
		public static Predicate<global::Mine> isValidStartTargetWithOvergrowth = IsValidStartTargetWithOvergrowth;
		public static Predicate<global::Mine> isValidStartTargetAmountIgnored = IsValidStartTargetAmountIgnored;
		public static Predicate<global::Mine> isValidStartTargetAmountIgnoredWithOvergrowth = IsValidStartTargetAmountIgnoredWithOvergrowth;

		public Mine Set(bool skipIfFailure = false, global::Mine target = null, Ore ore = null, bool frustrated = false)
		{
			this.skipIfFailure = skipIfFailure;

			this.target = target;
			// The ore type comes from the ore and falls back to NoOre when no ore is given.
			oreType = ore != null ? ore.oreType : OreType.NoOre;
			this.ore = ore;
			this.frustrated = frustrated;

			return this;
		}

		protected override Status Begin()
		{
			// When only the ore was supplied, its mine becomes the target.
			if(target == null && ore != null)
			{
				target = ore.mine;
			}

			if(!IsValidTarget(target) || target.isRaized)
			{
				return Status.Failure;
			}

			AssociationList list = AssociationList.Instance;

			switch(oreType)
			{
			case OreType.Metal:
				list.AddBaseWord(Word.Metals);
				list.AddActionCount(AssociationList.ActionCounter.MineMetal);
				// The zero-amount AddResource calls credit nothing; the actual yield is added per
				// tick in Update. NoOre records no words.
				follower.AddResource(Resource.Metal, 0, true, "MINING");
				break;
			case OreType.Gem:
				list.AddBaseWord(Word.Gems);
				list.AddActionCount(AssociationList.ActionCounter.MineGems);
				follower.AddResource (Resource.Gems, 0, true, "MINING");
				break;
			case OreType.Gold:
				list.AddBaseWord(Word.Gold);
				list.AddActionCount(AssociationList.ActionCounter.MineGold);
				follower.AddResource (Resource.Gold, 0, true, "MINING");
				break;
			case OreType.Obsidian:
				list.AddBaseWord(Word.Obsidian);
				list.AddBaseWord(Word.Volcanic);
				list.AddActionCount(AssociationList.ActionCounter.MineObsidian);
				follower.AddResource (Resource.Obsidian, 0, true, "MINING");
				break;
			default:
				break;
			}

			return Status.Running;
		}

		public override Status Update()
		{
			// The action fails as soon as the mine is razed or its overgrowth no longer allows
			// work, even mid-shift.
			if(target.isRaized || !target.CanBeWorkedByOvergrowth())
			{
				return Status.Failure;
			}

			FollowerAnimation anim = follower.followerAnimation;
			if(anim)
			{
				anim.Work();
				anim.SetWorkSpeed(frustrated ? Values.follower.abundanceFrustrationWorkSpeed : 1);
			}

			bool hasTime = UpdateTimeUnits();

			bool mineWork = true;
			// A frustrated follower works slower, and each tick it works the mine only with
			// probability abundanceMineSuccessChance; a missed roll skips target.Work entirely.
			if(frustrated)
			{
				mineWork = UnityEngine.Random.value < Values.follower.abundanceMineSuccessChance;
			}
			bool hasWork = mineWork ? target.Work() : false;

			if(hasWork)
			{
				float multiplyMetalbonus = 1f;
				// Tiers are tested in order 1, 2, 3, and the first active one sets the multiplier
				// to 1.25, 1.5 or 2.
				if(follower.homeCity.CheckFestival(MonumentType.TheSurge, 1.ToMonumentTier()))
				{
					multiplyMetalbonus = 1.25f;
				}
				else if(follower.homeCity.CheckFestival(MonumentType.TheSurge, 2.ToMonumentTier()))
				{
					multiplyMetalbonus = 1.5f;
				}
				else if(follower.homeCity.CheckFestival(MonumentType.TheSurge, 3.ToMonumentTier()))
				{
					multiplyMetalbonus = 2f;
				}

				switch(oreType)
				{
				case OreType.Metal:
					// Example: a per-unit gain of 2, a trait adjust of 0 and a 1.25 multiplier
					// give 2.5; adding 0.5 × mining level 2 = 1 and a tech bonus of 0 gives 3.5
					// metal, and the event reports (int)3.5 = 3. Only metal gets the tech bonus.
					float metalGain = (Values.follower.metalGainPerTimeUnit + follower.homeCity.TraitBonuses.MetalAdjust) * multiplyMetalbonus +
                                        (Values.follower.metalGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining)) + TechTree.Bonuses.MetalMining();
					follower.AddResource(Resource.Metal, metalGain, true, string.Empty, 1f, true);
					EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Metal, (int)metalGain));

					if(follower.homeCity.TraitBonuses.IsFortuneFinders)
					{
						// Fortune finder cities roll once per productive metal tick for a fixed
						// Wealth bonus.
						bool presentFortuneBonus = UnityEngine.Random.value < follower.homeCity.TraitBonuses.FortuneFinderChance;
						if(presentFortuneBonus)
						{
							follower.AddResource(Resource.Wealth, follower.homeCity.TraitBonuses.FortuneFinderAmount, true, string.Empty, 1f, true);
						}
					}
					break;
				case OreType.Gem:
					// Gem, gold and obsidian gains are truncated to whole units before being
					// credited.
					int gemGain = (int)((Values.follower.gemGainPerTimeUnit + follower.homeCity.TraitBonuses.GatherFineResourcesAdjust) * multiplyMetalbonus +
                        Values.follower.gemGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
					follower.AddResource(Resource.Gems, gemGain, true, string.Empty, 1f, true);
					EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Gems, gemGain));
					break;
				case OreType.Gold:
					int goldGain = (int)((Values.follower.goldGainPerTimeUnit + follower.homeCity.TraitBonuses.GatherFineResourcesAdjust) * multiplyMetalbonus +
                        Values.follower.goldGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
					follower.AddResource(Resource.Gold, goldGain, true, string.Empty, 1f, true);
					EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Gold, goldGain));
					break;
				case OreType.Obsidian:
					int obsidianGain = (int)((Values.follower.obsidianGainPerTimeUnit + follower.homeCity.TraitBonuses.GatherFineResourcesAdjust) * multiplyMetalbonus +
                        Values.follower.obsidianGainPerExpertiseBonus * follower.homeCity.cProps.expertise.GetLevel(ExpertiseType.Mining));
					follower.AddResource(Resource.Obsidian, obsidianGain, true, string.Empty, 1f, true);
					EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.Obsidian, obsidianGain));
					break;
				}
			}

			bool hasEnoughStorage = false;

			// A frustrated shift runs out its full time even on ticks where nothing was mined. A
			// normal shift stops as soon as time runs out or a Work call yields nothing.
			if(frustrated)
			{
				if(hasTime)
				{
					return Status.Running;
				}
				else
				{
					return Status.Success;
				}
			}
			else
			{
				if(hasTime && hasWork && !hasEnoughStorage)
				{
					return Status.Running;
				}
				else
				{
					return Status.Success;
				}
			}
		}

		protected override void End()
		{
			// A target whose ore is down to minWorkTime chunks or fewer reveals the home city's
			// Surplus trait.
			if(target != null && target.ore != null && target.ore.chunks <= Values.follower.minWorkTime)
			{
				follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Surplus);
			}
			if(follower.island.HasNoOre())
                EventManager.Invoke(GameEvents.ResourceEvent.ResourceRecived(GameEvents.ResourceEvent.ResourceType.IslandOutOfOre, 1));
		}

		/// <summary>
		/// None and any unlisted value give 1; Extreme shares the Moderate multiplier.
		/// </summary>
		public static float GetTimeCostByOvergrowth(Tile.Overgrowth growth)
		{
			switch(growth)
			{
			case Tile.Overgrowth.None:
				break;
			case Tile.Overgrowth.Slight:
				return Values.map.slightOvergrowthWorkTimeMultiplier;
			case Tile.Overgrowth.Moderate:
			case Tile.Overgrowth.Extreme:
				return Values.map.moderateOvergrowthWorkTimeMultiplier;
			default:
				break;
			}

			return 1;
		}

		public override ITarget GetTarget()
		{
			return target;
		}
	}
}
