/*
 * Displays one prize tier of an event. SetRankGoal stores the rank and shows it as "Top N".
 * SetTierReward fills either the first or the second reward text and marks that one as set. The
 * image setters pass the reward image and 0.7 to ItemServices to copy it onto the matching holder.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class EventTopPrizeElement : GameView
{
	[Inject]
	public ItemServices itemServices
	{ get; set; } 

	public bool rankIsSet;
	public int rankValue;

	public bool firstPrizeSet = false;
	public bool secondPrizeSet = false;

	public Text topPlaceTierText;  // this is placing in the specific tier
	public Text tierRewardText;
    public GameObject tierRewardImage;

    public Text tierReward2Text;
    public GameObject tierRewardImage2;


    public void SetRankGoal(int rank)
	{
		rankValue = rank;
		rankIsSet = true;

		string numberString;
		// The n0 format adds group separators and no decimals, so 1500 becomes "1,500" under an
		// English culture.
		numberString = string.Format("{0:n0}", rank);
		topPlaceTierText.text = "Top " + numberString;
	}

	public void SetTierReward(bool first, int points)
	{
		string numberString;
		numberString = string.Format("{0:n0}", points);

		if (first)
		{
			firstPrizeSet = true;
			tierRewardText.text =  numberString;
		}
		else
		{
			secondPrizeSet = true;
			tierReward2Text.text = "+" + numberString;
		}

	}

    public void SetTierRewardImage(GameObject image)
    {
        itemServices.SetImageDuplicateOnItemHolder(tierRewardImage, image, 0.7f);
    }

    public void SetTierRewardImage2(GameObject image)
    {
        itemServices.SetImageDuplicateOnItemHolder(tierRewardImage2, image, 0.7f);
    }
}
