/*
 * Scales whole counts by a multiplier and keeps the fractional leftover per key, so repeated small
 * counts add up to the right total over time.
 */
namespace MachineSpeed.Core;

/// <summary>Turns whole amounts into whole amounts without losing the fraction in
/// between: the fraction left over is carried to the next time, one carry per key.</summary>
public sealed class RemainderCarry<TKey> where TKey : notnull
{
    /// <summary>Keeps floating point rounding from leaving a whole amount just short.</summary>
    private const double Tolerance = 1e-6;

    /// <summary>
    /// Each key's leftover is always at least 0, and in normal use below 1.
    /// </summary>
    private readonly Dictionary<TKey, double> _carry = new();

    /// <summary>The whole amount Take would give, without changing the carry.</summary>
    public int Peek(TKey key, int count, Multiplier multiplier) =>
        Split(key, count, multiplier).Whole;

    public int Take(TKey key, int count, Multiplier multiplier)
    {
        var (whole, remainder) = Split(key, count, multiplier);
        // Only kept where the game's own amount is changed.
        if (count > 0 && !multiplier.IsGameAmount)
            _carry[key] = remainder;
        return whole;
    }

    private (int Whole, double Remainder) Split(TKey key, int count, Multiplier multiplier)
    {
        // Nothing is scaled for a zero or negative count or at the game's own amount, so the count
        // comes back as is.
        if (count <= 0 || multiplier.IsGameAmount) return (count, 0);
        // For example, a count of 3 at 0.5 with no carry gives an exact amount of 1.5, so 1 is
        // given and 0.5 carried. The next Take of 3 then gives exactly 2 and carries 0.
        double exact = count * multiplier.Value + _carry.GetValueOrDefault(key);
        // A sum such as 2.9999999 counts as 3. The remainder is then clamped to 0, because the
        // whole can exceed the exact amount by up to the tolerance.
        double whole = Math.Floor(exact + Tolerance);
        // The whole is capped at int.MaxValue so the cast cannot overflow.
        return ((int)Math.Min(whole, int.MaxValue), Math.Max(0, exact - whole));
    }
}
