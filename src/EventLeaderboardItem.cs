/*
 * Holds the UI references for one event leaderboard row, plus a hidden ID and numeric score.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventLeaderboardItem : MonoBehaviour
{
	public Image background;
	public Text rank;
	public Image avatar;
	public Text name;
	public Text score;
	
	[HideInInspector]
	public string ID;
	
	[HideInInspector]
	public int scoreNumber;
}
