// Stand-in for the game server's record of the player's timed events: the events the player registered to, their
// scores and whether an ended event's prizes were paid (concluded), kept in events.json in the data folder.
using System.Collections.Generic;

namespace TabTale
{
    public class EventStateData
    {
        public string id;
        public int score;
        public bool concluded;
    }

    public class EventStateModel
    {
        private const string FileName = "events.json";

        [Inject] public EventConcludedSignal eventConcludedSignal { get; set; }

        private List<EventStateData> events;

        public int GetEventScore(string eventId)
        {
            EventStateData data = GetEvent(eventId);
            return data == null ? 0 : data.score;
        }

        /// <summary>The ended event's prizes were paid: it leaves the ended events.</summary>
        public void SetConcluded(string eventId)
        {
            EventStateData data = GetEvent(eventId);
            if (data != null)
            {
                data.concluded = true;
                Save();
            }
            eventConcludedSignal.Dispatch(eventId);
        }

        internal List<EventStateData> GetAllEvents()
        {
            if (events == null)
            {
                events = StateFile.Load<List<EventStateData>>(FileName);
            }
            return events;
        }

        internal EventStateData GetEvent(string eventId)
        {
            return GetAllEvents().Find(e => e.id == eventId);
        }

        internal EventStateData Register(string eventId)
        {
            EventStateData data = GetEvent(eventId);
            if (data == null)
            {
                data = new EventStateData();
                data.id = eventId;
                GetAllEvents().Add(data);
                Save();
            }
            return data;
        }

        internal void SetScore(string eventId, int score)
        {
            EventStateData data = Register(eventId);
            data.score = score;
            Save();
        }

        private void Save()
        {
            StateFile.Save(FileName, events);
        }
    }
}
