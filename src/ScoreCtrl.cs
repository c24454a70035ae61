using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Score panel: the score text, a fill bar up to upperLimitScore, and one star per threshold
/// reached.
/// </summary>
public class ScoreCtrl : MonoBehaviour
{
    public int score1;
    public int score2;
    public int score3;
    public int upperLimitScore;

    public void SetScore(int score)
    {
        transform.Find("Text score").GetComponent<Text>().text = "" + score;
        float progress = upperLimitScore > 0 ? Mathf.Clamp((float)score / upperLimitScore, 0, 1) : 0;
        transform.Find("Image progress").GetComponent<Image>().fillAmount = progress;
        transform.Find("Image star1").gameObject.SetActive(score >= score1);
        transform.Find("Image star2").gameObject.SetActive(score >= score2);
        transform.Find("Image star3").gameObject.SetActive(score >= score3);
    }
}
