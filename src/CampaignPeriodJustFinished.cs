/*
 * StrangeIoC signal without a payload, used purely as a notification.
 */
using strange.extensions.signal.impl;

public class CampaignPeriodJustFinished : Signal
{
}
