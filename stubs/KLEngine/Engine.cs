// Stand-in for the native engine (not the real engine): the world, the frame, scenes, input,
// collisions and saves, kept as plainly as the scripts need. No drawing, no audio, no real physics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using KL_Scripts;

namespace KLEngine
{
    public class Engine
    {
        public static Engine Current;

        public readonly List<Entity> Entities = new List<Entity>();
        readonly Dictionary<IntPtr, Entity> byId = new Dictionary<IntPtr, Entity>();
        readonly Dictionary<string, string> archetypes = new Dictionary<string, string>();
        readonly Dictionary<string, Dictionary<string, string>> archetypeData = new Dictionary<string, Dictionary<string, string>>();
        long nextId = 1;
        readonly Action<string> output;
        public readonly string SceneDir, SaveDir;

        public int Frame;
        public float Dt = 0.016f, TimeScale = 1, GameTime, GlobalLight = 1, MasterVolume = 1;
        public float MouseLightAngle;
        public bool MouseLightFollowing = true, Fullscreen, Closed, SpeedrunTimer;
        public string Scene = "", PrevScene = "", PendingScene;

        public Vec3 CameraPos;
        public Entity CameraTarget;
        public bool CameraFollowMouse;
        public float CameraShakeMag;

        public readonly HashSet<Keys> KeysHeld = new HashSet<Keys>(), KeysDown = new HashSet<Keys>(), KeysUp = new HashSet<Keys>();
        public readonly HashSet<MouseButton> ButtonsHeld = new HashSet<MouseButton>(), ButtonsDown = new HashSet<MouseButton>(), ButtonsUp = new HashSet<MouseButton>();
        public Vec3 Mouse;

        public readonly List<Tuple<Entity, IntPtr, EventType>> Listeners = new List<Tuple<Entity, IntPtr, EventType>>();

        public class Sound { public string Name, Group; public bool Loop, Stopped; public float Volume, Start, Pitch = 1; }
        public readonly Dictionary<long, Sound> Sounds = new Dictionary<long, Sound>();
        long nextSound = 1;
        public readonly Dictionary<string, float> GroupVolume = new Dictionary<string, float>();
        public readonly Dictionary<string, bool> GroupPaused = new Dictionary<string, bool>();

        public readonly HashSet<string> Achievements = new HashSet<string>();
        public readonly Dictionary<string, int> Stats = new Dictionary<string, int>();

        // Key/value files handed to scripts (Save, Deserialize, dumps), by handle.
        public readonly Dictionary<IntPtr, Dictionary<string, string>> Files = new Dictionary<IntPtr, Dictionary<string, string>>();
        long nextFile = 1;

        public class SaveSlot
        {
            public ulong Score, TimeMs;
            public string Scene = "", Date = "", Time = "";
            public Dictionary<string, Dictionary<string, string>> Dumps = new Dictionary<string, Dictionary<string, string>>();
            public Dictionary<string, string> Global = new Dictionary<string, string>();
        }
        // Slot 0 is the unsaved session, kept in memory only; slots 1-3 are files in SaveDir.
        public int CurrentSave;
        public readonly SaveSlot[] Slots = new SaveSlot[4];
        public readonly Random Random = new Random(1);

        public Engine(string sceneDir, Action<string> output, string saveDir = null)
        {
            SceneDir = sceneDir;
            SaveDir = saveDir ?? Path.Combine(sceneDir, "saves");
            this.output = output;
            Slots[0] = new SaveSlot();
            for (int i = 1; i <= 3; i++) Slots[i] = ReadSlot(i);
            Current = this;
        }

        public void Print(string what) { output(Frame + " " + what); }

