/*
 * Spins a Rigidbody about its local X axis with the arrow keys and drives a material's
 * _MotionAmount from that spin.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
	public Renderer motionVectorRenderer;

	private Rigidbody m_Rigidbody;

	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}
	
	void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular speed cap so the wheel can reach 100 rad/s.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {    
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {        
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }

	    // Dividing by 100 maps 100 rad/s to 1, and the result is clamped to ±0.25; e.g. an x
	    // angular velocity of -10 gives 0.1.
	    var motionAmount = -m_Rigidbody.angularVelocity.x / 100f;
		if (motionVectorRenderer)
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
    }
}
