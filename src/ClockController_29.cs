/*
 * Shows a clock that starts from a stored hour and minute and moves forward one minute for every
 * 60 real seconds since the last ChangeTime. Each frame it redraws a digital text readout and two
 * analog hands from the same stored values plus the elapsed minutes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClockController_29 : MonoBehaviour {
	public GameObject Pointer_hour;
	public GameObject Pointer_min;

	public Text TextDigital_time;
	public Text TextDigital_am;
	public Text TextDigital_pm;

	float timeStartLevel;
	float timeStartChange;
	int timehour = 14;
	int timemin = 32;

	void Start ()
    {
		timeStartLevel = Time.time;
		timeStartChange = Time.time;   
	}
	
	public void GetTime(out int hour,out int min)
	{
		hour = timehour;
		min = timemin;
	}

	public void ChangeTime(int hour, int min)
	{
		timeStartChange = Time.time;
		timehour = hour;
		timemin = min;
	}

	// Update is called once per frame
	void Update () {
		UpdateDigital (timehour, timemin);
		UpdateAnalog (timehour, timemin);
	}

	void UpdateAnalog(int hour,int min)
	{
        // The cast applies to the elapsed seconds before the integer division, so 119.9 seconds
        // gives 1 minute.
        int changeMin = (int)(Time.time - timeStartChange) / 60;
        hour = hour + 8; 

        float hourAngle;
        float minAngle;

        min = min + changeMin;
        minAngle = min * 6f;

        // Minutes are never wrapped here. Because min/2f adds 30 degrees per 60 minutes, the hour
        // hand still moves forward correctly.
        hourAngle = (hour * 30f) + min/2f;

        Pointer_hour.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -hourAngle);
        Pointer_min.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -minAngle);
    }

	void UpdateDigital(int hour,int min)
	{
		var deltatime = Time.time - timeStartChange;
		// Flips every half second: deltatime 0.4 gives 0 and shows the colon, and 0.6 gives 1 and
		// shows a space.
		var bShowColon = (int)(deltatime * 2) % 2 == 0;
		var result = "";
		int changeMin = (int)(deltatime)/ 60;
		min += changeMin;
		// Example: 14:59 after 125 seconds gives changeMin 2 and min 61. Then hour is (14+1)%24 =
		// 15 and min is 1, which is shown below as 03:01 with PM.
		hour = (hour + min / 60) % 24;
		min %= 60;

		bool bIsAm = hour < 12;
		// The default 14:32 shows "02:32" with PM, and noon "12:00" with PM.
		if (hour >= 13) {
			hour -= 12;
			bIsAm = false;
		}

		if (bIsAm) {
			TextDigital_am.text = "AM";
			TextDigital_pm.text = "";
			
		} else {
			TextDigital_am.text = "";
			TextDigital_pm.text = "PM";
		}
			
		if (bShowColon) {
			result = hour.ToString ("D2") + ":" + min.ToString ("D2");
		} else {
			result = hour.ToString ("D2") + " " + min.ToString ("D2");
		}
		TextDigital_time.text = result;
	}
}
