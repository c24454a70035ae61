/*
 * Logs one warning listing each child skinned mesh renderer's name followed by its shared mesh's
 * blend shape names, one per indented line.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Debug.LogWarning("hello");
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        
        string str = string.Empty;
        foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
        {
            str += string.Format("{0:}\n", skinnedMeshRenderer.name);
            int blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;
            for(int i = 0; i < blendShapeCount; i++){
                str += string.Format("    {0}\n", skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i));
            }
        }
        Debug.LogWarning(str);
    }
}
