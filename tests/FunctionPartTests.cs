/*
 * Tests multi-channel parts that keep a Sequence with one item per unit: ports, biases, pulse
 * channels and list-sweep monitors. Each test builds a part from SMU descriptors, sets scripts on
 * chosen items, evaluates them through a VariableScriptContext, and then packs the whole part. In
 * the package each item's parameters are keyed by the item's position, and the package is unpacked
 * into a fresh part built the same way. Monitors are expected to come back in the packed order
 * whatever order the fresh part was built in. The last test checks that evaluating a whole part
 * raises the same wrong-kind exception as the item whose script is wrong.
 */
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;

public class FunctionPartTests
{
    static readonly SmuDescriptor Smu1 = SmuDescriptor.Parse("SMU1"), Smu2 = SmuDescriptor.Parse("SMU2"), Smu3 = SmuDescriptor.Parse("SMU3");

    /// <summary>
    /// Alternating name and value pairs, as in Vars("gate", "SMU3") mapping gate to "SMU3".
    /// </summary>
    static VariableScriptContext Vars(params string[] nameValue)
    {
        var d = new Dictionary<string, string>();
        for (int i = 0; i < nameValue.Length; i += 2) { d[nameValue[i]] = nameValue[i + 1]; }
        return new VariableScriptContext(d);
    }

    static MultiChannelPortScript Ports(params SmuDescriptor[] smus)
    {
        var part = new MultiChannelPortScript();
        foreach (var smu in smus) { part.Sequence.Add(smu); }
        return part;
    }

    /// <summary>
    /// Item i of the part's sequence, cast because the tests set port-only members.
    /// </summary>
    static SmuPortScript Port(MultiChannelPortScript part, int i) { return (SmuPortScript)part.Sequence[i]; }

    [Fact]
    public void PortsEvaluatePackAndUnpackEachAtItsIndexWithTranslatedUnits()
    {
        var part = Ports(Smu1, Smu2);
        Port(part, 0).SmuDscrScript = "gate";
        Port(part, 1).SmuDscrScript = "drain";
        Port(part, 1).HighCap = Switch.On;
        var clone = (MultiChannelPortScript)part.Clone();

        // gate gives "SMU3" and drain gives "SMU4", and these become the units of positions 0 and
        // 1.
        part.Evaluate(Vars("gate", "SMU3", "drain", "SMU4"));
        Assert.Equal("SMU3", Port(part, 0).SmuDscr.ToString());
        Assert.Equal("SMU4", Port(part, 1).SmuDscr.ToString());

        var pack = new ParameterPack();
        part.Pack(pack);
        // Even after evaluation, the package holds the script text at index 1, not the resolved
        // SMU4.
        Assert.Equal("drain", pack.Parameters["Measurement.Port.Unit", 1].Value);
        var fresh = Ports(Smu1, Smu2);
        // An empty TranslationSet leaves every text as it is, so both scripts come back unchanged.
        fresh.Unpack(pack, new TranslationSet(), new DefaultParameterTranslatorSet());
        Assert.Equal("gate", Port(fresh, 0).SmuDscrScript);
        Assert.Equal("drain", Port(fresh, 1).SmuDscrScript);
        Assert.Equal("ON", Port(fresh, 1).HighCap.ToString());

        // The clone kept its own scripts; with a concrete first unit it packs SMU1, read back as SMU3.
        Assert.Equal("drain", Port(clone, 1).SmuDscrScript);
        // Giving port 0 a concrete unit is expected to drop its script, so the package carries
        // SMU1 for the translation to act on.
        Port(clone, 0).SmuDscr = Smu1;
        pack = new ParameterPack();
        clone.Pack(pack);
        var translations = new TranslationSet();
        translations["Measurement.Port.Unit"].Enter("SMU1", "SMU3");
        fresh = Ports(Smu1, Smu2);
        fresh.Unpack(pack, translations, new DefaultParameterTranslatorSet());
        Assert.Equal(Smu3, Port(fresh, 0).SmuDscr);
        Assert.Null(Port(fresh, 0).SmuDscrScript);
    }

