/*
 * Folds the menu's preset into a known value and maps it to a pinned multiplier. It then combines
 * that multiplier, or a machine's own speed under Custom, with the save's DayFactor.
 */
using System;

namespace MachineSpeed.Core;

public static class SpeedPlan {
    /// <summary>
    /// Whatever the menu sent folds to one we know: a value that is not a defined preset becomes
    /// <c>Custom</c>.
    /// </summary>
    public static Preset Known(Preset preset) => Enum.IsDefined(preset) ? preset : Preset.Custom;

    /// <summary>The multiplier a preset pins every machine to; <c>null</c> means Custom reads each own.</summary>
    public static float? PresetSpeed(Preset preset) {
        // An undefined preset arrives here already turned into Custom, so it returns null rather
        // than throwing.
        switch (Known(preset)) {
            case Preset.Custom: return null;
            case Preset.Vanilla: return 1;
            case Preset.Relaxed: return 2;
            case Preset.Fast: return 5;
            case Preset.Instant: return 100_000;
            default: throw new ArgumentOutOfRangeException(nameof(preset), Known(preset), "unknown preset");
        }
    }

    /// <summary>
    /// Where a machine's timing comes from: the switch - <see cref="Preset.Custom"/> reads each own, a
    /// preset pins them all - times the save's clock against the chapters'
    /// (<see cref="DayFactor"/>, exactly <c>1.0</c> when the two agree).
    /// </summary>
    public static Speed Effective(Speed own, Preset preset, DayFactor day) {
        float? pinned = PresetSpeed(preset);
        // Under Custom with no correction, the own speed comes back untouched. Otherwise the
        // pinned or own value is multiplied by the factor. Example: Fast (5) with a factor of 2.0
        // gives Speed.From(10).
        return pinned is null && day.IsNone ? own : Speed.From((float)((pinned ?? own.Value) * day.Value));
    }
}
