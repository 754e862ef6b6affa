/*
 * Each frame, updates the home hut of every follower that has one, setting two flags. The word
 * highlight is on when the follower matches the condition of the hovered or the current
 * commandment. The target highlight is on when either foundation's action, paired with either
 * foundation's target, selects the follower. OnDisable turns both flags off.
 */
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// The script responsible for highlighting followers of cities appropriately when the player hovers over commandments.
/// </summary>
public class WordHighlight : MonoBehaviour {

    [SerializeField]
    Map map;
    [SerializeField]
    CommandmentManager cmdManager;

    public WordHighlight ()
    {
    }

    void OnDisable ()
    {
        // The count is read once before the loop, so the loop expects the follower list to keep
        // its size while it runs.
        for (int l = map.followers.Count, i = 0; i < l; i++) {
            Follower follower = map.followers [i];
            Hut hut = follower.homeHut;
			// Both flags are cleared because Update stops running once the component is disabled,
			// and without this step huts would stay lit.
			if (hut)
				hut.HighlightHut (Hut.HighlightedBy.WordHighlight, false);
			if (hut)
				hut.SetTargetHighlightActive (false);
        }
    }

    void Update ()
    {
        Word hoverWord = cmdManager.hoverFoundation.condition;
        Word currentWord = cmdManager.currentFoundation.condition;
        for (int l = map.followers.Count, i = 0; i < l; i++) {
            Follower follower = map.followers [i];
			if (follower.homeHut) {
                follower.homeHut.HighlightHut (Hut.HighlightedBy.WordHighlight, follower.IsApplicable (hoverWord) || follower.IsApplicable (currentWord));
                // All four action/target pairings are checked, so a follower counts as a target
                // even when the action and the target come from different foundations.
                follower.homeHut.SetTargetHighlightActive (CommandmentFoundation.FollowerIsTarget (cmdManager.hoverFoundation.action, cmdManager.hoverFoundation.target, follower) || CommandmentFoundation.FollowerIsTarget (cmdManager.currentFoundation.action, cmdManager.currentFoundation.target, follower) || CommandmentFoundation.FollowerIsTarget (cmdManager.hoverFoundation.action, cmdManager.currentFoundation.target, follower) || CommandmentFoundation.FollowerIsTarget (cmdManager.currentFoundation.action, cmdManager.hoverFoundation.target, follower));
            }
        }
    }
}
