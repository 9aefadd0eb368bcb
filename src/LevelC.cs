using System;
using UnityEngine;

public class LevelC : EntityC
{
    private PatrollerC[] partrols;

    protected override void OnPostInitialize()
    {
        base.OnPostInitialize();

        partrols = GetComponentsInChildren<PatrollerC>();
        Array.ForEach(partrols, p => p.Initialize());

        Array.ForEach(GetComponentsInChildren<FlowC>(), flow => flow.Initialize());
    }

    public void Tick()
    {
        PatrolTick();
    }

    private void PatrolTick()
    {
        // Null only before OnPostInitialize has run.
        if (partrols == null)
            return;

        Array.ForEach(partrols, p => p.Tick());
    }
}
