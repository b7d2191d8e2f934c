/*
 * Hooks RefreshMessagesUI into the message view's listener setup so each dispatch re-runs the base
 * counter update; it is added and removed together with the base listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Services;

namespace TabTale
{
	public class ReceivedRequestExtendedView : MessagesView 
	{
		// Signals
		[Inject]
		public RefreshMessagesUI refreshMessagesUI { get; set;}

		protected override void AddListeners()
		{
			base.AddListeners ();
			refreshMessagesUI.AddListener(UpdateCounterUI);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			refreshMessagesUI.RemoveListener(UpdateCounterUI);
		}

		private void UpdateCounterUI()
		{
			base.UpdateCounterUI ();
		}
	}
}
