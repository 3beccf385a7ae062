/*
 * Declares value types that group component data: an enum of component kinds, particle emitter
 * settings, and light and flashlight values, with warning 0169 silenced for the private fields.
 */
using System;

#pragma warning disable 0169

public enum ComponentType
{
    /// <summary>
    /// Values count up from zero in declared order, so eTransform is 0, eParticleEmitter is 6 and
    /// eTwoWay is 12.
    /// </summary>
    eTransform, ePhysics, eBehavior, eSprite, eCollider, eAnimation, eParticleEmitter, eSequenceManager, eLightSource, eScript, eButton, eSlider, eTwoWay
}

/// <summary>
/// Every field has no initializer, so a default instance has all numbers, vectors and Active at
/// zero or false.
/// </summary>
public struct ParticleEmitterSetting
{
    public bool Active;
    bool EditorActive;
    public float Speed;
    public float Angle ;
    public float AngleRandom;
    public float NumParticles;
    public float AliveTime;
    float TimeSinceLastEmit;

    public Vec2 PositionRandom ;
    public Vec4 BeginColor ;
    public Vec4 EndColor ;
    public Vec4 BeginColorRandom;
    public Vec4 EndColorRandom;
    public float StartRotation ;
    public float StartRotationRandom;
    public float RotationalVelocity;
    public float RotationalVelocityRandom ;
    public Vec3 StartScale ;
    public Vec3 StartScaleRandom ;
    public Vec3 EndScale ;
    public Vec3 EndScaleRandom ;

    IntPtr Sprite; // Class reference: sprite asset

}
public struct LightSourceValues
{
    public float lightRadius;
    public float lightPower;
    public Vec4 lightColor;
    public float flashlightRadius;
    public float flashlightPower;
    public float flashlightAngle;
    public Vec4 flashlightColor;
}

#pragma warning restore 0169
