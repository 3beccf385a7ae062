using System;

partial class EnvLightManager : KL_Script
{
    /// <summary>
    /// Once: gives the door lamps (tags Lamp1 to Lamp<doorAmount>), the hazards and the
    /// interactables their colours, and hands each of those lights to every checkpoint, whose
    /// blackout fades them.
    /// </summary>
    void LetThereBeLight()
    {
        if (!coloursPending)
        {
            return;
        }
        coloursPending = false;

        for (int i = 1; i <= doorAmount; i++)
        {
            IntPtr lamp = GetEntityByTag("Lamp" + i.ToString());
            if (lamp != IntPtr.Zero)
            {
                Colour(lamp, doorColor);
            }
        }
        foreach (IntPtr hazard in GetEntitiesByArchetype("Hazard"))
        {
            Colour(hazard, hazardColor);
        }
        foreach (IntPtr interactable in GetEntitiesByArchetype("Interactable"))
        {
            Colour(interactable, interactableColor);
        }
    }

    void Colour(IntPtr lightSource, Vec4 color)
    {
        LightSourceSetLightColor(lightSource, ref color);
        foreach (Checkpoint check in checks)
        {
            check.AddToList(lightSource);
        }
    }
}
