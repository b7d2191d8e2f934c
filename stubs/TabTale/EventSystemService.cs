// Stand-in for the publisher SDK's timed-event service and the game server behind it: event periods come from the
// event table by the machine's clock; registrations and scores are kept in the data folder (EventStateModel); the
// other players of an event come from social.json in the data folder if present. Answers are given at once.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public enum EventDispatch
    {
        showAvailable,
        showCurrent,
        requestFailed,
        noEvents,
        noInternet
    }

    public enum ShowEventsBtnState
    {
        CurrentEvents,
        NewEvents,
        NoEvents
    }

    /// <summary>A game server answer; Done runs its callback with the answer.</summary>
    public class Promise<T>
    {
        private readonly T value;

        public Promise(T value)
        {
            this.value = value;
        }

        public void Done(Action<T> onResolved)
        {
            onResolved(value);
        }
    }

    public class LeaderboardPlayerData : ICloneable
    {
        public long playerId;
        public string playerName;
        public int rank;
        public int score;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>Some rows of an event's leaderboard and the player's rank in it (0 when not registered).</summary>
    public class EventLeaderboardData
    {
        public List<LeaderboardPlayerData> leaderboardData = new List<LeaderboardPlayerData>();
        public int rank;
    }

    public class EventSystemService
    {
        private const int TopLeaderboardSize = 50;
        private const int NeighbourCount = 5;

        [Inject] public EventConfigModel eventConfigModel { get; set; }
        [Inject] public EventStateModel eventStateModel { get; set; }
        [Inject] public SocialStateModel socialStateModel { get; set; }
        [Inject] public NetworkCheck networkCheck { get; set; }

        /// <summary>noInternet without a connection; else showCurrent when registered to a running event, showAvailable when one runs, noEvents.</summary>
        public EventDispatch CheckEventState()
        {
            if (!networkCheck.HasInternetConnection())
            {
                return EventDispatch.noInternet;
            }
            if (HaveCurrentEvents())
            {
                return EventDispatch.showCurrent;
            }
            if (HaveAvailableEvents())
            {
                return EventDispatch.showAvailable;
            }
            return EventDispatch.noEvents;
        }

        /// <summary>The events running now, registered to or not.</summary>
        public List<EventConfigData> GetAvailableEvents()
        {
            DateTime now = DateTime.Now;
            return eventConfigModel.GetAllConfigs().FindAll(e => e.startTime <= now && now < e.endTime);
        }

        public bool HaveAvailableEvents()
        {
            return GetAvailableEvents().Count > 0;
        }

        /// <summary>The running events the player registered to.</summary>
        public List<EventStateData> GetCurrentEvents()
        {
            List<EventConfigData> running = GetAvailableEvents();
            return eventStateModel.GetAllEvents().FindAll(e => !e.concluded && running.Exists(c => c.id == e.id));
        }

        public bool HaveCurrentEvents()
        {
            return GetCurrentEvents().Count > 0;
        }

        /// <summary>The ended events the player registered to whose prizes were not paid yet.</summary>
        public List<EventStateData> GetEndedEvents()
        {
            DateTime now = DateTime.Now;
            return eventStateModel.GetAllEvents().FindAll(e =>
            {
                EventConfigData config = eventConfigModel.GetConfig(e.id);
                return !e.concluded && config != null && now >= config.endTime;
            });
        }

        public Promise<EventStateData> RegisterToEvent(string eventId)
        {
            return new Promise<EventStateData>(eventStateModel.Register(eventId));
        }

        public void UpdateEventScore(string eventId, int score)
        {
            eventStateModel.SetScore(eventId, score);
        }

        /// <summary>The player's rank and the rows around it.</summary>
        public Promise<EventLeaderboardData> GetRankAndNeighbours(string eventId)
        {
            LeaderboardPlayerData me;
            List<LeaderboardPlayerData> rows = GetLeaderboard(eventId, out me);
            EventLeaderboardData data = new EventLeaderboardData();
            data.rank = me == null ? 0 : me.rank;
            if (data.rank > 0)
            {
                int first = Math.Max(0, data.rank - 1 - NeighbourCount);
                int last = Math.Min(rows.Count - 1, data.rank - 1 + NeighbourCount);
                data.leaderboardData = rows.GetRange(first, last - first + 1);
            }
            return new Promise<EventLeaderboardData>(data);
        }

        public Promise<EventLeaderboardData> GetTopLeaderboard(string eventId)
        {
            LeaderboardPlayerData me;
            List<LeaderboardPlayerData> rows = GetLeaderboard(eventId, out me);
            EventLeaderboardData data = new EventLeaderboardData();
            data.rank = me == null ? 0 : me.rank;
            data.leaderboardData = rows.Take(TopLeaderboardSize).ToList();
            return new Promise<EventLeaderboardData>(data);
        }

        /// <summary>The time left of the event: daysFormat with the whole days when a day or more, else timeFormat with hours, minutes, seconds.</summary>
        public string TimeUntilEventEndsFormatted(string eventId, string daysFormat, string timeFormat)
        {
            EventConfigData config = eventConfigModel.GetConfig(eventId);
            TimeSpan left = config == null ? TimeSpan.Zero : config.endTime - DateTime.Now;
            if (left < TimeSpan.Zero)
            {
                left = TimeSpan.Zero;
            }
            if (left.Days >= 1)
            {
                return string.Format(daysFormat, left.Days);
            }
            return string.Format(timeFormat, left.Hours, left.Minutes, left.Seconds);
        }

        /// <summary>All players of the event by score, highest first, ranked from 1; the player follows others of equal score.</summary>
        private List<LeaderboardPlayerData> GetLeaderboard(string eventId, out LeaderboardPlayerData me)
        {
            me = null;
            List<LeaderboardPlayerData> players;
            if (!SocialDataFolder.ReadSocialFile().eventPlayers.TryGetValue(eventId, out players) || players == null)
            {
                players = new List<LeaderboardPlayerData>();
            }
            players = players.Where(p => p != null).Select(p => (LeaderboardPlayerData)p.Clone()).ToList();
            EventStateData state = eventStateModel.GetEvent(eventId);
            if (state != null)
            {
                me = new LeaderboardPlayerData();
                me.playerId = PlayerEventId;
                me.playerName = string.IsNullOrEmpty(socialStateModel.GetPlayerName()) ? socialStateModel.GetPlayerId() : socialStateModel.GetPlayerName();
                me.score = state.score;
                players.Add(me);
            }
            List<LeaderboardPlayerData> rows = players.OrderByDescending(p => p.score).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].rank = i + 1;
            }
            return rows;
        }

        /// <summary>The player's numeric id on event leaderboards: LASAGNA_PLAYER_ID when numeric, else 0.</summary>
        private long PlayerEventId
        {
            get
            {
                long id;
                return long.TryParse(socialStateModel.GetPlayerId(), out id) ? id : 0;
            }
        }
    }
}
