// Stands for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZIncentivizedAd). Nothing is displayed:
// once started, Fetch makes one ad available; Show uses it up and reports to the display listener as a shown ad does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public delegate void NetworkCallbackListener(string network, string callback);
        static NetworkCallbackListener networkListener;
        static readonly HashSet<string> initialized = new HashSet<string>();
        public static bool Started { get; private set; }

        public static void Start(string publisherId, int flags) => Started = !string.IsNullOrEmpty(publisherId);
        public static void SetNetworkCallbackListener(NetworkCallbackListener listener) => networkListener = listener;
        // A network is initialized the first time it is asked for after Start, and reports so to the network listener.
        public static bool IsNetworkInitialized(string network)
        {
            if (!Started || string.IsNullOrEmpty(network)) return false;
            if (initialized.Add(network)) networkListener?.Invoke(network, "initialized");
            return true;
        }
        public static void ShowMediationTestSuite() => Debug.Log("Heyzap mediation test suite (Started: " + Started + ")");
    }

    internal class AdSlot
    {
        public const string DefaultTag = "default";
        public bool available;
        public Action<string, string> report;

        public void Fetch()
        {
            available = HeyzapAds.Started;
            report?.Invoke(available ? "available" : "fetch_failed", DefaultTag);
        }
        public bool Show(bool incentivized)
        {
            if (!available) { report?.Invoke("failed", DefaultTag); return false; }
            available = false;
            report?.Invoke("show", DefaultTag);
            if (incentivized) report?.Invoke("incentivized_result_complete", DefaultTag);
            report?.Invoke("hide", DefaultTag);
            return true;
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static readonly AdSlot slot = new AdSlot();
        public static void SetDisplayListener(AdDisplayListener listener) => slot.report = listener == null ? null : new Action<string, string>(listener);
        public static bool IsAvailable() => slot.available;
        public static void Fetch() => slot.Fetch();
        public static void Show() => slot.Show(false);
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        static readonly AdSlot slot = new AdSlot();
        public static void SetDisplayListener(AdDisplayListener listener) => slot.report = listener == null ? null : new Action<string, string>(listener);
        public static bool IsAvailable() => slot.available;
        public static void Fetch() => slot.Fetch();
        public static void Show() => slot.Show(true);
    }
}
