/*
 * Spins a rigidbody about its local x axis while the up or down arrow is held, and passes its spin
 * rate to a renderer's material as a motion amount.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);

        // Dividing by the 100 cap set in Start scales the spin, and the clamp below keeps only a
        // quarter of that range, e.g. an x spin of -25 gives 0.25 and any faster spin still gives
        // 0.25.
        float ratio = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(ratio, -0.25f, 0.25f));
    }
}
