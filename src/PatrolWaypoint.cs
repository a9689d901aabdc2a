/*
 * Data-only component holding stop probability and stop timing for a patrol waypoint.
 */
using UnityEngine;

public class PatrolWaypoint : MonoBehaviour {

	public float StopProbability = 0.5f;
	public float StopDuration = 3f;
	public float StopDurationVariation = 2f;
}
