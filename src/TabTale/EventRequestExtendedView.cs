/*
 * Drives the map-screen event button. Update sorts the service state each frame into current
 * events, new events (available but none current) or no events. Only when that class changes does
 * it write the button text and log an impression. A click or the EventModalRequested signal runs
 * CheckEvents, which opens the popup matching the service's event state. Whether the button is
 * shown at all is decided once in Start from the connection check.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using TabTale.Services;
using TabTale;
using System.Linq;

namespace TabTale
{
	public class EventRequestExtendedView : GameView 
	{
		private int updateState;
		private string eventRemainingTime = string.Empty;
		private string[] partsOfEventRemainingTime;
		private int remainingDays;

        // Signals
        [Inject]
		public EventNoEventsPopupModalStarted eventNoEventsPopupModalStarted { get; set;}

        // Signals
        [Inject]
		public EventNotConnectedPopupModalStarted eventNotConnectedPopupModalStarted { get; set;}

        // Signals
        [Inject]
		public EventAvailableEventsPopupModalStarted eventAvailableEventsPopupModalStarted { get; set;}

        // Signals
        [Inject]
        public CurrentEventPopupModalStarted currentEventPopupModalStarted { get; set; }

        [Inject]
        public EventSystemService eventSystemService { get; set; }

		[Inject]
		public IModalityManager modalityManager { get; set; }

		[Inject]
		public NetworkCheck networkCheck { get; set; }

        [Inject]
        public EventModalRequested eventModalRequested {get;set;}

     	[Inject]
        public DeltaDNAEventsService analytics {get;set;}

		public Text timerText;

		public TutorialMapUI mapTutorial;

        public ModalPopupCurrentEvent modalPopupCurrentEvent;
		
        /// <summary>
        /// Re-reads the list from the service on every access rather than caching it.
        /// </summary>
        private List<EventStateData> Events
        {
            get
            {
                return eventSystemService.GetCurrentEvents();
            }
        }

		protected override void Start()
		{
			base.Start ();

			updateState = -1;

			// Visibility is set only here, so a connection lost or regained later does not change
			// it in this class.
			if (!networkCheck.HasInternetConnection())
			{
				SetObjectActive(false);
			}
			else
			{
				SetObjectActive(true);
			}

            eventModalRequested.AddListener(OnPopupRequested);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            eventModalRequested.RemoveListener(OnPopupRequested);
        }

		private void Update()
		{
			int previousState = updateState;

			// The three conditions are mutually exclusive and together cover every combination of
			// HaveCurrentEvents and HaveAvailableEvents, so at most one assigns per frame.
			// Example: when current events end while others are available, the state moves from
			// current to new events and the button gets the "available" label.
			if (updateState != (int)ShowEventsBtnState.CurrentEvents && eventSystemService.HaveCurrentEvents())
			{
				updateState = (int)ShowEventsBtnState.CurrentEvents;
			}

			if (updateState != (int)ShowEventsBtnState.NewEvents && !eventSystemService.HaveCurrentEvents() && eventSystemService.HaveAvailableEvents())
			{
				updateState = (int)ShowEventsBtnState.NewEvents;
			}

			if (updateState != (int)ShowEventsBtnState.NoEvents && !eventSystemService.HaveCurrentEvents() && !eventSystemService.HaveAvailableEvents())
			{
				updateState = (int)ShowEventsBtnState.NoEvents;
			}

			// Comparing with the previous frame's state means text and impressions are produced
			// only on a change, not every frame.
			if (previousState != updateState)
			{
				switch (updateState)
				{
					case (int)ShowEventsBtnState.CurrentEvents:
	                    // The remaining time is read only at the transition, so this text is not
	                    // refreshed each frame. The day count goes through the same split, parse
	                    // and singular/plural template as EventAvailableExtendedView.
	                    eventRemainingTime = eventSystemService.TimeUntilEventEndsFormatted(Events[0].id, "{0} Days", "{0:0}:{1:00}:{2:00}");

						if (eventRemainingTime.Contains ("Day")) {
					
							partsOfEventRemainingTime = eventRemainingTime.Split(new char[] {' ', '\t'});
							int.TryParse(partsOfEventRemainingTime[0], out remainingDays);
					
							if(remainingDays > 1){
								eventRemainingTime = GameLocalization.Get("eventEndTime");
							}else{
								eventRemainingTime = GameLocalization.Get ("eventEndTimeSingular");
							}
							eventRemainingTime = string.Format(eventRemainingTime, partsOfEventRemainingTime[0]);
						}
						analytics.EventButtonImpression(true);
						timerText.text = eventRemainingTime;
						break;
						
					case (int)ShowEventsBtnState.NewEvents:
						analytics.EventButtonImpression(true);
						timerText.text = GameLocalization.Get("eventMapHUDAvailable");
						break;

					case (int)ShowEventsBtnState.NoEvents:
						analytics.EventButtonImpression(false);
						timerText.text = GameLocalization.Get("eventMapHUDNotAvailable");
						break;
					
					default:
						break;
				}
			}
		}

		private void SetObjectActive(bool active)
		{
			mapTutorial.DisplayEventButton(active);
		}

        public void OnClick()
		{
			// The analytics flag records whether the state was noEvents at click time; CheckEvents
			// then queries the state again.
			bool isNoEventsOnClick = false;
			
			if (eventSystemService.CheckEventState() == EventDispatch.noEvents)
			{
				isNoEventsOnClick = true;
			}
			analytics.TimedGameEvent (isNoEventsOnClick);
			CheckEvents();
        }

        private void OnPopupRequested()
        {
            CheckEvents();
        }

		/// <summary>
		/// Both the showAvailable and showCurrent states open the same available-events popup and
		/// dispatch the same signal.
		/// </summary>
		public void CheckEvents()
		{
			switch (eventSystemService.CheckEventState())
			{
				case EventDispatch.noEvents:
					modalityManager.Add (new AppModalHandle("GamePopups/NoEventsPopup"), true, true);
					eventNoEventsPopupModalStarted.Dispatch();
					break;

				case EventDispatch.noInternet:
                    modalityManager.Add (new AppModalHandle("GamePopups/EventNotConnectedPopup"), true, true);
					eventNotConnectedPopupModalStarted.Dispatch();
					break;

				case EventDispatch.showAvailable:
                    modalityManager.Add (new AppModalHandle("GamePopups/AvailableEventsPopup"), true, true);
					eventAvailableEventsPopupModalStarted.Dispatch();
					break;

				case EventDispatch.showCurrent:
                    modalityManager.Add (new AppModalHandle("GamePopups/AvailableEventsPopup"), true, true);
					eventAvailableEventsPopupModalStarted.Dispatch();
					break;

				default:
					break;
			}
		}
	}
}
