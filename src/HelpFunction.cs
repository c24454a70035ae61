using RalsaLio;
using UnityEngine;
using UnityEngine.UI;

public class HelpFunction : Singleton<HelpFunction>
{
    /// <summary>
    /// Builds a UI image of the item under parent, named after the item and at the texture's
    /// native size.
    /// </summary>
    public GameObject CreateUIByItem(Transform parent, Item item)
    {
        GameObject go = new GameObject(item.name);
        go.transform.SetParent(parent, false);
        Image image = go.AddComponent<Image>();
        Texture2D tex = Resources.Load<Texture2D>(item.imagePath);
        image.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
        image.SetNativeSize();
        return go;
    }
}
