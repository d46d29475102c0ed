/*
 * AmountHook's twin for a speed: installs one machine's hook lazily and at most once, and logs
 * what each setting change meant for it. The game's pace installs nothing; the first speed off it
 * installs the job hook, then the display hook, whose failure is only logged. A failed install is
 * never retried and an installed hook is never removed.
 */
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// A speed's trip into a machine: the hook goes in with the first speed off the
/// game's pace, and the log says which hook could not go in.
/// </summary>
internal sealed class MachineHook(SpeedLog log, string name, Action install, Action? installDisplay = null)
{
    private enum HookState
    {
        Waiting,
        In,
        Failed,
    }

    private HookState _state = HookState.Waiting;

    /// <summary>True once the hook is in.</summary>
    public bool IsIn => _state == HookState.In;

    public void Use(Speed speed) => Use(speed.IsGamePace, $"x{speed.Value:0.##}");

    /// <summary>
    /// For a hook that more than one setting can move off the game's pace; shown is what the log
    /// says it is at.
    /// </summary>
    public void Use(bool isGamePace, string shown)
    {
        if (isGamePace)
        {
            log.Write($"{name} left at the game's pace");
            return;
        }

        switch (_state)
        {
            case HookState.Waiting:
                Install(shown);
                break;
            case HookState.In:
                log.Write($"{name} {shown}");
                break;
            default:
                log.Write($"{name} stays at the game's pace, its hook could not go in");
                break;
        }
    }

    private void Install(string shown)
    {
        try
        {
            install();
        }
        catch (Exception error)
        {
            // Failed is set before logging, so every later Use reports the game's pace instead of
            // trying again.
            _state = HookState.Failed;
            log.Write($"could not hook {name}, it stays at the game's pace: {error.Message}");
            return;
        }

        _state = HookState.In;

        // A panel failure must not unhook the work: the job hook just went in and still works.
        try
        {
            installDisplay?.Invoke();
            log.Write($"{name} {shown}");
        }
        catch (Exception error)
        {
            log.Write($"{name} {shown}, its panel still shows the game's value ({error.Message})");
        }
    }
}
