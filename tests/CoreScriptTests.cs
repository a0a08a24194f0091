using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;

public class CoreScriptTests
{
    /// <summary>
    /// Arguments alternate between name and value, so Vars("k", "2", "mode", "OFF") maps k to "2"
    /// and mode to "OFF"; a name given twice keeps its last value.
    /// </summary>
    private static VariableScriptContext Vars(params string[] pairs)
    {
        var variables = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2) { variables[pairs[i]] = pairs[i + 1]; }
        return new VariableScriptContext(variables);
    }

    /// <summary>
    /// Adds the unit to the sequence of a fresh port setup and fails the test unless the provider
    /// created a SmuPortScript for it.
    /// </summary>
    private static SmuPortScript NewPort(string unit)
    {
        var ports = new MultiChannelPortSetup(new NullSetupContext(), new SmuPortScriptProvider());
        return Assert.IsType<SmuPortScript>(ports.Sequence.Add(SmuDescriptor.Parse(unit)));
    }

    [Fact]
    public void PortUnitScriptResolvesKeepingNames()
    {
        var port = NewPort("SMU1");
        port.SmuDscrScript = "drain";

        port.Evaluate(Vars("drain", "SMU2"));

        Assert.Equal(SmuDescriptor.Parse("SMU2"), port.SmuDscr);
        Assert.Equal("I1", port.SmuDscr.IName);
        Assert.Equal("V1", port.SmuDscr.VName);
        Assert.Equal("drain", ((SmuPortScript)port.Clone()).SmuDscrScript);
    }

    [Theory]
    [InlineData("5")]
    [InlineData("gate")]
    public void PortScriptGivingNoSmuThrows(string script)
    {
        var port = NewPort("SMU1");
        port.SmuDscrScript = script;

        Assert.Throws<NonSmuDescriptorScriptException>(() => port.Evaluate(Vars()));
    }

    [Fact]
    public void PortPackUnpackTranslatesUnitAndKeepsScript()
    {
        var fixedPort = NewPort("SMU1");
        fixedPort.SeriesResistor = Resistor.FindInSet("1MOHM");
        fixedPort.Filter = Switch.Off;
        fixedPort.LowState = LowStateSwitch.FindInSet("FLOAT");
        fixedPort.HighCap = Switch.On;
        var scriptPort = NewPort("SMU2");
        scriptPort.SmuDscrScript = "drain";
        var package = new ParameterPack();
        // Both ports go into one package at indices 0 and 1, and each Unpack below reads back only
        // its own index.
        fixedPort.Pack(package, 0);
        scriptPort.Pack(package, 1);
        var translations = new TranslationSet();
        // Only the fixed unit goes through this translation, so the first port reads SMU3 and has
        // no script, while the second keeps the text "drain".
        translations["Measurement.Port.Unit"].Enter("SMU1", "SMU3");

        var first = new SmuPortScript();
        var second = new SmuPortScript();
        first.Unpack(package, 0, translations, new DefaultParameterTranslatorSet());
        second.Unpack(package, 1, translations, new DefaultParameterTranslatorSet());

        Assert.Equal(SmuDescriptor.Parse("SMU3"), first.SmuDscr);
        Assert.Null(first.SmuDscrScript);
        // The switch and resistor settings are compared by their text after the round trip.
        Assert.Equal("1MOHM", first.SeriesResistor.ToString());
        Assert.Equal("OFF", first.Filter.ToString());
        Assert.Equal("FLOAT", first.LowState.ToString());
        Assert.Equal("ON", first.HighCap.ToString());
        Assert.Equal("drain", second.SmuDscrScript);
    }

    [Fact]
    public void WaitTimeScriptsResolveAndRoundTrip()
    {
        var wait = new WaitTimeScript();
        wait.SourceCoeffScript = "k";
        wait.SourceOffset = new FullScaleQualifiedDouble(0.25);
        wait.SourceStat = Switch.Off;
        wait.MonitorCoeff = new FullScaleQualifiedDouble(3);
        wait.MonitorOffsetScript = "0.004";
        wait.MonitorStatScript = "mode";

        // k gives "2", so SourceCoeff is 2; "0.004" is no variable and parses as a literal; mode
        // gives "OFF", which must resolve to the shared Switch.Off instance.
        wait.Evaluate(Vars("k", "2", "mode", "OFF"));

        Assert.Equal(2, wait.SourceCoeff.Value);
        Assert.Equal(0.004, wait.MonitorOffset.Value);
        Assert.Same(Switch.Off, wait.MonitorStat);
        Assert.Equal("mode", ((WaitTimeScript)wait.Clone()).MonitorStatScript);

        var package = new ParameterPack();
        wait.Pack(package);
        var back = new WaitTimeScript();
        back.Unpack(package);

        // After the round trip, each field set by script comes back as its script text and each
        // fixed field as its value, so SourceStatScript stays null.
        Assert.Equal("k", back.SourceCoeffScript);
        Assert.Equal(0.25, back.SourceOffset.Value);
        Assert.Same(Switch.Off, back.SourceStat);
        Assert.Null(back.SourceStatScript);
        Assert.Equal(3, back.MonitorCoeff.Value);
        Assert.Equal("0.004", back.MonitorOffsetScript);
        Assert.Equal("mode", back.MonitorStatScript);
    }

    [Fact]
    public void WaitStateOutsideOptionsThrows()
    {
        var source = new WaitTimeScript();
        // The quotes mark a string literal, and the context strips them, so the state to match is
        // MAYBE.
        source.SourceStatScript = "'MAYBE'";
        var monitor = new WaitTimeScript();
        monitor.MonitorStatScript = "'MAYBE'";

        // Source and monitor states must each raise their own exception type, and each carries the
        // unquoted value.
        Assert.Equal("MAYBE", Assert.Throws<SrcWaitStatOutOfOptionsException>(() => source.Evaluate(Vars())).Value);
        Assert.Equal("MAYBE", Assert.Throws<MntWaitStatOutOfOptionsException>(() => monitor.Evaluate(Vars())).Value);
    }

    [Fact]
    public void NumericScriptsGivingTextThrow()
    {
        var wait = new WaitTimeScript();
        // Each quoted text fails the context's number parse, so evaluation must raise
        // NonNumericScriptException.
        wait.SourceCoeffScript = "'slow'";
        var sweep = new SmuIListSweepScript();
        sweep.ComplianceScript = "'high'";
        var bias = new SmuIBiasScript();
        bias.SourceScript = "'low'";

        Assert.Throws<NonNumericScriptException>(() => wait.Evaluate(Vars()));
        Assert.Throws<NonNumericScriptException>(() => sweep.Evaluate(Vars()));
        Assert.Throws<NonNumericScriptException>(() => bias.Evaluate(Vars()));
    }

    [Fact]
    public void FixedListRoundTripsThroughZipAtIndex()
    {
        var sweep = new SmuIListSweepScript();
        sweep.Sources = new QualifiedDoubleTable(new[] { 0.1, -0.2, 0.3 }, new QualifiedDouble());
        sweep.Compliance = new FullScaleQualifiedDouble(2);
        sweep.PowerComplianceScript = "pc";
        var package = new ParameterPack();
        // Pack and Unpack use index 2 on both sides, and the three sources are expected back as
        // row 0 of the table.
        sweep.Pack(package, 2);

        var back = new SmuIListSweepScript();
        back.Unpack(package, 2);

        Assert.Equal(new[] { 0.1, -0.2, 0.3 }, back.Sources[0]);
        Assert.Null(back.SourcesScript);
        Assert.Equal(2, back.Compliance.Value);
        Assert.Equal("pc", back.PowerComplianceScript);
        Assert.Equal(new[] { 0.1, -0.2, 0.3 }, ((SmuIListSweepScript)sweep.Clone()).Sources[0]);
    }

    [Fact]
    public void ListSourcesScriptResolves()
    {
        var sweep = new SmuIListSweepScript();
        // The literal vector splits on commas into "1" and " 2", and both parse because the float
        // style allows surrounding spaces, giving [1.0, 2.0].
        sweep.SourcesScript = "[1, 2]";
        sweep.PowerComplianceScript = "pc";

        sweep.Evaluate(Vars("pc", "0.5"));

        Assert.Equal(new[] { 1.0, 2.0 }, sweep.Sources[0]);
        Assert.Equal("[1, 2]", sweep.SourcesScript);
        Assert.Equal(0.5, sweep.PowerCompliance.Value);
    }

    [Fact]
    public void ListSourcesScriptNotVectorThrows()
    {
        var sweep = new SmuIListSweepScript();
        // "5" has no brackets, so the context rejects it as a vector.
        sweep.SourcesScript = "5";

        Assert.Throws<NonNumericVectorScriptException>(() => sweep.Evaluate(Vars()));
    }

    [Fact]
    public void PowerComplianceScriptKeepsOnlyText()
    {
        var sweep = new SmuIListSweepScript();
        // A numeric text is expected to become the value itself and leave no script; a later
        // numeric text likewise replaces the earlier name "pc".
        sweep.PowerComplianceScript = "0.5";
        Assert.Null(sweep.PowerComplianceScript);
        Assert.Equal(0.5, sweep.PowerCompliance.Value);

        sweep.PowerComplianceScript = "pc";
        sweep.PowerComplianceScript = "0.7";
        Assert.Null(sweep.PowerComplianceScript);
        Assert.Equal(0.7, sweep.PowerCompliance.Value);
    }

    [Fact]
    public void BiasBaseScriptResolvesAndRoundTripsWhileSampling()
    {
        var bias = new SmuIBiasScript();
        // Base is only scripted while Sampling is on, so Sampling is set before BaseScript here
        // and before Unpack below.
        bias.Sampling = true;
        bias.BaseScript = "b";
        bias.SourceScript = "s";

        bias.Evaluate(Vars("b", "0.2", "s", "0.3"));

        Assert.Equal(0.2, bias.Base.Value);
        Assert.Equal(0.3, bias.Source.Value);
        Assert.Equal("b", ((SmuIBiasScript)bias.Clone()).BaseScript);

        var package = new ParameterPack();
        bias.Pack(package, 1);
        var back = new SmuIBiasScript();
        back.Sampling = true;
        back.Unpack(package, 1);

        Assert.Equal("b", back.BaseScript);
        Assert.Equal("s", back.SourceScript);
    }

    [Fact]
    public void BiasBaseIgnoredWithoutSampling()
    {
        var bias = new SmuIBiasScript();
        bias.Sampling = true;
        bias.BaseScript = "b";
        // Turning Sampling off is expected to drop BaseScript, so b is never read and Base stays
        // 0.
        bias.Sampling = false;
        bias.Evaluate(Vars("b", "0.2"));
        Assert.Equal(0, bias.Base.Value);
        Assert.Null(bias.BaseScript);

        bias.Base = new FullScaleQualifiedDouble(0.7);
        var package = new ParameterPack();
        bias.Pack(package, 0);
        var sampling = new SmuIBiasScript();
        sampling.Sampling = true;
        sampling.Unpack(package, 0);
        // A base set while not sampling must not come back into a sampling object; it reads as 0.
        Assert.Equal(0, sampling.Base.Value);

        var scripted = new SmuIBiasScript();
        scripted.Sampling = true;
        scripted.BaseScript = "b";
        var scriptedPackage = new ParameterPack();
        scripted.Pack(scriptedPackage, 0);
        var notSampling = new SmuIBiasScript();
        // Unpacking with Sampling off skips the base script, and turning Sampling on afterwards
        // does not bring it back, so the order of these two steps matters.
        notSampling.Unpack(scriptedPackage, 0);
        notSampling.Sampling = true;
        Assert.Null(notSampling.BaseScript);
    }

    [Fact]
    public void RelayScriptsResolveWhenEnabledAndRoundTrip()
    {
        var relay = new SelectorSemiconductorRelayScript();
        relay.Channel1Script = "c1";
        relay.Channel3 = SemiconductorRelayState.FindInSet("CLOSE");

        // c1 gives lower-case "close", which is expected to match the CLOSE option.
        relay.Evaluate(Vars("c1", "close"));

        Assert.Equal("CLOSE", relay.Channel1.ToString());
        Assert.Equal("c1", ((SelectorSemiconductorRelayScript)relay.Clone()).Channel1Script);

        var package = new ParameterPack();
        relay.Pack(package);
        var back = new SelectorSemiconductorRelayScript();
        back.Unpack(package);

        Assert.Equal("c1", back.Channel1Script);
        Assert.Equal("CLOSE", back.Channel3.ToString());
        Assert.Null(back.Channel3Script);

        // A disabled relay is expected to evaluate to OPEN for channel 1 whatever its script says.
        back.Enabled = false;
        back.Evaluate(Vars("c1", "close"));
        Assert.Equal("OPEN", back.Channel1.ToString());
    }

    [Theory]
    [InlineData(1, "CH 1")]
    [InlineData(3, "CH 3")]
    public void RelayNameOutsideOptionsThrows(int channel, string name)
    {
        var relay = new SelectorSemiconductorRelayScript();
        if (channel == 1) { relay.Channel1Script = "'HALF'"; } else { relay.Channel3Script = "'HALF'"; }

        // The exception must name the channel as "CH 1" or "CH 3" and carry the unquoted value.
        var ex = Assert.Throws<SelectorSemiconductorRelayOutOfOptionsException>(() => relay.Evaluate(Vars()));
        Assert.Equal(name, ex.Channel);
        Assert.Equal("HALF", ex.Value);
    }

    [Fact]
    public void ThrowChecksNulls()
    {
        Throw.ForNull(new object());
        Throw.ForNullItem(new object[] { 1 });
        Throw.ForNullArgs(null);
        Throw.ForNullArgs(1, "a");
        Assert.Throws<ArgumentNullException>(() => Throw.ForNull(null));
        Assert.Throws<ArgumentNullException>(() => Throw.ForNullItem(null));
        // ForNullItem throws ArgumentNullException for a null array but ArgumentException for a
        // null item.
        Assert.Throws<ArgumentException>(() => Throw.ForNullItem(new object[] { 1, null }));
        Assert.Throws<ArgumentNullException>(() => Throw.ForNullArgs(1, null));
    }

    [Fact]
    public void ThrowChecksBindings()
    {
        Throw.ForNotBindable(new ModuleBinding(true));
        Throw.ForNotBindableItem(new[] { new ModuleBinding(true) });
        // A null binding gives ArgumentNullException, and one with IsBindable false gives
        // ArgumentException; the item form treats a null item the same way as an unbindable one.
        Assert.Throws<ArgumentNullException>(() => Throw.ForNotBindable(null));
        Assert.Throws<ArgumentException>(() => Throw.ForNotBindable(new ModuleBinding(false)));
        Assert.Throws<ArgumentNullException>(() => Throw.ForNotBindableItem(null));
        Assert.Throws<ArgumentException>(() => Throw.ForNotBindableItem(new[] { new ModuleBinding(true), null }));
        Assert.Throws<ArgumentException>(() => Throw.ForNotBindableItem(new[] { new ModuleBinding(true), new ModuleBinding(false) }));
    }
}
