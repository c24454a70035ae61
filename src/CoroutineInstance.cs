using System.Collections;
using RalsaLio;
using UnityEngine;

/// <summary>
/// Persistent object that runs coroutines for code that is not a MonoBehaviour (controllers and
/// views), so they keep running across scene loads.
/// </summary>
public class CoroutineInstance : UnitySingleton<CoroutineInstance>
{
    public Coroutine StartMyCoroutine(IEnumerator routine)
    {
        return StartCoroutine(routine);
    }
}
