/*
 * Builds and runs a match-style board of 7 rows by 10 columns, stored row-major so that cell index
 * i is row i / 10 and column i % 10. AsyncInit reads the layout into data, then creates the cells,
 * the pieces in qiziArr, ice blocks and, in editor mode, the editing handlers. A player swap goes
 * through Exchange, which records undo history and asks EliminationManager to queue matches. It
 * then repeats execute, FillQipan and rescan until nothing matches and ONCE_ELIMINATION_ENDED is
 * sent. After a pass the cascade alternates special and normal rounds, and the prop methods
 * (column, row, hammer, shuffle) feed the same cascade.
 */
using UnityEngine;
using RalsaLio;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.IO;

public class QipanView : View<QipanView>
{
    /// <summary>
    /// Snapshot of every cell's piece type and value, taken before a swap so StepBack can restore
    /// it; slots with no XiaoChuQizi keep the default type and value 0.
    /// </summary>
    private class HistoryRecord
    {
        public QiziType[] recordQiziTypeArr = new QiziType[70];
        public int[] recordQiziValueArr = new int[70];
    }

    /// <summary>
    /// Layout mask parsed from the layout file: 0 means no cell and 1 means a playable cell. In the
    /// editor, clicks toggle it and SaveQipanLayout writes it back.
    /// </summary>
    public int[] data = new int[70];
    /// <summary>
    /// Base of the grid: column c sits at X + 120 * c and row r at Y + 732 - 120 * r, so row 0 is
    /// at Y + 732 and row 6 at Y + 12. AsyncInit shifts both by the model's PosX and PosY.
    /// </summary>
    public float X = -510.9f;
    public float Y = -464.8f;
    public GuanjiaModel guanjiaModel;

    /// <summary>
    /// Pieces indexed [row][column]. The row arrays are created in InitQiziUI, and a slot goes null
    /// while an eliminated piece awaits FillQipan.
    /// </summary>
    public Qizi[][] qiziArr = new Qizi[7][];
    /// <summary>
    /// Row arrays exist only after InitIceBlockUI runs, which happens only for levels with ice or
    /// in the editor.
    /// </summary>
    public IceBlock[][] iceBlockArr = new IceBlock[7][];
    /// <summary>
    /// Gate on player swaps. It starts false and becomes true 4 seconds after init, and it is
    /// cleared while a swap, prop or post-pass sequence runs.
    /// </summary>
    public bool enableExchange = false;
    /// <summary>
    /// Set once the level is passed, so the normal cascade stops sending ONCE_ELIMINATION_ENDED.
    /// </summary>
    private bool isPassLevel = false;

    /// <summary>
    /// Five upcoming pieces per column drawn above the board in the editor; they are rebuilt from
    /// scratch on each UpdateQiziPreview.
    /// </summary>
    private List<XiaoChuQizi> previewQiziList = new List<XiaoChuQizi>();

    /// <summary>
    /// Piece that the editor's number and letter keys retype.
    /// </summary>
    public XiaoChuQizi selectedXiaoChuQizi;
    /// <summary>
    /// Mask texture built in InitQipanUI; it is opaque only over existing cells.
    /// </summary>
    public Texture2D tex;

    /// <summary>
    /// Last cell clicked in the editor and the target of the B-key ice toggle; it is 0 until a cell
    /// is clicked.
    /// </summary>
    private int selectedIndex;

    /// <summary>
    /// Pair being swapped; Exchange and the elimination choice read both. They are reset to null
    /// after a successful swap.
    /// </summary>
    public XiaoChuQizi ObjBegin;
    public XiaoChuQizi ObjEnd;
    public bool IsExchange;
    public XiaoChuQizi currentHitQizi;

    /// <summary>
    /// Undo stack. Exchange pushes a record, a swap that makes no match pops it again, and StepBack
    /// pops to restore.
    /// </summary>
    private Stack<HistoryRecord> historyRecordStack = new Stack<HistoryRecord>();

    /// <summary>
    /// The work runs in a coroutine on a shared runner so that it can wait a frame before reading
    /// the controller.
    /// </summary>
    protected override void Init()
    {
        CoroutineInstance.Instance.StartCoroutine(AsyncInit());
    }

