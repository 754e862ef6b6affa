/*
 * Marks the place where a follower died and counts down until that spot is freed. Initialize
 * records the city, tile, cause and duration, builds a localized tooltip, spawns a separate
 * death-icon remnant, and raises an event flagging the tile's district as razed. AddTime lowers
 * the duration once per call; at zero it returns the hut tile to the city, clears cause-specific
 * tutorial flags and destroys the hut. After loading, OnDeserialized respawns the icon and
 * rebuilds the tooltip only if none was saved. Invisible huts hand their tile back at once and
 * hide their child objects.
 */
using System;
using UnityEngine;
using Smooth.Collections;

using Smooth.Slinq;
using ProtoBuf;

[ProtoContract]
public class DeathHut : MonoBehaviour
{
    /// <summary>
    /// The local position is serialized through this property, so saving reads it from the
    /// transform and loading writes it straight back.
    /// </summary>
    [ProtoMember(1)] private Vector3 objectPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }
    [ProtoMember(6, AsReference = true)] public Tile tile { get; private set; }
    [NonSerialized][ProtoMember(4)] public CauseOfDeath causeOfDeath;
    [ProtoMember(5)] private int duration;
    [ProtoMember(7, AsReference = true)] private City city;
    [ProtoMember(8)] private Vector3 followerDeathPosition;

    [SerializeField] private GameObject followerDeathIconPrefab;
    /// <summary>
    /// Saved so that names given at creation survive loading, since regenerating afterwards has no
    /// names to use.
    /// </summary>
    [ProtoMember(9)] private string tooltipString;

    [ProtoMember(10)] private bool invisible;

    public static DeathHut Create(SerializationContext context)
    {
        SaveDataContext saveContext = (SaveDataContext)context.Context;
        return PrefabHelper.Spawn<DeathHut>(saveContext.map.deathHutPrefab, saveContext.map.deathHutFolder);
    }

    public void Initialize(City setCity, Tile setTile, CauseOfDeath setCauseOfDeath, int setDuration, Vector3 followerDeathPosition, string followerName, string killingFollowerName, bool invisible = false)
    {
        city = setCity;
        tile = setTile;
        causeOfDeath = setCauseOfDeath;
        duration = setDuration;
        this.followerDeathPosition = followerDeathPosition;
        this.invisible = invisible;

        // city must be non-null here, because its CityName is read before the tooltip is built.
        GenerateTooltipString(followerName, city.CityName, killingFollowerName);

        SummonFollowerDeathIcon();

        // Announces that the district containing this tile is razed, using the city's district
        // index for the tile.
        EventManager.Invoke<GameEvents.CityDistrictEvent>(new GameEvents.CityDistrictEvent() {
            city = city, district = new CityDistrict {
                index = city.followerDomain.DistrictTileIndex(tile).value,
                state = CityDistrictState.Razed
            } });

        if(invisible)
            makeInvisible();
    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        // The tooltip is regenerated only when empty, because regeneration without names yields
        // the generic follower-plus-cause form.
        if (string.IsNullOrEmpty(tooltipString))
            GenerateTooltipString(null, null, null);

        SummonFollowerDeathIcon();

        if (invisible)
            makeInvisible();
    }

    /// <summary>
    /// The icon is spawned into the map's death folder rather than as a child, so makeInvisible
    /// does not hide it.
    /// </summary>
    public void SummonFollowerDeathIcon()
    {
        DeathIconRemnant deathIconRemnant = PrefabHelper.Spawn<DeathIconRemnant>(followerDeathIconPrefab, followerDeathPosition, Quaternion.identity, Map.current.deathFollowerFolder);
        deathIconRemnant.SetDuration(duration);
        deathIconRemnant.TooltipString = TooltipString;
    }

    private void GenerateTooltipString(string followerName, string cityName, string killingFollower)
    {
        // The full form needs both names. The cause key is built from the upper-cased enum name,
        // so KilledByLion looks up DEATHCAUSE_KILLEDBYLION.
        if (!string.IsNullOrEmpty(followerName) && !string.IsNullOrEmpty(cityName))
        {
            tooltipString = string.Format("{0} {1} {2} {3}", followerName, LocalizationUtility.GetTextValue("FOLLOWERCITY_IN"), cityName, LocalizationUtility.GetTextValue("DEATHCAUSE_" + causeOfDeath.ToString().ToUpper()));
            if (!string.IsNullOrEmpty(killingFollower))
            {
                // The killer's name is appended directly, with no separator added here.
                tooltipString += killingFollower;
            }
            else if (causeOfDeath == CauseOfDeath.Cannibalized || causeOfDeath == CauseOfDeath.KilledByFollower)
            {
                tooltipString += LocalizationUtility.GetTextValue("DEATHHUT_ANOTHER_FOLLOWER");
            }
        }
        else
        {
            tooltipString = string.Format("{0} {1}", LocalizationUtility.GetTextValue("FOLLOWER_SINGULAR"), LocalizationUtility.GetTextValue("DEATHCAUSE_" + causeOfDeath.ToString().ToUpper()));
        }
    }

    public string TooltipString
    {
        get
        {
            return tooltipString;
        }
    }

    /// <summary>
    /// Call once per time unit; the result is true only on the call that destroys the hut, so a
    /// duration of 3 gives false, false, true.
    /// </summary>
    public bool AddTime()
    {
        if (--duration == 0)
        {
            // Invisible huts skip this step, because makeInvisible already returned the tile.
            if (city && city.followerDomain != null && !invisible)
                city.followerDomain.ReturnFreeHutTile(tile);

            if (causeOfDeath == CauseOfDeath.Cannibalized)
                TutorialFlags.Clear(TutorialFlags.Flag.FollowerCannibalized);

            if (causeOfDeath == CauseOfDeath.KilledByLion || causeOfDeath == CauseOfDeath.KilledByHyena || causeOfDeath == CauseOfDeath.KilledByHippo)
                TutorialFlags.Clear(TutorialFlags.Flag.FollowerDiedByAnimal);

            // Destroy takes effect at the end of the frame; the true result tells the caller to
            // drop its reference.
            Destroy(gameObject);
            return true;
        }
        return false;
    }

    private void makeInvisible()
    {
        if (city && city.followerDomain != null)
            city.followerDomain.ReturnFreeHutTile(tile);

        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(false);
    }
}
