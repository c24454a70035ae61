using UnityEngine;

/// <summary>
/// Progress bar drawn by width: the RectTransform is CurrentCount / TotalCount of its original
/// width (0 when TotalCount is 0, never below 0 or above the full width).
/// </summary>
public class WidthSlider : MonoBehaviour
{
    private int totalCount;
    private int currentCount;
    private float fullWidth;
    private bool hasFullWidth;

    public int TotalCount
    {
        get
        {
            return totalCount;
        }
        set
        {
            totalCount = value;
            Redraw();
        }
    }

    public int CurrentCount
    {
        get
        {
            return currentCount;
        }
        set
        {
            currentCount = value;
            Redraw();
        }
    }

    void Awake()
    {
        ReadFullWidth();
    }

    /// <summary>
    /// Awake does not run while the object is inactive, and TaskView sets the counts on hidden
    /// bars, so the full width is read by whichever comes first.
    /// </summary>
    private void ReadFullWidth()
    {
        if (hasFullWidth)
            return;
        fullWidth = GetComponent<RectTransform>().sizeDelta.x;
        hasFullWidth = true;
    }

    private void Redraw()
    {
        ReadFullWidth();
        float ratio = totalCount == 0 ? 0 : Mathf.Clamp((float)currentCount / totalCount, 0, 1);
        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(fullWidth * ratio, rectTransform.sizeDelta.y);
    }
}
