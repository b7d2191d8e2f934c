/*
 * Shows a promotion countdown: each enable reads the start and end times from general parameters,
 * and a coroutine rewrites the text once a second.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using UnityEngine.UI;
using TabTale;
using System;

public class PromotionPopupTimerView : MainView
{
    public Text timerCounter;
	public DateTime startTime;
	public DateTime endTime;

	[Inject]
	public GeneralParameterConfigModel generalParameters { get; set; }
	[Inject]
	public GeneralServices generalServices { get; set; }
    [Inject]
    public ServerTime serverTime { get; set; }

	protected override void OnEnable() 
	{
		//Starting and ending time of the promotion
		startTime = DateTime.Parse(generalParameters.GetString( "PromotingPurchaseStartTime", string.Empty ));
		endTime = DateTime.Parse(generalParameters.GetString( "PromotingPurchaseEndTime", string.Empty ));
		StartCoroutine (UpdateTimeLeftCoro());
	}

	private IEnumerator UpdateTimeLeftCoro()
	{
		while (true) {			
            // Server local time is converted to UTC before being compared with the parsed times.
            var now = serverTime.GetLocalTime().ToUniversalTime();

			if (generalServices.IsPurchasePromotionActive()) {

				TimeSpan diff = endTime - now;
				// Days fold into hours, and minutes and seconds are padded: 1 day, 2 hours, 5
				// minutes and 7 seconds shows '26:05:07'.
				timerCounter.text =  (diff.Days*24+diff.Hours) +":"+ (diff.Minutes).ToString("00")
					+":"+(diff.Seconds).ToString("00");
			} else {
				// While inactive, the text shows not started or expired; between the two times it
				// keeps its last value.
				if(now.CompareTo(startTime) < 0)
				{
					timerCounter.text = "Not started yet!";
				}

				if(now.CompareTo(endTime)>0)
				{
					timerCounter.text = "Expired!";
				}
			}
			yield return new WaitForSeconds (1f);
		}	
	}

}
