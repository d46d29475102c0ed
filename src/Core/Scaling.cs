/*
 * Converts game-time figures by a Speed. Durations and timer seconds are divided by the
 * multiplier, and fuel rates are multiplied by both the cooking speed and the fuel use. Trip
 * returns are rescaled from their departure time. Zero, negative and non-finite inputs pass
 * through unchanged.
 */
using System;

namespace MachineSpeed.Core;

/// <summary>Every figure handed to the game or shown to the player passes through here.</summary>
public static class Scaling
{
    /// <summary>A game duration in game seconds, coming back in real seconds.</summary>
    public static float Duration(float gameValue, Speed speed) =>
        speed.IsGamePace || !float.IsFinite(gameValue) || gameValue <= 0f ? gameValue : gameValue / speed.Value;

    /// <summary>A number of game seconds, going on to the game's timer.</summary>
    public static int Seconds(int gameSeconds, Speed speed) =>
        speed.IsGamePace || gameSeconds <= 0
            ? gameSeconds
            : Math.Max(1, (int)Math.Round(gameSeconds / (double)speed.Value, MidpointRounding.AwayFromZero));

    /// <summary>A number of game seconds, shown as it will have changed by then.</summary>
    public static int Shown(int gameValue, Speed speed) =>
        speed.IsGamePace || gameValue <= 0
            ? gameValue
            : Math.Max(1, (int)Math.Ceiling(gameValue / (double)speed.Value));

    /// <summary>
    /// Applies even at game pace, since FuelUse alone may change the rate. Example: rate 2 at speed
    /// 4 with fuel 0.5 gives 2 × 4 × 0.5 = 4.
    /// </summary>
    public static float CookingFuelRate(float gameRate, Speed cooking, FuelUse fuel) =>
        float.IsFinite(gameRate) && gameRate > 0f ? gameRate * cooking.Value * fuel.Value : gameRate;

    /// <summary>The moment it comes back, counted off the cook left when it set off.</summary>
    public static int ReturnTime(int departSec, int gameReturnSec, Speed speed)
    {
        // Example: depart 100, return 3700, speed 2 gives a cook of 3600 that becomes 1800, so the
        // return is 1900. A return at or before departure is left as it is.
        var gameCook = gameReturnSec - departSec;
        return speed.IsGamePace || gameCook <= 0 ? gameReturnSec : departSec + Seconds(gameCook, speed);
    }
}
