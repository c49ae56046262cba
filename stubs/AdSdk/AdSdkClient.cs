// Stand-in for the ad network's Unity SDK (namespace Assets, AdSdkClient). Not rebuilt: every ad
// is ready at once, shows at once and reports it was watched, through the callbacks the SDK sends
// by name to the game object the game registered (as the native SDK does with UnitySendMessage).
using UnityEngine;

namespace Assets
{
    public class AdSdkClient
    {
        string interstitialTarget;
        string mediaTarget;

        public AdSdkClient(string advertisingKey, string channelName, string versionName)
        {
        }

        static void Send(string target, string method, string param)
        {
            GameObject receiver = target == null ? null : GameObject.Find(target);
            if (receiver != null)
                receiver.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }

        public void InitInterstitialAd(string gameObjectName)
        {
            interstitialTarget = gameObjectName;
        }

        public void InitMedia(string gameObjectName)
        {
            mediaTarget = gameObjectName;
        }

        public void RequestInterstitial()
        {
            Send(interstitialTarget, "onInterstitialPrepared", "ready");
        }

        public void ShowInterstitialAd()
        {
            Send(interstitialTarget, "onInterstitialExposure", "shown");
            Send(interstitialTarget, "onInterstitialClosed", "closed");
        }

        public void AddBannerAd(string gameObjectName, bool onTop)
        {
            Send(gameObjectName, "onBannerPrepared", "ready");
        }

        public void ResumeBanner()
        {
        }

        public void DismissBanner()
        {
        }

        public void RequestMedia()
        {
        }

        public void IsMediaPrepared(string gameObjectName)
        {
            Send(gameObjectName, "onIsMediaPrepared", "true");
        }

        public void ShowMedia()
        {
            Send(mediaTarget, "onMediaExposure", "shown");
            Send(mediaTarget, "onMediaIncentived", "watched");
            Send(mediaTarget, "onMediaClosed", "completed");
        }

        public void StartDebugging()
        {
        }
    }
}
