/*
 * Holds two ask-for-lives elements; the component disables itself in Awake.
 */
using UnityEngine;



public class TwoFriendsElementControl : MonoBehaviour
{

	public AskForLivesElement friend1;
	public AskForLivesElement friend2;

	void Awake ()
	{
		enabled = false;
	}
	
}
