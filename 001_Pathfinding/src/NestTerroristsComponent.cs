/*
 * Every so often pauses the game and demands gems through a dialog box. If the player refuses or
 * can't pay, enemies are spawned at a random spawn area; if the player pays, the gems are removed.
 * The gap between demands, the gem amount and the number of enemies come from curves evaluated at
 * the time this component has been running. Start can replace both message formats with text
 * looked up by key.
 */
using UnityEngine;
using System;

public class NestTerroristsComponent : MonoBehaviour {

    [Serializable]
    public class SpawnArea {
        public Transform transform;
        public float radius = 3.0f;
    }


    public SpawnArea[] spawnAreas;
    public GameObject spawnPrefab;

    /// <summary>
    /// The time axis of these curves is CurrentTime in seconds.
    /// </summary>
    public AnimationCurve spawnIntervalTime = AnimationCurve.EaseInOut(0.0f, 5.0f, 1.0f, 10.0f);
    public AnimationCurve spawnCount = AnimationCurve.EaseInOut(0.0f, 1.0f, 1.0f, 5.0f);
    public AnimationCurve gemsRequest = AnimationCurve.EaseInOut(0.0f, 1.0f, 5.0f, 5.0f);

    public string requestPossibleQuestionTextFormat = "Will you give {0} gems ?";
    public string requestPossibleQuestionTextFormatKey = string.Empty;
    public string requestImpossibleQuestionTextFormat = "You were unable to give {0} gems !";
    public string requestImpossibleQuestionTextFormatKey = string.Empty;

    private float CurrentTime { get; set; }

    private Interval SpawnInterval { get; set; }

    private bool RequestPossible { get; set; }

    private int GemsToGive { get; set; }

    private void Awake() {

        // The first demand comes after the interval curve's value at time 0, which is 5 s by
        // default.
        SpawnInterval = new Interval(spawnIntervalTime.Evaluate(0.0f));

        if(spawnPrefab == null) {
            throw new NullReferenceException("spawnPrefab");
        }
    }

    private void Start() {

        if(string.IsNullOrEmpty(requestPossibleQuestionTextFormatKey) == false) {
            requestPossibleQuestionTextFormat = GameRoot.Instance.TextManager.GetText(requestPossibleQuestionTextFormatKey);
        }

        if(string.IsNullOrEmpty(requestImpossibleQuestionTextFormatKey) == false) {
            requestImpossibleQuestionTextFormat = GameRoot.Instance.TextManager.GetText(requestImpossibleQuestionTextFormatKey);
        }
    }

    private void Update() {

        float dtime = Time.deltaTime;

        // Frames with no elapsed time advance neither the clock nor the interval.
        if(dtime == 0.0f) {
            return;
        }

        CurrentTime += dtime;

        if(SpawnInterval.Update(dtime) > 0) {

            // The next gap is read from the curve at the current time, so the demands spread out
            // or bunch up as the curve changes.
            SpawnInterval.IntervalValue = spawnIntervalTime.Evaluate(CurrentTime);

            GameRoot.Instance.PauseGame();

            // The curve value is truncated, so 2.9 becomes 2 gems.
            GemsToGive = (int)gemsRequest.Evaluate(CurrentTime);
            RequestPossible = GameRoot.Instance.ResourcesManager.GemsStorageManager.CurrentAmmount.Value >= GemsToGive;

            string text = RequestPossible ? string.Format(requestPossibleQuestionTextFormat, GemsToGive)
                : string.Format(requestImpossibleQuestionTextFormat, GemsToGive);

            // A player who can't pay is offered only No.
            DialogBoxButtons buttons = RequestPossible ? DialogBoxButtons.Yes | DialogBoxButtons.No : DialogBoxButtons.No;

            GameRoot.Instance.DialogBoxManager.Show(text, buttons, DialogBox_Result);
        }
    }

    private void DialogBox_Result(DialogBoxButtons buttonClicked) {

        GameRoot.Instance.ResumeGame();

        // If the player couldn't pay, enemies are spawned whatever button was clicked.
        if(buttonClicked == DialogBoxButtons.No || RequestPossible == false) {
            SpawnObjects();
        }
        else {
            GameRoot.Instance.ResourcesManager.GemsStorageManager.Sub(GemsToGive);
        }
    }

    private void SpawnObjects() {

        if(spawnAreas.Length == 0) {
            return;
        }

        // The integer Range excludes its upper bound, so every area index is valid.
        int spawnIndex = UnityEngine.Random.Range(0, spawnAreas.Length);

        SpawnArea spawnArea = spawnAreas[spawnIndex];

        // The count is truncated, so a value below 1 spawns nothing.
        int currentObjectsSpawnCount = (int)spawnCount.Evaluate(CurrentTime);

        if(spawnArea.transform != null) {

            Vector3 spawnPosition = spawnArea.transform.position;

            for(int ii = 0; ii < currentObjectsSpawnCount; ii += 1) {
                // insideUnitSphere gives an offset in all three axes, so spawns can sit above or
                // below the area's center.
                Vector3 randomPosition = spawnPosition + UnityEngine.Random.insideUnitSphere * spawnArea.radius;

                Instantiate(spawnPrefab, randomPosition, Quaternion.identity);
            }
        }
    }

    private void OnDrawGizmosSelected() {

        // Draws each area's radius in the editor when the object is selected.
        foreach(var spawnArea in spawnAreas) {
            if(spawnArea.transform != null) {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(spawnArea.transform.position, spawnArea.radius);
            }
        }
    }
}
