/*
 * Adds PSI to the shared PSI manager, either once at Start or, when periodic, psiCount for each
 * interval that elapses, capping each addition at the manager's maximum.
 */
using UnityEngine;

public class AddPSIComponent : MonoBehaviour
{
    public bool periodic;
    public int psiCount = 1;
    public float intervalTime = 1.0f;

    private Interval Interval { get; set; }


	// Use this for initialization
	void Start ()
    {
        // Interval is only created in periodic mode, and Update returns before using it otherwise.
        if (periodic)
        {
            Interval = new Interval(intervalTime);
        }
        else
        {
            AddPSI(psiCount);
        }
       
	}

    // Update is called once per frame
    void Update()
    {
        // Frames with zero delta time, such as while paused, add nothing.
        if (Time.deltaTime == 0)
        {
            return;
        }

        if (!periodic)
        {
            return;
        }

        // The returned count drives the loop, so one long frame can add PSI several times.
        int tmp_interIntervals = Interval.Update(Time.deltaTime);
        for (int i = 0; i < tmp_interIntervals; i++)
        {
            this.AddPSI(psiCount);
        }
    }

    private void AddPSI(int count)
    {
        IPSIManager tmp_psim = GameRoot.Instance.ResourcesManager.PSIManager;

        int tmp_sum = tmp_psim.CurrentAmmount.Value + count;
        // Example: current 9, max 10, count 3 gives sum 12 > 10, so only 10 - 9 = 1 is added.
        if (tmp_psim.MaxAmmount.Value < tmp_sum)
        {
            tmp_psim.Add(tmp_psim.MaxAmmount.Value - tmp_psim.CurrentAmmount.Value);
        }
        else
        {
            tmp_psim.Add(count);
        }

    }
}
