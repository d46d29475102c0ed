/*
 * A Unity component whose Update passes realtimeSinceStartup to HourJobs.Tick each frame, so real
 * time paces the jobs on the main thread.
 */
using GameCore.HotUpdate;
using UnityEngine;

namespace MachineSpeed.Adapters;

/// <summary>
/// The per-frame driver for the hour jobs, run on the game's main thread.
/// </summary>
public sealed class MachineTicker(nint pointer) : MonoBehaviour(pointer)
{
    private void Update()
    {
        HourJobs.Tick(Time.realtimeSinceStartup);
    }
}
