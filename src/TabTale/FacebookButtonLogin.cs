/*
 * Button view that starts a social-network login and shows FBCheckIcon only while the session is
 * logged in and its user id matches the stored facebookId. Login first checks for an internet
 * connection and shows the no-connection popup if there is none. The login signal toggles the icon
 * according to its result, and a completed social sync calls Login again. Listeners are attached
 * and detached through the base AddListeners and RemoveListeners hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

namespace TabTale
{
	public class FacebookButtonLogin : GameView {

		// Injected objects
		[Inject]
		public ISocialNetworkService socialNetwork {get;set;}
		[Inject]
		public SocialStateModel socialStateModel {get;set;}
		[Inject]
		public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal {get;set;}
		[Inject]
		public SocialSyncCompletedSignal  socialSyncCompletedSignal {get;set;}		
		[Inject]
		public DeltaDNAEventsService deltaDNAmanager {get;set;}		
		[Inject]
		public NetworkCheck networkCheck {get;set;}

		public bool HideAfterLogin = true;
		public GameObject FBCheckIcon;
		public bool DisableAfterLogin = false;

		Button _button;

		bool _isLoggedIn = false;
		
		// Use this for initialization
		void Start () {
			base.Start();
			
			// Hide does not deactivate anything; it only sets FBCheckIcon from the verified-login
			// check.
			this.Hide();
		}
		
		protected override void OnRegister() {
			base.OnRegister();

			_button = gameObject.GetComponent<Button>();
		}

		virtual protected void UpdateUIBeforeLogin() {
			
		}
		
		/// <summary>
		/// Hides when HideAfterLogin is set; otherwise, if DisableAfterLogin is set, the button
		/// becomes non-interactable.
		/// </summary>
		virtual protected void UpdateUIAfterLogin() {
			if (this.HideAfterLogin)
				this.Hide();
			else if (this.DisableAfterLogin)
				_button.interactable = !this.DisableAfterLogin;
		}

		// || Hide Functions

		public void Hide() {
			if (IsLoggedInAndVerified()) {
				if (null != FBCheckIcon) {
					FBCheckIcon.SetActive(true);
				}
			}
			else {
				if (null != FBCheckIcon) {
					FBCheckIcon.SetActive(false);
				}
			}
		}

		private void OnLogin(bool isLoggedIn, string userId)
		{
			if (isLoggedIn)
			{
				if (null != FBCheckIcon)
				{
					FBCheckIcon.SetActive(true);
				}
			}
			else
			{
				if (null != FBCheckIcon)
				{
					FBCheckIcon.SetActive(false);
				}
			}
		}

		protected bool IsLoggedInAndVerified()
		{
			Debug.Log ("socialNetwork.IsLoggedIn? " + socialNetwork.IsLoggedIn + ", user id: " + socialNetwork.UserId);
			Debug.Log ("socialStateModel.GetState().facebookId? " + socialStateModel.GetState().facebookId);


			// Both checks must pass; for example, a logged-in session whose user id differs from
			// the stored facebookId returns false.
			return (socialNetwork.IsLoggedIn && (socialStateModel.GetState().facebookId == socialNetwork.UserId));
		}
		
		public void Login() {
			if (this.networkCheck.HasInternetConnection()) {
				if (IsLoggedInAndVerified()) {
					if (null != FBCheckIcon) {
						FBCheckIcon.SetActive(true);
					}
					print ("already logged in");
				}
				else {
					if (null != FBCheckIcon) {
						FBCheckIcon.SetActive(false);
					}
					socialNetwork.Login();
				}
			}
			else {
				networkCheck.ShowNoConnectionPopup();
			}
		}

		private void SyncCompleted()
		{
			Debug.Log ("FacebookButtonLogin.OnSocialSyncCompleted");
			// After a sync, a verified session only shows the icon, while an unverified one starts
			// another login.
			Login ();
		}

		override protected void AddListeners() {
			base.AddListeners();

			socialSyncCompletedSignal.AddListener(SyncCompleted);			
			socialLoginCompletedSignal.AddListener(OnLogin);
		}

		override protected void RemoveListeners() {
			base.RemoveListeners();

			socialSyncCompletedSignal.RemoveListener(SyncCompleted);
			socialLoginCompletedSignal.RemoveListener(OnLogin);	
		}
	}

}
