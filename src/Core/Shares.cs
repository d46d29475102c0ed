/*
 * Splits a new total across parts in proportion to an old one. Each part is derived from the
 * difference between rounded running sums, so the parts always add up to the new total exactly.
 */
namespace MachineSpeed.Core;

/// <summary>One amount whose parts have to keep adding up to the whole.</summary>
public static class Shares
{
    /// <summary>The parts of an amount rescaled to a new total. Each part is rounded to a
    /// whole number from the running total, so the parts always add up to the new amount
    /// instead of drifting by the roundings made.
    /// When the old total is 0 or less, or the new one is negative, the parts come back
    /// unchanged.</summary>
    public static int[] Rescale(IReadOnlyList<int> parts, int oldTotal, int newTotal)
    {
        var scaled = new int[parts.Count];
        // The result is always a new array, even when the parts come back unchanged.
        if (oldTotal <= 0 || newTotal < 0)
        {
            for (int i = 0; i < parts.Count; i++)
                scaled[i] = parts[i];
            return scaled;
        }
        // Each part gets the difference between the rounded running totals before and after it.
        long old = 0, made = 0;
        for (int i = 0; i < parts.Count; i++)
        {
            // A negative part counts as 0, so it adds nothing to the running sum and its scaled
            // share is 0.
            old += Math.Max(0, parts[i]);
            // For example, parts [1,1,1] rescaled from 3 to 4 give running values 1.33, 2.67 and
            // 4. These round to 1, 3 and 4, so the parts become [1,2,1], which sum to 4.
            long upTo = (long)Math.Round((double)old * newTotal / oldTotal, MidpointRounding.AwayFromZero);
            scaled[i] = (int)(upTo - made);
            made = upTo;
        }
        return scaled;
    }
}
