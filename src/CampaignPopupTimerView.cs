/*
 * Shows a campaign countdown in timerCounter. On enable it parses the campaign start and end times
 * from the general parameters, then starts a coroutine that recomputes the text once a second
 * against server time converted to UTC.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using System;
using UnityEngine.UI;

public class CampaignPopupTimerView : MainView
{
	[Inject]
	public GeneralParameterConfigModel generalParameters { get; set; }

	[Inject]
	public GeneralServices generalServices { get; set; }

	[Inject]
	public ServerTime serverTime { get; set; }

	public Text timerCounter;

	public DateTime startTime;
	public DateTime endTime;

	protected override void OnEnable()
	{
		startTime = DateTime.Parse (generalParameters.GetString ("CampaignStartDataTime", string.Empty));
		endTime = DateTime.Parse (generalParameters.GetString("CampaignEndDataTime", string.Empty));

		StartCoroutine (UpdateTimeLeftCoro ());
	}

	IEnumerator UpdateTimeLeftCoro()
	{
		while (true) 
		{
			DateTime now = serverTime.GetLocalTime().ToUniversalTime();

			if (generalServices.IsCampaignPromotionActive(true))
			{
				TimeSpan diff = endTime - now;
                // Days are folded into the hour count, so 1 day, 2 h, 5 min and 9 s shows as
                // 26:05:09; only minutes and seconds are zero-padded.
                timerCounter.text = (diff.Days * 24 + diff.Hours) + ":" + diff.Minutes.ToString("00") + ":" + diff.Seconds.ToString("00");
			}
			else
			{
				// While the promotion is inactive, the text changes only when now is before the
				// start or after the end; between those, the previous text stays.
				if (now.CompareTo(startTime) < 0)
				{
					timerCounter.text = "Not started yet!";
				}

				if (now.CompareTo(endTime) > 0)
				{
					timerCounter.text = "Expired!";
				}
			}

			yield return new WaitForSeconds(1);
		}
	}
}
