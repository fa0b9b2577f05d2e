// Stand-in for the ad service plugin (Google Mobile Ads): no ad is fetched; a banner logs when it is
// shown and when it is gone. Written from the game's calls alone.
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public readonly int width, height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class AdRequest
    {
        public readonly List<string> testDevices = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return request; }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Banner shown: " + adUnitId + " " + size.width + "x" + size.height + " at " + position);
        }

        public void Destroy()
        {
            Debug.Log("Banner gone: " + adUnitId);
        }
    }
}
