/*
 * Wires game-scene messages to the views and the level record, and builds the scene for a chosen
 * level. An ENTER_PLAY_SCENE message loads the Game scene, and the callback given to LoadScene
 * starts InitScene as a coroutine. InitScene fetches the level record, creates the panels and
 * board, and keeps them in fields. The handlers registered in Init route later messages from views
 * and the board to those fields, so any handler that touches a view relies on InitScene having
 * assigned it. Editor-only handlers are added only when the level editor is enabled at the moment
 * Init registers them.
 */
using System.Collections;
using System.Collections.Generic;
using RalsaLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainController : Controller
{
    private PlayMainView playMainView;
    private TaskView taskView;
    /// <summary>
    /// Public because PlayMainView reads it through the controller to test enableExchange before
    /// allowing any booster.
    /// </summary>
    public QipanView qipanView;
    private SuccessView successView;
    private FailView failView;
    private ScoreView scoreView;
    private LackEnergyView lackEnergyView;
    private BuyItemView buyItemView;
    /// <summary>
    /// Public so PlayMainView's pause button can show it through the controller.
    /// </summary>
    public PauseView pauseView;
    /// <summary>
    /// Record of the current level, replaced in InitScene each time a level is entered;
    /// PlayMainView reads this reference in its own Init, so it must be set before that view is
    /// created.
    /// </summary>
    public GuanjiaModel guanjiaModel;

    protected override void Init()
    {
        {
            AddMessageHandler("ENTER_PLAY_SCENE", (objs) =>
            {
                // The payload must be a boxed int; the unboxing cast throws if another numeric
                // type was sent.
                var level = (int) objs[0];
                LoadGameScene(level);
            });


            AddMessageHandler("NOT_PASS_AND_TRY_AGAIN", (objs) =>
            {
                var userModel = (UserModel) Model.GetModel(typeof(UserModel));
                // Retrying needs at least 5 energy: with 5 the level is re-entered through
                // ENTER_PLAY_SCENE, while with 4 the fail panel is swapped for the lack-of-energy
                // panel.
                if (userModel.CurrentEnergy >= 5)
                {
                    Singleton<MessageManager>.Instance.SendMessage("ENTER_PLAY_SCENE", LevelModel.CurrentLevel);
                }
                else
                {
                    failView.Hide();
                    lackEnergyView.Show();
                }
            });

            // Same energy check as above, for the restart button of the pause panel, so on low
            // energy it is the pause panel that gets hidden.
            AddMessageHandler("TRY_AGAIN", (objs) =>
            {
                var userModel = (UserModel) Model.GetModel(typeof(UserModel));
                if (userModel.CurrentEnergy >= 5)
                {
                    Singleton<MessageManager>.Instance.SendMessage("ENTER_PLAY_SCENE", LevelModel.CurrentLevel);
                }
                else
                {
                    pauseView.Hide();
                    lackEnergyView.Show();
                }
            });

            AddMessageHandler("UPDATE_TASK_UI_AND_PLAY_EFFECT", (objs) =>
            {
                var record = (int) objs[0];
                var target = (Vector3) objs[1];
                taskView.OnUpdateTaskUIAndPlayEffect_MsgBind(record, target);
            });

            AddMessageHandler("ONCE_ELIMINATION_ENDED", (objs) =>
            {
                taskView.OnOnceEliminationEnded_MsgBind();
                // Checked when the message arrives, unlike the editor branch below, which is
                // decided once when Init registers handlers.
                if (LevelEditor.EnableEditor)
                {
                    qipanView.UpdateQiziPreview();
                }
            });

            AddMessageHandler("ELIMINATION_AFTER_PASS_LEVEL", (objs) =>
            {
                qipanView.OnEliminationAfterPassLevel_MsgBind();
                
                
            });

            AddMessageHandler("FAIL_NOT_PASS_LEVEL", (objs) =>
            {
                failView.OnFailNotPassLevel_MsgBind();
            });

            AddMessageHandler("PASS_LEVEL_ELIMINATION_ENDED", (objs) =>
            {
                successView.OnPassLevelEliminationEnded_MsgBind();
            });

            AddMessageHandler("GO_ON_GAME", (objs) =>
            {
                qipanView.OnGoOnGame_MsgBind();
            });
            AddMessageHandler("PASS_LEVEL_FASHE_QIZI", (objs) =>
            {
                taskView.OnFasheQizi_MsgBind(objs[0] as List<XiaoChuQizi>);
            });

            // Payload order is piece, world position, elimination info and count; the count must
            // be sent as a boxed float, since unboxing a boxed int to float throws.
            AddMessageHandler("UPDATE_SCORE_VIEW", (objs) =>
            {
                var qizi = objs[0] as XiaoChuQizi;
                var pos = (Vector3) objs[1];
                var info = objs[2] as EliminationInfo;
                var eliminateCount = (float) objs[3];
                if (scoreView == null)
                {
                    Debug.Log(11);
                }
                
                scoreView.OnUpdateScoreView_MsgBind(qizi,pos,info,eliminateCount);
            });
        }
        
        
        // 这一块是对编辑器模式的消息监听函数
        if (LevelEditor.EnableEditor)
        {
            // These handlers exist only if the editor flag is on when Init runs; turning it on
            // later does not register them.
            AddMessageHandler("LOAD_EDITOR_TOOL", (objs) => { View<LevelEditor>.AsyncCreate(this, "Prefabs/Game/Panel editor tool").Show(); });

            AddMessageHandler("HIDE_QIZI", (objs) => { qipanView.ShowQizi(false); });

            AddMessageHandler("SHOW_QIZI", (objs) => { qipanView.ShowQizi(true); });

            AddMessageHandler("SAVE_DATA", (objs) =>
            {
                qipanView.SaveQipanLayout();
                guanjiaModel.SaveQiziData();
            });
            AddMessageHandler("STEP_BACK", (objs) =>
            {
                // Board and record are stepped back together so they stay in step; this editor
                // variant also refreshes the piece preview.
                qipanView.StepBack();
                guanjiaModel.StepBack();
                qipanView.UpdateQiziPreview();
            });
        }
        else
        {
            AddMessageHandler("STEP_BACK", (objs) =>
            {
                qipanView.StepBack();
                guanjiaModel.StepBack();
                
            });
        }
        
        
        AddMessageHandler("BUY_ITEM",objs =>
        {
            buyItemView.ShowByItem((Item) objs[0]);
        });

        AddMessageHandler("REFLASH_PROP",objs =>
        {
            playMainView.SetDirty();
        });
        
        // Each targeted booster first spends one use through PlayMainView, which also clears the
        // armed selection, then the board removes the column, row or single piece of the given
        // piece.
        AddMessageHandler("VER_ELIMINATION",objs =>
        {
            playMainView.SubOneVerEliminationProp();
            qipanView.EliminateOneColumn((XiaoChuQizi) objs[0]);
        });
        
        AddMessageHandler("HOR_ELIMINATION",objs =>
        {
            playMainView.SubOneHorEliminationProp();
            qipanView.EliminateOneRow((XiaoChuQizi) objs[0]);
        });
        
        AddMessageHandler("HAMMER_ELIMINATION",objs =>
        {
            playMainView.SubOneHammerEliminationProp();
            qipanView.EliminateOne((XiaoChuQizi) objs[0]);
        });
        
        AddMessageHandler("USE_MAGIC_PROP",objs =>
        {
            playMainView.UseMagicWandProp();
        });
        
        AddMessageHandler("REFLASH",objs => { qipanView.Reflash();});
        
        AddMessageHandler("CANCEL_USE_PROP",objs => { playMainView.CancelUseProp();});

    }

    private void LoadGameScene(int level)
    {
        // InitScene is started from the callback passed to LoadScene, with the level captured by
        // the lambda.
        UnitySingleton<SceneMgr>.Instance.LoadScene(SCENE.Game,
            () =>
            {
                Singleton<AdsMgr>.Instance.ShowBanner();
                UnitySingleton<CoroutineInstance>.Instance.StartMyCoroutine(InitScene(level));
            });
    }

    private IEnumerator InitScene(int level)
    {
        // Levels are numbered from 1 but records are indexed from 0, so level 1 reads record 0.
        guanjiaModel = Singleton<LevelDB>.Instance.GetRecord(level - 1);
        guanjiaModel.Init();


        Singleton<GameStateMgr>.Instance.InitLevelState();

// 加载主面板
        playMainView = View<PlayMainView>.AsyncCreateWithUIBind(this, "Prefabs/Game/Panel main",
            "UIBind/PlayMainView_UIBind");
        playMainView.Show();

// 加载棋盘
        qipanView = View<QipanView>.AsyncCreate(this, "Prefabs/Game/GameObject qipan");
        qipanView.Show();

// 加载关卡任务面板
        taskView = View<TaskView>.AsyncCreateWithUIBind(this, "Prefabs/Game/Panel Task", "UIBind/TaskView_UIBind");
        taskView.Show();

// 加载分数统计面板
        scoreView = View<ScoreView>.AsyncCreate(this, "Prefabs/Game/Panel Score");
        scoreView.Show();


// 过关面板、通关失败面板
        successView = View<SuccessView>.AsyncCreate(this, "Prefabs/Game/Panel Pass Level");
        failView = View<FailView>.AsyncCreate(this, "Prefabs/Game/Panel Not Pass Level");
// 体力不足面板
        lackEnergyView = View<LackEnergyView>.AsyncCreate(this, "Prefabs/Game/Panel fill energy");
//点数买道具
        buyItemView = View<BuyItemView>.AsyncCreate(this, "Prefabs/Game/Panel buy");

// 暂停面板
        pauseView = View<PauseView>.AsyncCreate(this, "Canvas3", "Prefabs/Game/Panel setting");

        // In editor mode the tool panel is requested through the LOAD_EDITOR_TOOL handler that
        // Init registered.
        if (LevelEditor.EnableEditor)
        {
            SendMessage("LOAD_EDITOR_TOOL");
        }

        // Yields one frame before starting the background music; every view above has been
        // requested before this point.
        yield return null;
        UnitySingleton<AudioManager>.Instance.PlayBGM("Sound/GameSceneBGM");
    }
}
