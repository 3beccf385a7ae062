// Stand-in for the native engine (not the real engine): one public static method for each engine
// call that the scripts make, with the same name and parameters. The Weaver gives each
// InternalCall of KL_Script and SoundPlayer a body that calls the method here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using KL_Scripts;

namespace KLEngine
{
    public static class Native
    {
        static Engine W { get { return Engine.Current; } }
        static Entity E(IntPtr id) { return W.Get(id); }

        public static void SceneHandlerStartGameDumpRead() { W.DumpRead(false); }
        public static void SceneHandlerStartGameDumpReadGlobal() { W.DumpRead(true); }

        // ---- lights ----
        public static bool isLit(IntPtr entity) { return W.Live.Any(l => W.LitBy(E(entity), l)); }
        public static bool isLitBy(IntPtr entity, IntPtr LightSource) { return W.LitBy(E(entity), E(LightSource)); }
        public static void LightSetGlobalPowerPrecent(float power) { W.GlobalLight = Math.Max(0, Math.Min(1, power)); }
        public static void LightGetGlobalPowerPrecent(ref float power) { power = W.GlobalLight; }
        public static void LightSetMouseFollowing(bool following) { W.MouseLightFollowing = following; }
        public static void LightSetNonMouseAngle(float angle) { W.MouseLightAngle = angle; }

        public static void LightSourceGetConePower(IntPtr Entity, ref float output) { output = E(Entity).ConePower; }
        public static void LightSourceGetLightRadius(IntPtr Entity, ref float output) { output = E(Entity).LightRadius; }
        public static void LightSourceGetLightPower(IntPtr Entity, ref float output) { output = E(Entity).LightPower; }
        public static void LightSourceGetLightColor(IntPtr Entity, ref Vec4 output) { output = E(Entity).LightColor; }
        public static void LightSourceGetIsOn(IntPtr Entity, ref bool output) { output = E(Entity).LightOn; }
        public static void LightSourceSetConeRadius(IntPtr Entity, ref float Radius) { E(Entity).ConeRadius = Radius; }
        public static void LightSourceSetConePower(IntPtr Entity, ref float Power) { E(Entity).ConePower = Power; }
        public static void LightSourceSetConeAngleWidth(IntPtr Entity, ref float AngleWidth) { E(Entity).ConeAngleWidth = AngleWidth; }
        public static void LightSourceSetConeColor(IntPtr Entity, ref Vec4 Color) { E(Entity).ConeColor = Color; }
        public static void LightSourceSetLightRadius(IntPtr Entity, ref float Radius) { E(Entity).LightRadius = Radius; }
        public static void LightSourceSetLightPower(IntPtr Entity, ref float Power) { E(Entity).LightPower = Power; }
        public static void LightSourceSetLightColor(IntPtr Entity, ref Vec4 Color) { E(Entity).LightColor = Color; }
        public static void LightSourceSetIsOn(IntPtr Entity, bool isOn) { E(Entity).LightOn = isOn; }
        public static void LightSourceSetNonMouseAngle(IntPtr Entity, float angle) { E(Entity).NonMouseAngle = angle; }

        // ---- sprites, text, animation ----
        public static void TextSetText(IntPtr parent, string text, int size)
        {
            Entity e = E(parent);
            if (e.Text != text && !e.Deleted) W.Print("text " + e.Name + " \"" + text + "\"");
            e.Text = text;
            e.TextSize = size;
        }
        public static void SpriteGetColor(IntPtr parent, ref Vec4 color) { color = E(parent).Color; }
        public static void SpriteSetColor(IntPtr parent, ref Vec4 color) { E(parent).Color = color; }
        public static void SpriteSetTexture(IntPtr parent, string Texture) { E(parent).Texture = Texture; }
        public static void SpriteSetLayer(IntPtr parent, ref int flip) { E(parent).SpriteLayer = flip; }
        public static void SpriteSetFlip(IntPtr parent, ref int flip) { E(parent).Flip = flip; }
        public static void SpriteSetIsLit(IntPtr parent, bool lit) { E(parent).Lit = lit; }
        public static void AnimationPlaySequence(IntPtr parent, string Sequence) { E(parent).Sequence = Sequence; }
        public static void AnimationSetSequence(IntPtr parent, string Sequence) { E(parent).Sequence = Sequence; }
        public static void AnimationGetCurrentSequence(IntPtr parent, ref string name) { name = E(parent).Sequence; }

