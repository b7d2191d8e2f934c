// Replacement for the publisher SDK's ready-made views that the game extends: the lives counter, the messages
// counter and the "available event" button.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale
{
    /// <summary>Shows the lives and, until they are full, the time to the next one.</summary>
    public class EnergyCounterView : GameView
    {
        [Inject]
        public EnergySystemService energySystemService { get; set; }

        public Text energyText;
        public Text timerText;

        /// <summary>Shown instead of the timer while the lives are full.</summary>
        public GameObject fullIndicator;

        private void Update()
        {
            energyText.text = energySystemService.EnergyAmount.ToString();
            bool full = energySystemService.IsEnergyFull;
            fullIndicator.SetActive(full);
            timerText.gameObject.SetActive(!full);
            if (!full)
            {
                timerText.text = energySystemService.TimeLeftUntilNextCharge(null);
            }
        }
    }
}

namespace TabTale.Services
{
    /// <summary>Shows how many requests (messages) wait for the player.</summary>
    public class MessagesView : GameView
    {
        [Inject]
        public RequestStateModel requestStateModel { get; set; }

        [Inject]
        public PlayerInfoService playerInfoService { get; set; }

        public Text counterText;

        /// <summary>Shown only while there are waiting requests.</summary>
        public GameObject counterBadge;

        protected override void Start()
        {
            base.Start();
            UpdateCounterUI();
        }

        protected void UpdateCounterUI()
        {
            string playerId = playerInfoService.PlayerId;
            int count = requestStateModel.GetAllSharedState().Count(request => request.receiver == playerId
                && (request.status == RequestStatus.Received || request.status == RequestStatus.AutoReceived));
            counterText.text = count.ToString();
            counterBadge.SetActive(count > 0);
        }
    }

    /// <summary>
    /// The button of an event the player can join: shows it (eventData, by default the first available event)
    /// and registers on a tap of the Button on the same object.
    /// </summary>
    public class EventAvailableView : GameView
    {
        [Inject]
        public EventSystemService eventSystemService { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        [Inject]
        public NetworkCheck networkCheck { get; set; }

        [Inject]
        public ISocialNetworkService socialNetwork { get; set; }

        public Text eventCounter;

        public EventConfigData eventData { get; set; }

        protected override void Start()
        {
            base.Start();
            if (eventData == null)
            {
                eventData = eventSystemService.GetAvailableEvents().FirstOrDefault();
            }
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(RegisterToEvent);
            }
        }

        protected virtual void RegisterToEvent()
        {
        }
    }
}
