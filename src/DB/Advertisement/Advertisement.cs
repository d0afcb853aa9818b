/*
 * Base advertising hook that registers itself as the single active instance; creating a second one
 * throws. By default no video is ready and rewarded videos refuse to start, so real behaviour must
 * come from overrides.
 */
namespace DB.Advertisement
{
    using LanteTra;
    using LanteTra.UI;
    using System;

    public class Advertisement
    {
        public Advertisement()
        {
            if (active != null)
            {
                throw new Exception("Advirtisement system already inited");
            }
            active = this;
        }

        public static Advertisement active { get; private set; }

        protected virtual void InitSystem()
        {
        }


        public virtual bool StartRewardedVideo(Action<VideoViewResult> resultCallback)
        {
            return false;
        }

        public virtual bool videoReady
        {
            get
            {
                return false;
            }
        }
    }
}