        // ---- camera ----
        public static void CameraSetPosition(Vec3 position) { W.CameraPos = position; }
        public static bool CameraLerpToPosition(Vec3 position, float time)
        {
            Vec3 c = W.CameraPos;
            W.CameraPos = c + (position - c) * time;
            float dx = position.x - W.CameraPos.x, dy = position.y - W.CameraPos.y;
            return Math.Sqrt(dx * dx + dy * dy) < 1;
        }
        public static Vec3 CameraGetPos() { return W.CameraPos; }
        public static void CameraSetTarget(IntPtr entity) { W.CameraTarget = E(entity).Deleted ? null : E(entity); }
        public static void CameraUnTarget() { W.CameraTarget = null; }
        public static void CameraSetFollowMouse(bool follow) { W.CameraFollowMouse = follow; }
        public static void CameraShake(float mag) { W.CameraShakeMag = mag; }

        // ---- maths ----
        public static float RangeFloat(float min, float max) { return min + (float)W.Random.NextDouble() * (max - min); }
        public static int RangeInt(int min, int max) { return W.Random.Next(min, max + 1); }
        public static float Sqrt(float x) { return (float)Math.Sqrt(x); }

        // ---- entities ----
        public static IntPtr CreateEntity(string archetype, string layer) { return W.CreateEntity(archetype, layer); }
        public static void DeleteEntity(IntPtr entity) { W.DeleteEntity(entity); }
        static IntPtr First(IEnumerable<Entity> found) { Entity e = found.FirstOrDefault(); return e == null ? IntPtr.Zero : e.Id; }
        public static IntPtr GetEntityByTag(string Tag) { return First(W.Live.Where(e => e.Tag == Tag)); }
        public static IntPtr GetEntityByName(string Name) { return First(W.Live.Where(e => e.Name == Name)); }
        public static IntPtr GetEntityByArchetype(string Archetype) { return First(W.Live.Where(e => e.Archetype == Archetype)); }
        public static IntPtr[] GetEntitiesByArchetype(string tag) { return W.Live.Where(e => e.Archetype == tag).Select(e => e.Id).ToArray(); }
        public static IntPtr GetChildEntityByTag(IntPtr parent, string Tag)
        {
            Entity p = E(parent);
            return First(W.Live.Where(e => e.Tag == Tag && Ancestors(e).Contains(p)));
        }
        static IEnumerable<Entity> Ancestors(Entity e)
        {
            for (Entity p = e.Parent; p != null; p = p.Parent) yield return p;
        }
        public static IntPtr EntityGetRootParent(IntPtr entity)
        {
            Entity e = E(entity);
            return Ancestors(e).LastOrDefault()?.Id ?? entity;
        }
        public static void EntityComponentSetEnabled(IntPtr entity, ComponentType type, bool enabled)
        {
            if (enabled) E(entity).Disabled.Remove(type); else E(entity).Disabled.Add(type);
        }
        public static bool EntityHasComponent(IntPtr entity, ComponentType type) { return E(entity).Has(type); }
        public static void EntityGetTag(IntPtr entity, ref string tag) { tag = E(entity).Tag; }
        public static void EntitySetTag(IntPtr entity, string tag) { E(entity).Tag = tag; }
        public static void EntityGetKLScript(IntPtr entity, ref KL_Script klscript) { klscript = E(entity).Script; }

