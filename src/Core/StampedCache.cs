/*
 * Keeps key-value pairs tied to one stamp. Callers pass the current stamp to Use before TryGet or
 * Set, so values from an earlier stamp are cleared before they can be read. Forget drops both the
 * values and the stamp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MachineSpeed.Core;

/// <summary>
/// A cache for values that are only good within one epoch of the host's world.
///
/// Every value is stored under a stamp, and stamps are compared by <c>Equals</c> rather than by
/// reference.
///
/// <see cref="Use"/> is the whole epoch change: a different stamp forgets everything, because the old
/// values are about a world that is gone.
/// </summary>
public sealed class StampedCache<TStamp, TKey, TValue> where TKey : notnull {
    private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
    private TStamp? _stamp;
    /// <summary>
    /// This flag separates "no stamp yet" from a stored stamp equal to default. Without it, a first
    /// Use with a default stamp would match and keep nothing cleared.
    /// </summary>
    private bool _hasStamp;

    public int Count => _values.Count;

    /// <summary>
    /// Forgets everything unless <paramref name="stamp"/> is the one the values were stored under.
    /// True when the epoch changed.
    /// </summary>
    public bool Use(TStamp stamp) {
        // Only an equal stamp keeps the values; that is the one case that reports no epoch change.
        if (_hasStamp && EqualityComparer<TStamp>.Default.Equals(_stamp!, stamp)) {
            return false;
        }

        _values.Clear();
        _stamp = stamp;
        _hasStamp = true;
        return true;
    }

    public bool TryGet(TKey key, [MaybeNullWhen(false)] out TValue value) => _values.TryGetValue(key, out value);

    public void Set(TKey key, TValue value) {
        _values[key] = value;
    }

    /// <summary>
    /// Forgets everything and makes the next <see cref="Use"/> start a new epoch unconditionally.
    /// </summary>
    public void Forget() {
        _values.Clear();
        // With the flag reset, even a stamp equal to the old one clears and reports a change on
        // the next Use.
        _stamp = default;
        _hasStamp = false;
    }
}