    /// <summary>
    /// SMU1 keeps the bias its item starts with, while SMU2 is switched to its VBias, so the two
    /// items pack different bias kinds.
    /// </summary>
    static MultiChannelBiasScript Biases()
    {
        var part = new MultiChannelBiasScript();
        part.Sequence.Add(Smu1);
        var v = (SmuIvBiasScript)part.Sequence.Add(Smu2);
        v.Bias = v.VBias;
        return part;
    }

    [Fact]
    public void BiasesEvaluatePackAndUnpackTheActiveBiasAtItsIndex()
    {
        var part = Biases();
        var i = (SmuIvBiasScript)part.Sequence[0];
        var v = (SmuIvBiasScript)part.Sequence[1];
        i.IBias.SourceScript = "ib";
        v.VBias.SourceScript = "vb";
        v.VBias.ComplianceScript = "vc";

        // "1e-3" parses in float style to 0.001.
        part.Evaluate(Vars("ib", "1e-3", "vb", "2.5", "vc", "0.02"));
        Assert.Equal(1e-3, i.IBias.Source.Value);
        Assert.Equal(2.5, v.VBias.Source.Value);
        Assert.Equal(0.02, v.VBias.Compliance.Value);

        var pack = new ParameterPack();
        part.Pack(pack);
        // Index 1 holds the active VBias script "vb", and index 0's compliance was never scripted,
        // so its packed value of 0.01 is expected.
        Assert.Equal("vb", pack.Parameters["Measurement.Bias.Source", 1].Value);
        Assert.Equal(0.01, pack.Parameters["Measurement.Bias.Compliance", 0].Value);

        var fresh = Biases();
        fresh.Unpack(pack);
        Assert.Equal("ib", ((SmuIvBiasScript)fresh.Sequence[0]).IBias.SourceScript);
        Assert.Equal("vc", ((SmuIvBiasScript)fresh.Sequence[1]).VBias.ComplianceScript);

        var clone = (SmuIvBiasScript)((MultiChannelBiasScript)part.Clone()).Sequence[1];
        // The clone must keep Bias and VBias as one object, not two copies.
        Assert.Same(clone.VBias, clone.Bias);
        Assert.Equal("vb", clone.VBias.SourceScript);
    }

    /// <summary>
    /// Same layout as Biases: SMU1 keeps its starting pulse, while SMU2 is switched to VPulse.
    /// </summary>
    static MultiChannelIvPulseScript Pulses()
    {
        var part = new MultiChannelIvPulseScript();
        part.Sequence.Add(Smu1);
        var v = (SmuIvPulseChannelScript)part.Sequence.Add(Smu2);
        v.Pulse = v.VPulse;
        return part;
    }

    [Fact]
    public void PulseChannelsEvaluatePackAndUnpackEachAtItsIndex()
    {
        var part = Pulses();
        var i = (SmuIvPulseChannelScript)part.Sequence[0];
        var v = (SmuIvPulseChannelScript)part.Sequence[1];
        i.IPulse.PeakScript = "ip";
        v.VPulse.PeakScript = "vp";

        part.Evaluate(Vars("ip", "0.004", "vp", "3"));
        Assert.Equal(0.004, i.IPulse.Peak.Value);
        Assert.Equal(3.0, v.VPulse.Peak.Value);

        var pack = new ParameterPack();
        part.Pack(pack);
        // The pulse peak script of item 1 must be packed at index 1.
        Assert.Equal("vp", pack.Parameters["Measurement.Pulse.Peak", 1].Value);

        var fresh = Pulses();
        fresh.Unpack(pack);
        Assert.Equal("ip", ((SmuIvPulseChannelScript)fresh.Sequence[0]).IPulse.PeakScript);
        Assert.Equal("vp", ((SmuIvPulseChannelScript)((MultiChannelIvPulseScript)fresh.Clone()).Sequence[1]).VPulse.PeakScript);
    }

