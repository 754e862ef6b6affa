/*
 * Holds four editor-set flags under a "Keep in" heading, all starting true.
 */
using UnityEngine;

public class SpecificBuild : MonoBehaviour
{
    [Header("Keep in")]
    public bool normalBuild = true;
    public bool steamBuild = true;
    public bool developmentBuild = true;
    public bool editor = true;
}
