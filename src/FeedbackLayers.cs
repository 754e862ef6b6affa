/*
 * An editor-creatable asset listing FeedbackLayer entries, empty by default.
 */
using UnityEngine;

[CreateAssetMenu]
public class FeedbackLayers : ScriptableObject {
    public FeedbackLayer[] layers = Memory.NewArray<FeedbackLayer>( 0 );
}
