// Stand-in for the test-method framework's script interfaces and for the host's script engine.
// VariableScriptContext evaluates a script that is a variable's name or a literal: a number,
// 'quoted text', a vector [1, 2, 3], a unit name such as SMU1, or other bare text.
using System;
using System.Collections.Generic;
using System.Globalization;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods
{
    public interface IScriptContext
    {
        string EvaluateAsString(string script);
        IQualifiedDouble EvaluateAsNumeric(string script);
        IQualifiedDoubleVectorCollection EvaluateAsNumericVector(string script);
        IDescriptor EvaluateAsDescriptor(string script);
    }

    public interface IScript { void Evaluate(IScriptContext context); }
    public interface IPackable { void Pack(IParameterPack package); void Unpack(IParameterPack package); }
    public interface IPackableItem { void Pack(IParameterPack package, int index); void Unpack(IParameterPack package, int index); }

    public static class DescriptorResolver
    {
        public static IDescriptor Resolve(string value, IDescriptor[] options)
        {
            IDescriptor d = DescriptorFinder.Find(value, options);
            if (d == null) { throw new UnresolvedDescriptorException(value); }
            return d;
        }
    }

    public class UnresolvedDescriptorException : Exception
    {
        public UnresolvedDescriptorException(string value) : base("Unresolved descriptor: " + value) { Value = value; }
        public string Value { get; private set; }
    }

    public class VariableScriptContext : IScriptContext
    {
        private readonly IDictionary<string, string> variables;

        public VariableScriptContext(IDictionary<string, string> variables) { this.variables = variables; }

        public IQualifiedDouble EvaluateAsNumeric(string script)
        {
            double value;
            if (!TryNumber(Resolve(script), out value)) { throw new NonNumericScriptException(script); }
            return new FullScaleQualifiedDouble(value);
        }

        public string EvaluateAsString(string script)
        {
            string text = Resolve(script);
            if (text.Length >= 2 && text[0] == '\'' && text[text.Length - 1] == '\'') { return text.Substring(1, text.Length - 2); }
            double number;
            if (TryNumber(text, out number) || text.StartsWith("[")) { throw new NonStringScriptException(script); }
            return text;
        }

        public IQualifiedDoubleVectorCollection EvaluateAsNumericVector(string script)
        {
            string text = Resolve(script);
            if (!text.StartsWith("[") || !text.EndsWith("]")) { throw new NonNumericVectorScriptException(script); }
            string inner = text.Substring(1, text.Length - 2).Trim();
            string[] items = inner.Length == 0 ? new string[0] : inner.Split(',');
            var vector = new IQualifiedDouble[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                double value;
                if (!TryNumber(items[i], out value)) { throw new NonNumericVectorScriptException(script); }
                vector[i] = new FullScaleQualifiedDouble(value);
            }
            return new VectorCollection(vector);
        }

        public IDescriptor EvaluateAsDescriptor(string script)
        {
            try { return SmuDescriptor.Parse(Resolve(script)); }
            catch (ArgumentException) { throw new NonDescriptorScriptException(script); }
        }

        private string Resolve(string script)
        {
            string text = (script ?? "").Trim();
            string value;
            return variables.TryGetValue(text, out value) ? (value ?? "").Trim() : text;
        }

        private static bool TryNumber(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private class VectorCollection : IQualifiedDoubleVectorCollection
        {
            private readonly IQualifiedDouble[] vector;
            public VectorCollection(IQualifiedDouble[] vector) { this.vector = vector; }
            public IQualifiedDouble[] this[int index] { get { if (index != 0) { throw new IndexOutOfRangeException(); } return vector; } }
        }
    }
}
