// Shakes the main camera back and forth, then puts it back where it was.
using System.Collections;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	Vector3 originPosition;
	Quaternion originRotation;
	bool shaking;

	public static void Shake(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay)
	{
		Camera cam = Camera.main;
		if (!cam) return;
		CameraShake cs = cam.GetComponent<CameraShake>();
		if (!cs) cs = cam.gameObject.AddComponent<CameraShake>();
		cs.StopAllCoroutines();
		// A shake started during another keeps the first origin.
		if (!cs.shaking)
		{
			cs.originPosition = cam.transform.localPosition;
			cs.originRotation = cam.transform.localRotation;
		}
		cs.StartCoroutine(cs.DoShake(numberOfShakes, shakeAmount, rotationAmount, distance, speed, decay));
	}

	// Each shake is one sine period of 2 pi / speed seconds; the amplitude shrinks by decay after each.
	IEnumerator DoShake(int numberOfShakes, Vector3 shakeAmount, Vector3 rotationAmount, float distance, float speed, float decay)
	{
		shaking = true;
		float amplitude = distance;
		for (int i = 0; i < numberOfShakes; ++i)
		{
			for (float a = 0; a < Mathf.PI * 2; a += Time.deltaTime * speed)
			{
				float s = Mathf.Sin(a) * amplitude;
				transform.localPosition = originPosition + shakeAmount * s;
				transform.localRotation = originRotation * Quaternion.Euler(rotationAmount * s);
				yield return null;
			}
			amplitude *= 1 - decay;
		}
		transform.localPosition = originPosition;
		transform.localRotation = originRotation;
		shaking = false;
	}
}
