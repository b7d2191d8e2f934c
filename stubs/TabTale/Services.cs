// Replacement for the publisher SDK's small services: routine runner, ticker, server time (the machine's clock),
// network check (online unless LASAGNA_OFFLINE is set) and remote images (through WWW).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>Runs coroutines for objects that are not MonoBehaviours.</summary>
    public interface IRoutineRunner
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }

    /// <summary>Lives on a hidden object kept across scene loads (see SdkContext).</summary>
    public class RoutineRunner : MonoBehaviour, IRoutineRunner
    {
    }

    /// <summary>Countdown texts of the SDK's timers.</summary>
    public class TickerService
    {
        [Inject]
        public EnergySystemService energySystemService { get; set; }

        /// <summary>The timer of the next life.</summary>
        public string EnergyTimerID
        {
            get { return "Energy"; }
        }

        public string TimerCounter(string timerId)
        {
            return timerId == EnergyTimerID ? energySystemService.TimeLeftUntilNextCharge(null) : string.Empty;
        }
    }

    public class ServerTime
    {
        public DateTime GetLocalTime()
        {
            return DateTime.Now;
        }
    }

    public class NetworkCheck
    {
        /// <summary>True unless the environment variable LASAGNA_OFFLINE is set (to anything not empty).</summary>
        public bool HasInternetConnection()
        {
            return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LASAGNA_OFFLINE"));
        }

        /// <summary>The device's "no connection" alert, written to the log.</summary>
        public void ShowNoConnectionPopup()
        {
            Debug.Log("Alert: No internet connection. Please check your connection and try again.");
        }
    }

    /// <summary>Downloads images by URL, one download per URL.</summary>
    public class RemoteImageService
    {
        private readonly Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();

        public WWW getCachedWWW(string url)
        {
            WWW www;
            if (!downloads.TryGetValue(url, out www))
            {
                www = new WWW(url);
                downloads[url] = www;
            }
            return www;
        }

        public WWW LoadRemoteImage(AssetData asset)
        {
            return getCachedWWW(asset.value);
        }
    }
}
