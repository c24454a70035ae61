using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RalsaLio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game from the scene "Main" as the host does, in-process, with its own PlayerPrefs
/// folder and a fixed random seed, after putting every static of the game and the stand-ins back to
/// its first value.
/// </summary>
public static class Play
{
    public static void Start(Action beforeStart = null, float seconds = 3)
    {
        Restart(Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), beforeStart, seconds);
    }

    /// <summary>Starts again on the same PlayerPrefs folder, as after quitting the game.</summary>
    public static void Restart(string persistentDataPath = null, Action beforeStart = null, float seconds = 3)
    {
        persistentDataPath = persistentDataPath ?? EngineHost.PersistentDataPath;
        ResetStatics();
        EngineHost.PersistentDataPath = persistentDataPath;
        Scenes.Register();
        UnityEngine.Random.InitState(1);
        beforeStart?.Invoke();
        EngineHost.Start("Main");
        EngineHost.Wait(seconds);
    }

    /// <summary>Every static of the game and the stand-ins, with the value it had before any test ran.</summary>
    private static readonly Dictionary<FieldInfo, object> firstValues = new Dictionary<FieldInfo, object>();

    static Play()
    {
        foreach (Assembly assembly in new[] { typeof(GameMain).Assembly, typeof(EngineHost).Assembly })
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                Remember(type);
                foreach (Type generic in new[] { typeof(Singleton<>), typeof(UnitySingleton<>) })
                {
                    try
                    {
                        Remember(generic.MakeGenericType(type));
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
        }
    }

    private static void Remember(Type type)
    {
        foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (!f.IsLiteral && !f.IsInitOnly)
            {
                firstValues[f] = f.GetValue(null);
            }
        }
    }

    /// <summary>Puts every static back to its first value; collections it held are emptied.</summary>
    public static void ResetStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> pair in firstValues)
        {
            object value = pair.Value;
            MethodInfo clear = value == null || value is Array ? null : value.GetType().GetMethod("Clear", Type.EmptyTypes);
            clear?.Invoke(value, null);
            pair.Key.SetValue(null, value);
        }
    }

    public static GameObject Find(string path)
    {
        GameObject go = EngineHost.Find(path);
        Assert.True(go != null, "no object at " + path);
        return go;
    }

    public static string Text(string path) { return Find(path).GetComponent<Text>().text; }

    public static void Click(string path)
    {
        Assert.True(EngineHost.Click(path), "nothing to click at " + path);
    }

    public static void Event(string path, EventTriggerType type, float dx = 0, float dy = 0)
    {
        Assert.True(EngineHost.SendEvent(path, type, dx, dy), "no event trigger at " + path);
    }

    public static T Model<T>() where T : RalsaLio.Model { return (T)RalsaLio.Model.GetModel(typeof(T)); }

    /// <summary>The game scene's controller, found through a handler it registered.</summary>
    public static MainController Game()
    {
        return (MainController)Singleton<MessageManager>.Instance.mDictionary["GO_ON_GAME"][0].Target;
    }

    /// <summary>Enters a level as its level button does, and waits until the board takes swaps.</summary>
    public static QipanView EnterLevel(int level)
    {
        LevelModel.CurrentLevel = level;
        Singleton<MessageManager>.Instance.SendMessage("ENTER_PLAY_SCENE", level);
        EngineHost.Wait(6);
        return Game().qipanView;
    }

    /// <summary>Names the piece's object after its cell, "piece R C", and gives its path.</summary>
    public static string Piece(XiaoChuQizi qizi)
    {
        qizi.UI.name = "piece " + qizi.Row + " " + qizi.Column;
        return "Canvas/GameObject qipan(Clone)/GameObject digit/" + qizi.UI.name;
    }

    public static XiaoChuQizi At(int row, int column) { return (XiaoChuQizi)Game().qipanView.qiziArr[row][column]; }

    /// <summary>Swaps two neighbours as a player does: begin-drag on the first, pointer-down on the second.</summary>
    public static void Swap(XiaoChuQizi from, XiaoChuQizi to)
    {
        Event(Piece(from), EventTriggerType.BeginDrag, (to.Column - from.Column) * 120, (from.Row - to.Row) * 120);
        Event(Piece(to), EventTriggerType.PointerDown);
    }

    public const string Level = "Canvas/GameObject_Level(Clone)/Panel/Button_Item ";
    public const string Main = "Canvas/Panel Main(Clone)/";
}
