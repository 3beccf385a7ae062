/*
 * Drives one falling star made by FallingOthersManager. Startup rebuilds the "falling" particle
 * setting with a random tint in which one channel is 1 and the other two lie between 0.25 and 0.9,
 * fading from full to zero alpha. It also tints the sprite the same colour at lower alpha. Update
 * moves the star down and to the left, and after lifetime seconds it asks the manager for a new
 * star of the same size and deletes itself.
 */
using System.Collections.Concurrent;
using System;

class FallingOtherLight : KL_Script
{
    Vec3 startPos = Vec3.Zero;
    FallingOthersManager lightManager;
    float bigFallSpeedY = 3f;
    float smallFallSpeedY = 1f;
    float xMult = 1.5f;
    float lifetime = 8.25f;

    ParticleEmitterSetting emitter;

    float decide;
    float randomR;
    float randomG;
    float randomB;
    public override void Startup(IntPtr parent)
    {
        Parent = parent;

        // The setting is read, edited and re-added under the same name, so the edited copy
        // replaces the emitter's stored one.
        ParticleEmitterGetEmitterSetting(Parent, "falling", out emitter);
        ParticleEmitterRemoveEmitterSetting(Parent, "falling");

        //for colors

        //first number is R
        //second is G
        //third is B

        decide = RangeInt(0, 2);//0 is red, 1 is green, 2 is blue
        if (decide == 0)
        {
            randomR = 1;
            randomG = RangeFloat(0.25f, 0.9f);
            randomB = RangeFloat(0.25f, 0.9f);
        }
        else if (decide == 1)
        {
            randomR = RangeFloat(0.25f, 0.9f);
            randomG = 1;
            randomB = RangeFloat(0.25f, 0.9f);
        }
        else if (decide == 2)
        {
            randomR = RangeFloat(0.25f, 0.9f);
            randomG = RangeFloat(0.25f, 0.9f);
            randomB = 1;
        }

        Vec4 initColor = new Vec4(randomR, randomG, randomB, 1f);

        Vec4 endColor = new Vec4(randomR, randomG, randomB, 0f);
        emitter.BeginColor = initColor;
        emitter.EndColor = endColor;

        Vec4 empty = Vec4.Zero;

        // Zeroing the random colour ranges keeps every particle exactly on the chosen tint.
        emitter.BeginColorRandom = empty;
        emitter.EndColorRandom = empty;
        emitter.Angle = 45;

        ParticleEmitterSettingLoadSprite(ref emitter, "star_09");
        ParticleEmitterAddEmitterSetting(Parent, emitter, "falling");

        //starting main star color
        Vec4 currentColor = new Vec4(randomR, randomG, randomB, 0.39215687f);
        SpriteSetColor(Parent, ref currentColor);
    }

    public override void LateInit()
    {
        KL_Script scriptTemp;
        EntityGetKLScript(GetEntityByTag("FallingOthersManager"), out scriptTemp);
        lightManager = (FallingOthersManager)scriptTemp;
    }

    Vec3 offsetPos = new Vec3();

    float fallSpeedY;
    float fallSpeedX;
    bool hasPos = false;
    public override void Update(float dt)
    {
        string tag;
        EntityGetTag(Parent, out tag);
        // Stars get their tag from the manager after creation. Until a tag is set the star neither
        // moves nor ages.
        if (tag != "")
        {
            TransformGetPosition(Parent, out startPos);

            Vec3 scale;
            TransformGetScale(Parent, out scale);

            // Scale 0.25 is the manager's big size. A big star's offset grows by 3 down and 2 left
            // per second; a small star's grows by 1 down and about 0.67 left.
            if (scale.x == 0.25)
            {
                fallSpeedY = bigFallSpeedY;
                fallSpeedX = bigFallSpeedY / xMult;
            }
            else
            {
                fallSpeedY = smallFallSpeedY;
                fallSpeedX = smallFallSpeedY / xMult;
            }

            hasPos = true;
        }

        if (hasPos)
        {
            offsetPos.y -= dt * fallSpeedY;
            offsetPos.x -= dt * fallSpeedX;
            // The offset grows from zero and is added to the position read this frame, so the
            // star speeds up as it falls.
            Vec3 newPos = startPos + offsetPos;
            TransformSetPosition(Parent, ref newPos);

            lifetime -= dt;
            if (lifetime <= 0)
            {
                // The replacement's size is picked from the speed, which was picked from the
                // scale, so a big star is always replaced by a big one.
                if (fallSpeedY == bigFallSpeedY)
                {
                    lightManager.SpawnBig();
                }
                else
                {
                    lightManager.SpawnSmall();
                }
                DeleteEntity(Parent);
            }
        }
    }

    public override void Exit()
    {
    }

    public float Lerp(float a, float b, float t)
    {
        return a + ((b - a) * t);
    }
}
