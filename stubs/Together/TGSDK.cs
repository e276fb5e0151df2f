// Stand-in for the Together ad SDK (Together.TGSDK), which can't be had here. No ads are shown:
// an ad is ready after PreloadAd, and the viewer never watches one to the end unless a test's own
// call (FinishNextAd) says so for the next ad.
using System;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> InterstitialLoadedCallback;
        public static Action<string> InterstitialVideoLoadedCallback;
        public static Action<string> AwardVideoLoadedCallback;
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        // Whether an ad is ready to show; a test may clear it for the "ad failed" path.
        public static bool AdReady;
        private static bool finishNext;

        // A new start of the app: an ad finished in an earlier run is no longer pending.
        public static void Initialize(string appKey)
        {
            finishNext = false;
        }

        public static void PreloadAd()
        {
            AdReady = true;
            PreloadAdSuccessCallback?.Invoke("ready");
        }

        public static bool CouldShowAd(string scene)
        {
            return AdReady;
        }

        public static void ShowAd(string scene)
        {
            bool award = finishNext;
            finishNext = false;
            AdShowSuccessCallback?.Invoke(scene, "ad");
            AdCloseCallback?.Invoke(scene, "ad", award);
        }

        // A test's own call: the viewer watches the next ad to the end.
        public static void FinishNextAd()
        {
            finishNext = true;
        }
    }
}
