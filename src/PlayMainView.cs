/*
 * Drives the booster bar and pause button of the game screen. Each booster passes three gates: the
 * board's enableExchange flag, a per-level remaining count on the level record, and the stock
 * count in ItemModel; when stock is missing, BUY_ITEM opens the buy panel. Step back and reshuffle
 * act on click. The column, row, hammer and wand boosters only set GameStateMgr.chooseProp and
 * highlight their button, and they are charged later when MainController calls the matching SubOne
 * or UseMagicWandProp method. UpdateView redraws every button's counter after any change.
 */
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class PlayMainView : View<PlayMainView>
{

    /// <summary>
    /// Taken from the controller in Init, so it is the record InitScene loaded for this level; the
    /// per-level remaining counts are decremented on it directly.
    /// </summary>
    private GuanjiaModel guanjiaModel;
    private ItemModel itemModel;  //道具表

    /// <summary>
    /// The armed booster button, or null; it is compared by reference so that a second click on the
    /// same button cancels it.
    /// </summary>
    private Button selectedBtn; // 当前被选定道具按钮
    private Button stepBackBtn;
    private Button verEliminateBtn;
    private Button horEliminateBtn;
    private Button hammerBtn;
    private Button magicBtn;
    private Button reflashBtn;

    private Button pauseBtn;

    protected override void Init()
    {
        #region 一些初始化
        // Requires MainController to have set guanjiaModel before this view is created.
        guanjiaModel = ((MainController) controller).guanjiaModel;

        itemModel = Model.GetModel(typeof(ItemModel)) as ItemModel;
        #endregion

        #region 绑定按键
        // 撤退
        stepBackBtn = mRootGO.transform.Find("Panel daoju/Button stepback").GetComponent<Button>();
        stepBackBtn.onClick.AddListener(() => {
            // The click sound plays before any gate, so it is heard even when the board is busy
            // and the click does nothing.
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            var qipanView = ((MainController) this.controller).qipanView;
            // While the board cannot accept a swap, boosters are ignored silently, with no toast.
            if (!qipanView.enableExchange)
            {
                return;
            }

            // Per-level uses are checked before stock, so an exhausted booster shows a toast
            // rather than the buy panel, whatever the inventory.
            if (guanjiaModel.StepBackResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.STEP_BACK_ID).count > 0)
                {
                    // 不存在历史
                    if (!guanjiaModel.HasHistoryRecord())
                    {
                       // History is checked before anything is consumed, so a refused step back
                       // costs neither the item nor a per-level use.
                       Toast.Show("Can not step back");
                        return;
                    }

                    // The undo message is sent first, then one item and one per-level use are
                    // spent and the counters redrawn; any armed booster is disarmed afterwards.
                    SendMessage("STEP_BACK");
                    itemModel.UseItem(ItemModel.STEP_BACK_ID);
                    guanjiaModel.StepBackResidualTimes--;
                    UpdateView();

                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
                    UnChooseUI();
                }
                else
                {
                    // Per-level uses remain but no item is in stock, so the buy panel opens for
                    // this item instead.
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.STEP_BACK_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });


        // 竖直消除
        verEliminateBtn = mRootGO.transform.Find("Panel daoju/Button missile ver").GetComponent<Button>();
        verEliminateBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            // Re-clicking the armed button disarms it before the board check, so cancelling works
            // even while the board is busy.
            if (selectedBtn == verEliminateBtn)
            {
                CancelUseProp();
                return;
            }
            
            //如果棋盘无法交换，则无法使用道具
            var qipanView = ((MainController) this.controller).qipanView;
            if (!qipanView.enableExchange)
            {
                return;
            }

            if (guanjiaModel.VerEliminationResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.VER_ELIMINATION_ID).count > 0)
                {
                    // Selecting only arms the booster; nothing is spent until MainController's
                    // VER_ELIMINATION handler calls SubOneVerEliminationProp.
                    ChooseBtn(verEliminateBtn);
                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.VerElimination;
                }
                else
                {
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.VER_ELIMINATION_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });

        // 水平消除
        horEliminateBtn = mRootGO.transform.Find("Panel daoju/Button missile hor").GetComponent<Button>();
        horEliminateBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            if (selectedBtn == horEliminateBtn)
            {
                CancelUseProp();
                return;
            }
            //如果棋盘无法交换，则无法使用道具
            var qipanView = ((MainController) this.controller).qipanView;
            if (!qipanView.enableExchange)
            {
                return;
            }

            if (guanjiaModel.HorEliminationResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.HOR_ELIMINATION_ID).count > 0)
                {
                    ChooseBtn(horEliminateBtn);
                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.HorElimination;
                }
                else
                {
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.HOR_ELIMINATION_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });

        // 单个消除（槌子）
        hammerBtn = mRootGO.transform.Find("Panel daoju/Button hammer").GetComponent<Button>();
        hammerBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            if (selectedBtn == hammerBtn)
            {
                CancelUseProp();
                return;
            }
            
            //如果棋盘无法交换，则无法使用道具
            var qipanView = ((MainController) this.controller).qipanView;
            if (!qipanView.enableExchange)
            {
                return;
            }

            if (guanjiaModel.HammerResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.HAMMER_ID).count > 0)
                {
                    ChooseBtn(hammerBtn);
                    // Same three gates as the other targeted boosters; the hammer is charged in
                    // SubOneHammerEliminationProp.
                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.Hammer;
                }
                else
                {
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.HAMMER_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });

        // 超魔道具（魔法棒）
        magicBtn = mRootGO.transform.Find("Panel daoju/Button magic wand").GetComponent<Button>();
        magicBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            if (selectedBtn == magicBtn)
            {
                CancelUseProp();
                return;
            }
            
            //如果棋盘无法交换，则无法使用道具
            var qipanView = ((MainController) this.controller).qipanView;
            if (!qipanView.enableExchange)
            {
                return;
            }

            if (guanjiaModel.MagicResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.MAGIC_ID).count > 0)
                {
                    ChooseBtn(magicBtn);
                    // The wand is charged in UseMagicWandProp, which the USE_MAGIC_PROP handler
                    // calls.
                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.Magic;
                }
                else
                {
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.MAGIC_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });

        // 重新刷新棋面
        reflashBtn = mRootGO.transform.Find("Panel daoju/Button exchange").GetComponent<Button>();
        // Reshuffle has no armed state and no re-click cancel; like step back, it acts at once.
        reflashBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            //如果棋盘无法交换，则无法使用道具
            var qipanView = ((MainController) this.controller).qipanView;
            if (!qipanView.enableExchange)
            {
                return;
            }

            if (guanjiaModel.ReflashResidualTimes > 0)
            {
                if (itemModel.GetItem(ItemModel.REFLASH_ID).count > 0)
                {
                    SendMessage("REFLASH");
                    itemModel.UseItem(ItemModel.REFLASH_ID);
                    guanjiaModel.ReflashResidualTimes--;
                    UpdateView();

                    // Clearing chooseProp and the highlight here drops any booster that was armed
                    // before the reshuffle.
                    Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
                    UnChooseUI();
                }
                else
                {
                    SendMessage("BUY_ITEM", itemModel.GetItem(ItemModel.REFLASH_ID));
                }
            }
            else
            {
                Toast.Show("It has been used three times.");
            }
        });

        // 暂停按钮
        pauseBtn = mRootGO.transform.Find("Button pause").GetComponent<Button>();
        pauseBtn.onClick.AddListener(() =>
        {
            UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            var pauseView = ((MainController) this.controller).pauseView;
            // Uses the pauseView field that InitScene assigns on MainController.
            pauseView.Show();
        });
        #endregion
    }

    // 刷新view
    protected override void UpdateView()
    {
        // Each counter reads stock/remaining uses; for example, 2 items with 3 uses left shows
        // "2/3".
        stepBackBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.STEP_BACK_ID).count + "/" + guanjiaModel.StepBackResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.StepBackResidualTimes > 0 && itemModel.GetItem(ItemModel.STEP_BACK_ID).count == 0)
        {
            // The add badge appears only when a click would open the buy panel, meaning uses are
            // left but stock is zero. With 0 uses left it stays hidden even at zero stock, since
            // the click just shows a toast.
            stepBackBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            stepBackBtn.transform.Find("Image add").gameObject.SetActive(false);
        }

        verEliminateBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.VER_ELIMINATION_ID).count + "/" + guanjiaModel.VerEliminationResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.VerEliminationResidualTimes > 0 && itemModel.GetItem(ItemModel.VER_ELIMINATION_ID).count == 0)
        {
            verEliminateBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            verEliminateBtn.transform.Find("Image add").gameObject.SetActive(false);
        }

        horEliminateBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.HOR_ELIMINATION_ID).count + "/" + guanjiaModel.HorEliminationResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.HorEliminationResidualTimes > 0 && itemModel.GetItem(ItemModel.HOR_ELIMINATION_ID).count == 0)
        {
            horEliminateBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            horEliminateBtn.transform.Find("Image add").gameObject.SetActive(false);
        }

        hammerBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.HAMMER_ID).count + "/" + guanjiaModel.HammerResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.HammerResidualTimes > 0 && itemModel.GetItem(ItemModel.HAMMER_ID).count == 0)
        {
            hammerBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            hammerBtn.transform.Find("Image add").gameObject.SetActive(false);
        }

        magicBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.MAGIC_ID).count + "/" + guanjiaModel.MagicResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.MagicResidualTimes > 0 && itemModel.GetItem(ItemModel.MAGIC_ID).count == 0)
        {
            magicBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            magicBtn.transform.Find("Image add").gameObject.SetActive(false);
        }

        reflashBtn.transform.Find("Text count").GetComponent<Text>().text =
            itemModel.GetItem(ItemModel.REFLASH_ID).count + "/" + guanjiaModel.ReflashResidualTimes;
        // 设置提示添加按钮是否显示
        if (guanjiaModel.ReflashResidualTimes > 0 && itemModel.GetItem(ItemModel.REFLASH_ID).count == 0)
        {
            reflashBtn.transform.Find("Image add").gameObject.SetActive(true);
        }
        else
        {
            reflashBtn.transform.Find("Image add").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only one booster is highlighted at a time; the previous button's material is destroyed and
    /// cleared first.
    /// </summary>
    private void ChooseBtn(Button btn)
    {
        // Each highlight is a Material made by this method, so it belongs to this view to destroy;
        // skipping Destroy would leave one orphaned Material per selection.
        if (selectedBtn != null)
        {
            Object.Destroy(selectedBtn.GetComponent<Image>().material);
            selectedBtn.GetComponent<Image>().material = null;
        }

        selectedBtn = btn;

        // A fresh Material per selection lets one button glow without altering any shared
        // material; its properties configure the outline shader by name.
        Material mat = new Material(Shader.Find("Custom/outline_better"));
        mat.SetFloat("_OutlineEnabled", 1);
        mat.SetFloat("_IsFade", 0);
        mat.SetFloat("_Scale", 1.1f);
        mat.SetColor("_OutlineColor", Color.magenta);
        mat.SetColor("_FlowColor", Color.white);
        mat.SetFloat("_Frequency", 8);
        selectedBtn.GetComponent<Image>().material = mat;
    }

    private void UnChooseUI()
    {
        // Does nothing when no button is armed, so callers may call it unconditionally after any
        // booster use.
        if (selectedBtn != null)
        {
            Object.Destroy(selectedBtn.GetComponent<Image>().material);
            selectedBtn.GetComponent<Image>().material = null;
            selectedBtn = null;
        }
    }

    /// <summary>
    /// Called by MainController once the player picks a target. It clears the armed state, spends
    /// one item and one per-level use, and redraws; with 1 use left the count drops to 0 and the
    /// add badge stays hidden.
    /// </summary>
    public void SubOneVerEliminationProp()
    {
        Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
        itemModel.UseItem(ItemModel.VER_ELIMINATION_ID);
        UnChooseUI();
        guanjiaModel.VerEliminationResidualTimes--;
        UpdateView();
    }

    public void SubOneHorEliminationProp()
    {
        Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
        itemModel.UseItem(ItemModel.HOR_ELIMINATION_ID);
        UnChooseUI();
        guanjiaModel.HorEliminationResidualTimes--;
        UpdateView();
    }

    public void SubOneHammerEliminationProp()
    {
        Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
        itemModel.UseItem(ItemModel.HAMMER_ID);
        UnChooseUI();
        guanjiaModel.HammerResidualTimes--;
        UpdateView();
    }

    /// <summary>
    /// Same steps as the other charge methods, for the wand.
    /// </summary>
    public void UseMagicWandProp()
    {
        Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;
        itemModel.UseItem(ItemModel.MAGIC_ID);
        UnChooseUI();
        guanjiaModel.MagicResidualTimes--;
        UpdateView();
    }

    /// <summary>
    /// Disarms without spending anything; reached from a re-click on the armed button and from the
    /// CANCEL_USE_PROP message.
    /// </summary>
    public void CancelUseProp()
    {
        Singleton<GameStateMgr>.Instance.chooseProp = ChooseProp.None;

        UnChooseUI();
    }
}
