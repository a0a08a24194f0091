// Stand-in for the instrument framework's data models: named descriptors, qualified numbers and
// tables of them.
using System;

namespace Agilent.B1500.DataModels
{
    public interface IDescriptor { }

    public class NamedDescriptor : IDescriptor
    {
        public NamedDescriptor(string name) { Name = name; }
        public string Name { get; private set; }
        public override string ToString() { return Name; }
        public static IDescriptor[] SetOf(params string[] names) { return Array.ConvertAll(names, n => (IDescriptor)new NamedDescriptor(n)); }
    }

    public static class DescriptorFinder
    {
        // By name, ignoring case; null when no option has the name.
        public static IDescriptor Find(string text, IDescriptor[] options)
        {
            if (text == null) { return null; }
            return Array.Find(options, d => string.Equals(d.ToString(), text.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }

    public interface IQualifiedDouble
    {
        double Value { get; }
    }

    public class QualifiedDouble : IQualifiedDouble
    {
        public QualifiedDouble() { }
        public QualifiedDouble(double value) { Value = value; }
        public double Value { get; private set; }
        public override string ToString() { return Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }

    public class FullScaleQualifiedDouble : QualifiedDouble
    {
        public FullScaleQualifiedDouble(double value) : base(value) { }
    }

    public class InvalidValidityQualifier { }

    public class IntegralQualifiedDouble : QualifiedDouble
    {
        public IntegralQualifiedDouble(double value, InvalidValidityQualifier qualifier) : base(value) { }
    }

    public interface IQualifiedDoubleVectorCollection
    {
        IQualifiedDouble[] this[int vector] { get; }
    }

    public class QualifiedDoubleTable
    {
        private readonly double[] values;
        public QualifiedDoubleTable(double[] values, QualifiedDouble template) { this.values = (double[])values.Clone(); }
        // The table holds one vector.
        public double[] this[int vector] { get { return (double[])values.Clone(); } }
    }
}
