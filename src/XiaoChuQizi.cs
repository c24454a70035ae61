/*
 * Defines a board position and the eliminable piece on it, which owns a UI object under the view's
 * digit container. The constructor places that UI on the grid. Unless told not to, it also wires
 * drag and pointer listeners that drive swapping through the view's ObjBegin, ObjEnd, IsExchange
 * and currentHitQizi, and send prop messages. SetType rebuilds the UI for the new type and plays
 * its animation. Destroy clears the grid cell and any ice block there; line and boom removal add a
 * timed effect first.
 */
using UnityEngine;
using UnityEngine.UI;
using RalsaLio;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
///     棋子
/// </summary>
public class Qizi
{
	public int Row;
	public int Column;

	public Qizi(int r, int c)
	{
		Row = r;
		Column = c;
	}
}

/// <summary>
///     消除棋子
/// </summary>
public class XiaoChuQizi : Qizi
{
	public QiziType qiziType;
	public bool isSynthesisType; // 是否是合成棋子
	public int Value; // 值：1、2、4、8
	public GameObject UI;
	public QipanView view;
	private bool isBindUIEvent;
	public int index;

	public XiaoChuQizi(QipanView view, int r, int c, int t, bool isBindUIEvent = true) : base(r, c)
	{
		this.view = view;
		this.Value = t;
		this.isBindUIEvent = isBindUIEvent;
		CreateUI();
	}

	private void CreateUI()
	{
		var uiparent = view.mRootGO.transform.Find("GameObject digit").gameObject;
		UI = Object.Instantiate(ResMgr.Load<GameObject>("Prefabs/digit"));
		UI.transform.SetParent(uiparent.transform, false);
		// Cells are 120 apart and rows count downward from view.Y + 732, so row 2, column 3 sits
		// at (X + 360, Y + 492).
		UI.transform.localPosition = new Vector3(view.X + 120 * Column, view.Y + 732 - 120 * Row, 0);
		// Only the child image named after Value is turned on; a SUPER piece gets none here.
		if (qiziType != QiziType.SUPER)
		{
			var temp = UI.transform.Find("Image " + Value).gameObject;
			temp.SetActive(true);
			temp.GetComponent<Image>().SetNativeSize();
		}

		if (isBindUIEvent)
		{
			Singleton<InputManager>.Instance.AddBeginDragListener(UI, d =>
			{
				// Starting a drag marks this piece as the swap source and cancels any chosen prop
				// other than Magic.
				if (!view.enableExchange) return;
				view.ObjBegin = this;
				view.IsExchange = true;
				if (Singleton<GameStateMgr>.Instance.chooseProp != ChooseProp.Magic)
					Singleton<MessageManager>.Instance.SendMessage("CANCEL_USE_PROP");
				view.currentHitQizi = this;
			});

			Singleton<InputManager>.Instance.AddEndDragListener(UI, d =>
			{
				if (view.enableExchange)
				{
					view.IsExchange = false;
					// With Magic chosen and the drag ending on the piece it hit, the drag
					// direction decides the line type: a mostly horizontal drag gives HOR_LINE,
					// otherwise VER_LINE.
					if (Singleton<GameStateMgr>.Instance.chooseProp == ChooseProp.Magic && view.currentHitQizi == this)
					{
						Singleton<MessageManager>.Instance.SendMessage("USE_MAGIC_PROP");
						var data = (PointerEventData)d;
						var vector = data.position - data.pressPosition;
						if (Mathf.Abs(vector.x) > Mathf.Abs(vector.y))
							SetType(QiziType.HOR_LINE);
						else
							SetType(QiziType.VER_LINE);
					}
				}

				// A Magic drag that ends with another piece, or none, as the hit piece cancels the
				// prop.
				if (Singleton<GameStateMgr>.Instance.chooseProp == ChooseProp.Magic && view.currentHitQizi != this)
					Singleton<MessageManager>.Instance.SendMessage("CANCEL_USE_PROP");
			});

			Singleton<InputManager>.Instance.AddEventListener(
				UI,
				EventTriggerType.PointerDown, d =>
				{
					if (view.enableExchange)
					{
						// While a drag is under way, pressing this piece makes it the swap target,
						// and the swap runs only if ExchangeChecked passes.
						if (view.IsExchange)
						{
							view.IsExchange = false;
							view.ObjEnd = this;
							if (view.ExchangeChecked()) view.Exchange();
						}

						view.currentHitQizi = this;
					}
				});
			Singleton<InputManager>.Instance.AddEventListener(
				UI,
				EventTriggerType.PointerEnter, d =>
				{
					if (view.enableExchange)
						view.ChooseQizi(this);
				});
			Singleton<InputManager>.Instance.AddEventListener(
				UI,
				EventTriggerType.PointerExit, d =>
				{
					if (view.enableExchange)
					{
						view.currentHitQizi = null;
						if (view.IsExchange) view.UnChooseQizi();
					}
				});

			// Two click listeners are registered. The first records the selection; the second
			// sends the elimination message for the chosen prop, and with no prop only the
			// selection happens.
			Singleton<InputManager>.Instance.AddEventListener(
				UI,
				EventTriggerType.PointerClick, d => { view.selectedXiaoChuQizi = this; });
			Singleton<InputManager>.Instance.AddEventListener(
				UI,
				EventTriggerType.PointerClick,
				d =>
				{
					if (Singleton<GameStateMgr>.Instance.chooseProp != ChooseProp.None)
						if (Singleton<GameStateMgr>.Instance.chooseProp == ChooseProp.VerElimination)
							Singleton<MessageManager>.Instance.SendMessage("VER_ELIMINATION", this);
						else if (Singleton<GameStateMgr>.Instance.chooseProp == ChooseProp.HorElimination)
							Singleton<MessageManager>.Instance.SendMessage("HOR_ELIMINATION", this);
						else if (Singleton<GameStateMgr>.Instance.chooseProp == ChooseProp.Hammer)
							Singleton<MessageManager>.Instance.SendMessage("HAMMER_ELIMINATION", this);
				});
		}
	}

