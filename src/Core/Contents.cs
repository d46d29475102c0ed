/*
 * A private constructor lets only the nested records derive, so a match over Named, Items and
 * Plants covers every case of Contents.
 */
using System.Linq;

namespace MachineSpeed.Core;

// What a machine holds, as the home's cell says it.
public abstract record Contents
{
    private Contents() { }

    public sealed record Named(string Name) : Contents;
    public sealed record Items(int Count) : Contents;

    // Growing and Ready are counted side by side, so a person can tell
    // "few left" from "most ripe".
    public sealed record Plants(int Growing, int Ready) : Contents;
}
