/*
 * Owns the level's patrols and flows. It initializes every PatrollerC and FlowC below it, then
 * ticks only the patrols each frame; flows act through their own trigger callbacks.
 */
using System;
using UnityEngine;

public class LevelC : EntityC
{
    private PatrollerC[] patrols;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();

        patrols = GetComponentsInChildren<PatrollerC>();
        Array.ForEach(patrols, p => p.Initialize());

        Array.ForEach(GetComponentsInChildren<FlowC>(), flow => flow.Initialize());
    }

    public void Tick()
    {
        PatrolTick();
    }

    private void PatrolTick()
    {
        if (patrols == null)
            return;

        Array.ForEach(patrols, p => p.Tick());
    }
}
