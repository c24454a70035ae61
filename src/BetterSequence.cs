using System.Collections.Generic;
using RalsaLio;

/// <summary>
/// Named SequenceDefine table, so one class can build a sequence and another can extend and run
/// it. A sequence leaves the table once its last action has finished.
/// </summary>
public class BetterSequence : Singleton<BetterSequence>
{
    private Dictionary<string, SequenceDefine> sequenceDic = new Dictionary<string, SequenceDefine>();

    /// <summary>
    /// A new sequence replaces any older one of the same name.
    /// </summary>
    public SequenceDefine CreateSequence(string name)
    {
        SequenceDefine sequence = null;
        sequence = new SequenceDefine(() =>
        {
            // Only drop it if it has not been replaced meanwhile.
            if (GetSequence(name) == sequence)
                sequenceDic.Remove(name);
        });
        sequenceDic[name] = sequence;
        return sequence;
    }

    /// <summary>
    /// Returns null when no sequence of that name is registered.
    /// </summary>
    public SequenceDefine GetSequence(string name)
    {
        SequenceDefine sequence;
        sequenceDic.TryGetValue(name, out sequence);
        return sequence;
    }
}