        public static string Format(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        public static string Format(Vec2 v) { return Format(v.x) + "," + Format(v.y); }
        public static string Format(Vec3 v) { return Format(v.x) + "," + Format(v.y) + "," + Format(v.z); }
        public static string Format(Vec4 v) { return Format(v.x) + "," + Format(v.y) + "," + Format(v.z) + "," + Format(v.w); }
        public static float[] Floats(string s)
        {
            return s.Split(',').Select(p => float.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        // ---------------- entities ----------------
        public Entity Get(IntPtr id)
        {
            Entity e;
            // A stale or zero handle gets a detached entity, so a bad call changes nothing.
            return byId.TryGetValue(id, out e) ? e : new Entity { Deleted = true };
        }
        public IEnumerable<Entity> Live { get { return Entities.Where(e => !e.Deleted); } }

        /// <summary>The live entities whose archetype or script class is kind.</summary>
        public List<Entity> GetEntitiesOf(string kind) { return Live.Where(e => e.Archetype == kind || e.ScriptClass == kind).ToList(); }

        Entity NewEntity(string name)
        {
            var e = new Entity { Id = new IntPtr(nextId++), Name = name };
            Entities.Add(e);
            byId[e.Id] = e;
            return e;
        }

        void ApplyProps(Entity e, IEnumerable<string> props)
        {
            foreach (string prop in props)
            {
                int eq = prop.IndexOf('=');
                string key = eq < 0 ? prop : prop.Substring(0, eq), value = eq < 0 ? "" : prop.Substring(eq + 1);
                switch (key)
                {
                    case "tag": e.Tag = value; break;
                    case "arch":
                        e.Archetype = value;
                        string archProps;
                        if (archetypes.TryGetValue(value, out archProps)) ApplyProps(e, Split(archProps));
                        foreach (var kv in archetypeData[value]) e.Data[kv.Key] = kv.Value;
                        break;
                    case "layer": e.Layer = value; break;
                    case "parent": e.Parent = Live.FirstOrDefault(p => p.Name == value); break;
                    case "pos": { var f = Floats(value); e.Position = new Vec3(f[0], f[1], f.Length > 2 ? f[2] : 0); break; }
                    case "scale": { var f = Floats(value); e.Scale = new Vec3(f[0], f[1], f.Length > 2 ? f[2] : 1); break; }
                    case "rot": e.Rotation = Floats(value)[0]; break;
                    case "script": e.ScriptClass = value; e.Components.Add(ComponentType.eScript); break;
                    case "physics": e.Components.Add(ComponentType.ePhysics); break;
                    case "gravity": e.Components.Add(ComponentType.ePhysics); e.Gravity = Floats(value)[0]; break;
                    case "collider":
                    {
                        e.Components.Add(ComponentType.eCollider);
                        string kind = value.Substring(0, value.IndexOf(':'));
                        var f = Floats(value.Substring(value.IndexOf(':') + 1));
                        if (kind == "line")
                        {
                            e.ColliderKind = ColliderType.eLine;
                            e.LinePoints = new[] { new Vec2(f[0], f[1]), new Vec2(f[2], f[3]) };
                        }
                        else
                        {
                            e.ColliderKind = kind == "dynamic" ? ColliderType.eDynamic : ColliderType.eBox;
                            e.ColliderSize = new Vec2(f[0], f[1]);
                        }
                        break;
                    }
                    case "sprite": e.Components.Add(ComponentType.eSprite); break;
                    case "color": { e.Components.Add(ComponentType.eSprite); var f = Floats(value); e.Color = new Vec4(f[0], f[1], f[2], f[3]); break; }
                    case "texture": e.Components.Add(ComponentType.eSprite); e.Texture = value; break;
                    case "text": e.Text = value; break;
                    case "anim": e.Components.Add(ComponentType.eAnimation); e.Sequence = value; break;
                    case "light":
                    {
                        e.Components.Add(ComponentType.eLightSource);
                        string[] p = value.Split(',');
                        e.LightRadius = Floats(p[0])[0];
                        e.LightPower = Floats(p[1])[0];
                        e.LightOn = p.Length < 3 || p[2] != "off";
                        break;
                    }
                    case "emitter":
                        e.Components.Add(ComponentType.eParticleEmitter);
                        foreach (string n in value.Split(',')) { e.Emitters[n] = new ParticleEmitterSetting(); e.EmitterActive[n] = false; }
                        break;
                    case "button": e.Components.Add(ComponentType.eButton); break;
                    case "slider": e.Components.Add(ComponentType.eSlider); break;
                    default: Print("info unknown prop " + prop); break;
                }
            }
        }

        static List<string> Split(string s) { return s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }

        public IntPtr CreateEntity(string archetype, string layer)
        {
            Entity e = NewEntity(archetype);
            if (archetypes.ContainsKey(archetype)) ApplyProps(e, new[] { "arch=" + archetype });
            else Print("info no archetype " + archetype);
            e.Layer = layer;
            Print("create " + e.Name);
            StartScript(e);
            return e.Id;
        }

        public void DeleteEntity(IntPtr id)
        {
            Entity e = Get(id);
            if (e.Deleted) return;
            e.Deleted = true;
            Print("delete " + e.Name);
            Call(e, "Exit");
            Listeners.RemoveAll(l => l.Item1 == e);
            if (CameraTarget == e) CameraTarget = null;
            contacts.RemoveWhere(c => c.Item1 == e || c.Item2 == e);
            foreach (Entity child in Live.Where(c => c.Parent == e).ToList()) DeleteEntity(child.Id);
        }

        void StartScript(Entity e)
        {
            if (e.ScriptClass == "") return;
            // The scripts of src/ are compiled in; a test may bring its own.
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(e.ScriptClass)).FirstOrDefault(t => t != null);
            if (type == null) { Print("info no script class " + e.ScriptClass); return; }
            e.Script = (KL_Script)Activator.CreateInstance(type);
            if (e.Data.Count > 0) CallWithFile(e, "Deserialize", new Dictionary<string, string>(e.Data));
            Call(e, "Startup", e.Id);
        }

        // ---------------- scripts ----------------
        public object Call(Entity e, string method, params object[] args)
        {
            if (e.Script == null) return null;
            MethodInfo m = e.Script.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (m == null) return null;
            try { return m.Invoke(e.Script, args); }
            catch (TargetInvocationException ex) { Report(e.ScriptClass + "." + method, ex.InnerException); return null; }
        }

        // A script's exception is printed with where it came from, and the run goes on.
        void Report(string where, Exception ex)
        {
            Print("error " + where + ": " + ex.GetType().Name + " " + ex.Message + " " + (ex.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim());
        }

        public IntPtr NewFile(Dictionary<string, string> contents)
        {
            IntPtr h = new IntPtr(nextFile++);
            Files[h] = contents;
            return h;
        }

        public void CallWithFile(Entity e, string method, Dictionary<string, string> file)
        {
            IntPtr h = NewFile(file);
            Call(e, method, h);
            Files.Remove(h);
        }

        public void Invoke(IntPtr fn, params object[] args)
        {
            // Under Mono this hands back the script's own delegate for its function pointer.
            Delegate d = Marshal.GetDelegateForFunctionPointer(fn, typeof(Action));
            try { d.DynamicInvoke(args); }
            catch (TargetInvocationException ex) { Report("listener", ex.InnerException); }
        }

        // ---------------- scenes ----------------
        public void LoadScene(string name)
        {
            Scene = name;
            archetypes.Clear();
            archetypeData.Clear();
            string path = Path.Combine(SceneDir, name + ".scene");
            var created = new List<Entity>();
            if (!File.Exists(path)) Print("info no scene file " + name + ".scene (empty scene)");
            else
            {
                Dictionary<string, string> data = null;
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.TrimEnd();
                    if (line.Trim() == "" || line.TrimStart().StartsWith("#")) continue;
                    if (char.IsWhiteSpace(line[0]) && line.Trim().StartsWith("data ") && data != null)
                    {
                        string kv = line.Trim().Substring(5);
                        int eq = kv.IndexOf(" = ", StringComparison.Ordinal);
                        data[kv.Substring(0, eq).Trim()] = kv.Substring(eq + 3).Trim();
                        continue;
                    }
                    List<string> words = Split(line);
                    if (words[0] == "archetype")
                    {
                        archetypes[words[1]] = string.Join(" ", words.Skip(2));
                        data = archetypeData[words[1]] = new Dictionary<string, string>();
                    }
                    else if (words[0] == "entity")
                    {
                        Entity e = NewEntity(words[1]);
                        ApplyProps(e, words.Skip(2));
                        data = e.Data;
                        created.Add(e);
                    }
                }
            }
            Print("scene " + name);
            foreach (Entity e in created) StartScript(e);
            // The next first frame reads the dumps of this scene again.
            foreach (Entity e in created) if (e.Script != null) { e.Script.ResetSavedFlag(); break; }
        }

        void ChangeScene()
        {
            string next = PendingScene;
            PendingScene = null;
            SaveSlot slot = Slots[CurrentSave];
            var dump = new Dictionary<string, string>();
            foreach (Entity e in Live.Where(x => x.Script != null).ToList())
            {
                CallWithFile(e, "GameDumpSave", dump);
                CallWithFile(e, "GameDumpSaveGlobal", slot.Global);
            }
            slot.Dumps[Scene] = dump;
            // A scene whose scripts write nothing into its dump (a menu, the credits, an end
            // screen) is not recorded as the slot's scene.
            if (dump.Count > 0) slot.Scene = Scene;
            WriteSlot(CurrentSave);
            foreach (Entity e in Live.Where(x => x.Script != null).ToList()) Call(e, "Exit");
            // A scene asked for during the teardown is not followed.
            PendingScene = null;
            Entities.Clear();
            byId.Clear();
            Listeners.Clear();
            contacts.Clear();
            CameraTarget = null;
            PrevScene = Scene;
            LoadScene(next);
        }

        public void DumpRead(bool global)
        {
            SaveSlot slot = Slots[CurrentSave];
            Dictionary<string, string> dump;
            if (!slot.Dumps.TryGetValue(Scene, out dump)) dump = new Dictionary<string, string>();
            foreach (Entity e in Live.Where(x => x.Script != null).ToList())
                CallWithFile(e, global ? "GameDumpReadGlobal" : "GameDumpRead", global ? slot.Global : dump);
        }

        // ---------------- saves ----------------
        string SlotPath(int n) { return Path.Combine(SaveDir, "save" + n + ".txt"); }

        SaveSlot ReadSlot(int n)
        {
            if (!File.Exists(SlotPath(n))) return null;
            var slot = new SaveSlot();
            foreach (string line in File.ReadAllLines(SlotPath(n)))
            {
                string[] w = line.Split(new[] { '\t' }, 4);
                if (w[0] == "score") slot.Score = ulong.Parse(w[1]);
                else if (w[0] == "time") slot.TimeMs = ulong.Parse(w[1]);
                else if (w[0] == "scene") slot.Scene = w.Length > 1 ? w[1] : "";
                else if (w[0] == "date") { slot.Date = w[1]; slot.Time = w[2]; }
                else if (w[0] == "global") slot.Global[w[1]] = w[2];
                else if (w[0] == "dump")
                {
                    if (!slot.Dumps.ContainsKey(w[1])) slot.Dumps[w[1]] = new Dictionary<string, string>();
                    slot.Dumps[w[1]][w[2]] = w[3];
                }
            }
            return slot;
        }

        public void WriteSlot(int n)
        {
            if (n == 0 || Slots[n] == null) return;
            SaveSlot s = Slots[n];
            var lines = new List<string> { "score\t" + s.Score, "time\t" + s.TimeMs, "scene\t" + s.Scene, "date\t" + s.Date + "\t" + s.Time };
            lines.AddRange(s.Global.Select(kv => "global\t" + kv.Key + "\t" + kv.Value));
            foreach (var d in s.Dumps) lines.AddRange(d.Value.Select(kv => "dump\t" + d.Key + "\t" + kv.Key + "\t" + kv.Value));
            Directory.CreateDirectory(SaveDir);
            File.WriteAllLines(SlotPath(n), lines);
        }

        public void StartSave(int n)
        {
            if (Slots[n] == null)
            {
                DateTime now = DateTime.Now;
                Slots[n] = new SaveSlot { Date = now.ToString("yyyy-MM-dd"), Time = now.ToString("HH:mm") };
                WriteSlot(n);
            }
            CurrentSave = n;
            Print("save started " + n);
        }

        public void DeleteSave(int n)
        {
            Slots[n] = null;
            if (File.Exists(SlotPath(n))) File.Delete(SlotPath(n));
            if (CurrentSave == n) { CurrentSave = 0; Slots[0] = new SaveSlot(); }
            Print("save deleted " + n);
        }

        // ---------------- lights ----------------
        public bool LitBy(Entity e, Entity light)
        {
            if (light.Deleted || light == e || !light.Enabled(ComponentType.eLightSource) || !light.LightOn) return false;
            float dx = e.Position.x - light.Position.x, dy = e.Position.y - light.Position.y;
            return Math.Sqrt(dx * dx + dy * dy) <= light.LightRadius;
        }

        // ---------------- sounds ----------------
        public SoundPlayer PlaySound(string name, string group, bool loop, float volume)
        {
            long id = nextSound++;
            Sounds[id] = new Sound { Name = name, Group = group, Loop = loop, Volume = volume, Start = GameTime };
            Print("sound " + name + " group=" + group + " volume=" + Format(volume) + (loop ? " loop" : ""));
            return new SoundPlayer { sound = new IntPtr(id) };
        }

        public bool SoundDone(IntPtr id)
        {
            Sound s;
            if (!Sounds.TryGetValue((long)id, out s)) return true;
            return s.Stopped || (!s.Loop && GameTime - s.Start >= 0.5f);
        }

        // ---------------- input and events ----------------
        void Fire(EventType type, object evt)
        {
            foreach (var l in Listeners.Where(l => l.Item3 == type).ToList())
                if (!l.Item1.Deleted) Invoke(l.Item2, evt);
        }

        Entity Find(string what, Func<Entity, bool> prefer = null)
        {
            var matches = Live.Where(e => e.Name == what || e.Tag == what).ToList();
            if (matches.Count == 0) matches = Live.Where(e => e.Text == what).ToList();
            if (prefer != null && matches.Any(prefer)) return matches.Last(prefer);
            return matches.LastOrDefault();
        }

        public void Act(string action, string args)
        {
            switch (action)
            {
                case "keydown": { Keys k = (Keys)Enum.Parse(typeof(Keys), args); KeysHeld.Add(k); KeysDown.Add(k); Fire(EventType.KeyPressed, new KL_KeyPressedEvent()); break; }
                case "keyup": { Keys k = (Keys)Enum.Parse(typeof(Keys), args); KeysHeld.Remove(k); KeysUp.Add(k); Fire(EventType.KeyReleased, new KL_KeyPressedEvent()); break; }
                case "mousedown": { var b = (MouseButton)Enum.Parse(typeof(MouseButton), args); ButtonsHeld.Add(b); ButtonsDown.Add(b); Fire(EventType.MouseButtonPressed, new KL_MouseButtonPressedEvent { MouseButton = b }); break; }
                case "mouseup": { var b = (MouseButton)Enum.Parse(typeof(MouseButton), args); ButtonsHeld.Remove(b); ButtonsUp.Add(b); Fire(EventType.MouseButtonReleased, new KL_MouseButtonReleasedEvent()); break; }
                case "mouse": { var f = Floats(args); Mouse = new Vec3(f[0], f[1], 0); break; }
                case "focus": Fire(EventType.WindowFocus, new KL_WindowFocusEvent { Focused = int.Parse(args) }); break;
                case "click":
                {
                    Entity e = Find(args, x => x.Has(ComponentType.eButton) && x.ButtonActive);
                    if (e == null || !e.Has(ComponentType.eButton)) { Print("info no button " + args); break; }
                    if (!e.ButtonActive) { Print("info button inactive " + args); break; }
                    Print("button " + args);
                    Click(e);
                    break;
                }
                case "slide":
                {
                    int sp = args.LastIndexOf(' ');
                    Entity e = Find(args.Substring(0, sp), x => x.Has(ComponentType.eSlider));
                    if (e == null) { Print("info no slider " + args); break; }
                    Print("slider " + args);
                    Slide(e, Floats(args.Substring(sp + 1))[0]);
                    break;
                }
                case "dump":
                    if (args == "camera") Print("dump camera pos=" + Format(CameraPos) + " target=" + (CameraTarget == null ? "none" : CameraTarget.Name) + " followmouse=" + CameraFollowMouse);
                    else if (args == "world")
                        Print("dump world scene=" + Scene + " prev=" + PrevScene + " timescale=" + Format(TimeScale) + " light=" + Format(GlobalLight)
                            + " save=" + CurrentSave + " groups=" + string.Join(",", GroupVolume.Select(g => g.Key + ":" + Format(g.Value) + (GroupPaused.ContainsKey(g.Key) && GroupPaused[g.Key] ? "(paused)" : "")))
                            + " lightangle=" + Format(MouseLightAngle) + " entities=" + Live.Count());
                    else foreach (Entity e in Live.Where(x => x.Name == args || x.Tag == args)) Print("dump " + e.Describe());
                    break;
                case "inspect": { Entity e = Find(args); if (e != null) Call(e, "OnImGuiRender"); break; }
                case "save":
                {
                    Entity e = Find(args);
                    if (e == null) break;
                    var file = new Dictionary<string, string>();
                    CallWithFile(e, "Save", file);
                    foreach (var kv in file) Print("saved " + e.Name + " " + kv.Key + " = " + kv.Value);
                    break;
                }
                default: Print("info unknown action " + action); break;
            }
        }

        public void Click(Entity e)
        {
            foreach (IntPtr fn in e.ButtonListeners.ToList()) Invoke(fn);
        }

        public void Slide(Entity e, float value)
        {
            e.SliderValue = value;
            foreach (IntPtr fn in e.SliderListeners.ToList()) Invoke(fn, value);
        }

        // ---------------- the frame ----------------
        readonly HashSet<Tuple<Entity, Entity>> contacts = new HashSet<Tuple<Entity, Entity>>();

        public void Step(IEnumerable<string> actions)
        {
            KeysDown.Clear(); KeysUp.Clear(); ButtonsDown.Clear(); ButtonsUp.Clear();
            foreach (string a in actions)
            {
                int sp = a.IndexOf(' ');
                Act(sp < 0 ? a : a.Substring(0, sp), sp < 0 ? "" : a.Substring(sp + 1));
            }
            float dt = Dt * TimeScale;
            foreach (Entity e in Entities.ToList())
            {
                if (e.Deleted || e.Script == null || !e.Enabled(ComponentType.eScript)) continue;
                Call(e, "EngineUpdate", dt);
            }
            foreach (Entity e in Live.Where(x => x.Enabled(ComponentType.ePhysics)))
            {
                float gravity = e.GravityOn ? e.Gravity : 0;
                e.Velocity = new Vec3(e.Velocity.x + e.Acceleration.x * dt, e.Velocity.y + (e.Acceleration.y + gravity) * dt, e.Velocity.z + e.Acceleration.z * dt);
                e.Position = e.Position + e.Velocity * dt;
            }
            Collide();
            if (CameraTarget != null && !CameraTarget.Deleted) CameraPos = new Vec3(CameraTarget.Position.x, CameraTarget.Position.y, CameraPos.z);
            GameTime += dt;
            if (CurrentSave != 0 && Slots[CurrentSave] != null) Slots[CurrentSave].TimeMs += (ulong)Math.Round(Dt * 1000);
            if (PendingScene != null && !Closed) ChangeScene();
        }

        public static bool Overlap(Entity a, Entity b)
        {
            if (b.ColliderKind == ColliderType.eLine) return LineTouches(b, a);
            if (a.ColliderKind == ColliderType.eLine) return LineTouches(a, b);
            return Math.Abs(a.Position.x - b.Position.x) <= (a.ColliderSize.x + b.ColliderSize.x) / 2
                && Math.Abs(a.Position.y - b.Position.y) <= (a.ColliderSize.y + b.ColliderSize.y) / 2;
        }

        public static Vec2[] WorldLine(Entity line)
        {
            return line.LinePoints.Select(p => new Vec2(p.x + line.Position.x, p.y + line.Position.y)).ToArray();
        }

        static bool LineTouches(Entity line, Entity box)
        {
            Vec2[] p = WorldLine(line);
            float minX = Math.Min(p[0].x, p[1].x), maxX = Math.Max(p[0].x, p[1].x);
            float left = box.Position.x - box.ColliderSize.x / 2, right = box.Position.x + box.ColliderSize.x / 2;
            if (right < minX || left > maxX) return false;
            float x = Math.Max(minX, Math.Min(maxX, box.Position.x));
            float y = p[1].x == p[0].x ? p[1].y : p[0].y + (p[1].y - p[0].y) * (x - p[0].x) / (p[1].x - p[0].x);
            return y >= box.Position.y - box.ColliderSize.y / 2 - 0.01f && y <= box.Position.y + box.ColliderSize.y / 2 + 0.01f;
        }

        // The side of parent that other touches: the side of the shallower overlap.
        public static Section SectionOf(Entity parent, Entity other)
        {
            if (other.ColliderKind == ColliderType.eLine)
            {
                Vec2[] p = WorldLine(other);
                return (p[0].y + p[1].y) / 2 <= parent.Position.y ? Section.eBottom : Section.eTop;
            }
            float dx = other.Position.x - parent.Position.x, dy = other.Position.y - parent.Position.y;
            float overlapX = (parent.ColliderSize.x + other.ColliderSize.x) / 2 - Math.Abs(dx);
            float overlapY = (parent.ColliderSize.y + other.ColliderSize.y) / 2 - Math.Abs(dy);
            if (overlapY <= overlapX) return dy < 0 ? Section.eBottom : Section.eTop;
            return dx < 0 ? Section.eLeft : Section.eRight;
        }

        // The side each entity was touched on when the contact began: Stay and Exit report it too.
        readonly Dictionary<Tuple<Entity, Entity>, Section> lastSections = new Dictionary<Tuple<Entity, Entity>, Section>();

        public Section SectionFor(Entity parent, Entity other)
        {
            Section first;
            if (lastSections.TryGetValue(Tuple.Create(parent, other), out first)) return first;
            return SectionOf(parent, other);
        }

        void Collide()
        {
            var now = new HashSet<Tuple<Entity, Entity>>();
            var colliders = Live.Where(e => e.ColliderOn).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = 0; j < colliders.Count; j++)
                {
                    Entity a = colliders[i], b = colliders[j];
                    if (a == b || a.ColliderKind != ColliderType.eDynamic) continue;
                    // Two dynamic colliders (the light and the armour) pass through each other.
                    if (b.ColliderKind == ColliderType.eDynamic) continue;
                    if (Overlap(a, b)) now.Add(Tuple.Create(a, b));
                }
            foreach (var pair in now.Where(p => !contacts.Contains(p)))
            {
                lastSections[pair] = SectionOf(pair.Item1, pair.Item2);
                lastSections[Tuple.Create(pair.Item2, pair.Item1)] = SectionOf(pair.Item2, pair.Item1);
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList()) Touch(pair, "OnCollisionExit");
            foreach (var pair in now) Touch(pair, contacts.Contains(pair) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var pair in contacts.Where(p => !now.Contains(p)))
            {
                lastSections.Remove(pair);
                lastSections.Remove(Tuple.Create(pair.Item2, pair.Item1));
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        // A contact that ends is reported even to a script that is off, so its flags don't stay set.
        void Touch(Tuple<Entity, Entity> pair, string method)
        {
            foreach (var side in new[] { Tuple.Create(pair.Item1, pair.Item2), Tuple.Create(pair.Item2, pair.Item1) })
                if (!side.Item1.Deleted && !side.Item2.Deleted && (side.Item1.Enabled(ComponentType.eScript) || method == "OnCollisionExit"))
                    Call(side.Item1, method, side.Item2.Id);
        }

        // ---------------- the run ----------------
        public void Run(string startScene, string[] input)
        {
            int frames = 60;
            var due = new Dictionary<int, List<string>>();
            foreach (string raw in input)
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                if (line.StartsWith("dt ")) Dt = Floats(line.Substring(3))[0];
                else if (line.StartsWith("frames ")) frames = int.Parse(line.Substring(7));
                else if (line.StartsWith("@"))
                {
                    int sp = line.IndexOf(' ');
                    int n = int.Parse(line.Substring(1, sp - 1));
                    if (!due.ContainsKey(n)) due[n] = new List<string>();
                    due[n].Add(line.Substring(sp + 1).Trim());
                }
            }
            LoadScene(startScene);
            Frame = 1;
            for (; Frame <= frames && !Closed; Frame++)
            {
                List<string> actions;
                Step(due.TryGetValue(Frame, out actions) ? actions : new List<string>());
            }
            WriteSlot(CurrentSave);
        }
    }
}
