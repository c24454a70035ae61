/*
 * Shows the level-failed panel. Init wires the retry and close buttons, each of which plays a
 * click sound and posts a message for other code to handle. OnFailNotPassLevel_MsgBind writes the
 * current score into the panel before showing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailView : RalsaLio.View<FailView>
{
    GuanjiaModel guanjiaModel;

    int starCount;

    protected override void Init()
    {
        MainController controller = (MainController)this.controller;
        this.guanjiaModel = controller.guanjiaModel;

        mRootGO.transform.Find("Button try again").GetComponent<Button>().onClick.AddListener(() =>
        {
            RalsaLio.UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            RalsaLio.Singleton<RalsaLio.MessageManager>.Instance.SendMessage("NOT_PASS_AND_TRY_AGAIN");
        });

        mRootGO.transform.Find("Button close").GetComponent<Button>().onClick.AddListener(() =>
        {
            RalsaLio.UnitySingleton<AudioManager>.Instance.PlaySound("Sound/click btn");
            RalsaLio.Singleton<RalsaLio.MessageManager>.Instance.SendMessage("NOT_PASS_AND_RETURN_LEVEL_CHOOSE");
        });
    }

    public void OnFailNotPassLevel_MsgBind()
    {
        // The score is read from the model each time the panel opens, so it reflects the level
        // just played.
        Text scoreText = mRootGO.transform.Find("Text score").GetComponent<Text>();
        scoreText.text = "score " + guanjiaModel.CurrentScore;

        Show();
    }
}
