// Stand-in for the native engine (not the real engine): what it keeps per entity. No drawing,
// no audio, no real physics.
using System;
using System.Collections.Generic;
using KL_Scripts;

namespace KLEngine
{
    public class Entity
    {
        public IntPtr Id;
        public string Name = "", Tag = "", Archetype = "", Layer = "";
        public Entity Parent;
        public bool Deleted;

        public HashSet<ComponentType> Components = new HashSet<ComponentType> { ComponentType.eTransform };
        public HashSet<ComponentType> Disabled = new HashSet<ComponentType>();

        public Vec3 Position, Scale = new Vec3(1, 1, 1);
        public float Rotation;

        public Vec3 Velocity, Acceleration;
        public bool GravityOn = true;
        public float Gravity = -1000;

        public ColliderType ColliderKind = ColliderType.eNone;
        public Vec2 ColliderSize;
        public Vec2[] LinePoints = new Vec2[0];
        public bool ColliderActive = true;
        public string ColliderTag = "";

        public Vec4 Color = new Vec4(1, 1, 1, 1);
        public string Texture = "", Text = "";
        public int SpriteLayer, Flip, TextSize;
        public bool Lit;

        public string Sequence = "";

        public float LightRadius, LightPower, ConeRadius, ConePower, ConeAngleWidth, NonMouseAngle;
        public Vec4 LightColor = new Vec4(1, 1, 1, 1), ConeColor = new Vec4(1, 1, 1, 1);
        public bool LightOn;

        public Dictionary<string, ParticleEmitterSetting> Emitters = new Dictionary<string, ParticleEmitterSetting>();
        public Dictionary<string, bool> EmitterActive = new Dictionary<string, bool>();

        public List<IntPtr> ButtonListeners = new List<IntPtr>();
        public bool ButtonActive = true;
        public Vec4 ButtonColor = new Vec4(1, 1, 1, 1), ButtonHoverColor = new Vec4(1, 1, 1, 1);

        public List<IntPtr> SliderListeners = new List<IntPtr>();
        public float SliderValue;

        public string ScriptClass = "";
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public KL_Script Script;

        public bool Has(ComponentType type) { return Components.Contains(type); }
        public bool Enabled(ComponentType type) { return Has(type) && !Disabled.Contains(type); }

        public bool ColliderOn
        {
            get { return ColliderKind != ColliderType.eNone && Enabled(ComponentType.eCollider) && ColliderActive && !Deleted; }
        }

        public string Describe()
        {
            var parts = new List<string>
            {
                "name=" + Name, "tag=" + Tag, "pos=" + Engine.Format(Position), "scale=" + Engine.Format(Scale),
                "rot=" + Engine.Format(Rotation)
            };
            if (Has(ComponentType.ePhysics))
                parts.Add("vel=" + Engine.Format(Velocity) + " gravity=" + (GravityOn ? Engine.Format(Gravity) : "off"));
            if (ColliderKind != ColliderType.eNone)
                parts.Add("collider=" + ColliderKind + (ColliderOn ? "" : "(off)"));
            if (Has(ComponentType.eSprite))
                parts.Add("color=" + Engine.Format(Color) + (Texture != "" ? " texture=" + Texture : "") + (Enabled(ComponentType.eSprite) ? "" : " sprite=off") + " flip=" + Flip);
            if (Text != "") parts.Add("text=\"" + Text + "\"");
            if (Sequence != "") parts.Add("anim=" + Sequence);
            if (Has(ComponentType.eLightSource))
                parts.Add("light=" + (LightOn ? "on" : "off") + " radius=" + Engine.Format(LightRadius) + " power=" + Engine.Format(LightPower) + " lightcolor=" + Engine.Format(LightColor));
            if (Has(ComponentType.eButton)) parts.Add("button=" + (ButtonActive ? "active" : "inactive"));
            if (Has(ComponentType.eSlider)) parts.Add("slider=" + Engine.Format(SliderValue));
            if (Script != null) parts.Add("script=" + ScriptClass + (Enabled(ComponentType.eScript) ? "" : "(off)"));
            return string.Join(" ", parts);
        }
    }
}