        // ---- transform ----
        public static void TransformGetPosition(IntPtr parent, ref Vec3 pos) { pos = E(parent).Position; }
        public static void TransformSetPosition(IntPtr parent, ref Vec3 pos) { E(parent).Position = pos; }
        public static void TransformSetRotation(IntPtr parent, float rotation) { E(parent).Rotation = rotation; }
        public static void TransformGetScale(IntPtr parent, ref Vec3 scale) { scale = E(parent).Scale; }
        public static void TransformSetScale(IntPtr parent, ref Vec3 scale) { E(parent).Scale = scale; }

        // ---- colliders ----
        public static void ColliderGetType(IntPtr entity, ref ColliderType colliderType) { colliderType = E(entity).ColliderKind; }
        public static void ColliderGetDimensions(IntPtr entity, ref Vec2 dimensions) { dimensions = E(entity).ColliderSize; }
        public static void DynamicColliderGetCollisionInfo(IntPtr parent, IntPtr other, ref Section section) { section = W.SectionFor(E(parent), E(other)); }
        public static void ColliderSetActiveStatus(IntPtr entity, bool status) { E(entity).ColliderActive = status; }
        public static void ColliderSetTag(IntPtr parent, string tag) { E(parent).ColliderTag = tag; }
        public static void LineColliderGetPoints(IntPtr entity, ref Vec2[] points) { points = Engine.WorldLine(E(entity)); }

        // ---- sound ----
        public static SoundPlayer SoundPlay(string Sound, string Group, bool loop, float volume) { return W.PlaySound(Sound, Group, loop, volume); }
        public static bool SoundPlayerIsDone(IntPtr sound) { return W.SoundDone(sound); }
        public static void SoundPlayerStop(IntPtr sound) { Engine.Sound s; if (W.Sounds.TryGetValue((long)sound, out s)) s.Stopped = true; }
        public static void SoundPlayerSetPitch(IntPtr sound, float pitch) { Engine.Sound s; if (W.Sounds.TryGetValue((long)sound, out s)) s.Pitch = pitch; }
        public static void SoundSetVolume(float volume) { W.MasterVolume = volume; }
        public static float SoundGetVolume() { return W.MasterVolume; }
        public static void SoundCreateSoundGroup(string name) { if (!W.GroupVolume.ContainsKey(name)) W.GroupVolume[name] = 1; }
        public static void SoundGroupSetVolume(string Group, float volume) { W.GroupVolume[Group] = volume; }
        public static float SoundGroupGetVolume(string Group) { float v; return W.GroupVolume.TryGetValue(Group, out v) ? v : 1; }
        public static void SoundGroupSetPaused(string Group, bool paused) { W.GroupPaused[Group] = paused; }

        // ---- input ----
        public static bool InputGetKey(Keys key) { return W.KeysHeld.Contains(key); }
        public static bool InputGetKeyDown(Keys key) { return W.KeysDown.Contains(key); }
        public static bool InputGetKeyUp(Keys key) { return W.KeysUp.Contains(key); }
        public static bool InputGetMouseCoords(ref Vec3 pos) { pos = W.Mouse; return true; }
        public static bool InputGetMouseButton(MouseButton button) { return W.ButtonsHeld.Contains(button); }
        public static bool InputGetMouseButtonDown(MouseButton button) { return W.ButtonsDown.Contains(button); }
        public static bool InputGetMouseButtonUp(MouseButton button) { return W.ButtonsUp.Contains(button); }
        public static int InputGetHorizontal() { return (W.KeysHeld.Contains(Keys.D) ? 1 : 0) - (W.KeysHeld.Contains(Keys.A) ? 1 : 0); }
        public static int InputGetVertical() { return (W.KeysHeld.Contains(Keys.W) ? 1 : 0) - (W.KeysHeld.Contains(Keys.S) ? 1 : 0); }
        public static void AddEventListener(IntPtr parent, IntPtr del, EventType type) { W.Listeners.Add(Tuple.Create(E(parent), del, type)); }

