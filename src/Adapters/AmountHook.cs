/*
 * Installs one machine's hook lazily and at most once, and logs what each setting change meant for
 * it. Use decides from the multiplier and the current state. On the first value off the game's
 * amount, the state moves from Waiting to In or Failed and never moves back. So a failed install
 * is never retried and an installed hook is never removed.
 */
using System;
using MachineSpeed.Core;

namespace MachineSpeed.Adapters;

/// <summary>
/// A setting's trip into a machine: the hook goes in with the first value
/// off the game's amount, and the log says which hook could not go in.
/// </summary>
internal sealed class AmountHook
{
    private enum HookState
    {
        Waiting,
        In,
        Failed,
    }

    private readonly SpeedLog _log;
    private readonly string _name;
    private readonly Action _install;

    /// <summary>
    /// Puts the freshly set amount onto the machine's panel.  Runs at install
    /// time; its failure is only logged.
    /// </summary>
    private readonly Action? _installDisplay;

    private HookState _state = HookState.Waiting;

    public AmountHook(
        SpeedLog log,
        string name,
        Action install,
        Action? installDisplay = null)
    {
        _log = log;
        _name = name;
        _install = install;
        _installDisplay = installDisplay;
    }

    /// <summary>True once the hook is in.</summary>
    public bool IsIn => _state == HookState.In;

    public void Use(Multiplier multiplier)
    {
        // A game-amount value never installs anything, and once the hook is in it does not take
        // the hook out. No multiplier is stored here.
        if (multiplier.IsGameAmount)
        {
            // Logged so a working hook can be told from one that never went in.
            _log.Write($"{_name} left at the game's amount");
            return;
        }

        switch (_state)
        {
            case HookState.Waiting:
                Install(multiplier);
                break;
            case HookState.In:
                _log.Write($"{_name} x{multiplier.Value:0.##}");
                break;
            // Only Failed reaches here.
            default:
                _log.Write(
                    $"{_name} stays at the game's amount, its hook could not " +
                    "go in");
                break;
        }
    }

    private void Install(Multiplier multiplier)
    {
        try
        {
            // Any exception from the install counts as a failed hook, and nothing is rethrown to
            // the caller.
            _install();
        }
        catch (Exception error)
        {
            // Failed is set before logging, so every later Use reports the game's amount instead
            // of trying again.
            _state = HookState.Failed;
            _log.Write(
                $"could not hook {_name}, it stays at the game's amount: " +
                error.Message);
            return;
        }

        _state = HookState.In;

        // A panel failure must not unhook the work: the hook just went in
        // and still works.
        try
        {
            _installDisplay?.Invoke();
            _log.Write($"{_name} x{multiplier.Value:0.##}");
        }
        catch (Exception error)
        {
            _log.Write(
                $"{_name} x{multiplier.Value:0.##}, its panel still shows the " +
                $"game's value ({error.Message})");
        }
    }
}
