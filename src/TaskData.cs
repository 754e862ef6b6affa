using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Remembers which things have happened before in this world, so the tech tree's tasks hear about
/// each kind only the first time (a kind of commandment, an expertise type at max level, an
/// animal type appreciated, a word praised), and about a city becoming overpopulated.
/// </summary>
[ProtoContract]
public class TaskData : MonoBehaviour
{
    private static TaskData instance;
    public static TaskData Instance { get { return instance; } }

    [ProtoMember(1, OverwriteList = true)]
    private List<string> commandmentTypes = new List<string>();
    [ProtoMember(2, OverwriteList = true)]
    private List<ExpertiseType> maxLevelExpertiseTypes = new List<ExpertiseType>();
    [ProtoMember(3, OverwriteList = true)]
    private List<AnimalType> appreciatedAnimalTypes = new List<AnimalType>();
    [ProtoMember(4, OverwriteList = true)]
    private List<Word> praisedWords = new List<Word>();
    /// <summary>
    /// Cities reported overpopulated and not yet relieved since.
    /// </summary>
    [ProtoMember(5, OverwriteList = true)]
    private List<City> overpopulatedCities = new List<City>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void FirstCommandmentOfType(Commandment commandment)
    {
        var foundation = commandment.CurrentFoundation;
        string type = string.Format("{0}|{1}|{2}", (int)foundation.condition, (int)foundation.action, (int)foundation.target);
        if (commandmentTypes.Contains(type)) return;

        commandmentTypes.Add(type);
        EventManager.Invoke(GameEvents.CommandmentEvent.OnCommandmentEvent(GameEvents.CommandmentEvent.CommandmentEvntType.UniqueCommandment));
    }

    public void IsFirstMaxLevelOfExpertiseType(ExpertiseType type)
    {
        if (maxLevelExpertiseTypes.Contains(type)) return;

        maxLevelExpertiseTypes.Add(type);
        EventManager.Invoke(GameEvents.CityEvent.OnUniqueExpertiseMaxLevel());
    }

    public void IsFirstApriciatedAnimalOfType(AnimalType type)
    {
        if (appreciatedAnimalTypes.Contains(type)) return;

        appreciatedAnimalTypes.Add(type);
        EventManager.Invoke(GameEvents.AnimalEvent.OnAnimalEvent(GameEvents.AnimalEvent.AnimalEvntType.uniqueApriciated));
    }

    public void WordPraisedForFirstTime(Word word)
    {
        if (praisedWords.Contains(word)) return;

        praisedWords.Add(word);
        EventManager.Invoke(GameEvents.FollowerEvent.PraisedUnique());
    }

    /// <summary>
    /// A birth that leaves the city overpopulated is reported once, until the city has room again.
    /// </summary>
    public void OnBabyBorn(City city)
    {
        if (!city.IsOverpopulated)
        {
            overpopulatedCities.Remove(city);
            return;
        }
        if (overpopulatedCities.Contains(city)) return;

        overpopulatedCities.Add(city);
        EventManager.Invoke(GameEvents.CityEvent.Overpopulated());
    }
}
