using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// A set of ActionDefine steps ordered by their dependencies rather than by the order they were
/// added. Each time a step finishes, every step whose dependencies are now all finished starts.
/// </summary>
public class SequenceDefine
{
    private List<ActionDefine> actions = new List<ActionDefine>();
    private HashSet<ActionDefine> startedActions = new HashSet<ActionDefine>();
    private HashSet<ActionDefine> finishedActions = new HashSet<ActionDefine>();
    private Action onFinished;

    /// <summary>
    /// onFinished runs once the isTheLastOne action has finished.
    /// </summary>
    public SequenceDefine(Action onFinished)
    {
        this.onFinished = onFinished;
    }

    public void AddAction(ActionDefine action)
    {
        actions.Add(action);
    }

    /// <summary>
    /// Starts every action without pending dependencies.
    /// </summary>
    public void Execute()
    {
        StartReadyActions();
    }

    private void StartReadyActions()
    {
        // Copied, so a callback that adds an action cannot break the loop.
        foreach (ActionDefine action in actions.ToArray())
        {
            if (startedActions.Contains(action) || !IsReady(action))
                continue;
            startedActions.Add(action);
            // Even a delay or duration of 0 waits for the next frame, so callbacks never run
            // inside AddAction or Execute.
            DOVirtual.DelayedCall(action.delay, () =>
            {
                if (action.callback != null)
                    action.callback();
                DOVirtual.DelayedCall(action.duration, () =>
                {
                    Finish(action);
                });
            });
        }
    }

    /// <summary>
    /// Ready when no action bearing a dependency's name is still unfinished; a name that no
    /// action has is therefore satisfied.
    /// </summary>
    private bool IsReady(ActionDefine action)
    {
        foreach (string dependency in action.dependencyList)
        {
            foreach (ActionDefine other in actions)
            {
                if (other != action && other.name == dependency && !finishedActions.Contains(other))
                    return false;
            }
        }
        return true;
    }

    private void Finish(ActionDefine action)
    {
        finishedActions.Add(action);
        if (action.isTheLastOne && onFinished != null)
        {
            // Steps still waiting or running go on; only the sequence's registration ends.
            onFinished();
            onFinished = null;
        }
        StartReadyActions();
    }
}
