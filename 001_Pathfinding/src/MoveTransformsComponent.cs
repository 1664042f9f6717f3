/*
 * Offsets a fixed list of transforms from their Start positions by shift times the curve value.
 * Looping wraps time within the curve's length; otherwise the offset holds at the end.
 */
using UnityEngine;

public class MoveTransformsComponent : MonoBehaviour
{
	public Transform[] transforms;
	public AnimationCurve shiftProgress = AnimationCurve.Linear(0, 0, 3, 1);
	public Vector3 shift = new Vector3(50, 0, 0);
	public bool loop;
	public bool disableOnEnd = true;

	Vector3[] TransformsBasePositions { get; set; }
	float CurrentTime { get; set; }

	void Start()
	{
		TransformsBasePositions = transforms.Convert(x => x.position);
	}
	void FixedUpdate()
	{
		CurrentTime += Time.fixedDeltaTime;

		float maxTime = shiftProgress.keys.Last().time;

		// With a last key at 3, a time of 4.5 gives 1.5 when looping; without looping, any time
		// from 3 on is held at 3.
		float timeSchift = loop ? CurrentTime % maxTime : CurrentTime;
		if (!loop && CurrentTime >= maxTime)
		{
			timeSchift = maxTime;

			// With disableOnEnd false, the end position keeps being rewritten on every fixed step.
			if (disableOnEnd)
				enabled = false;
		}

		for (int i = 0; i < transforms.Length; i++)
		{
			if (transforms[i] != null)
			{
				transforms[i].position = TransformsBasePositions[i] + shift * shiftProgress.Evaluate(timeSchift);
			}
		}
	}
}