    static IvListSweepMonitorScript Monitors(params SmuDescriptor[] smus)
    {
        var part = new IvListSweepMonitorScript();
        foreach (var smu in smus) { part.Sequence.Add(smu); }
        return part;
    }

    static SmuIvMonitorScript Monitor(IvListSweepMonitorScript part, int i) { return (SmuIvMonitorScript)part.Sequence[i]; }

    [Fact]
    public void MonitorsUnpackOntoTheirPackedPositionsFoundByUnit()
    {
        // Item 0 gets a source script, and item 1 gets a compliance script next to a fixed source
        // of 0.5, so unpacking must keep scripts and values apart.
        var part = Monitors(Smu1, Smu2);
        Monitor(part, 0).SourceScript = "m1";
        Monitor(part, 1).ComplianceScript = "m2";
        Monitor(part, 1).Source = new FullScaleQualifiedDouble(0.5);

        part.Evaluate(Vars("m1", "1.2", "m2", "0.03"));
        Assert.Equal(1.2, Monitor(part, 0).Source.Value);
        Assert.Equal(0.03, Monitor(part, 1).Compliance.Value);

        var pack = new ParameterPack();
        part.Pack(pack);
        Assert.Equal("m2", pack.Parameters["Measurement.Monitor.Compliance", 1].Value);
        Assert.Equal(0.5, pack.Parameters["Measurement.Monitor.Source", 1].Value);

        // The fresh part lists SMU2 first, yet it is expected to be reordered to the packed order,
        // with SMU1 at position 0.
        var reversed = Monitors(Smu2, Smu1);
        reversed.Unpack(pack, new TranslationSet(), new DefaultParameterTranslatorSet());
        var translations = new TranslationSet();
        // With SMU1 translated to SMU3, the part built from SMU2 and SMU3 must put SMU3 at
        // position 0 with SMU1's script m1.
        translations["Measurement.Monitor.Unit"].Enter("SMU1", "SMU3");
        var translated = Monitors(Smu2, Smu3);
        translated.Unpack(pack, translations, new DefaultParameterTranslatorSet());

        foreach (var (fresh, first) in new[] { (reversed, Smu1), (translated, Smu3) })
        {
            Assert.Equal(first, Monitor(fresh, 0).SmuDscr);
            Assert.Equal("m1", Monitor(fresh, 0).SourceScript);
            Assert.Equal(Smu2, Monitor(fresh, 1).SmuDscr);
            Assert.Equal("m2", Monitor(fresh, 1).ComplianceScript);
            Assert.Equal(0.5, Monitor(fresh, 1).Source.Value);
        }
        Assert.Equal("m2", Monitor((IvListSweepMonitorScript)part.Clone(), 1).ComplianceScript);
    }

    [Fact]
    public void ScriptsOfTheWrongKindThrowWhatTheyName()
    {
        // t gives quoted text and n gives a number, so each part meets a result of the wrong kind.
        var text = Vars("t", "'text'", "n", "5");

        var ports = Ports(Smu1);
        Port(ports, 0).SmuDscrScript = "n";
        // The number 5 is no unit, and the port part is expected to pass the port's exception up.
        Assert.Throws<NonSmuDescriptorScriptException>(() => ports.Evaluate(text));

        var biases = Biases();
        ((SmuIvBiasScript)biases.Sequence[1]).VBias.SourceScript = "t";
        Assert.Throws<NonNumericScriptException>(() => biases.Evaluate(text));

        var pulses = Pulses();
        ((SmuIvPulseChannelScript)pulses.Sequence[0]).IPulse.BaseScript = "t";
        // The wrong script sits on the first pulse item's base, so evaluation must reach item 0 as
        // well.
        Assert.Throws<NonNumericScriptException>(() => pulses.Evaluate(text));

        var monitors = Monitors(Smu1, Smu2);
        Monitor(monitors, 1).ComplianceScript = "t";
        // Only item 1 has a bad script, and the part must still raise.
        Assert.Throws<NonNumericScriptException>(() => monitors.Evaluate(text));
    }
}
