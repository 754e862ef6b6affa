/*
 * Creates a new follower and the hut they live in at once, all inside Begin. The follower gets a
 * starting food stock, a birth number, an age and stamina, and is registered with its city and the
 * map. A bulletin message then announces the birth. When a parent is given, the parent pays for
 * the child's food.
 */
using System;
using ProtoBuf;
using UnityEngine;

namespace Sylatro.Actions
{
	[ProtoContract]
	public class CreateNewFollower : Action
	{
		[ProtoMember(1)]
		City newHomeCity;
		[ProtoMember(2)]
		Tile newHomeTile;
        [ProtoMember(3)]
        int newFollowerAge;
        [ProtoMember(4)]
        Follower parentFollower;

		public CreateNewFollower() {}

		/// <summary>
		/// The target argument is not stored; only the home tile, city, parent and age are kept.
		/// </summary>
		public CreateNewFollower Set(bool skipIfFailure = false, int timeUnitsAvailable = 0, Tile target = null, Tile homeTile = null, City homeCity = null,
            Follower parent = null, int age = 0)
		{
			this.skipIfFailure = skipIfFailure;
			SetTimeUnits(timeUnitsAvailable);
			newHomeTile = homeTile;
			newHomeCity = homeCity;
            parentFollower = parent;
            newFollowerAge = age;
			return this;
		}

		public override void OnClear()
		{
			newHomeCity = null;
			newHomeTile = null;
            parentFollower = null;
		}

		protected override Status Begin()
		{
			Tile homeTile = newHomeTile;
			// Raises the city's birth event before anything is spawned.
			newHomeCity.BirthEvent();
			Map map = Map.current;
			CommandmentManager commandmentManager = map.cmdManager;
			Follower newFollower = PrefabHelper.Spawn<Follower>(map.followerPrefab, newHomeCity.transform);
			// The hut is placed at the home tile's point and parented under the city transform,
			// like the follower.
			Hut newHut = PrefabHelper.Spawn<Hut>(map.followerHutPrefab, homeTile.point, Quaternion.identity, newHomeCity.transform);

			float f = Values.follower.foodBirthStart;
			if (parentFollower != null) {
				// The parent gives half its food plus a small margin: a parent with 10 food hands
				// over 5.005, and the child starts with that amount.
				f = (parentFollower.food + 0.01f) * 0.5f;
				parentFollower.SpendResource(Resource.Food, f, false, "MOVE IN PRESENT");
			}
			newFollower.Initialize(newHomeCity, 
				                   homeTile,
			                       newHut,
			                       map, 
			                       commandmentManager,
			                       newHomeCity.feedbackControls,
                                   f, newFollower.hunger, Values.follower.hungerMax, ++newHomeCity.numberOfBirthedFollowers, newFollowerAge
				                  );

			// New followers start at 70% of their maximum stamina.
			newFollower.SetStamina(newFollower.MaxStamina * 0.7f);
			newHomeCity.fillerHuts.ActivateFillerHutGroupByParentTile(homeTile, true);
			newHomeCity.AddFollower(newFollower);
			map.followers.Add(newFollower);
			// The hut is initialised only after the follower has been added to the city and the
			// map's list.
			newHut.Init();

			BulletinBoard.instance.AddMessage(new BulletinMessage(
				BulletinMessage.MessageCategory.Follower,
				KeyString.FromParams(KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TITLE")),
				KeyString.FromParams(KeyString.Text(newFollower.CurrentName), KeyString.Key("BULLETIN_MSG_NEWFOLLOWER_TEXT"), KeyString.Text(newHomeCity.CityName), KeyString.Text(".")),
				BulletinBoard.instance.followerSprite,
				BulletinBoard.instance.followerSpriteSize,
				newFollower.SelectAndSnapTo,
				GlobalSFXStore.StoreUI.notificationNeutral,
				BulletinMessage.MsgType.NotImportant
			));

			return Status.Running;
		}

		public override ITarget GetTarget()
		{
			return null;
		}
	}
}
