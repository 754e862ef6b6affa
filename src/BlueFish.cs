/*
 * Toggles a fish's skinned mesh. Each enable starts it hidden until MakeVisible is called.
 */
using UnityEngine;

public class BlueFish : MonoBehaviour
{
    [SerializeField]
    SkinnedMeshRenderer fishRenderer;

    void OnEnable()
    {
        MakeInvisible();
    }

    public void MakeVisible()
    {
        fishRenderer.enabled = true;
    }

    public void MakeInvisible()
    {
        fishRenderer.enabled = false;
    }
}
