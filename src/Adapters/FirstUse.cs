/*
 * Notes the first time a hook really changes something, once, so the log shows that a setting
 * took hold without a line for every use. Silent is used until a patch's Apply gives the real
 * note, and is never pending.
 */
namespace MachineSpeed.Adapters;

/// <summary>A note made once, then no more.</summary>
internal sealed class FirstUse(Action<string> note)
{
    public static FirstUse Silent { get; } = new(_ => { }) { IsPending = false };

    /// <summary>True until the note has been made.</summary>
    public bool IsPending { get; private set; } = true;

    public void Note(string text)
    {
        if (!IsPending)
            return;
        IsPending = false;
        note(text);
    }
}
