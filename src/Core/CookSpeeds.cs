/*
 * Remembers, per cook id, the speed a dish started at, so later lookups return that speed
 * regardless of setting changes. Any cook without a remembered start falls back to one fixed
 * speed.
 */
namespace MachineSpeed.Core;

/// <summary>The speed a dish was started at, remembered by the cook it was made by, so
/// that it keeps that speed no matter what the setting is changed to before the dish
/// is finished.</summary>
public sealed class CookSpeeds
{
    /// <summary>
    /// This is returned by For for any cook not recorded since creation or the last Forget.
    /// </summary>
    private readonly Speed _unseen;
    private readonly Dictionary<long, Speed> _started = new();

    public CookSpeeds(Speed unseen) => _unseen = unseen;

    /// <summary>
    /// A second start for the same cook replaces the earlier speed.
    /// </summary>
    public void Started(long cook, Speed speed) => _started[cook] = speed;

    /// <summary>Forgets every remembered speed.</summary>
    public void Forget() => _started.Clear();

    /// <summary>The speed the dish was started at, or the fallback speed when no start
    /// was remembered for this cook.</summary>
    public Speed For(long cook) => _started.TryGetValue(cook, out var speed) ? speed : _unseen;
}
