namespace DB.Advertisement
{
    using System;
    using Ads = UnityEngine.Advertisements;

    /// <summary>
    /// Rewarded videos through Unity Ads, on its "rewardedVideo" placement, with the app's
    /// identifier as the game id. Only a video watched to the end reports finished.
    /// </summary>
    public class UnityAdvertisement : Advertisement
    {
        const string rewardedPlacement = "rewardedVideo";

        public UnityAdvertisement()
        {
            InitSystem();
        }

        protected override void InitSystem()
        {
            if (!Ads.Advertisement.isInitialized && Ads.Advertisement.isSupported)
                Ads.Advertisement.Initialize(UnityEngine.Application.identifier, UnityEngine.Debug.isDebugBuild);
        }

        public override bool videoReady
        {
            get { return Ads.Advertisement.IsReady(rewardedPlacement); }
        }

        /// <summary>False (and no callback) when no video can be shown now.</summary>
        public override bool StartRewardedVideo(Action<VideoViewResult> resultCallback)
        {
            if (!videoReady)
                return false;
            Ads.Advertisement.Show(rewardedPlacement, new Ads.ShowOptions
            {
                resultCallback = result =>
                {
                    if (resultCallback == null)
                        return;
                    switch (result)
                    {
                        case Ads.ShowResult.Finished:
                            resultCallback(VideoViewResult.finished);
                            break;
                        case Ads.ShowResult.Skipped:
                            resultCallback(VideoViewResult.skipped);
                            break;
                        default:
                            resultCallback(VideoViewResult.failed);
                            break;
                    }
                }
            });
            return true;
        }
    }
}
