/*
 * Keeps two sets of light settings, one for an active knight and one for an inactive knight, and
 * pushes either set onto a given entity's light and cone through the LightSource setters. The same
 * fourteen values are shown as editor fields in OnImGuiRender, read from a file in Deserialize and
 * written in Save. All three use identical key strings, so renaming a key in one place and not the
 * others stops that value from round-tripping. Startup only stores the parent, and Update and Exit
 * do nothing.
 */
using System;

public class PlayerLightSourceManager : KL_Script
{
    /// <summary>
    /// Applied by SetActiveKnightLightValues, and edited, loaded and saved under the "Active
    /// Knight" keys.
    /// </summary>
    LightSourceValues activeKnightValues;
    /// <summary>
    /// Applied by SetInactiveKnightLightValues under the "Inactive Knight" keys; neither struct is
    /// ever copied into the other.
    /// </summary>
    LightSourceValues inactiveKnightValues;

    public override void Startup(IntPtr parent)
    {
        // Only the parent handle is kept; the knight to light is passed to each Set call rather
        // than stored.
        Parent = parent;
    }

    public override void Update(float dt)
    {

    }

    public override void Exit()
    {
    }

    /// <summary>
    /// Writes all seven active values onto whichever entity is passed in, so the caller picks the
    /// knight; nothing here records which knight was last set.
    /// </summary>
    public void SetActiveKnightLightValues(IntPtr knightPlayer)
    {
        // Radius, power and color go to the light itself, and the next four values go to its cone,
        // which the editor labels call the flashlight.
        LightSourceSetLightRadius(knightPlayer, ref activeKnightValues.lightRadius);
        LightSourceSetLightPower(knightPlayer, ref activeKnightValues.lightPower);
        LightSourceSetLightColor(knightPlayer, ref activeKnightValues.lightColor);

        LightSourceSetConeRadius(knightPlayer, ref activeKnightValues.flashlightRadius);
        LightSourceSetConePower(knightPlayer, ref activeKnightValues.flashlightPower);
        LightSourceSetConeAngleWidth(knightPlayer, ref activeKnightValues.flashlightAngle);
        LightSourceSetConeColor(knightPlayer, ref activeKnightValues.flashlightColor);
    }

    /// <summary>
    /// Mirrors SetActiveKnightLightValues call for call and differs only in the source struct, so a
    /// setter added to one should be added to the other.
    /// </summary>
    public void SetInactiveKnightLightValues(IntPtr knightPlayer)
    {
        LightSourceSetLightRadius(knightPlayer, ref inactiveKnightValues.lightRadius);
        LightSourceSetLightPower(knightPlayer, ref inactiveKnightValues.lightPower);
        LightSourceSetLightColor(knightPlayer, ref inactiveKnightValues.lightColor);

        LightSourceSetConeRadius(knightPlayer, ref inactiveKnightValues.flashlightRadius);
        LightSourceSetConePower(knightPlayer, ref inactiveKnightValues.flashlightPower);
        LightSourceSetConeAngleWidth(knightPlayer, ref inactiveKnightValues.flashlightAngle);
        LightSourceSetConeColor(knightPlayer, ref inactiveKnightValues.flashlightColor);
    }

    /// <summary>
    /// Edits are written straight into the two structs, so later Set calls and Save pick them up
    /// with no extra step.
    /// </summary>
    public void OnImGuiRender()
    {
        EditorDragFloat("Active Knight Light Radius", ref activeKnightValues.lightRadius);
        EditorDragFloat("Active Knight Light Power", ref activeKnightValues.lightPower);
        // The color editors take an out argument, which the callee must assign, so both color
        // fields are rewritten on every render call.
        EditorColorEdit4("Active Knight Light Color", out activeKnightValues.lightColor);

        EditorDragFloat("Active Knight Flashlight Radius", ref activeKnightValues.flashlightRadius);
        EditorDragFloat("Active Knight Flashlight Power", ref activeKnightValues.flashlightPower);
        EditorDragFloat("Active Knight Flashlight Angle", ref activeKnightValues.flashlightAngle);
        EditorColorEdit4("Active Knight Flashlight Color", out activeKnightValues.flashlightColor);

        // Separates the active group from the inactive group in the editor.
        EditorNewline();

        EditorDragFloat("Inactive Knight Light Radius", ref inactiveKnightValues.lightRadius);
        EditorDragFloat("Inactive Knight Light Power", ref inactiveKnightValues.lightPower);
        EditorColorEdit4("Inactive Knight Light Color", out inactiveKnightValues.lightColor);

        EditorDragFloat("Inactive Knight Flashlight Radius", ref inactiveKnightValues.flashlightRadius);
        EditorDragFloat("Inactive Knight Flashlight Power", ref inactiveKnightValues.flashlightPower);
        EditorDragFloat("Inactive Knight Flashlight Angle", ref inactiveKnightValues.flashlightAngle);
        EditorColorEdit4("Inactive Knight Flashlight Color", out inactiveKnightValues.flashlightColor);
    }

