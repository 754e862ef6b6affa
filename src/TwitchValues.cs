/*
 * Asset holding the yes-ratio thresholds that classify a vote result as liked or disliked.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TwitchValues", menuName = "Values/Twitch Values", order = 0)]
public class TwitchValues : ScriptableObject {
    [Header("Vote result thresholds.")]
    [Tooltip("How large the ratio of yes votes to total votes needed for liked.")]
    public float likedThreshold = 0.55f;
    [Tooltip("How large the ratio of yes votes to total votes needed for unliked.")]
    public float dislikedThreshold = 0.45f;
}
