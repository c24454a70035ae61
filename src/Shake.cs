    /*
     * Shakes the object's local position around its start point for duration seconds with DOTween
     * moves. The moves alternate between a random x/y offset within range and the start point.
     * Each move begins only after the previous one completes, and the shake rate shifts from
     * startFrequency toward endFrequency.
     */
    using UnityEngine;
using DG.Tweening;

public class Shake : MonoBehaviour {
    public int startFrequency;//开始震动时的频率
    public int endFrequency;//结束震动时的频率
    public float duration;//持续时间
    public Vector3 range;//抖动范围
    float elapse;
    int count;
    float interval;
    float delta;
    Vector3 originPos;

    private bool flag=true;//标志变量，确保在TWEEN动画结束前，不会执行下一次震动

	// Use this for initialization
	void Start () {
        originPos = transform.localPosition;
        // Each move lasts one interval, the reciprocal of the current frequency in shakes per
        // second.
        interval = 1.0f / startFrequency;
	}
    void Update() {
        if (elapse < duration)
        {
            delta += Time.deltaTime;
            elapse += Time.deltaTime;

            if (flag&&delta >= interval)
            {
                flag=false;
                // Even counts go out to a random offset and odd counts return to originPos; z
                // stays at the origin.
                if ((count++) % 2 == 0)
                {
                    transform.DOLocalMove(originPos + new Vector3(Random.Range(-1.0f, 1.0f) * range.x, 
                        Random.Range(-1.0f, 1.0f) * range.y, 0), interval, false).onComplete=delegate ()
                        {
                            flag = true;
                            delta = 0;
                            // The frequency is interpolated by elapsed fraction: start 20, end 10,
                            // duration 2, elapse 1 gives 1/15 s.
                            interval = 1.0f / (startFrequency + (endFrequency - startFrequency) * elapse / duration);
                        }
                        ;


                }
                else
                {
                    transform.DOLocalMove(originPos, interval, false).onComplete = delegate ()
                    {
                        flag = true;
                        delta = 0;
                        interval = 1.0f / (startFrequency + (endFrequency - startFrequency) * elapse / duration);
                    }
                        ;
                }
            }
        }
        else if(elapse>=duration&&flag)
        {
            // The object snaps back once, and clearing flag stops this branch from repeating.
            transform.localPosition = originPos;
            flag = false;
        }
    }
}
