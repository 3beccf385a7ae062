/*
 * Collects the Checkpoint script of every entity of the Checkpoint archetype into checks during
 * LateInit. Update calls LetThereBeLight once per frame. The colours and doorAmount are fields of
 * this partial class.
 */
using System;
using System.Collections.Generic;
partial class EnvLightManager : KL_Script
{
    int doorAmount = 10;
    bool coloursPending = true;
    Vec4 doorColor = new Vec4(0.9098039f, 0.5647059f, 0.019607844f, 1f);
    Vec4 hazardColor = new Vec4(0.8117647f, 0.07058824f, 0.34901962f, 1f); //CF1259
    Vec4 interactableColor = new Vec4(0.0f, 0.49019608f, 0.0f, 1f); //Green

    private List<Checkpoint> checks = new List<Checkpoint>();


    public override void Startup(IntPtr parent)
    {
        Parent = parent;
    }

    public override void LateInit()
    {
        IntPtr[] checkpoints = GetEntitiesByArchetype("Checkpoint");
        for (int i = 0; i < checkpoints.Length; i++)
        {
            // The cast throws if an entity of the Checkpoint archetype carries a script of another
            // type.
            EntityGetKLScript(checkpoints[i], out KL_Script C);
            checks.Add((Checkpoint)C);
        }
    }

    public override void Update(float dt)
    {
        LetThereBeLight();
    }

    public override void Exit()
    {
        
    }
}
