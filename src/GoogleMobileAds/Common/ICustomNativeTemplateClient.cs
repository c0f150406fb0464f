/*
 * Reads a loaded custom template ad: its template id, its asset names, and each asset by key as
 * text or image bytes. It also sends clicks on an asset and impressions back to the ad SDK.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Defines an interface for a Native Custom Template Ad client.
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
