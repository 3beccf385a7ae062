/*
 * Defines the abstract base that every game script derives from, together with the large set of
 * static extern methods through which script code reaches the native engine. The engine side
 * supplies the bodies of every method marked InternalCall. Per-frame control enters through
 * EngineUpdate, which runs a one-time setup step before handing off to the subclass's Update. A
 * static flag is shared by all script instances, so the two scene-wide read calls happen once for
 * the first script to update, not once per script. ResetSavedFlag clears that flag so the next
 * script that has not yet run its first update triggers those reads again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using KL_Scripts;
using System.Text.RegularExpressions;

/// <summary>
/// Subclasses must implement Startup, Update and Exit. Per-frame driving should go through
/// EngineUpdate, because calling Update directly skips the one-time LateInit step and the shared
/// read calls.
/// </summary>
public abstract class KL_Script
{
    //This is the parent Entity index of the script for ease of use
    public IntPtr Parent = IntPtr.Zero;

    //delegate functions for function pointers to get through to C++ code
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void ButtonListenerDelegate();

    /// <summary>
    /// This is the delegate shape whose function pointer goes to AddEventListener together with an
    /// EventType. The payload type is left to the caller.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void EventListenerDelegate<Eventtype>(Eventtype eventData);

    /// <summary>
    /// This delegate receives the slider's float value. Its function pointer is the IntPtr argument
    /// of SliderAddListener.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    protected delegate void SliderListenerDelegate(float value);

    //Used when you want to run things that need all entites loaded in
    //It is called on the first update, before the Update function
    bool lateinited = false;
    /// <summary>
    /// Because the field is static, one flag is shared across every KL_Script instance. Once any
    /// script has performed the two read calls in EngineUpdate, later scripts skip them. In
    /// contrast, lateinited is per instance, so each script still gets its own LateInit.
    /// </summary>
    static bool saved = false;

    /// <summary>
    /// The parent entity handle is passed in here. The base class does not store it, so a subclass
    /// that wants to use Parent must assign it itself.
    /// </summary>
    public abstract void Startup(IntPtr parent);
    /// <summary>
    /// Within this class, this and the following call are only made from EngineUpdate, guarded by
    /// the static saved flag.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SceneHandlerStartGameDumpRead();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SceneHandlerStartGameDumpReadGlobal();

    /// <summary>
    /// This reset affects all instances at once, since saved is static. Scripts that have already
    /// finished their first update will not repeat the reads, because their own lateinited flag
    /// stays true. Only a script that has not yet updated will trigger them.
    /// </summary>
    public void ResetSavedFlag()
	{
        saved = false;
    }

    /// <summary>
    /// The default does nothing, so overriding it is optional. It runs once per instance, on that
    /// instance's first EngineUpdate, just before Update.
    /// </summary>
    public virtual void LateInit() { }
    /// <summary>
    /// For example, if script A updates first with saved false, it performs both reads, sets saved,
    /// runs LateInit and then Update. Script B's first call finds saved true, so it only runs
    /// LateInit and Update. Every later call on either script goes straight to Update with the
    /// given dt.
    /// </summary>
    public void EngineUpdate(float dt)
	{
        //These 2 functions on the first update are for setting up engine systems that need entities to be loaded
        if (!lateinited)
        {
            // The static check ensures that the second and later scripts to receive their first
            // update do not repeat the read calls.
            if (saved == false)
            {
               // Both reads run before this script's LateInit, so LateInit can rely on whatever
               // state they set up on the native side.
               SceneHandlerStartGameDumpRead();
               SceneHandlerStartGameDumpReadGlobal();
               // The flag is set only after both calls return. If either call throws, saved and
               // lateinited both stay false, and the whole step is attempted again on the next
               // EngineUpdate.
               saved = true;
            }
            // If LateInit throws, lateinited is never set, so LateInit will run again on the next
            // call.
            LateInit();
            lateinited = true;
        }
        // On the first call, Update runs in the same frame right after LateInit and receives the
        // same dt.
        Update(dt);
    }
    /// <summary>
    /// Subclasses receive the frame delta here. It is the same value that was passed to
    /// EngineUpdate.
    /// </summary>
    public abstract void Update(float dt);
    /// <summary>
    /// No code in this class calls Exit. Its timing depends entirely on whatever drives the script.
    /// </summary>
    public abstract void Exit();

    ///Misc
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool isLit(IntPtr entity);
    /// <summary>
    /// Unlike isLit, this query takes a second entity handle naming a specific light source. Both
    /// return a bool result directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool isLitBy(IntPtr entity, IntPtr LightSource);
    ///Lighting Functions
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSetGlobalPowerPrecent(float power);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightGetGlobalPowerPrecent(out float power);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSetMouseFollowing(bool following);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSetNonMouseAngle(float angle);

    /// <summary>
    /// Besides the entity handle and the string, a size integer is passed with each call.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TextSetText(IntPtr parent, string text, int size);

    /// <summary>
    /// Sprite getters write their results to out parameters, while setters take value types such as
    /// Vec4 by ref. A caller therefore needs a local variable in both directions.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteGetColor(IntPtr parent, out Vec4 color);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteSetColor(IntPtr parent, ref Vec4 color);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteSetTexture(IntPtr parent, string Texture);
    /// <summary>
    /// The parameter is named flip even though the method sets the layer. Callers pass the layer
    /// integer by ref.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteSetLayer(IntPtr parent, ref int flip);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteGetFlip(IntPtr parent, out int flip);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteGetFrame(IntPtr parent, out int flip);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteSetFlip(IntPtr parent, ref int flip);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SpriteSetIsLit(IntPtr parent, bool lit);



    /// <summary>
    /// Camera calls take no entity handle and act on a single engine camera. Positions are passed
    /// as Vec3 by value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraCenter();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraMove(Vec3 movement);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraSetPosition(Vec3 position);
    /// <summary>
    /// Unlike the other camera setters, this one returns a bool to the caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool CameraLerpToPosition(Vec3 position, float time);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static Vec3 CameraGetPos();
    /// <summary>
    /// The camera target is an entity handle. CameraGetTarget reads it back and CameraUnTarget
    /// clears it.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraSetTarget(IntPtr entity);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr CameraGetTarget();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraUnTarget();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraSetFollowMouse(bool follow);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void CameraShake(float mag);

    /// <summary>
    /// These random-range helpers take both the minimum and the maximum as arguments. Which bounds
    /// are inclusive is decided on the native side.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static float RangeFloat(float min, float max);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static int RangeInt(int min, int max);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool mNear(float x, float y);


    /// <summary>
    /// The new entity is built from an archetype name and placed on a named layer. Its handle is
    /// returned as an IntPtr, which can then be passed to the other entity calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr CreateEntity(string archetype,string layer);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void DeleteEntity(IntPtr entity);

    /// <summary>
    /// Each lookup returns a single entity handle. GetEntitiesByTag and GetEntitiesByArchetype
    /// further down return arrays of handles instead.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetEntityByTag(string Tag);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetEntityByName(string Name);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetEntityByID(UInt64 ID);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetEntityByArchetype(string Archetype);

    /// <summary>
    /// These lookups search under the given parent handle instead of across the whole scene.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetChildEntityByTag(IntPtr parent, string Tag);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr GetChildEntityByName(IntPtr parent, string Name);


    /// <summary>
    /// Individual components are chosen by ComponentType. EntityHasComponent can test whether one
    /// exists before it is enabled or disabled.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntityComponentSetEnabled(IntPtr entity, ComponentType type, bool enabled);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EntityHasComponent(IntPtr entity, ComponentType type);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntityGetTag(IntPtr entity, out string tag);

    /// <summary>
    /// These return a managed array of entity handles, so a caller can iterate over several
    /// matches.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr[] GetEntitiesByTag(string tag);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr[] GetEntitiesByArchetype(string tag);

	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntitySetTag(IntPtr entity, string tag);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntityGetLayer(IntPtr entity, out string layer);
    /// <summary>
    /// Hierarchy calls work on handles. EntityGetRootParent returns the top of the chain, while
    /// EntityGetParent returns only the direct parent.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntitySetParent(IntPtr entity, IntPtr parent);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr EntityGetParent(IntPtr entity);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr EntityGetRootParent(IntPtr entity);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntityRemoveParent(IntPtr entity);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static IntPtr[] EntityGetAllChildren(IntPtr entity);

	/// <summary>
	/// Both play and set take a sequence name. The current sequence and completion state are read
	/// back through out parameters.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void AnimationPlaySequence(IntPtr parent,string Sequence);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void AnimationSetSequence(IntPtr parent, string Sequence);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void AnimationGetCurrentSequence(IntPtr parent, out string name);
	/// <summary>
	/// Completion comes back through an out bool rather than a return value, so a caller needs a
	/// local variable to read it.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void AnimationIsDone(IntPtr parent, out bool done);


	/// <summary>
	/// Position and scale are Vec3 values passed by out or ref. Rotation is a single float passed
	/// by value to the setter.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformGetPosition(IntPtr parent, out Vec3 pos);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformSetPosition(IntPtr parent, ref Vec3 pos);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformGetRotation(IntPtr parent, out float rotation);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformSetRotation(IntPtr parent, float rotation);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformGetScale(IntPtr parent, out Vec3 scale);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void TransformSetScale(IntPtr parent, ref Vec3 scale);

    

    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ColliderGetTag(IntPtr parent, out string tag);
    /// <summary>
    /// The collider's kind comes back as a ColliderType through an out parameter, and its size as a
    /// Vec2 via ColliderGetDimensions.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ColliderGetType(IntPtr entity, out ColliderType colliderType);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ColliderGetDimensions(IntPtr entity, out Vec2 dimensions);
    /// <summary>
    /// This takes two entity handles and writes a Section describing their collision to the out
    /// parameter.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void DynamicColliderGetCollisionInfo(IntPtr parent,IntPtr other, out Section section);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ColliderSetActiveStatus(IntPtr entity, bool status);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ColliderSetTag(IntPtr parent, string tag);

    /// <summary>
    /// The points come back as a Vec2 array through an out parameter.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LineColliderGetPoints(IntPtr entity, out Vec2[] points);

    /// <summary>
    /// This is the only sound call that returns an object: the SoundPlayer for the started sound.
    /// It is played into a named group with a loop flag and a volume.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static SoundPlayer SoundPlay(string Sound, string Group, bool loop, float volume);
    /// <summary>
    /// These calls take no group name. The SoundGroup calls below take a group name and address
    /// that named group.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundSetVolume(float volume);

	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundSetPaused(bool paused);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static float SoundGetVolume();
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static bool SoundGetPaused();

	/// <summary>
	/// A group is created by name. That name is then what the group volume, pan, pause and stop
	/// calls take.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundCreateSoundGroup(string name);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundGroupSetVolume(string Group,float volume);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static float SoundGroupGetVolume(string Group);
	/// <summary>
	/// Although this parameter is named volume, it is passed to the pan setter.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundGroupSetPan(string Group, float volume);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundGroupSetPaused(string Group, bool paused);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundGroupStop(string Group);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundSetGlobalePause(bool globalpause);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SoundStop();

	/// <summary>
	/// Keys are tested in three forms: held, down and up. The mouse button calls below follow the
	/// same pattern with MouseButton.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetKey(Keys key);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetKeyDown(Keys key);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetKeyUp(Keys key);
    /// <summary>
    /// This writes the mouse position to an out Vec3 and also returns a bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetMouseCoords(out Vec3 pos);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetMouseButton(MouseButton button);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetMouseButtonDown(MouseButton button);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool InputGetMouseButtonUp(MouseButton button);
    /// <summary>
    /// The horizontal and vertical axes come back as ints rather than floats.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static int InputGetHorizontal();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static int InputGetVertical();


    /// <summary>
    /// Gravity can be switched on or off, or given a value, per entity. Velocity and acceleration
    /// use Vec3 passed by ref for setting and by out for reading.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsEnableGravity(IntPtr parent);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsDisableGravity(IntPtr parent);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsSetGravity(IntPtr parent, float gravity);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsGetGravity(IntPtr parent, out float gravity);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsSetVelocity(IntPtr parent, ref Vec3 vel);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsGetVelocity(IntPtr parent, out Vec3 vel);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsGetAcceleration(IntPtr parent, out Vec3 accel);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PhysicsSetAcceleration(IntPtr parent, ref Vec3 accel);


    /// <summary>
    /// Emitter settings are addressed by a string name. The same name is used by SetActive,
    /// EmitBurst, Add, Remove and Get.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterSetActive(IntPtr parent, string setting, bool active);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterEmitBurst(IntPtr parent, string settingname);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterAddEmitterSetting(IntPtr parent, ParticleEmitterSetting setting, string name);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterRemoveEmitterSetting(IntPtr parent, string name);

	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterGetEmitterSetting(IntPtr parent,string name,out ParticleEmitterSetting setting);
	/// <summary>
	/// The setting is passed by ref, so the sprite is loaded into the caller's own copy. That copy
	/// can then be handed to ParticleEmitterAddEmitterSetting.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void ParticleEmitterSettingLoadSprite(ref ParticleEmitterSetting setting,string texturepath);


	/// <summary>
	/// The del argument is a native function pointer, such as one obtained from a
	/// ButtonListenerDelegate instance.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void ButtonAddListener(IntPtr parent, IntPtr del);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ButtonSetActive(IntPtr parent, bool active);
    /// <summary>
    /// The hover flag chooses which colour is written or read.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ButtonSetColor(IntPtr parent, bool hover, Vec4 color);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void ButtonGetColor(IntPtr parent, bool hover, out Vec4 color);


    /// <summary>
    /// The del argument is a native function pointer, such as one obtained from a
    /// SliderListenerDelegate instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SliderAddListener(IntPtr parent, IntPtr del);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void SliderSetValue(IntPtr parent, float value);


    /// <summary>
    /// The time scale is a single global float. GetTimeScale reads back the current value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SetTimeScale(float timescale);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static float GetTimeScale();


	/// <summary>
	/// All light-source getters use out parameters. The cone and the light each have their own
	/// radius, power and colour.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetConeRadius(IntPtr Entity, out float output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetConePower(IntPtr Entity, out float output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetConeAngleWidth(IntPtr Entity, out float output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetConeColor(IntPtr Entity, out Vec4 output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetLightRadius(IntPtr Entity, out float output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetLightPower(IntPtr Entity, out float output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetLightColor(IntPtr Entity, out Vec4 output);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceGetIsOn(IntPtr Entity, out bool output);
	/// <summary>
	/// The float and Vec4 setters take their values by ref. Only IsOn and NonMouseAngle are passed
	/// by value.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetConeRadius(IntPtr Entity, ref float Radius);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetConePower(IntPtr Entity, ref float Power);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetConeAngleWidth(IntPtr Entity, ref float AngleWidth);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetConeColor(IntPtr Entity, ref Vec4 Color);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetLightRadius(IntPtr Entity, ref float Radius);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetLightPower(IntPtr Entity, ref float Power);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetLightColor(IntPtr Entity, ref Vec4 Color);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetIsOn(IntPtr Entity, bool isOn);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static void LightSourceSetNonMouseAngle(IntPtr Entity, float angle);

    /// <summary>
    /// Move and jump speed are read through out floats and written by value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PlayerGetMoveSpeed(IntPtr Entity, out float movespeed);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PlayerGetJumpSpeed(IntPtr Entity, out float jumpspeed);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PlayerSetMoveSpeed(IntPtr Entity, float movespeed);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void PlayerSetJumpSpeed(IntPtr Entity, float jumpspeed);

    /// <summary>
    /// Editor widget calls each return a bool to the caller, apart from the newline and
    /// disabled-block calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorText(string label, string text);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EditorNewline();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorDragInt(string label, ref int vec);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorDragFloat(string label, ref float vec);
    /// <summary>
    /// Unlike EditorDragInt and EditorDragFloat, which take ref, this and EditorColorEdit4 take out
    /// parameters.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorDragFloat2(string label, out Vec2 vec);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorColorEdit4(string label, out Vec4 color);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorCheckbox(string label, ref bool isChecked);
    /// <summary>
    /// These two calls bracket a run of editor widgets, so every call to begin should be paired
    /// with a later call to end.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EditorBeginDisabled();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EditorEndDisabled();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorKeyCombo(string label,ref Keys key);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool EditorMouseButtonCombo(string label, ref MouseButton mouseButton);


    /// <summary>
    /// Each save call writes one keyed value into the write handle supplied by the caller. The
    /// Deserialize calls below read values back by the same key.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddInt(IntPtr writeFile, string key, int value);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddFloat(IntPtr writeFile, string key, float value);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddVec2(IntPtr writeFile, string key, Vec2 value);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddVec3(IntPtr writeFile, string key, Vec3 value);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddVec4(IntPtr writeFile, string key, Vec4 value);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveAddString(IntPtr writeFile, string key, string value);


	/// <summary>
	/// DeserializeContains lets a caller check whether a member is present before calling one of
	/// the typed readers below.
	/// </summary>
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static bool DeserializeContains(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static int DeserializeInt(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static float DeserializeFloat(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static Vec2 DeserializeVec2(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static Vec3 DeserializeVec3(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static Vec4 DeserializeVec4(IntPtr readFile, string member);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static string DeserializeString(IntPtr readFile, string member);

    /// <summary>
    /// Each logging call takes a single message string. The five calls differ only by their named
    /// level.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void KL_Trace(string str);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void KL_Info(string str);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void KL_Warn(string str);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void KL_Error(string str);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void KL_Critical(string str);

    /// <summary>
    /// The del argument is a native function pointer, such as one obtained from an
    /// EventListenerDelegate instance. The type argument selects which event it listens for.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void AddEventListener(IntPtr parent, IntPtr del, EventType type);


    /// <summary>
    /// These math helpers are native calls rather than managed System.Math calls. The vector
    /// helpers take a Vec2 by value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static float Sqrt(float x);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static float VectorAngle(Vec2 vec);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static float VectorMagnitude(Vec2 vec);


    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LampSetActive(IntPtr entity, bool active);

    //CPP side of the save system
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static MonoSaveInfo GetSaveInfo(int save);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static int GetCurrentSave();
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveSpeedrunTimer(bool enable);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void StartSave(int save);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void DeleteSave(int save);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SaveIncScore();
    /// <summary>
    /// The play time comes back as an unsigned 64-bit value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static UInt64 SaveGetPlayTime();

    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void SetSceneByName(string name);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void LoadPrevScene();
    /// <summary>
    /// The current scene name is returned through an out parameter, while GetPrevSceneName returns
    /// its string directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void GetCurrentSceneName(out string name);
	[MethodImpl(MethodImplOptions.InternalCall)] public extern static string GetPrevSceneName();

    /// <summary>
    /// The full-screen state has a setter and a getter. WindowForceClose takes no arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void WindowSetFullScreen(bool fullscreen);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool WindowGetFullScreen();
    
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void WindowForceClose();

    /// <summary>
    /// Both achievement calls take a string ID and return a bool. The stat variant also passes an
    /// integer value.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool AchievmentSet(string ID);
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static bool AchievmentSetStat(string ID,int StatValue);

    /// <summary>
    /// The script attached to the entity is returned through an out parameter typed as this base
    /// class. The caller must cast it to a concrete subclass to use that subclass's members.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)] public extern static void EntityGetKLScript(IntPtr entity,out KL_Script klscript);
}
