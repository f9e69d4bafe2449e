// Stand-in for the ad and share SDK: no ad is shown and nothing is shared, it prints what it was asked.
// A video counts as watched at once and hands on its reward, the shield.
using UnityEngine;

public class SdkManager {
    public static SdkManager instance = new SdkManager();

    public void PlayVideo() {
        Debug.Log("[sdk] video");
        PlayerPrefs.SetInt("GameVideoCnt", Global.instance.GetGameVideoCnt() + 1);
        GameManager.instance.hasShield = true;
    }

    public void ShowInsert(bool show) {
        Debug.Log("[sdk] interstitial");
    }

    public void DoShare() {
        Debug.Log("[sdk] share");
    }
}
