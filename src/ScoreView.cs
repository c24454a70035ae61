/*
 * Shows a floating points label for each eliminated piece and adds those points to the running
 * score. Init copies the star thresholds and upper limit from the model into the ScoreCtrl under
 * the root. Each update message waits the given delay. It then computes points from the piece type
 * times a multiplier for the elimination kind, and spawns a fading label and a star effect. The
 * points reach guanjiaModel.CurrentScore and ScoreCtrl only when the star effect lands.
 */
using RalsaLio;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
///     得分视图
/// </summary>
public class ScoreView : View<ScoreView>
{
	public GuanjiaModel guanjiaModel;
	private ScoreCtrl scoreCtrl;

	protected override void Init()
	{
		var c = (MainController)controller;
		guanjiaModel = c.guanjiaModel;
		InitUI();
	}

	private void InitUI()
	{
		scoreCtrl = mRootGO.GetComponentInChildren<ScoreCtrl>();
		scoreCtrl.score1 = guanjiaModel.Score1;
		scoreCtrl.score2 = guanjiaModel.Score2;
		scoreCtrl.score3 = guanjiaModel.Score3;
		scoreCtrl.upperLimitScore = guanjiaModel.UpperLimitScore;
	}

	/// <summary>
	///     UpdateScoreView_MsgBind
	/// </summary>
	public void OnUpdateScoreView_MsgBind(XiaoChuQizi qizi, Vector3 worldPos, EliminationInfo eliminationInfo, float delay)
	{
		// Line eliminations get 1.5 alone but 3 when bHorVer is set; any kind not listed keeps 1.
		float coefficient = 1f;
		if ((eliminationInfo.eliminationType == EliminationType.HOR_LINE || 
		    eliminationInfo.eliminationType == EliminationType.VER_LINE) && !eliminationInfo.bHorVer)
		    coefficient = 1.5f;
		else if (eliminationInfo.eliminationType == EliminationType.BOOM)
		    coefficient = 2f;
		else if ((eliminationInfo.eliminationType == EliminationType.HOR_LINE ||
		         eliminationInfo.eliminationType == EliminationType.VER_LINE) && eliminationInfo.bHorVer)
			coefficient = 3f;
		else if (eliminationInfo.eliminationType == EliminationType.LINE_BOOM)
			coefficient = 3.5f;
		else if (eliminationInfo.eliminationType == EliminationType.SUPER_SUPER)
			coefficient = 5f;
		DOVirtual.DelayedCall(delay, () =>
		{
			var score = 0;
			if (qizi.qiziType == QiziType.NORMAL)
				score = 10;
			else if (qizi.qiziType == QiziType.HOR_LINE || qizi.qiziType == QiziType.VER_LINE)
				score = 100;
			else if (qizi.qiziType == QiziType.BOOM)
				score = 200;
			else if (qizi.qiziType == QiziType.SUPER) score = 500;
			// Example: a BOOM piece (200) removed by LINE_BOOM gives (int)(200 * 3.5) = 700, and a
			// NORMAL piece under 1.5 gives 15.
			score = (int)(score * coefficient);
			var scoreGO = Object.Instantiate(ResMgr.Load<GameObject>("Prefabs/score"));
			scoreGO.transform.SetParent(GameObject.Find("Canvas").transform, false);
			scoreGO.transform.position = worldPos;
			// The offset is added in local units after the world position is applied, so the label
			// sits down and to the right of the piece.
			scoreGO.transform.localPosition += new Vector3(50, -50, 0);
			scoreGO.GetComponent<Text>().text = string.Empty + score;
			// A new material per label lets each floating score fade on its own without changing
			// the shared Text material; it is destroyed with the label.
			scoreGO.transform.GetComponent<Text>().material =
				new Material(scoreGO.transform.GetComponent<Text>().material.shader);
			// The instant fade hides the label first. Its completion starts a quarter-second
			// fade-in and a rise of 80, then after one second a half-second fade-out destroys the
			// material and the label.
			scoreGO.transform.GetComponent<Text>().material.DOFade(0, 0).onComplete = () =>
			{
				scoreGO.transform.GetComponent<Text>().material.DOFade(1, 0.25f);
				scoreGO.transform.DOLocalMoveY(scoreGO.transform.localPosition.y + 80, 0.5f);
				DOVirtual.DelayedCall(1, () =>
				{
					scoreGO.transform.GetComponent<Text>().material.DOFade(0, 0.5f).onComplete = () =>
					{
						Object.Destroy(scoreGO.transform.GetComponent<Text>().material);
						Object.Destroy(scoreGO);
					};
				});
			};

			var effectGO = Object.Instantiate(ResMgr.Load<GameObject>("Prefabs/score star effect"));
			effectGO.transform.position = worldPos;
			effectGO.transform.DOMove(mRootGO.transform.Find("star effect").position, 2f).onComplete = () =>
			{
				Object.Destroy(effectGO);
				// Points are added only when the effect arrives, two seconds after the delay, so
				// the total updates after the label appears.
				guanjiaModel.CurrentScore += score;
				scoreCtrl.SetScore(guanjiaModel.CurrentScore);
			};
		});
	}
}
