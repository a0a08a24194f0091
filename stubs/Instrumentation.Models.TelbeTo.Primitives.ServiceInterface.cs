// Stand-in for the instrument's SMU units: "SMU<n>" names unit n; virtual units carry any other text.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface
{
    public class SmuDescriptor : ResourceDescriptor, IDescriptor
    {
        private readonly string text;

        private SmuDescriptor(string text, string number)
        {
            this.text = text;
            IName = "I" + number;
            VName = "V" + number;
        }

        public string IName { get; set; }
        public string VName { get; set; }

        public static SmuDescriptor Parse(string text)
        {
            Match m = Regex.Match(text ?? "", @"^\s*SMU([1-9][0-9]*)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) { throw new ArgumentException("Not an SMU: " + text); }
            return new SmuDescriptor("SMU" + m.Groups[1].Value, m.Groups[1].Value);
        }

        public static SmuDescriptor CreateVirtual() { return new SmuDescriptor("VSMU", ""); }
        public static SmuDescriptor CreateVirtual(int number) { return new SmuDescriptor("VSMU" + number, "V" + number); }
        public static SmuDescriptor CreateVirtual(string name) { return new SmuDescriptor(name, name); }

        public override bool Equals(object obj) { var d = obj as SmuDescriptor; return d != null && d.text == text; }
        public override int GetHashCode() { return text.GetHashCode(); }
        public override string ToString() { return text; }
    }

    public class SmuDescriptorSet
    {
        private readonly List<SmuDescriptor> items;
        public SmuDescriptorSet(IEnumerable<SmuDescriptor> items) { this.items = new List<SmuDescriptor>(items); }
        public int Count { get { return items.Count; } }
        public SmuDescriptor this[int index] { get { return items[index]; } }
    }

    public class SrcWaitStatOutOfOptionsException : OutOfOptionsException { public SrcWaitStatOutOfOptionsException(string value, IDescriptor[] options) : base("Source wait state", value, options) { } }
    public class MntWaitStatOutOfOptionsException : OutOfOptionsException { public MntWaitStatOutOfOptionsException(string value, IDescriptor[] options) : base("Monitor wait state", value, options) { } }
}