	public XiaoChuQizi Clone()
	{
		// The clone takes position and Value only, binds no input, and keeps the default qiziType.
		return new XiaoChuQizi(view, Row, Column, Value, false);
	}

	public void SetType(QiziType qiziType, int value = 0)
	{
		this.qiziType = qiziType;
		isSynthesisType = false;
		// UNDEFINE forces value to -1, which then becomes the new Value.
		if (qiziType == QiziType.UNDEFINE)
			value = -1;
		if (qiziType == QiziType.SUPER)
		{
			Value = 1000;
		}
		else
		{
			// A value of 0 keeps the current Value, except that a former SUPER value of 1000 falls
			// back to 1.
			if (value != 0)
				Value = value;
			else
				Value = Value == 1000 ? 1 : Value;
		}

		// The old UI is destroyed and rebuilt, so the new object shows the image for the new
		// Value.
		UI.GetComponent<Image>().raycastTarget = false;
		Object.Destroy(UI);
		CreateUI();
		if (qiziType == QiziType.HOR_LINE || qiziType == QiziType.VER_LINE)
			PlayLineAnimation();
		else if (qiziType == QiziType.BOOM)
			PlayBoomAnimation();
		else if (qiziType == QiziType.SUPER) UI.GetComponent<Animator>().Play("super");
		// All four digit images are set outright, so a value of 1000 or -1 leaves none shown.
		UI.transform.Find("Image " + 1).gameObject.SetActive(Value == 1);
		UI.transform.Find("Image " + 2).gameObject.SetActive(Value == 2);
		UI.transform.Find("Image " + 4).gameObject.SetActive(Value == 4);
		UI.transform.Find("Image " + 8).gameObject.SetActive(Value == 8);
	}

	public void PlayLineAnimation()
	{
		if (qiziType == QiziType.HOR_LINE)
		{
			//leftrotate
			UI.GetComponent<Animator>().Play("leftrotate");
		}
		else
		{
			//uprotate
			UI.GetComponent<Animator>().Play("uprotate");
		}

		UI.transform.Find("DistortionBlue line").gameObject.SetActive(true);
	}

	public void PlayBoomAnimation()
	{
		UI.transform.Find("Fire boom").gameObject.SetActive(true);
	}

	public void PlayZoomAnimation()
	{
		UI.GetComponent<Animator>().Play("Digit Animation");
	}

	public void Destroy()
	{
		// The grid cell is cleared first. An ice block in the same cell is then reported with 100
		// and its position, and destroyed.
		view.qiziArr[Row][Column] = null;
		Object.Destroy(UI);
		if (view.guanjiaModel.HasIceBlock)
			if (view.iceBlockArr[Row][Column] != null)
			{
				Singleton<MessageManager>.Instance.SendMessage("UPDATE_TASK_UI_AND_PLAY_EFFECT", 100,
					view.iceBlockArr[Row][Column].UI.transform.position);
				view.iceBlockArr[Row][Column].Destroy();
			}
	}

	public void DeleteLine()
	{
		var effect = Object.Instantiate(ResMgr.Load<GameObject>("Prefabs/line effect"));
		effect.transform.SetParent(view.mRootGO.transform.Find("GameObject digit"), false);
		if (qiziType == QiziType.VER_LINE) effect.transform.localEulerAngles = new Vector3(0, 0, 90);
		// The effect is placed at the piece's position, offset by -3100 in z, and is removed after
		// one second, while the piece itself is destroyed at once.
		effect.transform.localPosition = UI.transform.localPosition + new Vector3(0, 0, -3100);
		DOVirtual.DelayedCall(1f, () => { Object.Destroy(effect); });
		Destroy();
	}

	public void DeleteBoom()
	{
		var effect = Object.Instantiate(ResMgr.Load<GameObject>("Prefabs/boom effect"));
		effect.transform.SetParent(view.mRootGO.transform.Find("GameObject digit"), false);
		effect.transform.localPosition = UI.transform.localPosition + new Vector3(0, 0, -3100);
		// Unlike the line effect, the boom effect is kept for three seconds before removal.
		DOVirtual.DelayedCall(3f, () => { Object.Destroy(effect); });
		Destroy();
	}
}
