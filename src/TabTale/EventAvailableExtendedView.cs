/*
 * Updates the event-available countdown text every frame and handles the registration step.
 * Remaining times containing "Day" are rewritten through a localized singular or plural template;
 * shorter times stay as clock text. After the base step, RegisterToEvent requires a connection.
 * For an available event, a logged-in player is registered and the game event starts, while any
 * other player is asked for a name. A current event closes all modals and starts directly.
 * Offline, a not-connected popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TabTale.Services;
using TabTale;

namespace TabTale
{
	public class EventAvailableExtendedView : EventAvailableView
	{
        private string eventRemainingTime = string.Empty;

		private string[] partsOfEventRemainingTime;
        private int remainingDays;

        // Signals
        [Inject]
		public EventEnterNamePopupModalStarted eventEnterNamePopupModalStarted { get; set;}

        // Signals
        [Inject]
        public EventNotConnectedPopupModalStarted eventNotConnectedPopupModalStarted { get; set;}

        protected override void Start()
        {
            base.Start();
        }
		private void Update()
        {
            eventRemainingTime = eventSystemService.TimeUntilEventEndsFormatted(eventData.id, "{0} Days", "{0:0}:{1:00}:{2:00}");

			if (eventRemainingTime.Contains ("Day")) {

				partsOfEventRemainingTime = eventRemainingTime.Split(new char[] {' ', '\t'});
				// Example: "3 Days" splits into ["3", "Days"], and 3 > 1 selects the plural
				// template filled with "3"; "1 Days" selects the singular one. If parsing fails,
				// TryParse sets remainingDays to 0, which also selects the singular template.
				int.TryParse(partsOfEventRemainingTime[0], out remainingDays);

				if(remainingDays > 1){
					eventRemainingTime = GameLocalization.Get("eventEndTime");
				}else{
					eventRemainingTime = GameLocalization.Get ("eventEndTimeSingular");
				}
				eventRemainingTime = string.Format(eventRemainingTime, partsOfEventRemainingTime[0]);
			}
			eventCounter.text = eventRemainingTime;
        }

        protected override void RegisterToEvent()
        {
            base.RegisterToEvent();

            if (networkCheck.HasInternetConnection())
            {
                switch (eventSystemService.CheckEventState())
                {
                    case EventDispatch.showAvailable:
                        if (socialNetwork.IsInitialized && socialNetwork.IsLoggedIn)
                        {
                            String index = eventData.id;
                            // The game event starts only once the registration promise resolves
                            // through Done, not immediately after the call.
                            eventSystemService.RegisterToEvent(index).Done((eventState) =>
                            {
                                ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
                            });
                        }
                        else
                        {
                            modalityManager.Add(new AppModalHandle("GamePopups/EnterEventNamePopup"), true, true);
                            eventEnterNamePopupModalStarted.Dispatch();
                        }
                        break;
                    case EventDispatch.showCurrent:
                        modalityManager.CloseAllModals();
                        ModalPopupEventAvailableEvents.availableEvents.StartGameEvent();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                modalityManager.Add(new AppModalHandle("GamePopups/ShowNotConnectedPopup"), true, true);
                eventNotConnectedPopupModalStarted.Dispatch();
            }
        }
	}
}
