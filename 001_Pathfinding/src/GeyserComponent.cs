/*
 * Runs an endless geyser cycle by moving a water surface between a low and a high marker along two
 * curves. The before-eruption phase plays its curve and, once the curve's last key time is
 * reached, spawns the eruption prefab at the hole and starts the after-eruption phase. That phase
 * plays its own curve and then hands back to the first. The phases share one timer, which is reset
 * at every switch. Awake requires all five references and starts in the before-eruption phase.
 */
using UnityEngine;

public class GeyserComponent : MonoBehaviour {

    /// <summary>
    /// Seconds spent in the current phase; it is set back to 0 whenever the phase changes.
    /// </summary>
    private float CurrentWaterChangeTime { get; set; }

    /// <summary>
    /// A curve value of 1 puts the water at highWaterPosition and 0 at lowWaterPosition; by default
    /// it rises from low to high over 3 s after an eruption and falls from high to low over 10 s
    /// before the next one.
    /// </summary>
    public AnimationCurve afterEruptionWaterLevelCurve = AnimationCurve.Linear(0.0f, 0.0f, 3f, 1.0f);
    public AnimationCurve beforeEruptionWaterLevelCurve = AnimationCurve.Linear(0.0f, 1.0f, 10.0f, 0.0f);

    public Transform geyserHole;
    public GameObject geyserEruptionPrefab;
    public Transform waterSurface;
    public Transform highWaterPosition;
    public Transform lowWaterPosition;

    /// <summary>
    /// After Awake, exactly one of these flags is true.
    /// </summary>
    private bool IsAfterErruption;
    private bool IsBeforeErruption;

    void Awake() {
        if(geyserHole == null) {
            throw new System.NullReferenceException("geyserHole");
        }

        if(geyserEruptionPrefab == null) {
            throw new System.NullReferenceException("geyserEruptionPrefab");
        }

        if(waterSurface == null) {
            throw new System.NullReferenceException("waterSurface");
        }

        if(highWaterPosition == null) {
            throw new System.NullReferenceException("highWaterPosition");
        }

        if(lowWaterPosition == null) {
            throw new System.NullReferenceException("lowWaterPosition");
        }

        IsBeforeErruption = true;
    }

    void Update() {

        float dtime = (Time.deltaTime);

        if(IsAfterErruption) {
            CurrentWaterChangeTime += dtime;

            float scalar = afterEruptionWaterLevelCurve.Evaluate(CurrentWaterChangeTime);

            // A scalar of 0.25 places the water a quarter of the way from the low marker to the
            // high marker.
            Vector3 interpolatedWaterPosition = scalar * highWaterPosition.position + (1.0f - scalar) * lowWaterPosition.position;

            waterSurface.position = interpolatedWaterPosition;

            if(CurrentWaterChangeTime >= afterEruptionWaterLevelCurve.keys.Last().time) {
                CurrentWaterChangeTime = 0;
                IsBeforeErruption = true;
                IsAfterErruption = false;
            }
        }

        // This is not an else branch, so on the frame the after phase ends, the before phase also
        // runs and adds that frame's time again.
        if(IsBeforeErruption) {
            CurrentWaterChangeTime += dtime;
            float scalar = beforeEruptionWaterLevelCurve.Evaluate(CurrentWaterChangeTime);

            Vector3 interpolatedWaterPosition = scalar * highWaterPosition.position + (1.0f - scalar) * lowWaterPosition.position;

            waterSurface.position = interpolatedWaterPosition;

            if(CurrentWaterChangeTime >= beforeEruptionWaterLevelCurve.keys.Last().time) {
                CurrentWaterChangeTime = 0;
                IsBeforeErruption = false;
                IsAfterErruption = true;

                // The eruption prefab is spawned once per cycle, at the moment the water reaches
                // the end of the before curve.
                GameObject.Instantiate(geyserEruptionPrefab, geyserHole.position, geyserHole.rotation);
            }
        }
    }
}
