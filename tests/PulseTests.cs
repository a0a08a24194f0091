/*
 * These tests cover pulse scripts, both the function-level `SmuIvPulseScript` and the per-channel
 * `SmuIvPulseChannelScript` held in a sequence. Each holds a current pulse and a voltage pulse,
 * and `Pulse` selects which one is active. The tests show that only the active, enabled pulse is
 * evaluated, packed and unpacked. Scripts pack as their names and plain values pack as numbers,
 * and clones copy the scripts and values of both pulses.
 */
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;

public class PulseTests
{
    /// <summary>
    /// A resource that is not an SMU descriptor, used to show that the sequence's `Add` refuses it.
    /// </summary>
    private class OtherResource : IResourceDescriptor { }

    private static VariableScriptContext Vars()
    {
        // Every test here evaluates against the same two variables, vb = 0.5 and vp = 2.
        return new VariableScriptContext(new Dictionary<string, string> { { "vb", "0.5" }, { "vp", "2" } });
    }

    // Scripts on the active pulse, and a script on the inactive one that would not evaluate.
    private static void SetScripts(dynamic active, dynamic inactive)
    {
        active.BaseScript = "vb";
        active.PeakScript = "vp";
        // Compliance is a plain value with no script, so it packs as the number 0.05 rather than
        // as a name.
        active.Compliance = new FullScaleQualifiedDouble(0.05);
        // This script cannot be evaluated, so a test that passes with it in place shows that the
        // inactive pulse was skipped.
        inactive.PeakScript = "not a number";
    }

