// The start: does the host's part for the IV list sweep function on a stand-in instrument whose SMUs
// are named on the command line, with script variables given as name=value arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Transport;

static class Program
{
    /// <summary>
    /// Arguments without '=' must parse as SMU names, and the rest are name=value script variables.
    /// The exit code is 0 when the packed function survives an unpack-and-repack unchanged, 1 when
    /// it differs, and 2 on any error.
    /// </summary>
    static int Main(string[] args)
    {
        var smus = new List<SmuDescriptor>();
        // Repeated variable names keep the last value given, since each one is assigned by key.
        var variables = new Dictionary<string, string>();
        foreach (string arg in args)
        {
            // For "vd=0.5", eq is 2, so the name is "vd" and the value is "0.5". "=5" (eq 0) and
            // "vd=" (eq at the last character) are rejected.
            int eq = arg.IndexOf('=');
            if (eq < 0)
            {
                // Only an ArgumentException from Parse is reported as a bad SMU name; any other
                // exception is not caught here.
                try { smus.Add(SmuDescriptor.Parse(arg)); }
                catch (ArgumentException) { return Fail("not an SMU name: " + arg); }
            }
            else if (eq == 0 || eq == arg.Length - 1) { return Fail("a variable needs a name and a value: " + arg); }
            else { variables[arg.Substring(0, eq)] = arg.Substring(eq + 1); }
        }

        var context = new SetupContext(smus.ToArray());
        IvListSweepScriptFunction function = IvListSweepScriptFunction.CreateMinimum(context);
        // The explicit cast throws if the first primary entry of the minimum function is not an
        // SmuIvListSweepScript.
        var sweep = (SmuIvListSweepScript)function.Sweep.Primary.Sequence[0];
        sweep.VSweep.SourcesScript = "vd";
        // A bias script is set only when the bias sequence has an entry.
        if (function.Bias.Sequence.Count > 0) { ((SmuIvBiasScript)function.Bias.Sequence[0]).VBias.SourceScript = "vg"; }
        function.Wait.SourceCoeffScript = "k";
        function.Timing.HoldScript = "hold";
        function.SelectorRelay.Channel1Script = "relay";

        // Evaluate resolves these scripts through a context built from the name=value arguments,
        // and any exception it throws becomes exit code 2 with its message.
        try { function.Evaluate(new VariableScriptContext(variables)); }
        catch (Exception e) { return Fail(e.Message); }
        Console.WriteLine("evaluated: sources [" + string.Join(", ", sweep.VSweep.Sources[0]) + "], wait coeff " + function.Wait.SourceCoeff.Value
            + ", hold " + function.Timing.Hold.Value + ", relay " + function.SelectorRelay.Channel1);

        var package = new ParameterPack();
        function.Pack(package);
        for (int i = 0; i < package.Parameters.Count; i++)
        {
            Parameter p = package.Parameters[i];
            Console.WriteLine(p.Key + "[" + p.Index + "] = " + Show(p.Value));
        }

        // The copy is built from the same context, so it has the same sequence layout for Unpack
        // to fill position by position.
        IvListSweepScriptFunction copy = IvListSweepScriptFunction.CreateMinimum(context);
        copy.Unpack(package, new TranslationSet(), new DefaultParameterTranslatorSet());
        var again = new ParameterPack();
        copy.Pack(again);
        // Entries are compared in order by key, index and value. Byte arrays are compared by
        // content, because Equals on arrays compares references.
        bool same = again.Parameters.Count == package.Parameters.Count && Enumerable.Range(0, package.Parameters.Count).All(
            i => again.Parameters[i].Key == package.Parameters[i].Key && again.Parameters[i].Index == package.Parameters[i].Index
                 && Same(again.Parameters[i].Value, package.Parameters[i].Value));
        Console.WriteLine(same ? "unpacked into a fresh function: the same" : "unpacked into a fresh function: differs");
        return same ? 0 : 1;
    }

    static string Show(object value)
    {
        var bytes = value as byte[];
        // Byte arrays are shown only by their length. Other values use the invariant culture, so
        // 0.5 prints as "0.5" under any locale.
        return bytes != null ? "zip of " + bytes.Length + " bytes" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static bool Same(object a, object b)
    {
        return a is byte[] && b is byte[] ? ((byte[])a).SequenceEqual((byte[])b) : Equals(a, b);
    }

    static int Fail(string message)
    {
        Console.Error.WriteLine("error: " + message);
        // Code 2 keeps argument and evaluation errors apart from a round-trip mismatch, which
        // returns 1.
        return 2;
    }
}
