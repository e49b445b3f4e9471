// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): plug-in trees, effects on
// events and the OFX parameters of an effect with their keyframes. Written from the calls that
// the extension makes; presets are kept by name and no effect is ever rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ScriptPortal.Vegas
{
    /// <summary>A plug-in, or a folder of them, with the OFX parameters its effects get.</summary>
    public class PlugInNode : IEnumerable<PlugInNode>
    {
        readonly List<PlugInNode> children = new List<PlugInNode>();
        readonly OFXParameter[] parameters;

        public PlugInNode(string name, string uniqueID, bool isOFX, params OFXParameter[] parameters)
        {
            Name = name;
            UniqueID = uniqueID;
            IsOFX = isOFX;
            this.parameters = parameters;
        }

        public string Name { get; }

        public string UniqueID { get; }

        public bool IsOFX { get; }

        public void Add(PlugInNode child)
        {
            children.Add(child);
        }

        public PlugInNode FindChildByName(string name)
        {
            return Find(node => node.Name == name);
        }

        public PlugInNode FindChildByUniqueID(string uniqueID)
        {
            return Find(node => node.UniqueID == uniqueID);
        }

        PlugInNode Find(Func<PlugInNode, bool> match)
        {
            foreach (PlugInNode child in children)
            {
                PlugInNode found = match(child) ? child : child.Find(match);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal OFXParameter[] NewParameters()
        {
            return parameters.Select(parameter => parameter.Clone()).ToArray();
        }

        public IEnumerator<PlugInNode> GetEnumerator() { return children.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Effects : IEnumerable<Effect>
    {
        readonly List<Effect> list = new List<Effect>();

        public int Count { get { return list.Count; } }

        public Effect this[int index] { get { return list[index]; } }

        /// <summary>Appends a new effect of the plug-in, with the parameters the plug-in defines.</summary>
        public Effect AddEffect(PlugInNode plugIn)
        {
            if (plugIn == null)
                throw new ArgumentNullException(nameof(plugIn));
            Effect effect = new Effect(plugIn, plugIn.NewParameters());
            list.Add(effect);
            return effect;
        }

        internal void Add(Effect effect)
        {
            list.Add(effect);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public void Clear()
        {
            list.Clear();
        }

        public IEnumerator<Effect> GetEnumerator() { return list.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Effect
    {
        internal Effect(PlugInNode plugIn, OFXParameter[] parameters)
        {
            PlugIn = plugIn;
            if (plugIn.IsOFX)
                OFXEffect = new OFXEffect(parameters);
        }

        public PlugInNode PlugIn { get; }

        public bool IsOFX { get { return PlugIn.IsOFX; } }

        /// <summary>The OFX side of the effect, or null for a plug-in that is not OFX.</summary>
        public OFXEffect OFXEffect { get; }

        /// <summary>The name of the preset last applied; CurrentPreset reads it back.</summary>
        public string Preset
        {
            get { return CurrentPreset.Name; }
            // Setting a preset here only stores its name and leaves the parameters as they are,
            // whereas the editor loads the preset's values into the effect.
            set { CurrentPreset = new EffectPreset(value); }
        }

        public EffectPreset CurrentPreset { get; private set; } = new EffectPreset("");

        internal Effect Copy()
        {
            Effect copy = new Effect(PlugIn, OFXEffect == null ? new OFXParameter[0] : OFXEffect.Parameters.Select(parameter => parameter.Clone()).ToArray());
            copy.CurrentPreset = CurrentPreset;
            return copy;
        }
    }

    public class EffectPreset
    {
        internal EffectPreset(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class OFXEffect
    {
        internal OFXEffect(OFXParameter[] parameters)
        {
            Parameters = new OFXParameters(parameters);
        }

        public OFXParameters Parameters { get; }
    }

    public class OFXParameters : IEnumerable<OFXParameter>
    {
        readonly List<OFXParameter> list;

        internal OFXParameters(IEnumerable<OFXParameter> parameters)
        {
            list = parameters.ToList();
        }

        public int Count { get { return list.Count; } }

        public OFXParameter this[int index] { get { return list[index]; } }

        public IEnumerator<OFXParameter> GetEnumerator() { return list.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public enum OFXInterpolationType
    {
        Linear,
        Smooth,
        Hold
    }

    public abstract class OFXParameter
    {
        protected OFXParameter(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract bool IsAnimated { get; set; }

        internal abstract OFXParameter Clone();
    }

    public abstract class OFXKeyframe<T>
    {
        public Timecode Time { get; set; }

        public T Value { get; set; }

        public OFXInterpolationType Interpolation { get; set; }
    }

    /// <summary>The keyframes of one parameter in time order.</summary>
    public class OFXKeyframes<TKeyframe> : IEnumerable<TKeyframe>
    {
        internal readonly List<TKeyframe> List = new List<TKeyframe>();

        public int Count { get { return List.Count; } }

        public TKeyframe this[int index] { get { return List[index]; } }

        public void RemoveAt(int index)
        {
            List.RemoveAt(index);
        }

        public IEnumerator<TKeyframe> GetEnumerator() { return List.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// A parameter holding a value of T and, once animated, keyframes. Between two keyframes the
    /// value is read as Interpolate gives it: a straight line for numbers, the earlier keyframe's
    /// value otherwise.
    /// </summary>
    public abstract class OFXParameter<T, TKeyframe> : OFXParameter where TKeyframe : OFXKeyframe<T>, new()
    {
        OFXKeyframes<TKeyframe> keyframes = new OFXKeyframes<TKeyframe>();

        protected OFXParameter(string name, T value) : base(name)
        {
            Value = value;
        }

        public T Value { get; set; }

        public OFXKeyframes<TKeyframe> Keyframes { get { return keyframes; } }

        /// <summary>Turning animation on keys the current value at time 0; turning it off drops the keys.</summary>
        public override bool IsAnimated
        {
            get { return keyframes.Count > 0; }
            set
            {
                if (value && keyframes.Count == 0)
                    SetValueAtTime(new Timecode(), Value);
                if (!value)
                    keyframes.List.Clear();
            }
        }

        /// <summary>Adds a keyframe at time, or updates the one already there.</summary>
        public void SetValueAtTime(Timecode time, T value)
        {
            TKeyframe existing = keyframes.List.FirstOrDefault(keyframe => keyframe.Time == time);
            if (existing != null)
            {
                existing.Value = value;
                return;
            }
            keyframes.List.InsertInOrder(new TKeyframe { Time = time, Value = value }, keyframe => keyframe.Time);
        }

        public T GetValueAtTime(Timecode time)
        {
            if (keyframes.Count == 0)
                return Value;
            int after = keyframes.List.FindIndex(keyframe => keyframe.Time > time);
            if (after == 0)
                return keyframes[0].Value;
            TKeyframe before = keyframes[after < 0 ? keyframes.Count - 1 : after - 1];
            if (after < 0 || before.Interpolation == OFXInterpolationType.Hold)
                return before.Value;
            TKeyframe next = keyframes[after];
            // Smooth is read as a straight line here, the same as Linear, unlike the editor, where
            // Smooth eases between keyframes.
            double fraction = (time - before.Time).ToMilliseconds() / (next.Time - before.Time).ToMilliseconds();
            return Interpolate(before.Value, next.Value, fraction);
        }

        protected virtual T Interpolate(T from, T to, double fraction)
        {
            return from;
        }

        protected static double Lerp(double from, double to, double fraction)
        {
            return from + (to - from) * fraction;
        }

        internal override OFXParameter Clone()
        {
            OFXParameter<T, TKeyframe> copy = (OFXParameter<T, TKeyframe>)MemberwiseClone();
            copy.keyframes = new OFXKeyframes<TKeyframe>();
            copy.keyframes.List.AddRange(keyframes.List.Select(keyframe =>
                new TKeyframe { Time = keyframe.Time, Value = keyframe.Value, Interpolation = keyframe.Interpolation }));
            return copy;
        }
    }

    public struct OFXDouble2D { public double X, Y; }

    public struct OFXDouble3D { public double X, Y, Z; }

    public struct OFXInteger2D { public int X, Y; }

    public struct OFXInteger3D { public int X, Y, Z; }

    public struct OFXColor { public double R, G, B, A; }

    public class OFXDoubleKeyframe : OFXKeyframe<double> { }
    public class OFXDouble2DKeyframe : OFXKeyframe<OFXDouble2D> { }
    public class OFXDouble3DKeyframe : OFXKeyframe<OFXDouble3D> { }
    public class OFXIntegerKeyframe : OFXKeyframe<int> { }
    public class OFXInteger2DKeyframe : OFXKeyframe<OFXInteger2D> { }
    public class OFXInteger3DKeyframe : OFXKeyframe<OFXInteger3D> { }
    public class OFXBooleanKeyframe : OFXKeyframe<bool> { }
    public class OFXChoiceKeyframe : OFXKeyframe<int> { }
    public class OFXRGBAKeyframe : OFXKeyframe<OFXColor> { }
    public class OFXRGBKeyframe : OFXKeyframe<OFXColor> { }
    public class OFXStringKeyframe : OFXKeyframe<string> { }

    public class OFXDoubleParameter : OFXParameter<double, OFXDoubleKeyframe>
    {
        public OFXDoubleParameter(string name, double value) : base(name, value) { }

        protected override double Interpolate(double from, double to, double fraction)
        {
            return Lerp(from, to, fraction);
        }
    }

    public class OFXDouble2DParameter : OFXParameter<OFXDouble2D, OFXDouble2DKeyframe>
    {
        public OFXDouble2DParameter(string name, OFXDouble2D value) : base(name, value) { }

        protected override OFXDouble2D Interpolate(OFXDouble2D from, OFXDouble2D to, double fraction)
        {
            return new OFXDouble2D { X = Lerp(from.X, to.X, fraction), Y = Lerp(from.Y, to.Y, fraction) };
        }
    }

    public class OFXDouble3DParameter : OFXParameter<OFXDouble3D, OFXDouble3DKeyframe>
    {
        public OFXDouble3DParameter(string name, OFXDouble3D value) : base(name, value) { }

        protected override OFXDouble3D Interpolate(OFXDouble3D from, OFXDouble3D to, double fraction)
        {
            return new OFXDouble3D { X = Lerp(from.X, to.X, fraction), Y = Lerp(from.Y, to.Y, fraction), Z = Lerp(from.Z, to.Z, fraction) };
        }
    }

    public class OFXIntegerParameter : OFXParameter<int, OFXIntegerKeyframe>
    {
        public OFXIntegerParameter(string name, int value) : base(name, value) { }

        protected override int Interpolate(int from, int to, double fraction)
        {
            return (int)Math.Round(Lerp(from, to, fraction));
        }
    }

    public class OFXInteger2DParameter : OFXParameter<OFXInteger2D, OFXInteger2DKeyframe>
    {
        public OFXInteger2DParameter(string name, OFXInteger2D value) : base(name, value) { }

        protected override OFXInteger2D Interpolate(OFXInteger2D from, OFXInteger2D to, double fraction)
        {
            return new OFXInteger2D { X = (int)Math.Round(Lerp(from.X, to.X, fraction)), Y = (int)Math.Round(Lerp(from.Y, to.Y, fraction)) };
        }
    }

    public class OFXInteger3DParameter : OFXParameter<OFXInteger3D, OFXInteger3DKeyframe>
    {
        public OFXInteger3DParameter(string name, OFXInteger3D value) : base(name, value) { }

        protected override OFXInteger3D Interpolate(OFXInteger3D from, OFXInteger3D to, double fraction)
        {
            return new OFXInteger3D
            {
                X = (int)Math.Round(Lerp(from.X, to.X, fraction)),
                Y = (int)Math.Round(Lerp(from.Y, to.Y, fraction)),
                Z = (int)Math.Round(Lerp(from.Z, to.Z, fraction)),
            };
        }
    }

    public class OFXBooleanParameter : OFXParameter<bool, OFXBooleanKeyframe>
    {
        public OFXBooleanParameter(string name, bool value) : base(name, value) { }
    }

    /// <summary>A choice among a parameter's options, held as the option's index.</summary>
    public class OFXChoiceParameter : OFXParameter<int, OFXChoiceKeyframe>
    {
        public OFXChoiceParameter(string name, int value) : base(name, value) { }
    }

    public class OFXRGBAParameter : OFXParameter<OFXColor, OFXRGBAKeyframe>
    {
        public OFXRGBAParameter(string name, OFXColor value) : base(name, value) { }

        protected override OFXColor Interpolate(OFXColor from, OFXColor to, double fraction)
        {
            return LerpColor(from, to, fraction);
        }

        internal static OFXColor LerpColor(OFXColor from, OFXColor to, double fraction)
        {
            return new OFXColor
            {
                R = Lerp(from.R, to.R, fraction),
                G = Lerp(from.G, to.G, fraction),
                B = Lerp(from.B, to.B, fraction),
                A = Lerp(from.A, to.A, fraction),
            };
        }
    }

    public class OFXRGBParameter : OFXParameter<OFXColor, OFXRGBKeyframe>
    {
        public OFXRGBParameter(string name, OFXColor value) : base(name, value) { }

        protected override OFXColor Interpolate(OFXColor from, OFXColor to, double fraction)
        {
            return OFXRGBAParameter.LerpColor(from, to, fraction);
        }
    }

    public class OFXStringParameter : OFXParameter<string, OFXStringKeyframe>
    {
        public OFXStringParameter(string name, string value) : base(name, value) { }
    }
}