    IEnumerator AsyncInit()
    {
        // Waits one frame before the controller and its guanjiaModel are read.
        yield return null;
        MainController mainController = (MainController)controller;
        guanjiaModel = mainController.guanjiaModel;

        // The model's offset moves the whole grid, including GetGridPosition and fill start
        // points, because they all read X and Y.
        X += (float)guanjiaModel.PosX;
        Y += (float)guanjiaModel.PosY;

        // Unity runs a started coroutine at once up to its first yield, and InitQipanUI's first
        // yield comes after data is parsed and the cells are built. InitQiziUI on the next line
        // therefore already sees the layout.
        CoroutineInstance.Instance.StartCoroutine(InitQipanUI());
        InitQiziUI();

        // The editor's B key places ice on any level, so it needs the ice grid too.
        if (guanjiaModel.HasIceBlock || LevelEditor.EnableEditor)
            InitIceBlockUI();

        if (LevelEditor.EnableEditor)
        {
            // The editor squashes the board vertically and moves it to y = -200, leaving room for
            // the preview rows above it.
            mRootGO.transform.localScale = new Vector3(1, 0.64f, 1);
            mRootGO.transform.localPosition += new Vector3(0, -200 - mRootGO.transform.localPosition.y, 0);
            UpdateQiziPreview();
        }

        // Swaps stay blocked for 4 seconds while the pieces play their zoom-in animation.
        DOVirtual.DelayedCall(4, () =>
        {
            enableExchange = true;
        });

        // Editor key handler polled every frame. Number keys set a NORMAL piece and also store the
        // value in the model at the piece's index.
        System.Action eventCallback = () =>
        {
            if (selectedXiaoChuQizi != null)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 1);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 1);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 2);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 2);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 4);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 4);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 8);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 8);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    // Keys 9 and 0 have no matching power of two on the keyboard, so they stand
                    // for the values 16 and 32.
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 16);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 16);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha0))
                {
                    selectedXiaoChuQizi.SetType(QiziType.NORMAL, 32);
                    guanjiaModel.SetQiziValue(selectedXiaoChuQizi.index, 32);
                }
                else if (Input.GetKeyDown(KeyCode.H))
                {
                    // Letter keys change only the view: they set a special type with value 0 and
                    // leave guanjiaModel unchanged.
                    selectedXiaoChuQizi.SetType(QiziType.HOR_LINE, 0);
                }
                else if (Input.GetKeyDown(KeyCode.V))
                {
                    selectedXiaoChuQizi.SetType(QiziType.VER_LINE, 0);
                }
                else if (Input.GetKeyDown(KeyCode.B))
                {
                    selectedXiaoChuQizi.SetType(QiziType.BOOM, 0);
                }
                else if (Input.GetKeyDown(KeyCode.S))
                {
                    selectedXiaoChuQizi.SetType(QiziType.SUPER, 0);
                }
                else if (Input.GetKeyDown(KeyCode.X))
                {
                    selectedXiaoChuQizi.SetType(QiziType.UNDEFINE, 0);
                }
            }
        };

        ScheduleMgr.Instance.AddUpdateEvent(eventCallback);
        // The handler is declared first and assigned afterwards so the lambda can refer to itself
        // and unsubscribe. Together they remove the per-frame key handler on the first
        // active-scene change.
        UnityAction<Scene, Scene> cb = null;
        cb = (s1, s2) =>
        {
            ScheduleMgr.Instance.RemoveUpdateEvent(eventCallback);
            SceneManager.activeSceneChanged -= cb;
        };

        SceneManager.activeSceneChanged += cb;
    }

    /// <summary>
    /// Parses the layout, instantiates one cell prefab per existing cell, picks its border pieces
    /// from its eight neighbours, and then builds the mask texture from the cell positions.
    /// </summary>
    IEnumerator InitQipanUI()
    {
        List<Vector2> posList = new List<Vector2>();
        // A missing level layout falls back to the default layout; the text must hold at least 70
        // comma-separated integers or parsing fails.
        TextAsset ta = Resources.Load<TextAsset>(guanjiaModel.QipanLayoutFilePath);
        if (ta == null)
            ta = Resources.Load<TextAsset>("Model/qipan_layout_default");
        string[] arr = ta.text.Split(',');
        for (int i = 0; i < 70; i++)
        {
            data[i] = int.Parse(arr[i]);
        }

        for (int i = 0; i < 70; i++)
        {
            // In play, cells with no layout are skipped. The editor still draws them so that they
            // can be clicked back on.
            if (data[i] == 0)
            {
                if (!LevelEditor.EnableEditor)
                    continue;
            }

            int r = i / 10;
            int c = i % 10;

            GameObject prefab = ResMgr.Load<GameObject>("Prefabs/layout item");
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.SetParent(mRootGO.transform.Find("GameObject layout"), false);
            go.transform.localPosition = new Vector3(X + 120 * c, Y + 732 - 120 * r, 0);

            // A neighbour counts only when it lies inside the 7 by 10 grid and its layout value is
            // not 0. For example, cell 0 (row 0, column 0) has no up, left, leftup, rightup or
            // leftdown neighbour.
            bool up = (r > 0 && data[(r - 1) * 10 + c] != 0) ? true : false;
            bool right = (c < 9 && data[r * 10 + c + 1] != 0) ? true : false;
            bool down = (r < 6 && data[(r + 1) * 10 + c] != 0) ? true : false;
            bool left = (c > 0 && data[r * 10 + c - 1] != 0) ? true : false;
            bool leftup = (c > 0 && r > 0 && data[(r - 1) * 10 + c - 1] != 0) ? true : false;
            bool rightup = (c < 9 && r > 0 && data[(r - 1) * 10 + c + 1] != 0) ? true : false;
            bool rightdown = (c < 9 && r < 6 && data[(r + 1) * 10 + c + 1] != 0) ? true : false;
            bool leftdown = (c > 0 && r < 6 && data[(r + 1) * 10 + c - 1] != 0) ? true : false;

            // Each edge image shows only where the orthogonal neighbour on that side is missing,
            // and some also need the diagonal to be missing. The b images show where the diagonal
            // exists but the orthogonal neighbour above or below does not.
            go.transform.Find("Image up").gameObject.SetActive(!up);
            go.transform.Find("Image up1").gameObject.SetActive(!leftup && !up);
            go.transform.Find("Image up2").gameObject.SetActive(!rightup && !up);
            go.transform.Find("Image right").gameObject.SetActive(!right);
            go.transform.Find("Image right1").gameObject.SetActive(!rightup && !right);
            go.transform.Find("Image right2").gameObject.SetActive(!right);
            go.transform.Find("Image down").gameObject.SetActive(!down);
            go.transform.Find("Image down1").gameObject.SetActive(!down);
            go.transform.Find("Image down2").gameObject.SetActive(!down);
            go.transform.Find("Image left").gameObject.SetActive(!left);
            go.transform.Find("Image left1").gameObject.SetActive(!leftup && !left);
            go.transform.Find("Image left2").gameObject.SetActive(!left);
            go.transform.Find("Image a1").gameObject.SetActive(!left && !up);
            go.transform.Find("Image a2").gameObject.SetActive(!right && !up);
            go.transform.Find("Image a3").gameObject.SetActive(!right && !down);
            go.transform.Find("Image a4").gameObject.SetActive(!left && !down);
            go.transform.Find("Image b1").gameObject.SetActive(leftup && !up);
            go.transform.Find("Image b2").gameObject.SetActive(rightup && !up);
            go.transform.Find("Image b3").gameObject.SetActive(rightdown && !down);
            go.transform.Find("Image b4").gameObject.SetActive(leftdown && !down);

            posList.Add(new Vector2(go.transform.localPosition.x, go.transform.localPosition.y));

            if (LevelEditor.EnableEditor)
            {
                if (data[i] == 0)
                {
                    // Cells with no layout are dimmed to 136/255 alpha. Clicks need raycastTarget
                    // on, so that is turned on in the editor only.
                    go.transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, 136.0f / 255);
                }
                go.transform.Find("Image").GetComponent<Image>().raycastTarget = true;
                var index = i;

                Singleton<InputManager>.Instance.AddEventListener(go, EventTriggerType.PointerClick, (baseEventData) =>
                {
                    // Clicking toggles the cell between 0 and 1, updates its alpha and makes it
                    // the target for the B key.
                    data[index] = data[index] == 1 ? 0 : 1;
                    go.transform.Find("Image").GetComponent<Image>().color = new Color(1, 1, 1, data[index] == 1 ? 1 : 136.0f / 255);
                    selectedIndex = index;
                });
            }
        }

        if (LevelEditor.EnableEditor)
        {
            ScheduleMgr.Instance.AddUpdateEventInCurrentScene(() =>
            {
                if (Input.GetKeyDown(KeyCode.B))
                {
                    // B toggles ice at the last clicked cell, creating an IceBlock when the value
                    // turns to 1 and destroying the existing one when it returns to 0.
                    guanjiaModel.IceBlockData[selectedIndex] = guanjiaModel.IceBlockData[selectedIndex] == 0 ? 1 : 0;
                    if (guanjiaModel.IceBlockData[selectedIndex] == 1)
                    {
                        var r = selectedIndex / 10;
                        var c = selectedIndex % 10;
                        iceBlockArr[r][c] = new IceBlock(this, r, c);
                    }
                    else
                    {
                        var r = selectedIndex / 10;
                        var c = selectedIndex % 10;
                        iceBlockArr[r][c].Destroy();
                    }
                }
            });
        }

        yield return null;
        // Color's default is all zeros, so the full-screen texture starts fully transparent. Each
        // cell then gets a 120 by 120 opaque block.
        Color[] colors = new Color[1920 * 1080];
        Color[] colors2 = new Color[120 * 120];
        for (int i = 0; i < colors2.Length; i++)
        {
            colors2[i].a = 1;
        }

        tex = new Texture2D(1920, 1080);
        tex.SetPixels(0, 0, 1920, 1080, colors);
        for (int i = 0; i < posList.Count; i++)
        {
            var pos = posList[i];
            // Texture coordinates put the screen centre at (960, 540). For example, a cell at
            // local (-510.9, -464.8) gets a block with its lower-left corner at (389, 15).
            tex.SetPixels(960 + (int)pos.x - 120 / 2, 540 + (int)pos.y - 120 / 2, 120, 120, colors2);
        }

        tex.Apply();

        if (!LevelEditor.EnableEditor)
        {
            // Outside the editor, the texture becomes a Mask on "GameObject digit" with its
            // graphic hidden, so only the cell areas of that object's children show.
            UnityEngine.UI.Image image = mRootGO.transform.Find("GameObject digit").gameObject.AddComponent<UnityEngine.UI.Image>();
            mRootGO.transform.Find("GameObject digit").gameObject.AddComponent<Mask>().showMaskGraphic = false;
            image.raycastTarget = false;
            image.sprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
            image.SetNativeSize();
        }
    }

    /// <summary>
    /// Creates one piece per cell. Layout 0 gives an EmptyQizi and layout 1 gives a XiaoChuQizi
    /// whose value comes from the model for its column; any other layout value leaves the slot
    /// null.
    /// </summary>
    void InitQiziUI()
    {
        for (int i = 0; i < qiziArr.Length; i++)
        {
            qiziArr[i] = new Qizi[10];
        }

        //生成时时注意遍历的顺序，不然地图上会出现已经消除的物体没有判定的情况，让玩家感觉很乱
        for (int i = data.Length - 1; i >= 0; i--)
        {
            int r = i / 10;
            int c = i % 10;
            if (data[i] == 0)
            {
                int value;
                guanjiaModel.GetItemValue(c, out value);
                Qizi qizi = new EmptyQizi(r, c);
                qiziArr[r][c] = qizi;
            }
            else if (data[i] == 1)
            {
                int value;
                var d = guanjiaModel.GetItemValue(c, out value);
                // GetItemValue returns the piece value for column c and, through its out
                // parameter, the index stored on the piece.
                XiaoChuQizi qizi = new XiaoChuQizi(this, r, c, d, true);
                qizi.index = value;
                qizi.PlayZoomAnimation();
                qiziArr[r][c] = qizi;
            }
        }
    }

    /// <summary>
    /// Creates an IceBlock for every cell whose IceBlockData entry is non-zero; IceBlockData needs
    /// at least 70 entries.
    /// </summary>
    void InitIceBlockUI()
    {
        for (int i = 0; i < iceBlockArr.Length; i++)
        {
            iceBlockArr[i] = new IceBlock[10];
        }

        int[] arr = guanjiaModel.IceBlockData;
        for (int i = 0; i < 70; i++)
        {
            int value = arr[i];
            if (value == 0)
                continue;

            int r = i / 10;
            int c = i % 10;
            IceBlock iceBlock = new IceBlock(this, r, c);
            iceBlockArr[r][c] = iceBlock;
        }
    }

    /// <summary>
    /// True only for orthogonal neighbours, since &amp;&amp; binds tighter than ||. For example,
    /// (2,3) and (2,4) pass, while the diagonal pair (2,3) and (3,4) fails.
    /// </summary>
    public bool ExchangeChecked()
    {
        if (ObjBegin.Row == ObjEnd.Row && Mathf.Abs(ObjBegin.Column - ObjEnd.Column) == 1 ||
            ObjBegin.Column == ObjEnd.Column && Mathf.Abs(ObjBegin.Row - ObjEnd.Row) == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Needs ObjBegin and ObjEnd set to adjacent pieces. On a match, the swap costs one move and
    /// starts the cascade, and enableExchange is not set back here. With no match, the pieces slide
    /// back and the undo records are dropped.
    /// </summary>
    public void Exchange()
    {
        enableExchange = false;

        // The view snapshot and the model snapshot are pushed together, and both are popped
        // together if the swap fails.
        RecordCurrentQiziState();
        guanjiaModel.RecordCurrentDataState();

        ObjBegin.UI.transform.DOMove(ObjEnd.UI.transform.position, 0.5f);
        // The grid and Row/Column fields change only when the slide tween ends, so matching sees
        // the swapped layout.
        ObjEnd.UI.transform.DOMove(ObjBegin.UI.transform.position, 0.5f).onComplete = () =>
        {
            DoExchange();

            CalculateEliminationQiziBeforePassLevel();
            if (Singleton<EliminationManager>.Instance.CouldEliminate())
            {
                guanjiaModel.Moves--;
                Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
                {

                    FillQipan();
                    // The pair is cleared so that later cascade rounds, which also call into
                    // EliminationManager, find no stale swap.
                    ObjBegin = null;
                    ObjEnd = null;
                    DOVirtual.DelayedCall(1, () =>
                    {
                        RecursionEliminateQiziBeforePassLevel();
                    });
                });
            }
            else
            {
                // UI positions are swapped at this point, so moving each piece to the other's
                // position slides them back.
                ObjBegin.UI.transform.DOMove(ObjEnd.UI.transform.position, 0.5f).onComplete = () => { };
                ObjEnd.UI.transform.DOMove(ObjBegin.UI.transform.position, 0.5f).onComplete = () =>
                {
                    DoExchangeBack();

                    Debug.Log("无法交换");
                    enableExchange = true;

                    CancelRecordCurrentQiziState();
                    guanjiaModel.CancelRecordCurrentDataState();
                };
            }
        };
    }

    /// <summary>
    /// Swaps both grid slots and the pieces' Row and Column. The grid writes use the old
    /// coordinates, so they must come before the fields change.
    /// </summary>
    void DoExchange()
    {
        qiziArr[ObjBegin.Row][ObjBegin.Column] = ObjEnd;
        qiziArr[ObjEnd.Row][ObjEnd.Column] = ObjBegin;
        int r = ObjBegin.Row;
        ObjBegin.Row = ObjEnd.Row;
        ObjEnd.Row = r;
        int c = ObjBegin.Column;
        ObjBegin.Column = ObjEnd.Column;
        ObjEnd.Column = c;
    }
    /// <summary>
    /// Applying the same swap again restores the original positions, because ObjBegin and ObjEnd
    /// already hold exchanged coordinates.
    /// </summary>
    void DoExchangeBack()
    {
        qiziArr[ObjBegin.Row][ObjBegin.Column] = ObjEnd;
        qiziArr[ObjEnd.Row][ObjEnd.Column] = ObjBegin;
        int r = ObjBegin.Row;
        ObjBegin.Row = ObjEnd.Row;
        ObjEnd.Row = r;
        int c = ObjBegin.Column;
        ObjBegin.Column = ObjEnd.Column;
        ObjEnd.Column = c;
    }

    /// <summary>
    /// Queues a normal match for each real piece that is not UNDEFINE and not already queued,
    /// executes them, refills, and calls itself again after 1 second until a scan finds nothing.
    /// </summary>
    void RecursionEliminateQiziBeforePassLevel()
    {
        int eliminationCount = 0;

        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;

                if (qizi.qiziType == QiziType.UNDEFINE)
                    continue;

                if (Singleton<EliminationManager>.Instance.ContainsQizi(qizi))
                    continue;

                // Each match that is found pushes the next one's start back by
                // ELIMINATION_INTERVAL, so effects play in scan order: the first at 0, the second
                // at one interval, and so on.
                if (Singleton<EliminationManager>.Instance.CalculateNormalElimination(qizi, eliminationCount * CONSTANT.ELIMINATION_INTERVAL))
                    eliminationCount++;
            }
        }

        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
            {
                FillQipan();
                DOVirtual.DelayedCall(1, () =>
                {
                    RecursionEliminateQiziBeforePassLevel();
                });
            });
        }
        else
        {
            // The cascade is over. The end message fires after 1 second unless the level was
            // already passed, in which case the post-pass sequence runs its own ending.
            if (!isPassLevel)
                DOVirtual.DelayedCall(1, () =>
                {
                    SendMessage("ONCE_ELIMINATION_ENDED");
                });
        }
    }

    /// <summary>
    /// Picks the elimination from the combination of the two swapped pieces' types. The order of
    /// the pair does not matter, because the two codes are added.
    /// </summary>
    void CalculateEliminationQiziBeforePassLevel()
    {
        // Type index k maps to 10^(k+1), so the sum names the unordered pair of indices. For
        // example, 20 means two of index 0, 110 means indices 0 and 1, and 1100 means indices 1
        // and 2. No case matches when a sum is listed nowhere.
        int[] arr = { 10, 100, 1000, 10000, 100000, 1000000 };
        if (ObjBegin != null && ObjEnd != null)
        {
            int valueBegin = arr[(int)ObjBegin.qiziType];
            int valueEnd = arr[(int)ObjEnd.qiziType];
            // These sums are index 0 with any of indices 0 to 3, or a pair of index 1, 2 or 3:
            // each of those pieces gets an ordinary match check.
            if (valueBegin + valueEnd == 20 || valueBegin + valueEnd == 110 || valueBegin + valueEnd == 1010 || valueBegin + valueEnd == 10010
                || valueBegin + valueEnd == 200 || valueBegin + valueEnd == 2000 || valueBegin + valueEnd == 20000)
            {
                Singleton<EliminationManager>.Instance.CalculateNormalElimination(ObjBegin, 0);
                Singleton<EliminationManager>.Instance.CalculateNormalElimination(ObjEnd, 0);
            }
            else if (valueBegin + valueEnd == 1100)
            {
                Singleton<EliminationManager>.Instance.CalculateSpecialElimination(ObjBegin, 0, true);
                Singleton<EliminationManager>.Instance.CalculateSpecialElimination(ObjEnd, 0, true);
            }
            else if (valueBegin + valueEnd == 10100 || valueBegin + valueEnd == 11000)
            {
                // BOOM is one of the two pieces here, and the call receives the other piece first
                // and the BOOM second.
                var objSpecial = ObjBegin.qiziType == QiziType.BOOM ? ObjEnd : ObjBegin;
                var objNormal = ObjBegin.qiziType == QiziType.BOOM ? ObjBegin : ObjEnd;
                Singleton<EliminationManager>.Instance.CalculateSpecialLineBoomElimination(objSpecial, objNormal, 0);
            }
            else if (valueBegin + valueEnd == 100100 || valueBegin + valueEnd == 101000)
            {
                // For combinations that include SUPER, the non-SUPER piece is passed first and the
                // SUPER second. With two SUPERs, the order stays as swapped.
                var objSpecial = ObjBegin.qiziType == QiziType.SUPER ? ObjEnd : ObjBegin;
                var objNormal = ObjBegin.qiziType == QiziType.SUPER ? ObjBegin : ObjEnd;
                Singleton<EliminationManager>.Instance.CalculateSpecialLineSuperElimination(objSpecial, objNormal, 0);
            }
            else if (valueBegin + valueEnd == 110000)
            {
                var objSpecialA = ObjBegin.qiziType == QiziType.SUPER ? ObjEnd : ObjBegin;
                var objSpecialB = ObjBegin.qiziType == QiziType.SUPER ? ObjBegin : ObjEnd;
                Singleton<EliminationManager>.Instance.CalculateSpecialBoomSuperElimination(objSpecialA, objSpecialB, 0);
            }
            else if (valueBegin + valueEnd == 200000)
            {
                Singleton<EliminationManager>.Instance.CalculateSpecialSuperSuperElimination(ObjBegin, ObjEnd, 0);
            }
            else if (valueBegin + valueEnd == 100010)
            {
                var objSpecial = ObjBegin.qiziType == QiziType.SUPER ? ObjEnd : ObjBegin;
                var objNormal = ObjBegin.qiziType == QiziType.SUPER ? ObjBegin : ObjEnd;
                Singleton<EliminationManager>.Instance.CalculateSpecialNormalSuperElimination(objSpecial, objNormal, 0);
            }
        }
    }

    /// <summary>
    /// Handles every null slot column by column from the bottom. It pulls down the nearest
    /// XiaoChuQizi above, or, if none is left above, creates a new piece that drops in from above
    /// the board.
    /// </summary>
    void FillQipan()
    {
        for (int c = 0; c < 10; c++)
        {
            int fillCount = 0;
            for (int r = 6; r >= 0; r--)
            {
                if (qiziArr[r][c] == null)
                {
                    bool hasUp = false;
                    // The upward search skips EmptyQizi and null slots, so pieces fall through
                    // gaps in the layout.
                    for (int rr = r - 1; rr >= 0; rr--)
                    {
                        if (qiziArr[rr][c] is XiaoChuQizi == false)
                            continue;

                        XiaoChuQizi qizi = qiziArr[rr][c] as XiaoChuQizi;

                        hasUp = true;
                        qiziArr[rr][c] = null;
                        qiziArr[r][c] = qizi;
                        qizi.Row = r;

                        // The drop tween overshoots 10 units below the target, rebounds 5 above
                        // it, then settles, all scaled by Fill_Speed.
                        float endY = qizi.UI.transform.localPosition.y - (r - rr) * 120;
                        qizi.UI.transform.DOLocalMoveY(endY - 10, 0.7f * CONSTANT.Fill_Speed).SetEase(Ease.InQuad).onComplete = () =>
                        {
                            qizi.UI.transform.DOLocalMoveY(endY + 5, 0.18f * CONSTANT.Fill_Speed).SetEase(Ease.OutCubic).onComplete = () =>
                            {
                                qizi.UI.transform.DOLocalMoveY(endY, 0.12f * CONSTANT.Fill_Speed).SetEase(Ease.InQuad);
                            };
                        };

                        break;
                    }
                    if (!hasUp)
                    {
                        // Counts the EmptyQizi cells at the top of the column, so new pieces start
                        // just above the first real cell rather than above the whole board.
                        int emptyCount = 0;
                        for (int rr = 0; rr <= 6; rr++)
                        {
                            if (qiziArr[rr][c] is EmptyQizi)
                                emptyCount++;
                            else
                                break;
                        }
                        fillCount++;

                        int realIndex;
                        XiaoChuQizi qizi = new XiaoChuQizi(this, r, c, guanjiaModel.GetItemValue(c, out realIndex), true);
                        qizi.index = realIndex;

                        qizi.UI.GetComponent<Animator>().Play("empty");

                        // New pieces stack above row 0 in the order they are made. For example,
                        // with emptyCount 0, the first new piece starts at Y + 852, one row above
                        // row 0.
                        qizi.UI.transform.localPosition = new Vector3(X + 120 * c, Y + 732 + 120 * (fillCount - emptyCount), 0);
                        qiziArr[r][c] = qizi;

                        // endY is always the grid y of row r. For example, r = 2 and fillCount 1
                        // give Y + 852 - 360 = Y + 492, which equals Y + 732 - 240.
                        float endY = qizi.UI.transform.localPosition.y - (r + fillCount - emptyCount) * 120;
                        qizi.UI.transform.DOLocalMoveY(endY - 10, 0.7f * CONSTANT.Fill_Speed).SetEase(Ease.InQuad).onComplete = () =>
                        {
                            qizi.UI.transform.DOLocalMoveY(endY + 5, 0.18f * CONSTANT.Fill_Speed).SetEase(Ease.OutCubic).onComplete = () =>
                            {
                                qizi.UI.transform.DOLocalMoveY(endY, 0.12f * CONSTANT.Fill_Speed).SetEase(Ease.InQuad);
                            };
                        };

                        //预览模式下刷新一下视图上的棋子情况
                        if (LevelEditor.EnableEditor)
                        {
                            UpdateQiziPreview();
                        }
                    }
                }
            }
        }
    }

    #region 消除阶段与停止运动舞台
    /// <summary>
    /// 在过关后的第一次消除的消息绑定方法.
    /// </summary>
    public void OnEliminationAfterPassLevel_MsgBind()
    {
        //不能再交换了
        isPassLevel = true;
        enableExchange = false;

        // Collects the NORMAL pieces, draws up to Moves of them without repeats and turns them
        // into line pieces through a sequence, then starts the special/normal cascade.
        List<XiaoChuQizi> normalQiziList = new List<XiaoChuQizi>();

        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;

                if (qizi.qiziType == QiziType.NORMAL)
                {
                    normalQiziList.Add(qizi);
                }
            }
        }

        List<XiaoChuQizi> xiaochuList = new List<XiaoChuQizi>();
        // Up to Moves normal pieces are picked at random without repeats. The loop stops early if
        // the normal pieces run out, and picks none when there are none.
        for (int i = 0; i < guanjiaModel.Moves && normalQiziList.Count > 0; i++)
        {
            var qizi = normalQiziList[UnityEngine.Random.Range(0, normalQiziList.Count)];
            normalQiziList.Remove(qizi);
            xiaochuList.Add(qizi);
        }

        // Listeners receive the chosen pieces.
        SendMessage("PASS_LEVEL_FASHE_QIZI", xiaochuList);

        SequenceDefine sequence = Singleton<BetterSequence>.Instance.GetSequence("SequenceDefine_EliminationAfterPassLevel");
        for (int i = 0; i < xiaochuList.Count; i++)
        {
            int index = i;
            XiaoChuQizi qizi = xiaochuList[i];
            ActionDefine setline = new ActionDefine();
            setline.name = "set_qizi_type_to_be_line_" + i;
            setline.delay = 0;
            setline.duration = 0;
            setline.callback = () =>
            {
                // Chosen pieces alternate between horizontal lines (even i) and vertical lines
                // (odd i).
                qizi.SetType(index % 2 == 0 ? QiziType.HOR_LINE : QiziType.VER_LINE, 0);
            };
            // Each retype waits for the sequence action named "meteor_and_frozen_boom_" + i, which
            // this class does not add to the sequence.
            setline.dependencyList.Add("meteor_and_frozen_boom_" + i);
            sequence.AddAction(setline);
        }

        ActionDefine eliminate = new ActionDefine();
        eliminate.name = "special elimination";
        eliminate.delay = 0;
        eliminate.duration = 0;
        eliminate.callback = () =>
        {
            CalculateSpecialEliminateAfterPassLevel();
        };
        // The final elimination waits for the last retype and marks the end of the sequence.
        eliminate.dependencyList.Add("set_qizi_type_to_be_line_" + (xiaochuList.Count - 1));
        eliminate.isTheLastOne = true;
        sequence.AddAction(eliminate);
        sequence.Execute();
    }

    /// <summary>
    /// Fires every special piece not already queued, executes them, refills and, after 1 second,
    /// runs a normal round. If no special fires, it sends PASS_LEVEL_ELIMINATION_ENDED instead.
    /// </summary>
    void CalculateSpecialEliminateAfterPassLevel()
    {
        List<XiaoChuQizi> specialQiziList = new List<XiaoChuQizi>();

        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;
                // Every type other than NORMAL counts as special here, UNDEFINE included.
                if (qizi.qiziType != QiziType.NORMAL)
                {
                    specialQiziList.Add(qizi);
                }
            }
        }

        int eliminationCount = 0;
        for (int i = 0; i < specialQiziList.Count; i++)
        {
            var qizi = specialQiziList[i];
            if (qizi != null && !Singleton<EliminationManager>.Instance.ContainsQizi(qizi))
            {
                if (Singleton<EliminationManager>.Instance.CalculateSpecialElimination(qizi, eliminationCount * CONSTANT.ELIMINATION_INTERVAL, false))
                    eliminationCount++;
            }
        }

        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
            {
                FillQipan();
                DOVirtual.DelayedCall(1, () =>
                {
                    CalculateNormalEliminateAfterPassLevel();
                });
            });
        }
        else
        {
            DOVirtual.DelayedCall(1, () =>
            {
                SendMessage("PASS_LEVEL_ELIMINATION_ENDED");
            });
        }
    }

    /// <summary>
    /// Repeats normal match rounds until one finds nothing, then returns to the special round. The
    /// post-pass loop therefore ends only when a special round queues nothing.
    /// </summary>
    void CalculateNormalEliminateAfterPassLevel()
    {
        List<XiaoChuQizi> normalQiziList = new List<XiaoChuQizi>();

        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;
                if (qizi.qiziType == QiziType.NORMAL)
                {
                    normalQiziList.Add(qizi);
                }
            }
        }

        int eliminationCount = 0;
        for (int i = 0; i < normalQiziList.Count; i++)
        {
            var qizi = normalQiziList[i];
            if (qizi != null && !Singleton<EliminationManager>.Instance.ContainsQizi(qizi))
            {
                if (Singleton<EliminationManager>.Instance.CalculateNormalElimination(qizi, eliminationCount * CONSTANT.ELIMINATION_INTERVAL))
                    eliminationCount++;
            }
        }

        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
            {
                FillQipan();
                DOVirtual.DelayedCall(1, () =>
                {
                    CalculateNormalEliminateAfterPassLevel();
                });
            });
        }
        else
        {
            CalculateSpecialEliminateAfterPassLevel();
        }
    }
    #endregion
    /// <summary>
    /// Message handler that reopens player swaps.
    /// </summary>
    public void OnGoOnGame_MsgBind()
    {
        enableExchange = true;
    }
    /// <summary>
    /// Toggles "GameObject digit", the object that carries the mask image in play.
    /// </summary>
    public void ShowQizi(bool isVisible)
    {
        mRootGO.transform.Find("GameObject digit").gameObject.SetActive(isVisible);
    }

    //保存数据
    public void SaveQipanLayout()
    {
        // Joins the layout as comma-separated values in cell order, with no trailing comma, which
        // matches the Split(',') parsing in InitQipanUI.
        string str = string.Empty;
        for (int i = 0; i < data.Length; i++)
        {
            str += data[i] + (i < data.Length - 1 ? "," : string.Empty);
        }

        // Written under the project's Resources folder with a .bytes extension. Resources.Load
        // takes the path without the extension, so the same QipanLayoutFilePath loads it back.
        string path = Application.dataPath + "/Resources/" + guanjiaModel.QipanLayoutFilePath + ".bytes";
        Debug.Log(path);
        Debug.Log(str);
        File.WriteAllText(path, str);
    }

    /// <summary>
    /// Rebuilds the preview: the old preview objects are destroyed first, then every column that
    /// holds at least one real piece gets five upcoming pieces.
    /// </summary>
    public void UpdateQiziPreview()
    {
        for (int i = 0; i < previewQiziList.Count; i++)
        {
            GameObject.Destroy(previewQiziList[i].UI);
        }
        previewQiziList.Clear();
        
        for (int c = 0; c < 10; c++)
        {
            bool needShowPreview = false;

            for (int r = 0; r < 7; r++)
            {
                if (qiziArr[r][c] is XiaoChuQizi)
                {
                    needShowPreview = true;
                    break;
                }
            }

            if (needShowPreview)
            {
                // Preview rows -1 to -5 sit above row 0, and depth -i - 1 asks the model for
                // upcoming items 0 to 4 of that column.
                for (int i = -1; i > -6; i--)
                {
                    int realIndex;
                    XiaoChuQizi qizi = new XiaoChuQizi(this, i, c, guanjiaModel.PreviewItemValue(c, -i - 1, out realIndex), true);
                    qizi.index = realIndex;
                    previewQiziList.Add(qizi);
                }
            }
        }
    }

    /// <summary>
    /// Pops the latest snapshot, does nothing on an empty stack, and reapplies type and value to
    /// whichever XiaoChuQizi now fills each slot. It changes the view only and does not restore
    /// guanjiaModel.
    /// </summary>
    public void StepBack()
    {
        var history = historyRecordStack.Count > 0 ? historyRecordStack.Pop() : null;
        if (history != null)
        {
            for (int i = 0; i < history.recordQiziValueArr.Length; i++)
            {
                var r = (i / 10);
                var c = i % 10;
                if (qiziArr[r][c] is XiaoChuQizi)
                {
                    (qiziArr[r][c] as XiaoChuQizi).SetType(history.recordQiziTypeArr[i], history.recordQiziValueArr[i]);
                }
            }
        }
    }

    /// <summary>
    /// Copies the type and value of every real piece into a new record and pushes it. Other slots
    /// keep the defaults.
    /// </summary>
    private void RecordCurrentQiziState()
    {
        HistoryRecord record = new HistoryRecord();
        for (int i = 0; i < record.recordQiziTypeArr.Length; i++)
        {
            var r = (i / 10);
            var c = i % 10;
            var qizi = qiziArr[r][c] as XiaoChuQizi;
            if (qizi != null)
            {
                record.recordQiziTypeArr[i] = qizi.qiziType;
                record.recordQiziValueArr[i] = qizi.Value;
            }
        }
        historyRecordStack.Push(record);
    }

    /// <summary>
    /// Undoes the push from RecordCurrentQiziState. Stack.Pop throws on an empty stack, so it needs
    /// a matching earlier push.
    /// </summary>
    private void CancelRecordCurrentQiziState()
    {
        historyRecordStack.Pop();
    }

    #region 道具使用--生成视图
    /// <summary>
    /// Prop: clears the piece's column. If anything is queued, it runs the normal cascade and flies
    /// a missile from row 6 to row 0 over six elimination intervals.
    /// </summary>
    public void EliminateOneColumn(XiaoChuQizi qizi)
    {
        Singleton<EliminationManager>.Instance.CalculateColumnElimination(qizi, 0);
        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            enableExchange = false;
            Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
            {
                FillQipan();
                DOVirtual.DelayedCall(1, () =>
                {
                    RecursionEliminateQiziBeforePassLevel();
                }); 
            });

            var itemModel = (ItemModel)Model.GetModel(typeof(ItemModel));
            Item missileItem = itemModel.GetItem(ItemModel.VER_ELIMINATION_ID);
            GameObject missileGO = Singleton<HelpFunction>.Instance.CreateUIByItem(GameObject.Find("Canvas").transform, missileItem);
            missileGO.transform.localPosition = GetGridPosition(6, qizi.Column);
            missileGO.transform.localScale *= 1.2f;
            missileGO.transform.DOLocalMove(GetGridPosition(0, qizi.Column), EliminationManager.NORMAL_INTERVAL * 6).onComplete = () =>
            {
                GameObject.Destroy(missileGO);
            };
        }
    }

    /// <summary>
    /// Prop: clears the piece's row, with the missile moving from column 9 to column 0 over nine
    /// intervals.
    /// </summary>
    public void EliminateOneRow(XiaoChuQizi qizi)
    {
        Singleton<EliminationManager>.Instance.CalculateRowElimination(qizi, 0);
        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            enableExchange = false;
            Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
            {
                FillQipan();
                DOVirtual.DelayedCall(1, () =>
                {
                    RecursionEliminateQiziBeforePassLevel();
                });
            });
            var itemModel = (ItemModel)Model.GetModel(typeof(ItemModel));
            Item missileItem = itemModel.GetItem(ItemModel.HOR_ELIMINATION_ID);
            GameObject missileGO = Singleton<HelpFunction>.Instance.CreateUIByItem(GameObject.Find("Canvas").transform, missileItem);
            missileGO.transform.localPosition = GetGridPosition(qizi.Row, 9);
            missileGO.transform.localScale *= 1.2f;
            missileGO.transform.DOLocalMove(GetGridPosition(qizi.Row, 0), EliminationManager.NORMAL_INTERVAL * 9).onComplete = () =>
            {
                GameObject.Destroy(missileGO);
            };
        }
    }

    /// <summary>
    /// Prop: removes one piece. A hammer is shown beside the cell, the elimination starts after 0.5
    /// seconds and the hammer is destroyed after 1 second.
    /// </summary>
    public void EliminateOne(XiaoChuQizi qizi)
    {
        Singleton<EliminationManager>.Instance.CalculateOneElimination(qizi, 0);
        if (Singleton<EliminationManager>.Instance.CouldEliminate())
        {
            enableExchange = false;
            GameObject hammerGO = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/Prop/Image hammer"));
            // SetParent with worldPositionStays false keeps the local position set just before it,
            // so the hammer ends up at the grid cell offset by (100, 40) inside the Canvas.
            hammerGO.transform.localPosition = GetGridPosition(qizi.Row, qizi.Column) + new Vector3(100, 40, 0);
            hammerGO.transform.SetParent(GameObject.Find("Canvas").transform, false);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                Singleton<EliminationManager>.Instance.ExecuteElimination(() =>
                {
                    FillQipan();
                    DOVirtual.DelayedCall(1, () =>
                    {
                        RecursionEliminateQiziBeforePassLevel();
                    });
                });
            });
            DOVirtual.DelayedCall(1, () =>
            {
                GameObject.Destroy(hammerGO);
            });
        }
    }

    /// <summary>
    /// Maps row and column to the cell's local position. For example, (0, 0) gives (X, Y + 732) and
    /// (6, 9) gives (X + 1080, Y + 12).
    /// </summary>
    Vector3 GetGridPosition(int r, int c)
    {
        return new Vector3(X + 120 * c, Y + 732 - 120 * r, 0);
    }
    #endregion

    #region 餐巾纸
    /// <summary>
    /// Prop: shuffles every real piece among the slots they occupy, slides each one to its new slot
    /// over 1 second, then runs a cascade to clear any matches the shuffle created.
    /// </summary>
    public void Reflash()
    {
        enableExchange = false;
        UnChooseQizi();

        List<XiaoChuQizi> qiziList = new List<XiaoChuQizi>();
        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;
                qiziList.Add(qizi);
            }
        }

        List<XiaoChuQizi> sortedQiziList = new List<XiaoChuQizi>();
        // Draws pieces at random without repeats, giving a random order of the same pieces.
        while (qiziList.Count != 0)
        {
            XiaoChuQizi choosedQizi = qiziList[UnityEngine.Random.Range(0, qiziList.Count)];
            sortedQiziList.Add(choosedQizi);
            qiziList.Remove(choosedQizi);
        }

        for (int r = 0; r <= 6; r++)
        {
            for (int c = 0; c <= 9; c++)
            {
                if (qiziArr[r][c] is XiaoChuQizi == false)
                {
                    continue;
                }

                XiaoChuQizi qizi = qiziArr[r][c] as XiaoChuQizi;
                // Slots are filled in scan order with the next shuffled piece. Row and Column
                // change at once, while the grid write happens in the deferred call.
                XiaoChuQizi qiziSorted = sortedQiziList[0];
                qiziSorted.Row = r;
                qiziSorted.Column = c;
                sortedQiziList.Remove(qiziSorted);

                // Target position is read from the slot's current occupant before any piece starts
                // moving.
                Vector3 localPos = qizi.UI.transform.localPosition;

                DOVirtual.DelayedCall(0, () =>
                {
                    qiziSorted.UI.transform.DOLocalMove(localPos, 1);
                    qiziArr[qiziSorted.Row][qiziSorted.Column] = qiziSorted;
                });

            }
        }

        // Waits the same 1 second as the slide tweens before checking for matches.
        DOVirtual.DelayedCall(1, () =>
        {
            RecursionEliminateQiziBeforePassLevel();
        });
    }

    #region 选择消除棋子
    /// <summary>
    /// Highlight frame of the chosen piece; at most one is created at a time.
    /// </summary>
    GameObject selectedFrameGO = null;
    /// <summary>
    /// Removes any earlier frame, then parents a new frame at the piece's centre so it moves with
    /// the piece.
    /// </summary>
    public void ChooseQizi(XiaoChuQizi qizi)
    {
        UnChooseQizi();
        selectedFrameGO = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/Layout/Image selected"));
        selectedFrameGO.transform.localPosition = Vector3.zero;
        selectedFrameGO.transform.SetParent(qizi.UI.transform, false);
    }
    public void UnChooseQizi()
    {
        GameObject.Destroy(selectedFrameGO);
    }

    #endregion

    #endregion
}