    /// <summary>
    /// Each value is loaded only when its key is present, so a missing key leaves that field as it
    /// was before the call. For example, a file holding only the light keys loads those and leaves
    /// the four flashlight fields untouched.
    /// </summary>
    public void Deserialize(IntPtr readFile)
    {
        // Radii, powers and the angle are read as floats and the two colors as four-component
        // vectors, matching the SaveAddFloat and SaveAddVec4 calls in Save.
        if (DeserializeContains(readFile, "Active Knight Light Radius"))
        {
            activeKnightValues.lightRadius = DeserializeFloat(readFile, "Active Knight Light Radius");
        }
        if (DeserializeContains(readFile, "Active Knight Light Power"))
        {
            activeKnightValues.lightPower = DeserializeFloat(readFile, "Active Knight Light Power");
        }
        if (DeserializeContains(readFile, "Active Knight Light Color"))
        {
            activeKnightValues.lightColor = DeserializeVec4(readFile, "Active Knight Light Color");
        }

        if (DeserializeContains(readFile, "Active Knight Flashlight Radius"))
        {
            activeKnightValues.flashlightRadius = DeserializeFloat(readFile, "Active Knight Flashlight Radius");
        }
        if (DeserializeContains(readFile, "Active Knight Flashlight Power"))
        {
            activeKnightValues.flashlightPower = DeserializeFloat(readFile, "Active Knight Flashlight Power");
        }
        if (DeserializeContains(readFile, "Active Knight Flashlight Angle"))
        {
            activeKnightValues.flashlightAngle = DeserializeFloat(readFile, "Active Knight Flashlight Angle");
        }
        if (DeserializeContains(readFile, "Active Knight Flashlight Color"))
        {
            activeKnightValues.flashlightColor = DeserializeVec4(readFile, "Active Knight Flashlight Color");
        }


        // This block repeats the active one with the "Inactive Knight" prefix.
        if (DeserializeContains(readFile, "Inactive Knight Light Radius"))
        {
            inactiveKnightValues.lightRadius = DeserializeFloat(readFile, "Inactive Knight Light Radius");
        }
        if (DeserializeContains(readFile, "Inactive Knight Light Power"))
        {
            inactiveKnightValues.lightPower = DeserializeFloat(readFile, "Inactive Knight Light Power");
        }
        if (DeserializeContains(readFile, "Inactive Knight Light Color"))
        {
            inactiveKnightValues.lightColor = DeserializeVec4(readFile, "Inactive Knight Light Color");
        }

        if (DeserializeContains(readFile, "Inactive Knight Flashlight Radius"))
        {
            inactiveKnightValues.flashlightRadius = DeserializeFloat(readFile, "Inactive Knight Flashlight Radius");
        }
        if (DeserializeContains(readFile, "Inactive Knight Flashlight Power"))
        {
            inactiveKnightValues.flashlightPower = DeserializeFloat(readFile, "Inactive Knight Flashlight Power");
        }
        if (DeserializeContains(readFile, "Inactive Knight Flashlight Angle"))
        {
            inactiveKnightValues.flashlightAngle = DeserializeFloat(readFile, "Inactive Knight Flashlight Angle");
        }
        if (DeserializeContains(readFile, "Inactive Knight Flashlight Color"))
        {
            inactiveKnightValues.flashlightColor = DeserializeVec4(readFile, "Inactive Knight Flashlight Color");
        }
    }

    /// <summary>
    /// Writes all fourteen values unconditionally, so a file written here contains every key
    /// Deserialize checks for.
    /// </summary>
    public void Save(IntPtr writeFile)
    {
        SaveAddFloat(writeFile, "Active Knight Light Radius", activeKnightValues.lightRadius);
        SaveAddFloat(writeFile, "Active Knight Light Power", activeKnightValues.lightPower);
        SaveAddVec4(writeFile, "Active Knight Light Color", activeKnightValues.lightColor);
        SaveAddFloat(writeFile, "Active Knight Flashlight Radius", activeKnightValues.flashlightRadius);
        SaveAddFloat(writeFile, "Active Knight Flashlight Power", activeKnightValues.flashlightPower);
        SaveAddFloat(writeFile, "Active Knight Flashlight Angle", activeKnightValues.flashlightAngle);
        SaveAddVec4(writeFile, "Active Knight Flashlight Color", activeKnightValues.flashlightColor);

        SaveAddFloat(writeFile, "Inactive Knight Light Radius", inactiveKnightValues.lightRadius);
        SaveAddFloat(writeFile, "Inactive Knight Light Power", inactiveKnightValues.lightPower);
        SaveAddVec4(writeFile, "Inactive Knight Light Color", inactiveKnightValues.lightColor);
        SaveAddFloat(writeFile, "Inactive Knight Flashlight Radius", inactiveKnightValues.flashlightRadius);
        SaveAddFloat(writeFile, "Inactive Knight Flashlight Power", inactiveKnightValues.flashlightPower);
        SaveAddFloat(writeFile, "Inactive Knight Flashlight Angle", inactiveKnightValues.flashlightAngle);
        SaveAddVec4(writeFile, "Inactive Knight Flashlight Color", inactiveKnightValues.flashlightColor);

    }
}
