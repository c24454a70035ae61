using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of each scene: the root objects the game's scenes hold, laid out by name when the
/// scene loads (the engine stand-in does not read Unity scene files).
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineHost.AddScene("Main", () =>
        {
            GameMain main = new GameObject("GameMain").AddComponent<GameMain>();
            main.nextScene = InitScene.House;
        });
        EngineHost.AddScene("House", () =>
        {
            GameObject canvas = Canvas("Canvas");
            GameObject progress = new GameObject("Image progress");
            progress.transform.SetParent(canvas.transform, false);
            Image image = progress.AddComponent<Image>();
            image.fillAmount = 0;
            canvas.AddComponent<UIHouse>().progressImg = image;
        });
        EngineHost.AddScene("Choose", () =>
        {
            Canvas("Canvas");
            new GameObject("Canvas top");
        });
        EngineHost.AddScene("Game", () =>
        {
            Canvas("Canvas");
            new GameObject("Canvas top");
            new GameObject("Canvas3");
        });
        EngineHost.AddScene("Loading", () =>
        {
            GameObject canvas = Canvas("Canvas");
            GameObject slider = new GameObject("Slider");
            slider.transform.SetParent(canvas.transform, false);
            slider.AddComponent<Slider>();
        });
    }

    private static GameObject Canvas(string name)
    {
        GameObject canvas = new GameObject(name);
        canvas.AddComponent<GraphicRaycaster>();
        return canvas;
    }
}
