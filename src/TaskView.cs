/*
 * Shows the level's goals, level number and remaining moves, and decides what follows each
 * elimination. Init maps piece values to goal widgets, hides them, and reveals those listed in
 * guanjiaModel.TaskArr with a delayed fly-in. It then binds the model. The _DataBind methods copy
 * model values into labels. The _MsgBind handlers play effects, and the elimination handler raises
 * eliminateCount after its fly animation. OnOnceEliminationEnded_MsgBind sends pass, fail or
 * continue.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class TaskView : View<TaskView> {
	public GameObject qizi1, qizi2, qizi4, qizi8, qizi16, qizi32,qizi100;
	public GameObject taskTargetUI;
	public GameObject levelUI;
	public GameObject movesUI;
	public GuanjiaModel guanjiaModel;
	/// <summary>
	/// Keys are piece values. A task whose value is not one of the seven added in Init throws
	/// KeyNotFoundException on lookup.
	/// </summary>
	private Dictionary<int, GameObject> qiziDic = new Dictionary<int, GameObject>();

	protected override void Init() {
		var mainController = (MainController)controller;
		this.guanjiaModel = mainController.guanjiaModel;

		qiziDic.Add(1, qizi1);
		qiziDic.Add(2, qizi2);
		qiziDic.Add(4, qizi4);
		qiziDic.Add(8, qizi8);
		qiziDic.Add(16, qizi16);
		qiziDic.Add(32, qizi32);
		qiziDic.Add(100, qizi100);

		InitUI();

		BindData(guanjiaModel, "DataBind/TaskView_DataBind");
	}

	private void InitUI() {
		foreach (var item in qiziDic) {
			item.Value.SetActive(false);
		}

		// Uses the child count of "Image target" to index "Image target bg" as well, so both must
		// have at least that many children.
		for (int i = 0; i < taskTargetUI.transform.Find("Image target").childCount; i++) {
			taskTargetUI.transform.Find("Image target").GetChild(i).gameObject.SetActive(false);
			taskTargetUI.transform.Find("Image target bg").GetChild(i).gameObject.SetActive(false);
		}

		for (int i = 0; i < guanjiaModel.TaskArr.Length; i++) {
			var itemValue = guanjiaModel.TaskArr[i].value;
			// itemValue is declared inside the loop, so each delayed callback keeps its own task
			// value.
			qiziDic[itemValue].SetActive(true);
			qiziDic[itemValue].transform.Find("Panel item").gameObject.SetActive(false);
			taskTargetUI.transform.Find("Image target/Image " + itemValue).gameObject.SetActive(true);
			taskTargetUI.transform.Find("Image target bg/Image " + itemValue).gameObject.SetActive(true);

			// After 2.5 s, the goal icon is moved to the Canvas and tweens for 1 s to the widget's
			// target position and scale. One second later it is destroyed and the widget's panel
			// appears, 3.5 s in total.
			DOVirtual.DelayedCall(2.5f, () => {
				var tran = taskTargetUI.transform.Find("Image target/Image " + itemValue);
				tran.SetParent(GameObject.Find("Canvas").transform);
				tran.gameObject.transform.DOMove(qiziDic[itemValue].transform.Find("Panel item/Image target").position,1);
				tran.gameObject.transform.DOScale(qiziDic[itemValue].transform.Find("Panel item/Image target").transform.localScale,1);
				
				DOVirtual.DelayedCall(1, () => {
					GameObject.Destroy(tran.gameObject);
					qiziDic[itemValue].transform.Find("Panel item").gameObject.SetActive(true);
				});
			});
		}
	}


	// 初始化任务目标UI //
	// 目标棋子， 个数，已消除个数
	public void OnInitTaskUI_DataBind(GuanjiaModel.Task[] taskArr) {
		for (int i = 0; i < taskArr.Length; i++) {
			var value = taskArr[i].value;
			var totalCount = taskArr[i].totalCount;
			var eliminateCount = taskArr[i].eliminateCount;
			// Passing true includes inactive children, since a widget's "Panel item" may still be
			// hidden during the intro.
			qiziDic[value].GetComponentInChildren<Text>(true).text = eliminateCount + " / " + totalCount;
			qiziDic[value].GetComponentInChildren<WidthSlider>(true).TotalCount = totalCount;
			qiziDic[value].GetComponentInChildren<WidthSlider>(true).CurrentCount = eliminateCount;
		}
	}
	
	// 消除棋子，更新任务栏和特效 //
	public void OnUpdateTaskUIAndPlayEffect_MsgBind(int value, Vector3 worldPos) {
		// Only pieces that are goals of this level have an active widget, so other values play
		// nothing.
		if (qiziDic[value].activeSelf) {
			var targetGO = qiziDic[value].transform.Find("Panel item/Image target").gameObject;
			var go = GameObject.Instantiate<GameObject>(targetGO);
			go.transform.SetParent(GameObject.Find("Canvas").transform, false);
			go.transform.position = worldPos;
			var moveTo = go.AddComponent<MoveTo>();
			moveTo.target = targetGO.transform;
			moveTo.duration = 1;
			// The count is raised when the flying copy arrives, 1 s later on unscaled time, not at
			// the moment of elimination.
			DOVirtual.DelayedCall(1, () => {
				GameObject.Destroy(go);

				for (int i = 0; i < guanjiaModel.TaskArr.Length; i++) {
					if (value == guanjiaModel.TaskArr[i].value) {
						guanjiaModel.TaskArr[i].eliminateCount++;
						qiziDic[value].GetComponentInChildren<Text>().text = guanjiaModel.TaskArr[i].eliminateCount + " / " + guanjiaModel.TaskArr[i].totalCount;
						qiziDic[value].GetComponentInChildren<WidthSlider>().CurrentCount = guanjiaModel.TaskArr[i].eliminateCount;

						// Shows the widget's completed mark once the goal is met, for example at
						// 10 / 10.
						if (guanjiaModel.TaskArr[i].eliminateCount >= guanjiaModel.TaskArr[i].totalCount) {
							qiziDic[value].transform.Find("Panel item/Image").gameObject.SetActive(true);
						}
						// Only the first task with this value is counted.
						break;
					}
				}
				// Pulses the target up to 1.2 and back to 1, taking 0.25 s each way.
				targetGO.transform.DOScale(1.2f, .25f)
				.SetEase(Ease.InBounce)
				.onComplete = () => {
					targetGO.transform.DOScale(1.0f, .25f)
					.SetEase(Ease.OutBounce);
				};
			}, true);
		}
	}

	// 局数 //
	public void OnLevel_DataBind(int level) {
		levelUI.GetComponent<Text>().text = "Level " + level;
	}
	
	// 移动次数 //
	public void OnMoves_DataBind(int moves) {
		movesUI.GetComponent<Text>().text = "" + moves;
	}

	// 通过关卡，向棋子发流星特效 //
	public void OnFasheQizi_MsgBind(List<XiaoChuQizi> xiaoChuQiziList) {
			Debug.Log("通过关卡，向棋子发流星特效");
			// This instance serves as the template every meteor below is cloned from.
			var prefab = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/super liuxing"));
			var pos = movesUI.transform.position;
			var parent = GameObject.Find("Canvas").transform;
			movesUI.GetComponent<Animator>().Play("moves");
			var seq = BetterSequence.Instance.CreateSequence("SequenceDefine_EliminationAfterPassLevel");
			
			for (int i = 0; i < xiaoChuQiziList.Count; i++) {
				int index = i;
				var item = new ActionDefine();
				item.name = "meteor_and_frozen_boom_" + i;
				// Meteors start 0.2 s apart, and each one spends one move.
				item.delay = i * .2f;
				item.duration = 1;
				item.callback = () => {
					guanjiaModel.Moves--;
					var go = GameObject.Instantiate(prefab);
					go.transform.SetParent(parent, false);
					go.transform.position = new Vector3(pos.x ,pos.y, go.transform.position.z);
					// Points the meteor from the moves label toward its piece. For example, a
					// target straight above gives Atan2 of π/2, which is 90 degrees.
					go.transform.eulerAngles = new Vector3(0, 0, (Mathf.Atan2(xiaoChuQiziList[index].UI.transform.position.y - pos.y, xiaoChuQiziList[index].UI.transform.position.x - pos.x)) * Mathf.Rad2Deg);
					go.transform.DOMove(xiaoChuQiziList[index].UI.transform.position, .5f).SetEase(Ease.OutQuad).onComplete=()=> {
						GameObject.Destroy(go);
					};
					// The 0.5 s wait matches the meteor's travel time, so the effect appears on
					// arrival, shifted -5 on z.
					DOVirtual.DelayedCall(.5f, () => {
						var go1 = GameObject.Instantiate(ResMgr.Load<GameObject>("Prefabs/normal to line effect"));
						go1.transform.position = xiaoChuQiziList[index].UI.transform.position + new Vector3(0, 0, -5);
					});
				};
				seq.AddAction(item);
			}

			var restMoves = 0;
			// Moves is read before any meteor callback runs. For example, 8 moves and 3 pieces
			// leave 5 rest moves, starting at 0.6 s over 0.5 s.
			if (guanjiaModel.Moves > xiaoChuQiziList.Count) {
				restMoves = guanjiaModel.Moves - xiaoChuQiziList.Count;
				var item = new ActionDefine();
				item.name = "rest_moves";
				item.delay = xiaoChuQiziList.Count * .2f;
				item.duration = .1f * restMoves;
				item.callback = () => {
					// SetLoops repeats the 0.1 s delayed call, so one move is removed per tick,
					// restMoves times.
					DOVirtual.DelayedCall(0.1f, () => {
						guanjiaModel.Moves--;
					}).SetLoops(restMoves);
				};
				seq.AddAction(item);
			}

			var item_1 = new ActionDefine();
			item_1.name = "play_moves_empty";
			item_1.delay = 0;
			item_1.duration = 0;
			item_1.callback = () => {
				movesUI.GetComponent<Animator>().Play("moves_empty");
			};
			// The empty-moves animation is declared to wait for the "rest_moves" action.
			item_1.dependencyList.Add("rest_moves");
			seq.AddAction(item_1);
	}

	// 一次消除动画结束 //
	public void OnOnceEliminationEnded_MsgBind() {
		// 判断当前的目标是否已经达成
		bool isLevelComplete = true;
		// The level counts as complete only if every task has reached its total; an empty TaskArr
		// also counts as complete.
		for (int i = 0; i < guanjiaModel.TaskArr.Length; i++) {
			if (guanjiaModel.TaskArr[i].eliminateCount < guanjiaModel.TaskArr[i].totalCount) {
				isLevelComplete = false;
			}
		}

		// 判断是否通关 //
		if (isLevelComplete) {
			Debug.Log("成功通过");
			SendMessage("ELIMINATION_AFTER_PASS_LEVEL");
		}
		// 判断，步数为0，当前目标未完成，失败 //
		else if (!isLevelComplete && guanjiaModel.Moves == 0) {
			Debug.Log("失败");
			SendMessage("FAIL_NOT_PASS_LEVEL");
		}
		// 判断，可以继续交换 //
		else if (!isLevelComplete && guanjiaModel.Moves > 0) {
			Debug.Log("可以继续交换");
			SendMessage("GO_ON_GAME");
		}

	}
}
