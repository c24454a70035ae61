/*
 * Shows levels as pages of 10 buttons and handles clicks on them. Init wires the page arrows and
 * the 10 slot buttons once. On its first run in the process it opens the page holding the first
 * locked level. ShowLevel fills the fixed slots from levelModel for one page. currentPage and
 * isFirstShow are static, so going back to level selection reopens the last page viewed.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class LevelView : View<LevelView>
{
    // item有关
    private static int countPerPage = 10;
    private static bool isFirstShow = true; // 是否首次显示,计算当前页数,spaceController有关

    private LevelModel levelModel;
    private UserModel userModel;

    private int pageCount;
    /// <summary>
    /// Static so it survives the view being recreated on each return to the choose scene.
    /// </summary>
    private static int currentPage;

    protected override void Init()
    {
        levelModel = ((LevelController)controller).levelModel;
        userModel = ((LevelController)controller).userModel;
        // Rounds up: 23 levels give 3 pages, and the last page has 3 filled slots.
        pageCount = Mathf.CeilToInt(1f * levelModel.levelCount / countPerPage);

        mRootGO.transform.Find("Button left").GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // 直接通过重新加载item显示刷新
            ShowLevel((currentPage - 1 + pageCount) % pageCount);
        });
        mRootGO.transform.Find("Button right").GetComponent<Button>().onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // 直接通过重新加载item显示刷新
            ShowLevel((currentPage + 1) % pageCount);
        });
        
        // 添加关卡点击事件
        for (int i = 0; i < countPerPage; i++)
        {
            GameObject go = mRootGO.transform.Find("Panel/Button_Item " + i).gameObject;
            int index = i;
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
                // The level number comes from the slot's label text, which ShowLevel sets to the
                // level number.
                LevelModel.CurrentLevel = int.Parse(go.transform.Find("Text level").GetComponent<Text>().text);
                Debug.Log(index);
                // The slot index plus the page offset gives the array entry: slot 4 on page 1 is
                // entry 14, level 15.
                LevelDes level = levelModel.levelDesArr[currentPage * countPerPage + index];
                // A locked level is not entered.
                if (level.isLock)
                {
                    return;
                }
                // 5 is the energy cost taken by LevelController on ENTER_PLAY_SCENE. Below that
                // the refill popup is requested instead.
                if (userModel.CurrentEnergy >= 5)
                {
                    Debug.Log("ENTER_PLAY_SCENE level:" + LevelModel.CurrentLevel);
                    // 进入游戏场景
                    Singleton<MessageManager>.Instance.SendMessage("ENTER_PLAY_SCENE", LevelModel.CurrentLevel);
                }
                else
                {
                    Singleton<MessageManager>.Instance.SendMessage("LACK_OF_ENERGY");
                }
            });
        }

        // 第一次显示,计算当前页数
        if (isFirstShow)
        {
            isFirstShow = false;
            for (int i = 0; i < levelModel.levelCount; i++)
            {
                if (levelModel.levelDesArr[i].isLock)
                {
                    // The page shows the last unlocked level, the one just before the first locked
                    // one. For example, a first lock at index 12 gives (11) / 10 = page 1, levels
                    // 11–20. If nothing is locked, the page stays as it was.
                    currentPage = (i - 1) / countPerPage;
                    break;
                }
            }
        }
        ShowLevel(currentPage);
    }

    // 显示指定页关卡选择
    private void ShowLevel(int page)
    {
        currentPage = page;
        for (int i = page * countPerPage; i < (page + 1) * countPerPage; i++)
        {
            // Slot objects are reused for every page; i % countPerPage picks the slot.
            GameObject go = mRootGO.transform.Find("Panel/Button_Item " + (i % countPerPage)).gameObject;
            // Slots past the last level are hidden, so a short final page shows only its real
            // levels.
            if (i < levelModel.levelCount)
            {
                LevelDes level = levelModel.levelDesArr[i];
                int currentLevel = level.level;
                int currStarCount = level.starCount;
                bool isLock = level.isLock;
                bool isPass = level.isPass;
                go.SetActive(true);
                go.transform.Find("Image Star1").gameObject.SetActive(isLock || currStarCount < 1 ? false : true);
                go.transform.Find("Image Star2").gameObject.SetActive(isLock || currStarCount < 2 ? false : true);
                go.transform.Find("Image Star3").gameObject.SetActive(isLock || currStarCount < 3 ? false : true);
                // The "new" marker is shown only on levels that are open but not yet passed.
                go.transform.Find("Image new").gameObject.SetActive(isLock || isPass ? false : true);
                go.transform.Find("Text level").gameObject.SetActive(isLock ? false : true);
                go.transform.Find("Text level").GetComponent<Text>().text = string.Empty + currentLevel;
                go.transform.Find("Imageclose").gameObject.SetActive(isLock ? true : false);

            }
            else
            {
                go.SetActive(false);
            }
        }
    }
}
