/*
 * Spawns falling stars at a random x along a fixed height. Spawning starts after
 * startFallingCooldown seconds, or at once with a lower start height in one named scene. It then
 * adds one star every pauseBetween seconds until count reaches maxNum. Expiring stars call
 * SpawnBig or SpawnSmall directly, which bypasses count, so each star is replaced one for one.
 */
using System.Collections.Concurrent;
using System;

class FallingOthersManager : KL_Script
{
    int count;

    string bigLightTag = "FallingOtherLight";
    string smallLightTag = "FallingOtherLightS";
    int randRange = 1100;
    float yPos = 1800;
    Vec3 bigSize = new Vec3(0.25f, 0.25f, 1f);
    Vec3 smallSize = new Vec3(0.125f, 0.125f, 1f);
    int maxNum = 69;

    float timer = 0;
    float pauseBetween = 0.1f;

    float cooldownTimer = 0;
    float startFallingCooldown = 11;
    bool begin = false;

    IntPtr starBurst;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;
        string sceneName;
        GetCurrentSceneName(out sceneName);
        if (sceneName == "ZalriroTestingNew")
        {
            yPos = 1000;
            begin = true;
        }
    }

    public override void Update(float dt)
    {
        // The starburst entity is looked up and its two permanent bursts fired on the first frame
        // it is found.
        if(starBurst == IntPtr.Zero)
        {
            starBurst = GetEntityByTag("starburst");
            ParticleEmitterEmitBurst(starBurst, "BigPerm");
            ParticleEmitterEmitBurst(starBurst, "SmallPerm");
        }

        if (!begin)
        {
            cooldownTimer += dt;
            if (cooldownTimer >= startFallingCooldown)
            {
                begin = true;
            }
        }

        if (begin && count < maxNum)
        {
            timer += dt;
            // At 0.1 s per star, the 69 stars take about 6.9 s to appear.
            if (timer >= pauseBetween)
            {
                SpawnNew();
                count++;
                timer = 0;
            }
        }
    }

    public void SpawnNew()
    {
        // Each new star is big or small depending on RangeInt(0, 1).
        int rando = RangeInt(0, 1);

        if (rando == 0)
        {
            SpawnBig();
        }
        else
        {
            SpawnSmall();
        }
    }
    public void SpawnBig()
    {
        // RangeInt(-1100, 1100) plus 330 centres spawns at x 330, spanning roughly -770 to 1430.
        Vec3 pos = new Vec3(RangeInt(-randRange, randRange) + (randRange * 0.3f), yPos, 0);//the added offset is so randomness is biased to one direction
        IntPtr star = CreateEntity("FallingOtherLight", "FallingLights");
        TransformSetScale(star, ref bigSize);
        TransformSetPosition(star, ref pos);
        EntitySetTag(star, bigLightTag);
    }
    public void SpawnSmall()
    {
        Vec3 pos = new Vec3(RangeInt(-randRange, randRange) + (randRange * 0.3f), yPos, 0);
        IntPtr star = CreateEntity("FallingOtherLightS", "FallingLights");
        TransformSetScale(star, ref smallSize);
        TransformSetPosition(star, ref pos);
        EntitySetTag(star, smallLightTag);
    }

    public override void Exit()
    {
    }
}
