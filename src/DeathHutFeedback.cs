using UnityEngine;

/// <summary>
/// Feedback for the cities' death huts, held by FeedbackControls beside the follower huts' feedback.
/// </summary>
public class DeathHutFeedback : MonoBehaviour
{
}
