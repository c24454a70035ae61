/*
 * Saves full-screen PNG captures into a Screenshot folder in the parent of Application.dataPath,
 * either with the object named "ui" hidden for the frame being read or with everything on screen.
 */
using System.Collections;
using System.Collections.Generic;
using RalsaLio;
using UnityEngine;

public class ScreenshotTool : UnitySingleton<ScreenshotTool> {
    public void Screenshot() {
        StartCoroutine(CaptureScreen(new Rect(0, 0, Screen.width, Screen.height)));
      }
    
    public void ScreenshotWithUI() {
        StartCoroutine(CaptureScreenWithUI(new Rect(0, 0, Screen.width, Screen.height)));
    }

    public IEnumerator CaptureScreen(Rect r) {
        // 截图前先隐藏UI
        GameObject ui = GameObject.Find("ui");
        // The UI is hidden before the end-of-frame wait so the frame that ReadPixels copies is
        // rendered without it.
        ui.SetActive(false);
        
        //等待渲染线程结束
        yield return new WaitForEndOfFrame();
        //初始化Texture2D
        Texture2D tex = new Texture2D( (int)r.width, (int)r.height, TextureFormat.ARGB32, false );
        //读取屏幕像素信息并存储为纹理数据
        tex.ReadPixels(r, 0, 0);
        //应用
        tex.Apply();
        // 截图完恢复UI
        ui.SetActive(true);

        //转为png图像二进制格式
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        // The name has one-second resolution, so two captures within the same second write the
        // same file and the later one replaces it.
        string filename = Application.dataPath + "/../Screenshot/" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
        System.IO.File.WriteAllBytes(filename, bytes);
    }

    /// <summary>
    /// Same capture without hiding anything; WaitForEndOfFrame comes first because ReadPixels
    /// copies whatever the screen buffer holds at that moment.
    /// </summary>
    public IEnumerator CaptureScreenWithUI(Rect r) {
        // 等待渲染线程结束
        yield return new WaitForEndOfFrame();

        // 初始化Texture2D
        Texture2D tex = new Texture2D( (int) r. width, (int) r.height, TextureFormat.ARGB32, false );

        // 读取屏幕像素信息并存储为纹理数据
        tex.ReadPixels(r, 0, 0);

        // 应用
        tex.Apply();

        // 转为png图像二进制格式
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        string filename = Application.dataPath + "/../Screenshot/" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";
        System.IO.File.WriteAllBytes(filename, bytes);
      }
}
