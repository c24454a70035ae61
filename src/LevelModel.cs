/*
 * Keeps the progress of every level, with PlayerPrefs as the store. Init reads how many levels
 * exist from LevelDB and builds levelDesArr. UpdateData rebuilds the array each time from the
 * saved keys, so it always matches what is stored. SetPassLevel saves a result and then rebuilds.
 * CurrentLevel is static and holds the level chosen in LevelView for the play scene.
 */
using RalsaLio;
using UnityEngine;

// 关卡数据存储为: level starCount -- .../level 0/1
public class LevelModel : JsonModel
{
    public int levelCount;
    public static int CurrentLevel;
    public LevelDes[] levelDesArr;

    public override void Init()
    {
        base.Init();
        // levelCount must be set before UpdateData, because with a count of 0 no array is built.
        levelCount = RalsaLio.Singleton<LevelDB>.Instance.GetRecordCount();
        UpdateData();
    }

    // 更新所有关卡数据
    public void UpdateData()
    {
        if (levelCount > 0)
        {
            levelDesArr = new LevelDes[levelCount];
            for (int i = 0; i < levelCount; i++)
            {
                LevelDes level = new LevelDes();
                level.level = i + 1;
                level.starCount = PlayerPrefs.GetInt("starCount_" + level.level, 0);
                level.isPass = (PlayerPrefs.GetInt("isPass_" + level.level, 0) == 1 ? true : false);
                // Level 1 is always open. Any later level opens only when the one before it is
                // passed: with levels 1 and 2 passed, level 3 is open and level 4 is locked.
                if (level.level == 1)
                {
                    level.isLock = false;
                }
                else if (level.level > 1 && levelDesArr[i - 1].isPass)
                {
                    level.isLock = false;
                }
                else
                {
                    level.isLock = true;
                }
                levelDesArr[i] = level;
            }
        }
    }

    // 设置上一关的通过状态
    public void SetPassLevel(int level, int starCount, int score)
    {
        // level is 1-based, so its entry is levelDesArr[level - 1].
        PlayerPrefs.SetInt("isPass_" + level, 1);
        // 只能在starCount比记录高时更新
        if (starCount > PlayerPrefs.GetInt("starCount_" + level, 0))
        {
            levelDesArr[level - 1].starCount = starCount;
            PlayerPrefs.SetInt("starCount_" + level, starCount);
        }
        // The score is only saved and not kept in LevelDes. Like the stars, it is replaced only by
        // a higher value.
        if (score > PlayerPrefs.GetInt("score_" + level, 0))
        {
            PlayerPrefs.SetInt("score_" + level, score);
        }
        UpdateData();
    }
}

public class LevelDes
{
    public int level;
    public int starCount;
    public bool isLock;
    public bool isPass;
}