        // ---- physics ----
        public static void PhysicsEnableGravity(IntPtr parent) { E(parent).GravityOn = true; }
        public static void PhysicsDisableGravity(IntPtr parent) { E(parent).GravityOn = false; }
        public static void PhysicsSetGravity(IntPtr parent, float gravity) { E(parent).Gravity = gravity; }
        public static void PhysicsGetGravity(IntPtr parent, ref float gravity) { gravity = E(parent).Gravity; }
        public static void PhysicsSetVelocity(IntPtr parent, ref Vec3 vel) { E(parent).Velocity = vel; }
        public static void PhysicsGetVelocity(IntPtr parent, ref Vec3 vel) { vel = E(parent).Velocity; }
        public static void PhysicsSetAcceleration(IntPtr parent, ref Vec3 accel) { E(parent).Acceleration = accel; }

        // ---- particles ----
        public static void ParticleEmitterSetActive(IntPtr parent, string setting, bool active) { E(parent).EmitterActive[setting] = active; }
        public static void ParticleEmitterEmitBurst(IntPtr parent, string settingname) { }
        public static void ParticleEmitterAddEmitterSetting(IntPtr parent, ParticleEmitterSetting setting, string name) { E(parent).Emitters[name] = setting; }
        public static void ParticleEmitterRemoveEmitterSetting(IntPtr parent, string name) { E(parent).Emitters.Remove(name); }
        public static void ParticleEmitterGetEmitterSetting(IntPtr parent, string name, ref ParticleEmitterSetting setting)
        {
            ParticleEmitterSetting s;
            setting = E(parent).Emitters.TryGetValue(name, out s) ? s : new ParticleEmitterSetting();
        }
        // Sprites are the renderer's: there is nothing to load here.
        public static void ParticleEmitterSettingLoadSprite(ref ParticleEmitterSetting setting, string texturepath) { }

        // ---- buttons, sliders ----
        public static void ButtonAddListener(IntPtr parent, IntPtr del) { E(parent).ButtonListeners.Add(del); }
        public static void ButtonSetActive(IntPtr parent, bool active) { E(parent).ButtonActive = active; }
        public static void ButtonSetColor(IntPtr parent, bool hover, Vec4 color) { if (hover) E(parent).ButtonHoverColor = color; else E(parent).ButtonColor = color; }
        public static void ButtonGetColor(IntPtr parent, bool hover, ref Vec4 color) { color = hover ? E(parent).ButtonHoverColor : E(parent).ButtonColor; }
        public static void SliderAddListener(IntPtr parent, IntPtr del) { E(parent).SliderListeners.Add(del); }
        public static void SliderSetValue(IntPtr parent, float value) { E(parent).SliderValue = value; }

        // ---- time ----
        public static void SetTimeScale(float timescale)
        {
            if (timescale != W.TimeScale) W.Print("timescale " + Engine.Format(timescale));
            W.TimeScale = timescale;
        }
        public static float GetTimeScale() { return W.TimeScale; }

        // ---- editor: each widget prints its label and value ----
        public static bool EditorText(string label, string text) { W.Print("editor " + label + " " + text); return false; }
        public static void EditorNewline() { }
        public static bool EditorDragInt(string label, ref int vec) { W.Print("editor " + label + " " + vec); return false; }
        public static bool EditorDragFloat(string label, ref float vec) { W.Print("editor " + label + " " + Engine.Format(vec)); return false; }
        public static bool EditorColorEdit4(string label, ref Vec4 color) { W.Print("editor " + label + " " + Engine.Format(color)); return false; }
        public static bool EditorCheckbox(string label, ref bool isChecked) { W.Print("editor " + label + " " + isChecked); return false; }
        public static void EditorBeginDisabled() { }
        public static void EditorEndDisabled() { }
        public static bool EditorMouseButtonCombo(string label, ref MouseButton mouseButton) { W.Print("editor " + label + " " + mouseButton); return false; }

