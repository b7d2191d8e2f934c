/*
 * One leaderboard row showing a friend's rank, avatar, name and score, with a button that sends
 * energy to that friend through the owning leaderboard view.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBFriendListElement : MonoBehaviour 
{
    public Image background;
    public Text rank;
    public Image avatar;
    public Text name;
    public Text score;
    public Button rewardButton;
    [HideInInspector]
    public LevelFriendsLeaderboardView leaderboardView;
    [HideInInspector]
    public string ID;
    [HideInInspector]
    public int scoreNumber;
    
    void Awake()
    {
        enabled = false;
    }
    
    public void DisableRewardButton()
    {
        rewardButton.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Sends only when the view's network check passes. In every case, including after an
    /// exception, the button is hidden so it can be used once.
    /// </summary>
    public void OnClickHandlerRewardButton()
    {
        try
        {
            if (leaderboardView.networkCheck.HasInternetConnection())
            {
                leaderboardView.SendEnergyToFriend(ID);
            }
        }
        catch (System.Exception e)
        {
            System.Console.WriteLine("Exception while sending energy to friend "+ID+" : "+e);
            DisableRewardButton();
        }
        DisableRewardButton();
    }
}
