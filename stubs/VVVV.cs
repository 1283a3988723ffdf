// Stand-in for vvvv's plugin interface, which no registry serves and which runs only on Windows:
// just the members that the node and the example call, so the node builds and runs without vvvv.
using System;
using System.Collections.Generic;

namespace VVVV.PluginInterfaces.V1 { }

namespace VVVV.Utils.VColor { }

namespace VVVV.PluginInterfaces.V2
{
    public class PluginInfoAttribute : Attribute
    {
        public string Name, Category, Help, Tags;
    }

    public interface IPluginEvaluate
    {
        void Evaluate(int SpreadMax);
    }

    public class InputAttribute : Attribute
    {
        public readonly string Name;
        public string DefaultString;
        public InputAttribute(string name) { Name = name; }
    }

    public class OutputAttribute : Attribute
    {
        public readonly string Name;
        public OutputAttribute(string name) { Name = name; }
    }

    public interface ISpread<T>
    {
        T this[int index] { get; set; }
        int SliceCount { get; set; }
    }

    public interface IDiffSpread<T> : ISpread<T> { }

    // The spread the host gives each pin: index i stands for slice i modulo SliceCount.
    public class Spread<T> : IDiffSpread<T>
    {
        private readonly List<T> slices = new List<T> { default(T) };

        public T this[int index]
        {
            get { return slices[index % slices.Count]; }
            set { slices[index % slices.Count] = value; }
        }

        public int SliceCount
        {
            get { return slices.Count; }
            set
            {
                while (slices.Count < value) slices.Add(default(T));
                slices.RemoveRange(value, slices.Count - value);
            }
        }
    }
}

namespace VVVV.Utils.VMath
{
    public struct Vector2D
    {
        public double x, y;
        public Vector2D(double x, double y) { this.x = x; this.y = y; }
        public override string ToString() { return FormattableString.Invariant($"({x}, {y})"); }
    }

    public struct Vector3D
    {
        public double x, y, z;
        public Vector3D(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3D operator -(Vector3D a, Vector3D b) { return new Vector3D(a.x - b.x, a.y - b.y, a.z - b.z); }
        public override string ToString() { return FormattableString.Invariant($"({x}, {y}, {z})"); }
    }
}
