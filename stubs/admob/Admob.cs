// Stand-in for the AdMob plug-in (namespace admob): ads load at once and show without real ads.
namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);

    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
        public const string onAdOpened = "onAdOpened";
        public const string onAdClosed = "onAdClosed";
        public const string onAdLeftApplication = "onAdLeftApplication";
        public const string onRewarded = "onRewarded";
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class Admob
    {
        static Admob instance;
        public event AdmobEventHandler bannerEventHandler, interstitialEventHandler, rewardedVideoEventHandler;
        bool interReady, videoReady;

        public static Admob Instance() { return instance ?? (instance = new Admob()); }

        /// <summary>
        /// Empty in this stub, so the IDs go nowhere; the plug-in hands them to the AdMob SDK to
        /// set up its ads.
        /// </summary>
        public void initAdmob(string bannerId, string interstitialId) { }

        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName)
        {
            Raise(bannerEventHandler, AdmobEvent.onAdLoaded);
        }
        public void removeBanner(string instanceName) { }

        /// <summary>
        /// Ready at once here, with onAdLoaded raised inside the call; the plug-in loads over the
        /// network and reports later.
        /// </summary>
        public void loadInterstitial() { interReady = true; Raise(interstitialEventHandler, AdmobEvent.onAdLoaded); }
        public bool isInterstitialReady() { return interReady; }
        public void showInterstitial()
        {
            if (!interReady) return;
            interReady = false;
            Raise(interstitialEventHandler, AdmobEvent.onAdOpened);
            Raise(interstitialEventHandler, AdmobEvent.onAdClosed);
        }

        public void loadRewardedVideo(string id) { videoReady = true; Raise(rewardedVideoEventHandler, AdmobEvent.onAdLoaded); }
        public bool isRewardedVideoReady() { return videoReady; }
        public void showRewardedVideo()
        {
            if (!videoReady) return;
            videoReady = false;
            Raise(rewardedVideoEventHandler, AdmobEvent.onAdOpened);
            Raise(rewardedVideoEventHandler, AdmobEvent.onRewarded);
            Raise(rewardedVideoEventHandler, AdmobEvent.onAdClosed);
        }

        // The user taps the ad of kind 0 banner, 1 interstitial, 2 video: nothing does this but a test's own call.
        public void ClickAdForTest(int kind)
        {
            Raise(kind == 0 ? bannerEventHandler : kind == 1 ? interstitialEventHandler : rewardedVideoEventHandler, AdmobEvent.onAdLeftApplication);
        }

        // Handlers on destroyed engine objects (an earlier run's systems) are skipped.
        static void Raise(AdmobEventHandler h, string eventName)
        {
            if (h == null) return;
            foreach (AdmobEventHandler d in h.GetInvocationList())
                if (!(d.Target is UnityEngine.Object o) || o) d(eventName, "");
        }
    }
}
