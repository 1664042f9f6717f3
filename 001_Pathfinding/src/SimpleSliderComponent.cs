/*
 * Draggable slider. While the mouse is held on its collider, Update projects the cursor onto the
 * screen-space line from begin to end and maps the resulting fraction to a value between minValue
 * and maxValue. The value is held in a ValueObject whose change event repositions the knob by
 * interpolating between the begin and end positions.
 */
using UnityEngine;


public class SimpleSliderComponent : ISimpleValueComponent
{
	public Transform begin;

	public Transform end;

	public Transform slider;

	private void OnMouseDown()
	{
		IsDragged = true;
	}

	private void OnMouseUp()
	{
		IsDragged = false;
	}

	public float minValue;

	public float maxValue = 1.0f;

	public float initialValue = 0.5f;

	public IValueObject<float> Value { get; protected set; }

	private bool IsDragged { get; set; }

	private void Awake()
	{
		Value = new ValueObject<float>(this, false);
		Value.ValueChanged += Value_ValueChanged;
		Value.Value = initialValue;

		// Also called directly, so the knob is placed even when assigning initialValue raises no
		// change event.
		UpdateSliderPosition();
	}

	private void Value_ValueChanged(object sender, ValueChangedEventArgs<float> args)
	{
		UpdateSliderPosition();
	}

	private void UpdateSliderPosition()
	{
		float clampedValue = Mathf.Clamp(Value.Value, minValue, maxValue);
		// Out-of-range values are clamped first; with minValue 0 and maxValue 10, a value of 12
		// becomes 10, which gives 1, and the knob sits at end.
		float normalized = (clampedValue - minValue) / (maxValue - minValue);

		slider.position = begin.position * (1.0f - normalized) + end.position * normalized;
	}

	private void Update()
	{
		if (!IsDragged)
		{
			return;
		}

		// Both track ends are converted to screen pixels so they can be compared with
		// Input.mousePosition.
		Vector3 beginScreenPosition = GameRoot.Instance.CameraManager.MainCamera.Value.WorldToScreenPoint(begin.position);
		Vector3 endScreenPosition = GameRoot.Instance.CameraManager.MainCamera.Value.WorldToScreenPoint(end.position);

		Vector3 projectionVector = endScreenPosition - beginScreenPosition;

		Vector3 currentScreenPoition = Input.mousePosition - beginScreenPosition;
		Vector3 projectedScreenPosition = Vector3.Project(currentScreenPoition, projectionVector);

		// The projected offset is measured along the whole track, so a track that is purely
		// horizontal or vertical on screen works too.
		float projectedSliderKey = Vector3.Dot(projectedScreenPosition, projectionVector) / projectionVector.sqrMagnitude;
		// The dot product divided by the squared track length gives the fraction along the track:
		// 0 at begin and 1 at end. A cursor 50 px along a 200 px track gives 0.25.
		float projectedSliderKey2 = projectedSliderKey;

		projectedSliderKey = Mathf.Clamp01(projectedSliderKey);
		projectedSliderKey2 = Mathf.Clamp01(projectedSliderKey2);

		// Both keys hold the same clamped fraction, so their average equals it.
		float used_sliderKey = (projectedSliderKey2 + projectedSliderKey) * 0.5f;

		// Maps the fraction onto the value range; a fraction of 0.25 with a range of 0 to 10 sets
		// 2.5.
		SetValue((1 - used_sliderKey) * minValue + used_sliderKey * maxValue);
	}

	protected override object OnGetValue()
	{
		return Value.Value;
	}

	/// <summary>
	/// Called when value is set
	/// </summary>
	protected override void OnSetValue(object value)
	{
		Value.Value = (float)value;
	}
}
