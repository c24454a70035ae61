/*
 * Keeps the prop chosen during a level; InitLevelState resets it to None.
 */
using UnityEngine;
using RalsaLio;

public class GameStateMgr : Singleton<GameStateMgr>
{
    public ChooseProp chooseProp;

    public void InitLevelState()
    {
        chooseProp = ChooseProp.None;
    }
}
