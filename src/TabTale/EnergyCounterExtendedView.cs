/*
 * Makes the energy counter clickable. After a tap sound, an empty energy state logs an
 * out-of-lives analytics event and opens the out-of-lives popup, a partial state opens the
 * get-more-lives popup, and otherwise nothing opens. Each popup is added as a masked modal and
 * then announced through its started signal.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

namespace TabTale
{
	public class EnergyCounterExtendedView : EnergyCounterView
	{
		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public IModalityManager modalityManager { get; set;	}
		
		[Inject]
		public DeltaDNAEventsService analytics {get;set;}
		
		//Signals
		[Inject]
		public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted {get;set;}
		[Inject]
		public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted {get;set;}
				
		public void OnClick()
		{
			soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		    // Empty is checked first, so a state reporting both empty and partial opens the
		    // out-of-lives popup.
		    if (energySystemService.IsEnergyEmpty)
		    {
                analytics.OutOfLivesOpenedEvent (Application.loadedLevelName, 0);
		        OpenOutOfLivesPopup ();
		    }
		    else if (energySystemService.IsEnergyPartial)
            {
		        OpenGetMoreLivesPopup ();
		    }
		}
		
		private void OpenOutOfLivesPopup()
		{	
			AppModalHandle modal = new AppModalHandle ("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked);
			modalityManager.Add (modal, true, false);
			outOfLivesPopupModalStarted.Dispatch();
		}
		
		private void OpenGetMoreLivesPopup()
		{
			AppModalHandle modal = new AppModalHandle ("Prefabs/Popup/Map/GetMoreLivesPopup", IModalMaskType.Masked);
			modalityManager.Add (modal, true, false);
			getMoreLivesPopupModalStarted.Dispatch();
		}
	}
}
