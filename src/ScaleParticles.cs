/*
 * Scales a particle effect by ScaleSize: Awake snapshots each child system's start size and, where
 * a renderer exists, its length and velocity scales into one flat list, and Start scales the root
 * transform and writes each snapshot back multiplied by ScaleSize.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 缩放粒子特效 挂载在每个粒子系统挂钩的根节点下
/// </summary>
public class ScaleParticles : MonoBehaviour {

    /// <summary>
    /// 粒子特效的缩放大小
    /// </summary>
    public float ScaleSize = 1f;
    private List<float> initialSizes = new List<float>();

    // Use this for initialization
    void Awake () {
        ParticleSystem[] pss = gameObject.GetComponentsInChildren<ParticleSystem>();    //获取所有粒子系统
        foreach (ParticleSystem ps in pss)
        {
            initialSizes.Add(ps.startSize);

            ParticleSystemRenderer psr = ps.GetComponent<ParticleSystemRenderer>();
            if (psr)
            {
                initialSizes.Add(psr.lengthScale);  //记录粒子系统初始长度
                initialSizes.Add(psr.velocityScale);    //记录粒子系统初始速度
            }
        }
    }

    // Use this for initialization
    void Start () {
        gameObject.transform.localScale = new Vector3(ScaleSize, ScaleSize, ScaleSize); //修改根节点大小
        int index = 0;
        //遍历修改所有的粒子系统
        ParticleSystem[] pss = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in pss)
        {
            // The list is read in the order Awake wrote it, one or three entries per system, so
            // both passes must see the same systems in the same order; a start size of 0.5 with
            // ScaleSize 2 becomes 1.
            ps.startSize = initialSizes[index++] * ScaleSize;   //修改大小

            ParticleSystemRenderer psr = ps.GetComponent<ParticleSystemRenderer>();
            if (psr)
            {
                psr.lengthScale = initialSizes[index++] * ScaleSize;
                psr.velocityScale = initialSizes[index++] * ScaleSize;
            }
        }
    }
}
