/*
 * Turns the parent light on and scales its power by how close the current player is, using 2D
 * distance.
 */
using System.Collections.Concurrent;
using System;

class ProximityGlow : KL_Script
{
    private PlayerManager playerManager;
    private float minDistance = 50;
    private float maxDistance = 400;
    private float powerCap = 0.3f;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
    }

    public override void LateInit()
    {
        KL_Script pManagerScript;
        EntityGetKLScript(GetEntityByTag("PlayerManager"), out pManagerScript);
        playerManager = (PlayerManager)pManagerScript;
    }
    public override void Update(float dt)
    {
        float distance = GetDistanceOfEntity(Parent, playerManager.currentPlayer);
        // After clamping, any distance of 400 or more equals maxDistance and switches the light
        // off, while 50 or closer gets the full powerCap.
        distance = Clamp(distance, minDistance, maxDistance);
        if (distance < maxDistance)
        {
            LightSourceSetIsOn(Parent, true);
            // Maps 50..400 linearly onto 0.3..0, so at distance 225 the power is 0.3 + 175 * -0.3
            // / 350 = 0.15.
            float power = MapNum(distance, minDistance, maxDistance, powerCap, 0);
            LightSourceSetLightPower(Parent, ref power);
        }
        else
        {
            LightSourceSetIsOn(Parent, false);
        }
    }

    public float MapNum(float value, float fromSource, float toSource, float fromTarget, float toTarget)
    {
        // A linear remap from one range to another. A value outside the source range maps outside
        // the target range, which is why Update clamps first.
        return (fromTarget + (value - fromSource) * (toTarget - fromTarget) / (toSource - fromSource));
    }

    public float GetDistanceOfEntity(IntPtr entityA, IntPtr entityB)
    {
        Vec3 pos1;
        TransformGetPosition(entityA, out pos1);
        Vec3 pos2;
        TransformGetPosition(entityB, out pos2);

        float dx = pos1.x - pos2.x;
        float dy = pos1.y - pos2.y;
        return (float)Math.Sqrt((dx * dx) + (dy * dy));
    }

    public float Clamp(float value, float min, float max)
    {
        if (value < min)
        {
            value = min;
        }
        else if (value > max)
        {
            value = max;
        }
        return value;
    }

    public override void Exit()
    {
    }
}
