/*
 * Runs the level-passed panel. Both buttons play a click and send PASS_AND_RETURN_LEVEL_CHOOSE.
 * The pass message sets stars from the score thresholds, rolls up to three rewards and credits
 * them to the user or item model. It then records the pass in LevelModel and only then shows the
 * panel.
 */
using RalsaLio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     成功视图
/// </summary>
public class SuccessView : View<SuccessView>
{
	private GuanjiaModel guanjiaModel;
	private LevelModel levelModel;
	private int starCount;
	private ItemModel itemModel;
	private UserModel userModel;

	protected override void Init()
	{
		var c = (MainController)controller;
		guanjiaModel = c.guanjiaModel;
		levelModel = (LevelModel)Model.GetModel(typeof(LevelModel));
		itemModel = (ItemModel)Model.GetModel(typeof(ItemModel));
		userModel = (UserModel)Model.GetModel(typeof(UserModel));

		mRootGO.transform.Find("Button ok").GetComponent<Button>().onClick.AddListener(() =>
		{
			UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
			Singleton<MessageManager>.Instance.SendMessage("PASS_AND_RETURN_LEVEL_CHOOSE");
		});

		mRootGO.transform.Find("Button close").GetComponent<Button>().onClick.AddListener(() =>
		{
			UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
			Singleton<MessageManager>.Instance.SendMessage("PASS_AND_RETURN_LEVEL_CHOOSE");
		});
	}

	/// <summary>
	///     PassLevelEliminationEnded_MsgBind
	/// </summary>
	public void OnPassLevelEliminationEnded_MsgBind()
	{
		DOVirtual.DelayedCall(0f, () =>
		{
			// Example: with thresholds 1000, 2000 and 3000, a score of 2500 gives 2 stars and 900
			// gives 0.
			starCount = guanjiaModel.CurrentScore >= guanjiaModel.Score3
				? 3
				: guanjiaModel.CurrentScore >= guanjiaModel.Score2 ? 2 : guanjiaModel.CurrentScore >= guanjiaModel.Score1 ? 1 : 0;

			mRootGO.GetComponentInChildren<starFxController>().ea = starCount;
			mRootGO.transform.Find("Text score").GetComponent<Text>().text = "score  :  " + guanjiaModel.CurrentScore;
			// 奖品
			var rewards = guanjiaModel.Rewards;
			var count = 0;

			// The seed is the whole seconds since startup, so passes within the same second repeat
			// the same rolls; this also reseeds Unity's shared Random.
			Random.InitState((int)Time.realtimeSinceStartup);
			// Rewards are tried in array order, each with its own roll. Once three are granted the
			// loop breaks, so later entries get no chance.
			for (var i = 0; i < rewards.Length; i++)

				if (count < 3)
				{
					var reward = rewards[i];
					var probability = reward.probability;
					var rand = Random.value;
					if (rand <= probability)
					{
						count++;
						var itemID = reward.itemID;
						var lowerCount = reward.lowerCount;
						var upperCount = reward.upperCount;
						// The integer overload of Random.Range excludes upperCount, so a range of
						// 1 to 3 grants 1 or 2.
						var itemCount = Random.Range(lowerCount, upperCount);
						var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Success/Image item"));
						go.transform.SetParent(mRootGO.transform.Find("Image"), false);

						var temp = go.transform.Find("Image item").GetComponent<Image>();
						Texture2D texture = null;
						// Item ID 0 is credited as coins to the user; any other ID is looked up in
						// ItemModel for its image and added to the inventory.
						if (itemID == 0)
						{
							texture = Resources.Load<Texture2D>("Textures/money");
							userModel.CoinCount += itemCount;
						}
						else
						{
							texture = Resources.Load<Texture2D>(itemModel.GetItem(itemID).imagePath);
							itemModel.AddItem(itemModel.GetItem(itemID), itemCount);
						}

						temp.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
						temp.SetNativeSize();
						go.GetComponentInChildren<Text>().text = string.Empty + itemCount;
					}

				}
				else
				{
					break;
				}

			// The pass is saved with the star count after the rewards are credited and before the
			// panel becomes visible.
			levelModel.SetPassLevel(guanjiaModel.Level, starCount, guanjiaModel.CurrentScore);
			Show();
		});
	}
}
