using System.Collections.Generic;

/// <summary>
/// One step of a SequenceDefine. Its callback runs delay seconds after every action named in
/// dependencyList has finished; the step itself finishes duration seconds after the callback.
/// </summary>
public class ActionDefine
{
    public string name;
    public float delay;
    public float duration;
    public System.Action callback;
    /// <summary>
    /// Names of the actions to wait for. A name no action of the sequence has counts as finished.
    /// </summary>
    public List<string> dependencyList = new List<string>();
    /// <summary>
    /// The sequence is done when this action finishes.
    /// </summary>
    public bool isTheLastOne;
}
