/*
 * Turns a root transform each frame toward an aim point and clamps its local angles to limits set
 * per axis. The point falls back to a default transform unless Pull or LookAt set it since the
 * last Update. Update uses the request once and clears the pull flag and power, so callers repeat
 * Pull or LookAt every frame to hold that aim. While pulled, LookAt is ignored and turn speed
 * scales with pull power.
 */
using UnityEngine;

public class AimTarget : MonoBehaviour {
	
	[SerializeField] private Transform defaultAimTarget;
	
	[SerializeField] private Transform pullAimTarget;
	[SerializeField] private Transform pullLeftTarget;
	[SerializeField] private Transform pullRightTarget;
	
	
	
	[SerializeField] private Transform root;
	[SerializeField] private Transform debugAimTarget;
	
	// limits 
	public float minX = -30f, maxX = 30f;
	public float minY = -45f, maxY = 45f;
	public float minZ = -10f, maxZ = 10f;
	public float radius = 1;
	public int step = 2;
	
	private bool _isPulled;
	private Vector3 aimPosition;
	
	public float pullDecay = 5f; 
	public float aimTargetSlerpAmount = 10f;
	private float _pullPower;
	
	
	private float _pullDir;

	public float pullPower => _pullPower;

	/// <summary>
	/// Negative dir leans toward the right target and positive toward the left. It is doubled, so
	/// the blend is complete at an absolute dir of 0.5; for example, -0.25 gives the midpoint
	/// between the pull and right targets.
	/// </summary>
	public void Pull(float x, float dir = 0f)
	{
		_isPulled = true;
		_pullPower = x;
		_pullDir = dir;
		aimPosition = pullAimTarget.position; 
		
		if (dir < 0f)
		{
			aimPosition = Vector3.Lerp(pullAimTarget.position, pullRightTarget.position, Mathf.Abs(dir) * 2);
		}
	
		if(dir > 0)
		{
			aimPosition = Vector3.Lerp(pullAimTarget.position, pullLeftTarget.position, dir * 2);
		}
	}

	public void LookAt(Transform target, Vector3 forward)
	{
		if (_isPulled) return;
		aimPosition = target.position;
	}

	public void SetPullDir(float dir)
	{
		
	}

	public void ResetView()
	{
		aimPosition = Vector3.zero;
	}

	private void Update()
	{
		Quaternion aimQ = Quaternion.LookRotation((aimPosition - root.position).normalized, Vector3.up);

		// When pulled, the rate scales with pull power, so a power of 0 stops turning. For
		// example, deltaTime 0.02, amount 10 and power 1 give t = 0.2, so RotateTowards allows 12
		// degrees this frame.
		float t = _isPulled ? (Time.deltaTime * aimTargetSlerpAmount * _pullPower) : (aimTargetSlerpAmount * Time.deltaTime);
		root.rotation = Quaternion.RotateTowards(root.rotation, aimQ, t * 60);
		RootRotationClamp();

		debugAimTarget.transform.position = Vector3.Slerp(debugAimTarget.position, aimPosition, t);
		
		// The aim, pull flag and power are used up here, so a target from LookAt or Pull lasts one
		// frame unless it is set again.
		if (!_isPulled) aimPosition = defaultAimTarget.position;
		
		_pullPower = 0;
		_isPulled = false;
	}
	
	void RootRotationClamp()
	{
		// localEulerAngles reports 0 to 360, so each axis is normalized before it is clamped to
		// the signed limits; a raw 350 would otherwise clamp to 30.
		var eulers = root.localEulerAngles;
		eulers.x = UtilsFunctions.NormalizeAngle(eulers.x);
		eulers.y = UtilsFunctions.NormalizeAngle(eulers.y);
		eulers.z = UtilsFunctions.NormalizeAngle(eulers.z);
		
		eulers.x = Mathf.Clamp(eulers.x, minX, maxX);
		eulers.y = Mathf.Clamp(eulers.y, minY, maxY);
		eulers.z = Mathf.Clamp(eulers.z, minZ, maxZ);
		
		root.localEulerAngles = eulers;
	}

	
	void OnDrawGizmos() {
		Vector3 center = this.transform.position;
    
		Gizmos.color = Color.green;
		// The arcs are drawn in step-degree segments at radius, 0.9 and 0.8 so they stay apart.
		// Step must be positive for the loops to end; -30 to 30 with step 2 gives thirty segments.
		for (float theta = minX; theta < maxX; theta += step) {
			Vector3 p1 = Quaternion.Euler(theta, 0, 0) * Vector3.forward;
			Vector3 p2 = Quaternion.Euler(theta + step, 0, 0) * Vector3.forward;
			Gizmos.DrawLine(center + (p1 * radius), center + (p2 * radius));
		}

		Gizmos.color = Color.blue;
		for (float theta = minY; theta < maxY; theta += step) {
			Vector3 p1 = Quaternion.Euler(0, theta, 0) * Vector3.forward;
			Vector3 p2 = Quaternion.Euler(0, theta + step, 0) * Vector3.forward;
			Gizmos.DrawLine(center + (p1 * radius*0.9f), center + (p2 * radius*0.9f));
		}
		
		Gizmos.color = Color.red;
		for (float theta = minZ; theta < maxZ; theta += step) {
			Vector3 p1 = Quaternion.Euler(0, 0, theta) * Vector3.up;
			Vector3 p2 = Quaternion.Euler(0, 0, theta + step) * Vector3.up;
			Gizmos.DrawLine(center + (p1 * radius * 0.8f), center + (p2 * radius*0.8f));
		}
	}
}
