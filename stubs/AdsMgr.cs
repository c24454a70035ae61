// Stand-in for the ad network (AdsMgr and its reward video): a plain stand-in that shows no real ads.
// A load takes 1 s of engine time and then reports loaded, or failed while AdsMgr.NetworkDown is set
// (from the environment variable ADS_NETWORK_DOWN=1). Showing a loaded ad "plays" it for 2 s, then
// reports rewarded and closed. The time is counted by a hidden runner behaviour kept over scene loads,
// not by DOTween, whose tweens the game kills on every scene change.
using UnityEngine;

public class AdsMgr
{
    // Read at start-up; a test or host may also set it directly. Checked when a load finishes.
    public static bool NetworkDown = System.Environment.GetEnvironmentVariable("ADS_NETWORK_DOWN") == "1";

    private RewardVideo rewardVideo = new RewardVideo();

    public AdsMgr()
    {
    }

    // Initialises the SDK and starts loading the reward video.
    public void Init()
    {
        Debug.Log("AdsMgr: SDK initialised");
        if (!rewardVideo.IsLoaded())
        {
            rewardVideo.Load();
        }
    }

    public void ShowBanner()
    {
        Debug.Log("AdsMgr: banner shown");
    }

    public RewardVideo GetRewardVideo()
    {
        return rewardVideo;
    }
}

public class RewardVideo
{
    // Seconds of engine time a load and a show take.
    private const float LoadTime = 1f;
    private const float ShowTime = 2f;
    private const float Epsilon = 1e-4f;

    public int tryNum;
    public System.Action OnLoadedCallback;
    public System.Action OnLoadFailedCallback;
    public System.Action OnRewardedCallback;
    public System.Action OnClosedCallback;

    private bool loaded;
    private bool loading;
    private float loadLeft;
    private bool showing;
    private float showLeft;
    private RewardVideoRunner runner;

    public bool IsLoaded()
    {
        return loaded;
    }

    // Starts a load, which reports through OnLoadedCallback or OnLoadFailedCallback after LoadTime.
    // A load already under way is not started again.
    public void Load()
    {
        if (loading)
        {
            return;
        }
        loading = true;
        loadLeft = LoadTime;
        EnsureRunner();
    }

    // Plays a loaded ad: after ShowTime it reports OnRewardedCallback, then OnClosedCallback (never
    // inside Show, as the game sets those callbacks just after calling it). The ad is used up at once.
    // An ad that is not loaded does nothing.
    public void Show()
    {
        if (!loaded)
        {
            return;
        }
        loaded = false;
        showing = true;
        showLeft = ShowTime;
        EnsureRunner();
    }

    // Forgets the loaded ad, cancels a load or show under way and clears the callbacks (every caller
    // sets the ones it needs after Reset). tryNum is the caller's.
    public void Reset()
    {
        loaded = false;
        loading = false;
        showing = false;
        OnLoadedCallback = null;
        OnLoadFailedCallback = null;
        OnRewardedCallback = null;
        OnClosedCallback = null;
    }

    private void EnsureRunner()
    {
        if (runner == null)
        {
            var go = new GameObject("[AdsMgr]");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<RewardVideoRunner>();
            runner.video = this;
        }
    }

    // Called once a frame by the runner. Only a load or show that was under way when the frame began
    // counts this frame, so one started from a callback below gets its full time.
    internal void Tick(float dt)
    {
        bool wasShowing = showing;
        if (loading)
        {
            loadLeft -= dt;
            if (loadLeft <= Epsilon)
            {
                loading = false;
                if (AdsMgr.NetworkDown)
                {
                    Debug.Log("AdsMgr: reward video failed to load");
                    Invoke(OnLoadFailedCallback);
                }
                else
                {
                    loaded = true;
                    Debug.Log("AdsMgr: reward video loaded");
                    Invoke(OnLoadedCallback);
                }
            }
        }
        if (wasShowing && showing)
        {
            showLeft -= dt;
            if (showLeft <= Epsilon)
            {
                showing = false;
                Debug.Log("AdsMgr: reward video watched");
                Invoke(OnRewardedCallback);
                Invoke(OnClosedCallback);
            }
        }
    }

    private static void Invoke(System.Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }
}

// The hidden object whose Update counts the time of the reward video's load and show.
internal class RewardVideoRunner : MonoBehaviour
{
    internal RewardVideo video;

    private void Update()
    {
        if (video != null)
        {
            video.Tick(Time.deltaTime);
        }
    }
}
