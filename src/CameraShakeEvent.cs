/*
 * ScriptableObject holding camera-shake settings that can be edited in the Inspector; calling
 * Shake only logs an error.
 */
using UnityEngine;

public class CameraShakeEvent : ScriptableObject
{
	[SerializeField]
	private Vector3 shakeRotation;
	[SerializeField]
	int numberOfShakes = 3;
	[SerializeField]
	Vector3 shakeAmount = Vector3.one;
	[SerializeField]
	float distance = 0.5f;
	[SerializeField]
	float speed = 0.5f;
	[SerializeField]
	[Range(0,1)]
	float decay = 0.2f;
	[SerializeField]
	bool multiplyByTimeScale = true;

	// INTERFACE
	public void Shake()
	{
		Debug.LogError("Camera shake is not in the project!");
	}
}
