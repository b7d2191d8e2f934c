/*
 * Runs a three-second on-screen countdown, then dispatches levelTogglePause with false and closes
 * its modal. Update always calls the updater delegate, which holds only Empty until the started
 * signal adds Count. Count runs on unscaled time, so it advances even when timeScale is zero, and
 * on reaching zero it removes itself and resets the timer to three.
 */
using TabTale.Localization;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Social;

public class ModalBigCountdown : BaseModalView, IBackButtonListener
{
	public GameObject countdownOne;
	public GameObject countdownTwo;
	public GameObject countdownThree;

	public enum OpenedFrom
	{
		PAUSE = 0,
		REVIVE
	}

	private delegate void Updater();

	private Updater updater;

	float timerf = 3;
	private float timerfLeft = 3;

	int timer = 3;

	#region Injects

	[Inject]
	public BigCountdownModalStarted bigCountdownModalStarted
	{ get; set; }

	[Inject]
	public LevelTogglePause levelTogglePause
	{ get; set;}
	
	#endregion

	protected override void Awake()
	{
		base.Awake();

		updater += new Updater(Empty);

		bigCountdownModalStarted.AddListener (OnBigCountdownModalStarted);
	}

	void Start ()
	{		
	}

	public void OnDestroy()
	{
		bigCountdownModalStarted.RemoveListener (OnBigCountdownModalStarted);
	}

	#region IBackButtonListener implementation
	
	public void SubscribeToBackButtonEvent()
	{
	}
	
	public void UnSubscribeFromBackButtonEvent()
	{
	}
	
	public bool HandleBackButtonPress()
	{
		// Setting the remaining time to zero makes the next Count call finish the countdown at
		// once; nothing changes if Count is not subscribed.
		timerfLeft = 0f;
		return true;
	}
	
	#endregion


	private void Empty() {
	}
	
	void Update () {
		updater();
	}
	
	void Count(){
		timerfLeft -= Time.unscaledDeltaTime;
		// Mathf.RoundToInt rounds to the nearest integer, so 2.6 seconds left shows the three
		// object, and 0.4 gives 0, which hides all three.
		timer = Mathf.RoundToInt (timerfLeft);
		if (timerfLeft <= 0) {
			
			updater -= new Updater (Count);
			timerfLeft = timerf;
			timer = ((int)timerf);
			countdownOne.SetActive(false);
			levelTogglePause.Dispatch(false);
			gameObject.GetComponent<AppModalView>().Close();
		} else {
			countdownOne.SetActive(timer == 1 ? true : false);
			countdownTwo.SetActive(timer == 2 ? true : false);
			countdownThree.SetActive(timer == 3 ? true : false);
		}
	}

	private void OnBigCountdownModalStarted (int openedFrom)
	{
		// Removing before adding keeps Count subscribed at most once if the signal fires again.
		updater -= new Updater(Count);
		updater += new Updater(Count);
	}
}