        // ---- script data files ----
        static void Put(IntPtr file, string key, string value) { W.Files[file][key] = value; }
        static string Read(IntPtr file, string key) { string v; return W.Files[file].TryGetValue(key, out v) ? v : "0"; }
        static float[] Vec(IntPtr file, string key, int n)
        {
            float[] f = Engine.Floats(Read(file, key));
            return f.Concat(new float[n]).Take(n).ToArray();
        }
        public static void SaveAddInt(IntPtr writeFile, string key, int value) { Put(writeFile, key, value.ToString()); }
        public static void SaveAddFloat(IntPtr writeFile, string key, float value) { Put(writeFile, key, Engine.Format(value)); }
        public static void SaveAddVec3(IntPtr writeFile, string key, Vec3 value) { Put(writeFile, key, Engine.Format(value)); }
        public static void SaveAddVec4(IntPtr writeFile, string key, Vec4 value) { Put(writeFile, key, Engine.Format(value)); }
        public static void SaveAddString(IntPtr writeFile, string key, string value) { Put(writeFile, key, value ?? ""); }
        public static bool DeserializeContains(IntPtr readFile, string member) { return W.Files[readFile].ContainsKey(member); }
        public static int DeserializeInt(IntPtr readFile, string member) { return (int)float.Parse(Read(readFile, member), CultureInfo.InvariantCulture); }
        public static float DeserializeFloat(IntPtr readFile, string member) { return float.Parse(Read(readFile, member), CultureInfo.InvariantCulture); }
        public static Vec3 DeserializeVec3(IntPtr readFile, string member) { var f = Vec(readFile, member, 3); return new Vec3(f[0], f[1], f[2]); }
        public static Vec4 DeserializeVec4(IntPtr readFile, string member) { var f = Vec(readFile, member, 4); return new Vec4(f[0], f[1], f[2], f[3]); }
        public static string DeserializeString(IntPtr readFile, string member) { string v; return W.Files[readFile].TryGetValue(member, out v) ? v : ""; }

        // ---- logs ----
        public static void KL_Info(string str) { W.Print("info " + str); }
        public static void KL_Warn(string str) { W.Print("warn " + str); }
        public static void KL_Error(string str) { W.Print("error " + str); }

        // ---- saves ----
        public static MonoSaveInfo GetSaveInfo(int save)
        {
            Engine.SaveSlot s = save >= 0 && save < W.Slots.Length ? W.Slots[save] : null;
            if (s == null) return new MonoSaveInfo { mName = "Save " + save, mId = (ulong)save, mScene = "", mDate = "", mTime = "" };
            return new MonoSaveInfo
            {
                mName = "Save " + save, mId = (ulong)save, mTimePlayed = s.TimeMs, mDate = s.Date, mTime = s.Time,
                mScore = s.Score, mScene = s.Scene, mHasData = save != 0
            };
        }
        public static int GetCurrentSave() { return W.CurrentSave; }
        public static void SaveSpeedrunTimer(bool enable) { W.SpeedrunTimer = enable; }
        public static void StartSave(int save) { W.StartSave(save); }
        public static void DeleteSave(int save) { W.DeleteSave(save); }
        public static void SaveIncScore() { W.Slots[W.CurrentSave].Score++; W.WriteSlot(W.CurrentSave); }
        public static UInt64 SaveGetPlayTime() { return W.Slots[W.CurrentSave]?.TimeMs ?? 0; }

        // ---- scenes and window ----
        public static void SetSceneByName(string name) { W.PendingScene = name; }
        public static void GetCurrentSceneName(ref string name) { name = W.Scene; }
        public static string GetPrevSceneName() { return W.PrevScene; }
        public static void WindowSetFullScreen(bool fullscreen) { W.Fullscreen = fullscreen; W.Print("fullscreen " + fullscreen); }
        public static bool WindowGetFullScreen() { return W.Fullscreen; }
        public static void WindowForceClose() { W.Closed = true; W.Print("window closed"); }

        // ---- achievements ----
        public static bool AchievmentSet(string ID)
        {
            if (W.Achievements.Add(ID)) W.Print("achievement " + ID);
            return true;
        }
        public static bool AchievmentSetStat(string ID, int StatValue)
        {
            W.Stats[ID] = StatValue;
            W.Print("stat " + ID + " " + StatValue);
            return true;
        }
    }
}
