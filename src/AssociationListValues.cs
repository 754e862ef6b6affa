/*
 * Settings asset for AssociationList: the delay range between attempts, per-action counts that add
 * target words, middle-phrase keys, the removal cost, and the chance to try recent verbs first.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AssociationListValues", menuName = "Values/AssociationList")]
public class AssociationListValues : ScriptableObject
{
	/// <summary>
	/// x is the shortest and y the longest wait, in seconds of game time.
	/// </summary>
	public Vector2 minMaxAssociationDelay;
	[Header("NUM ACTIONS TO ADD TO TARGET LIST")]
	public int actionMineMetal;
	public int actionMineGold;
	public int actionMineGems;
	public int actionMineObsidian;
	public int numDeaths;
	public int actionPickBerries;
	public int actionFishing;
	public int actionSocialising;
	public int actionBuildFarm;
	public int actionAntelope;
	public int actionHyena;
	public int actionOstrich;
	public int actionHippo;
	public int actionLion;
    
	[Header("MIDDLE WORD KEYS")]
	public string[] middleKeys;

    [Header("COSTS")]
    public int removeAssociationInfluenceCost;

    [Range (0f, 1f)]
    public float chanceToAssociateUsedVerbsFirst = 0.5f;
}
