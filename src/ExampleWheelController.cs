using UnityEngine;
// ReSharper disable CheckNamespace

/// <summary>
/// Simple wheel controller for the demo.
/// </summary>
public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    /// <summary>
    /// Property ID is looked up once instead of by string every frame.
    /// </summary>
    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raised above Unity's default cap so the wheel can spin fast enough to blur.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up applies negative x torque and Down applies positive.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Artificially induces more persistent motion blur to demonstrate the
        // effect of motion vectors.
        float motionAmount = -m_Rigidbody.angularVelocity.x / 100f;
        // A wheel at -50 rad/s gives 0.5, which is clamped to 0.25.
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
    }
}
