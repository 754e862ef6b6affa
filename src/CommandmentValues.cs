/*
 * Holds designer-tuned commandment settings as a Unity asset that can be created from the Assets
 * menu: association timing and chance, city checks, priority, life force, condemnation, and GUI
 * sprites and colors. Other code reads the public fields directly. The methods resolve a Word or
 * Verb to its sprite, an alignment to a color, and a word to the weighted words it can turn into,
 * each by a linear scan over the serialized arrays and lists.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

[CreateAssetMenu(fileName = "CommandmentValues", menuName = "Values/Commandment Values", order = 2)]
public class CommandmentValues : ScriptableObject {

    [Header ("interpretations")]
    [Tooltip ("How long does it take (in seconds) for an original commandment to be associated (randomized between min and max)?")]
    public MinMaxFloat timeUntilAssociateOriginal;

    [Tooltip ("How long does it take (in seconds) for an associated commandment to be associated (randomized between min and max)?")]
    public MinMaxFloat timeUntilAssociateAssociated;

    [Tooltip ("When followers create associations, what words turn into what words?")]
    [FormerlySerializedAs("assoaciableWordsNoWeights")]
    public  WordAssociation[] assoaciableWords;

	[Header ("CHANCE OF INTERPERTATION")]
	[Range (0, 1)]
	public  float chanceOfHappeningPercent;
	[Range (0, 1)]
	public  float percentageModifierBasedOnFaith;

    [Header ("City")]
    [Tooltip ("How many steps outside the city is included during checking if a city is applicable for things such as metals?")]
    public int cityRadiusForCheck;

    [Tooltip ("How many instances are required when checking if a city is applicable for things such as metals?")]
    public int propertyRequiredForCheck;

    [Tooltip ("How many instances of buildings are required when checking if a city is applicable for things such as farms?")]
    public int buildingsRequiredForCheck;

    [Header ("GUI")]
    [Header("Backgrounds")]
    public  Sprite wordBackgroundSprite;
    public  Sprite associationBackgroundSprite;
    public  Sprite undiscoveredFillBackgroundSprite;

    [Header("Empty")]
    public  Sprite wordEmptySprite;
    public Sprite verbEmptySprite;
    public Sprite verbUndiscoveredSlotSprite;
    public  Sprite associationEmptySprite;
    public Sprite wordEmptyLightSprite;
    public Sprite wordUndiscoveredSlotSprite;

    [Header("Shadow")]
    public Sprite wordShadowSprite;
    public Sprite verbShadowSprite;

    [Header("Words")]
    public List<WordSpritePair> wordSprites; 

    [Header ("Verbs")]
    public List<VerbSpritePair> verbSprites; 

    
    [Header ("Judgement Sprites")]
    public  Sprite likeSprite;
    public  Sprite indifferentSprite;
    public  Sprite dislikeSprite;

    [Header ("Colors")]
    public  Color positiveColor;
    public  Color neutralColor;
    public  Color negativeColor;

    [Header ("NUM COMMANDMENTS TO HAVE ACTIVE IN X COMMANDMENTS FOR Y CYCLES TASK")]
    public  int numCommandmentsForTask;

    [Header("Commandment Priority")]
    [Tooltip("How much will the original state of a commandment affect action priority? This number is added to the priority of commandment-specific actions.")]
    public float commandmentPrio = 2;
    [Tooltip("How much will an association of a commandment affect action priority (randomized between min and max)? This number is added to the priority of commandment-specific actions.")]
    public MinMaxFloat associationPrio = new MinMaxFloat(0.5f, 2);

    [Header("Life Force")]
    [Tooltip("How many times does a commandment need to be associatied for it to be removed as a base?")]
    public int commandmentLifeForceBase = 2;
    [Tooltip("How many times does a commandment need to be associatied for it to be removed extra per city?")]
    public int commandmentLifeForcePerCity = 1;
    [Tooltip("The maximum amount of times a commandment needs to be associatied for it to be removed")]
    public int commandmentLifeForceMax = 8;

    [Header("Condemn Commandment")]
    [Range(1f, 10f)]
    [Tooltip("By what number is the association timer multiplied with when condemned? (the higher, the faster it goes)")]
    public float condemnAssociationSpeed = 1.5f;
    [Range(0f, 1f)]
    [Tooltip ("How close to the association is a preview shown of the upcoming change? (0 = exactly at change, 1 = from the beginning)")]
    public float showAssociationThreshold = 0.3f;

    [Header("Dead commandments")]
    [Tooltip("How many dead commandments are stored.")]
    public int deadCommandmentCount = 10;

    [Serializable]
    public class WordAssociation {
        /// <summary>
        /// OptionalField lets .NET serialization formatters read data that lacks this field.
        /// </summary>
        [OptionalField]
        public  string name;
        public  Word word;
        public  AssociablesWeighted[] associablesW;

    }
		
    [Serializable]
	public struct AssociablesWeighted {
        public  Word word;
        /// <summary>
        /// The Range attribute only limits editing in the inspector; values set from code are not
        /// clamped.
        /// </summary>
        [Range (0, 10)]
        public  int weight;
	}

    [Serializable]
    public struct VerbSpritePair
    {
        public  Verb verb;
        public  Sprite sprite;
    }

    [Serializable]
    public struct WordSpritePair
    {
        public  Word word;
        public  Sprite sprite;
    }

    /// <summary>
    /// Searches wordSprites for a pair whose word equals the argument and returns its sprite. When
    /// none matches, it logs an error naming the word, its runtime type and this asset's type, then
    /// returns null, so callers must handle a missing sprite.
    /// </summary>
    public Sprite WordSprite(Word word)
    {
        return wordSprites.AsEnumerable().Find(pair => pair.word == word).Select(pair => pair.sprite).FromMaybe(() =>
        {
            Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}", word.ToString(), word.GetType().ToString(), GetType().ToString());
            return null;
        });
    }

    /// <summary>
    /// Same lookup as WordSprite but over verbSprites, with the same error log and null result when
    /// the verb has no entry.
    /// </summary>
    public Sprite VerbSprite(Verb verb)
    {
        return verbSprites.AsEnumerable().Find(pair => pair.verb == verb).Select(pair => pair.sprite).FromMaybe(() =>
        {
            Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}", verb.ToString(), verb.GetType().ToString(), GetType().ToString());
            return null;
        });
    }

    /// <summary>
    /// Any alignment value other than the three handled cases falls through to white.
    /// </summary>
    public Color GetColorByAlignment(TraitAlignment alignment) {
        switch (alignment) {
            case TraitAlignment.Neutral:
                return neutralColor;
            case TraitAlignment.Positive:
                return positiveColor;
            case TraitAlignment.Negative:
                return negativeColor;
        }
        return Color.white;
    }

    /// <summary>
    /// Returns the weighted array of the first entry whose word matches and stops there, even if
    /// later entries share the word; returns null when none matches.
    /// </summary>
    public AssociablesWeighted[] GetAssociableWeightedOfWord(Word word) {
        foreach (var pair in assoaciableWords) {
            if (pair.word == word) return pair.associablesW;
        }

        return null;
    }


    /// <summary>
    /// Appends to the caller's list without clearing it, taking words from every matching entry and
    /// ignoring weights. For example, two entries for word A holding [B, C] and [C] add B, C, C, so
    /// duplicates are possible. An unmatched word leaves the list unchanged.
    /// </summary>
    public void GetAssociableWords(Word word, List<Word> list) {
        foreach (var pair in assoaciableWords) {
            if (pair.word == word) {
                foreach (var weighted in pair.associablesW) {
                    list.Add(weighted.word);
                }
            }
        }
    }
}
