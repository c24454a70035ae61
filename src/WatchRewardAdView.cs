/*
 * A popup that offers energy for watching a reward video. Both buttons play a click sound and hide
 * the popup. The ok button then shows the ad if it is loaded, or loads it and shows it once
 * loaded, and each reward adds 10 to the user's CurrentEnergy. Whenever the ad closes, it is reset
 * and loaded again for the next use.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class WatchRewardAdView : View<WatchRewardAdView>
{
    private UserModel userModel;
    Button closeBtn;
    Button okBtn;
    protected override void Init()
    {
        // The controller is expected to be a LevelController; with any other controller the cast
        // yields null and reading userModel throws.
        userModel = (controller as LevelController).userModel;
        closeBtn = mRootGO.transform.Find("Button close").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            Hide();
        });
        okBtn = mRootGO.transform.Find("Button ok").GetComponent<Button>();
        okBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");

            Hide();
            var ad = Singleton<AdsMgr>.Instance.GetRewardVideo();
            if (ad.IsLoaded())
            {

                ad.Show();
                ad.OnRewardedCallback = () =>
                {
                    userModel.CurrentEnergy += 10;
                };
                ad.OnClosedCallback = () =>
                {
                    Debug.Log("OnClosedCallback: isload:" + ad.IsLoaded());
                    ad.Reset();
                    ad.tryNum = 0;
                    ad.OnLoadFailedCallback = () =>
                    {
                        Debug.Log("ad.OnLoadFailedCallback num:" + ad.tryNum);
                        // Starting from 0, the first two failures raise tryNum to 1 and 2 with a
                        // reload each, and the third stops, so at most three loads are tried.
                        if(++ad.tryNum<3)
                            ad.Load();
                    };
                    ad.Load();
                };
            }
            else
            {
                ad.Reset();
                ad.tryNum = 0;
                // Shows the ad as soon as the load succeeds.
                ad.OnLoadedCallback = () =>
                {
                    ad.Show();
                };
                ad.OnLoadFailedCallback = () =>
                {
                   
                    if(++ad.tryNum<3)
                        ad.Load();
                    // Only the third failure in a row shows the toast; the reload above is skipped
                    // at that point.
                    if (ad.tryNum == 3)
                    {
                        Toast.Show("Failed to load reward ad !");
                        
                    }
                       
                };
                ad.OnRewardedCallback = () =>
                {
                    userModel.CurrentEnergy += 10;
                };

                ad.OnClosedCallback = () =>
                {
                    Debug.Log("OnClosedCallback: isload:" + ad.IsLoaded());
                    ad.Reset();
                    ad.tryNum = 0;
                    ad.OnLoadFailedCallback = () =>
                    {
                        Debug.Log("ad.OnLoadFailedCallback num:" + ad.tryNum);
                        if(++ad.tryNum<3)
                            ad.Load();
                    };
                    ad.Load();
                };
                ad.Load();

            }
        });
    }
}
