/*
 * Holds tuning values for weather, season timing and snow clouds as an asset created from the
 * Values menu; the season logic reads it through the static values accessor on SeasonManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "SeasonValues", menuName = "Values/Season Values", order = 6)]
public class SeasonValues : ScriptableObject
{
    [Header("Weather")]
    [Tooltip("What's the (1 out of n) chance for a cloud spawning at each age update during normal season?")]
    public int cloudChanceNormal;

    [Tooltip("What's the (1 out of n) chance for a cloud spawning at each age update during rain season?")]
    public int cloudChanceRain;

    [Tooltip("How many age updates are there between potential wind direction change (random number between min and max)?")]
    public MinMaxInt agesBetweenWindDirectionChange;

	[Space]
    [Tooltip("How much chance in percent does every rain period have to release extra water?")]
    [Range(0f, 1f)]
	public float heavyRainChance;

    [Header("Snowy Mountains")]
    [Header("(the following variables cannot be changed while the game is running, aka the game needs to be restarted for these to take effect)")]
    public Material snowCloudSharedMaterial;
    public List<SnowCloud> snowCloudPrefabs;
    public List<SnowCloud> superSnowCloudPrefabs;
    public float snowCloudSpawnHeight;
    [Space]
    [Tooltip("On what period each cycle does the season change to Rain/Dry?")]
    [Range(0, 8)]
    public int startPeriodSeasonChange = 3;
    [Tooltip("How many periods does a dry/rain season last?")]
	public int periodsSeasonDuration = 3;
    [Range(0.1f, 1f)]
    public float snowCloudDensity = 0.4f;
    [Range(-50f, 50f)]
    public float superSnowCloudScale = 2.0f;
    public float snowCloudSpawnTime = 100f;
    public float snowCloudDespawnTime = 100f;
    [Header("(the following variables can be changed while the game is running)")]
    [Range(-10f, 60f)]
    public float snowCloudHeight = 0.5f;
    [Range(0f, 2)]
    public float snowCloudScaleDistribution = 0.5f;
    [Range(0f, 2)]
    public float snowCloudWiggleAmount = 0.5f;
    [Range(0f, 2)]
    public float snowCloudWiggleSpeed = 0.5f;
    [Range(0f, 2)]
    public float snowCloudSpawnSpread = 0.1f;
    public Color snowCloudSmallColor = Color.white;
    public Color snowCloudBigColor = Color.grey;

    [Space]
    public MinMaxFloat snowyTileHeightTransition = new MinMaxFloat(14.0f, 18.0f);
}