    /// <summary>
    /// Both arguments are dynamic because the current and voltage pulse types differ; the casts pin
    /// the runtime types being compared.
    /// </summary>
    private static void AssertSame(dynamic expected, dynamic actual)
    {
        Assert.Equal(expected.BaseScript, (string)actual.BaseScript);
        Assert.Equal(expected.PeakScript, (string)actual.PeakScript);
        // Compliance was set as a value, so after unpacking no compliance script should appear.
        Assert.Null((string)actual.ComplianceScript);
        Assert.Equal(expected.Compliance.Value, (double)actual.Compliance.Value);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void FunctionPulse_EvaluatesPacksActiveOnlyAndUnpacks(bool voltage)
    {
        var f = new SmuIvPulseScript();
        // The cast is needed because the two branches of the conditional have different pulse
        // types.
        f.Pulse = voltage ? (SmuPulseSetup)f.VPulse : f.IPulse;
        SetScripts(f.Pulse, voltage ? (dynamic)f.IPulse : f.VPulse);

        f.Evaluate(Vars());
        Assert.Equal(0.5, f.Pulse.Base.Value);
        Assert.Equal(2.0, f.Pulse.Peak.Value);

        var pack = new ParameterPack();
        f.Pack(pack);
        // Only the active pulse's Base, Peak and Compliance are packed, three parameters in all,
        // and Base keeps its script name vb.
        Assert.Equal(3, pack.Parameters.Count);
        Assert.Equal("vb", pack.Parameters["Measurement.Pulse.Base"].Value);
        Assert.Equal(0.05, pack.Parameters["Measurement.Pulse.Compliance"].Value);

        var g = new SmuIvPulseScript();
        g.Pulse = voltage ? (SmuPulseSetup)g.VPulse : g.IPulse;
        // The fresh function must select the same active pulse before `Unpack`, or the parameters
        // would land on the other pulse.
        g.Unpack(pack);
        AssertSame(f.Pulse, g.Pulse);
    }

    [Fact]
    public void DisabledFunctionPulse_IsNeitherEvaluatedPackedNorUnpacked()
    {
        var f = new SmuIvPulseScript();
        f.Pulse = f.IPulse;
        // A disabled active pulse with an unparsable script must not throw on `Evaluate`, must
        // pack nothing, and must ignore the Peak of 3.0 offered to `Unpack`.
        f.IPulse.Enabled = false;
        f.IPulse.BaseScript = "not a number";

        f.Evaluate(Vars());
        var pack = new ParameterPack();
        f.Pack(pack);
        Assert.Equal(0, pack.Parameters.Count);

        pack.AddParameter("Measurement.Pulse.Peak", 0, 3.0);
        f.Unpack(pack);
        Assert.Equal(0.0, f.IPulse.Peak.Value);
    }

    [Fact]
    public void SequenceChannels_EvaluatePackAtIndexAndUnpack()
    {
        var seq = new SmuIvPulseChannelScriptSequence();
        var fresh = new SmuIvPulseChannelScriptSequence();
        foreach (var s in new[] { seq, fresh })
        {
            // `Add` returns a channel script for an SMU descriptor and returns null, adding
            // nothing, for null or another resource type, so the count reaches only 2.
            Assert.IsType<SmuIvPulseChannelScript>(s.Add(SmuDescriptor.Parse("SMU1")));
            Assert.Null(s.Add(null));
            Assert.Null(s.Add(new OtherResource()));
            s.Add(SmuDescriptor.Parse("SMU2"));
            Assert.Equal(2, s.Count);
            var v = (SmuIvPulseChannelScript)s[1];
            // In both sequences the second channel is switched to its voltage pulse, while the
            // first stays on current.
            v.Pulse = v.VPulse;
        }
        var i = (SmuIvPulseChannelScript)seq[0];
        var v1 = (SmuIvPulseChannelScript)seq[1];
        SetScripts(i.IPulse, i.VPulse);
        SetScripts(v1.VPulse, v1.IPulse);
        // Number text replaces the vp script, and the pack below keeps it as the string 1.5.
        v1.VPulse.PeakScript = "1.5";

        i.Evaluate(Vars());
        // `EvaluateForSingle` is expected to resolve the voltage channel the same way `Evaluate`
        // resolves the current one.
        v1.EvaluateForSingle(Vars());
        Assert.Equal(0.5, i.IPulse.Base.Value);
        Assert.Equal(2.0, i.IPulse.Peak.Value);
        Assert.Equal(0.5, v1.VPulse.Base.Value);
        Assert.Equal(1.5, v1.VPulse.Peak.Value);

        var pack = new ParameterPack();
        i.Pack(pack, 0);
        v1.Pack(pack, 1);
        // The pack holds three parameters per channel, kept apart by the index given to `Pack`;
        // `Unpack` must use the same index to read them back.
        Assert.Equal(6, pack.Parameters.Count);
        Assert.Equal("1.5", pack.Parameters["Measurement.Pulse.Peak", 1].Value);

        ((SmuIvPulseChannelScript)fresh[0]).Unpack(pack, 0);
        ((SmuIvPulseChannelScript)fresh[1]).Unpack(pack, 1);
        AssertSame(i.IPulse, ((SmuIvPulseChannelScript)fresh[0]).IPulse);
        AssertSame(v1.VPulse, ((SmuIvPulseChannelScript)fresh[1]).VPulse);
    }

    [Fact]
    public void NonNumericScript_Throws()
    {
        var f = new SmuIvPulseScript();
        // A quoted text value cannot become a number, and the next case shows that a list cannot
        // either when a single value is expected.
        f.IPulse.ComplianceScript = "'text'";
        Assert.Throws<NonNumericScriptException>(() => f.Evaluate(Vars()));

        var c = new SmuIvPulseChannelScript();
        c.Pulse = c.VPulse;
        c.VPulse.BaseScript = "[1, 2]";
        Assert.Throws<NonNumericScriptException>(() => c.EvaluateForSingle(Vars()));
    }

    [Fact]
    public void Clone_CopiesScriptsAndValues()
    {
        var f = new SmuIvPulseScript();
        f.Pulse = f.VPulse;
        SetScripts(f.VPulse, f.IPulse);
        var fc = (SmuIvPulseScript)f.Clone();

        var c = new SmuIvPulseChannelScript();
        SetScripts(c.IPulse, c.VPulse);
        var cc = (SmuIvPulseChannelScript)c.Clone();

        f.VPulse.BaseScript = "changed";
        c.IPulse.PeakScript = "changed";
        // The clone's active pulse is its own voltage pulse, not the original's, since the
        // original changed afterwards without affecting it.
        Assert.Same(fc.VPulse, fc.Pulse);
        Assert.Equal("vb", fc.VPulse.BaseScript);
        Assert.Equal("vp", cc.IPulse.PeakScript);
        Assert.Equal(0.05, fc.VPulse.Compliance.Value);
        Assert.Equal(0.05, cc.IPulse.Compliance.Value);
        // Scripts on the inactive pulse are copied as well, even though they are never evaluated.
        Assert.Equal("not a number", cc.VPulse.PeakScript);
    }
}
