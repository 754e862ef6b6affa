/*
 * Moves a follower and its children from their home city into another city in one step.
 * FilterCities narrows candidate cities against commandment foundations, and IsValidTarget checks
 * for room. Set stores the city, the reserved hut tile and the follower whose migration is
 * tracked. Begin rehomes the follower, its hut and its children, then posts a bulletin. If Begin
 * never completes the move, End or OnSkipped hands the reserved tile back and clears the
 * migration.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class Move : FollowerAction
	{
		public override FollowerActionType Type { get { return FollowerActionType.Move; } }

		[ProtoMember(1)]
		public City targetCity;

		[ProtoMember(3)]
		public Tile targetTile;

		[ProtoMember(4)]
		bool successfullMove;
		[ProtoMember(5)]
		Follower movingInFollower;

		public Move() { }

		public override void OnClear()
		{
			targetCity = null;
			movingInFollower = null;
			successfullMove = false;
		}

		/// <summary>
		/// One random roll per call picks the mode: at or above lookForAnyCityChance, a city is
		/// kept if it matches any foundation; otherwise it must match all of them. A city matching
		/// a NotMigrate foundation is always removed. With no foundations, the any-mode removes
		/// every city and the all-mode keeps every city.
		/// </summary>
		public static void FilterCities(IList<City> cities, ICollection<CommandmentFoundation> foundations)
		{
			bool itemInMap = UnityEngine.Random.value >= Values.map.lookForAnyCityChance;
			bool filterForSuitable = !itemInMap;
			for (int i = 0; i < cities.Count; i++)
			{
				bool isSuitable = true;
				bool foundApplicable = false;
				bool containsExclusion = false;
				foreach(CommandmentFoundation found in foundations)
				{
					City city = cities[i];

					bool thisIsApplicable = city.IsApplicable(found.target);

					if(thisIsApplicable)
					{
						foundApplicable = true;
					}
					else
					{
						isSuitable = false;
					}

					if(found.action == Verb.NotMigrate && thisIsApplicable)
					{
						containsExclusion = true;
						break;
					}
				}

				if( (itemInMap && !foundApplicable) || (filterForSuitable && !isSuitable) || containsExclusion )
				{
					// Decrementing i after the removal keeps the loop on the element that shifted
					// into this slot.
					cities.RemoveAt(i--);
				}
			}
		}

		public static bool IsValidTarget(City target)
		{
			return target && target.followers.Count < Values.map.followerCap && target.CanAddFollowers;
		}

		public Move Set(bool skipIfFailure = false, City targetCity = null, Tile targetTile = null, Follower movingInFollower = null)
		{
			this.skipIfFailure = skipIfFailure;

			this.targetCity = targetCity;
			this.targetTile = targetTile;
			this.movingInFollower = movingInFollower;

			return this;
		}

		[ProtoBeforeSerialization]
		void OnSerialize()
		{
			if(!targetCity)
			{
				targetCity = null;
			}
		}

		protected override Status Begin()
		{
			if(targetCity == null || targetCity.FollowerCapReached)
			{
				return Status.Failure;
			}

			City formerCity = follower.homeCity;
			TileDomain domain = follower.homeCity.followerDomain;
			// The old hut tile is handed back to the former city's domain before the follower's
			// home changes.
			domain.ReturnFreeHutTile(follower.homeTile);

			formerCity.RemoveFollower(follower);
			follower.homeHut.DisableAllDecor();

			follower.homeCity = targetCity;

			follower.homeCity.cProps.cityTraits.TriggerReveal(Need.Esteem);

			follower.Migration = Smooth.Algebraics.Option<Migration>.None;

			targetCity.AddFollower(follower);

			if(follower.children.Count > 0)
			{
				// Children's baby tiles go back to the old hut before the hut is moved and
				// re-initialised; the second loop takes fresh tiles from the new hut after Init.
				for (int i = 0; i < follower.children.Count; i++)
				{
					follower.children[i].SetCity (targetCity);
					follower.children[i].myParent.homeHut.ReturnBabyTile (follower.children[i].myHomeTile);
				}
			}
			follower.homeTile = targetTile;

			follower.homeHut.transform.position = follower.homeTile.point;

			follower.homeHut.Init();

			if(follower.children.Count > 0)
			{
				for (int i = 0; i < follower.children.Count; i++)
				{
					ChildData child = follower.children[i];
					child.thisChildFollower.transform.SetParent (follower.homeCity.transform);
				
					Order order = Order.Create().SetAndClear(Task.DoNothing);
						order.AddAction(Action.Create<Wait>().Set());
					
					// Only children that can move out are queued as grown children in the new
					// city, but every child is reactivated and placed on a new baby tile.
					if(child.CanMoveOut)
					targetCity.EnqueueGrownChild (child);
					child.thisChildFollower.gameObject.SetActive(true);
					child.SetParent (follower);
					child.myHomeTile = follower.homeHut.TakeBabyTile();
					child.thisChildFollower.transform.position = child.myHomeTile.point;
					child.migrating = false;
				}
			}
			follower.ActivateMoveCooldown();

			// This flag is set only after all rehoming steps, so FailCleanup does nothing once the
			// move has happened.
			successfullMove = true;
            BulletinBoard.instance.AddMessage(new BulletinMessage(
                BulletinMessage.MessageCategory.Follower,
                KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TITLE")),
                KeyString.FromParams(KeyString.Text(follower.GetFollowerNameWithIndex()),
                        KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TEXT1"),
                                KeyString.Text(formerCity.CityName), KeyString.Key("BULLETIN_MSG_FOLLOWERMIGRATION_TEXT2"),
                        KeyString.Text(follower.homeCity.CityName), KeyString.Text(".")),
                follower.homeCity.citySymbolSprite, BulletinBoard.instance.citySymbolSpriteSize,
                follower.SelectAndSnapTo,
                GlobalSFXStore.StoreUI.notificationNeutral,
                BulletinMessage.MsgType.NotImportant));

            formerCity.CheckLowPop();

			follower.thoughtCollection.UnTriggerThought(ThoughtTrigger.ExcitedOceanJourney);
			return Status.Success;
		}

		protected override void End()
		{
			base.End ();

			FailCleanup ();
		}

		protected override void OnSkipped()
		{
			base.OnSkipped();

			FailCleanup ();
		}

		void FailCleanup()
		{
			// FailCleanup runs from both End and OnSkipped; the reserved tile is returned to the
			// target city only when the move did not complete.
			if(!successfullMove && targetCity != null)
			{
				targetCity.followerDomain.ReturnFreeHutTile(targetTile);
				movingInFollower.Migration = Smooth.Algebraics.Option<Migration>.None;
			}
		}

		public override ITarget GetTarget()
		{
			return targetCity;
		}
	}
}
