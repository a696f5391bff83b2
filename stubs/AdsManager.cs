// Stand-in for the ad layer: no ad can ever be shown here, so nothing is ever granted.
using UnityEngine;

public class AdsManager
{
    public static AdsManager Instance = new AdsManager();

    public void ShowRewardAds(int rewardNum)
    {
        GameObject.Find("GameManager").GetComponent<GameManager>().OpenAdsErrorPanel();
    }

    public void ShowAdmobFullBanner()
    {
        Debug.Log("no full-screen ad to show");
    }
}

public class MyAdsManager
{
    public static MyAdsManager Instance = new MyAdsManager();

    public void LogError(string message)
    {
        Debug.Log(message);
    }
}
