/*
 * Holds a serializable list of tutorial-flag conditions, each pairing a flag with the state it
 * must have. These are checked against TutorialFlags.IsSet, where either all must match or one
 * match is enough.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[System.Serializable]
public class FlagRequirements {
    public enum RequirementState {
        All,
        Any
    }

    [System.Serializable]
    public class FlagRequirement {
        public TutorialFlags.Flag flag;
        public bool on = true;
    }

    public RequirementState state = RequirementState.All;
    public List<FlagRequirement> requirements = new List<FlagRequirement>();

    public bool HasRequirements {
        get {
            return requirements.Count > 0;
        }
    }

    public bool RequirementsMet()
    {
        // An empty list counts as met in both modes, even under Any, where the loop alone would
        // return false.
        if ( requirements.Count == 0 )
            return true;

        if ( state == RequirementState.All ) {
            foreach ( FlagRequirement req in requirements ) {
                if ( TutorialFlags.IsSet( req.flag ) != req.on )
                    return false;
            }
            return true;
        }
        else if ( state == RequirementState.Any ) {
            foreach ( FlagRequirement req in requirements ) {
                if ( TutorialFlags.IsSet( req.flag ) == req.on )
                    return true;
            }
            return false;
        }

        return false;
    }

    public override string ToString ()
    {
        string desc = "Flag Requirements:";
        for ( int i = 0; i < requirements.Count; ++i ) {
            var r = requirements[i];
            // For flags X (on) and Y (off) this builds "Flag Requirements: X:True, Y:False": the
            // first entry is preceded by a space, later ones by a comma and space.
            desc += string.Format ( "{0}{1}:{2}", i == 0 ? " " : ", ", r.flag, r.on );
        }
        return desc;
    }
}
