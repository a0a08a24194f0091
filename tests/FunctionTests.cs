/*
 * These tests cover the IV list-sweep function built by `CreateMinimum` from a `SetupContext` of
 * SMU descriptors. One test sets scripts on the sweep, bias, wait, timing, ADC and relay parts and
 * evaluates them against a variable context. It then packs the function into a `ParameterPack`,
 * unpacks that into a fresh function and clones it, comparing each result through `Dump`. A second
 * test checks how `CreateMinimum` lays out ports, biases and the sweep for zero, one and three
 * SMUs, and a third checks that a null context is rejected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

public class FunctionTests
{
    /// <summary>
    /// The three descriptors are shared by every test here; the theory takes a prefix of them to
    /// vary how many SMUs the context offers.
    /// </summary>
    private static readonly SmuDescriptor[] Smus = { SmuDescriptor.Parse("SMU1"), SmuDescriptor.Parse("SMU2"), SmuDescriptor.Parse("SMU3") };

    /// <summary>
    /// `Dump` flattens a fresh pack of the function into one `Key|Index|Value|TypeName` line per
    /// parameter, so two functions can be compared as plain string lists.
    /// </summary>
    private static List<string> Dump(IvListSweepScriptFunction f)
    {
        var package = new ParameterPack();
        f.Pack(package);
        var lines = new List<string>();
        for (int i = 0; i < package.Parameters.Count; i++)
        {
            Parameter p = package.Parameters[i];
            // Byte arrays are turned into Base64 so their contents appear in the line, and
            // invariant culture keeps 0.002 printed with a dot on any locale.
            object v = p.Value is byte[] ? Convert.ToBase64String((byte[])p.Value) : p.Value;
            // The type name is appended so that a number and a script string with the same text do
            // not produce equal lines.
            lines.Add(p.Key + "|" + p.Index + "|" + Convert.ToString(v, CultureInfo.InvariantCulture) + "|" + p.Value.GetType().Name);
        }
        return lines;
    }

    [Fact]
    public void FunctionResolvesPacksUnpacksAndClones()
    {
        var context = new SetupContext(Smus);
        var f = IvListSweepScriptFunction.CreateMinimum(context);
        // `CreateMinimum` puts one list sweep first in the primary sequence and at least one bias,
        // given three SMUs, so both casts hold here.
        var sweep = (SmuIvListSweepScript)f.Sweep.Primary.Sequence[0];
        var bias = (SmuIvBiasScript)f.Bias.Sequence[0];
        sweep.VSweep.SourcesScript = "vd";
        bias.VBias.SourceScript = "vb";
        f.Wait.SourceCoeffScript = "wc";
        f.Timing.HoldScript = "th";
        f.Timing.Delay = new FullScaleQualifiedDouble(0.002);
        f.Adc.ModeScript = "adc";
        f.Adc.Coeff = new FullScaleQualifiedDouble(2);
        f.Spgu.Peak = new FullScaleQualifiedDouble(1.5);
        f.SelectorRelay.Channel1Script = "relay";

        // A bare name such as plc and a quoted literal such as 'CLOSE' both resolve; the
        // assertions below show plc becomes the ADC mode printed as PLC.
        var scripts = new VariableScriptContext(new Dictionary<string, string>
        {
            { "vd", "[0, 0.5, 1]" }, { "vb", "2.5" }, { "wc", "3" }, { "th", "0.01" }, { "adc", "plc" }, { "relay", "'CLOSE'" },
        });
        f.Evaluate(scripts);

        Assert.Equal(new[] { 0, 0.5, 1 }, sweep.VSweep.Sources[0]);
        Assert.Equal(2.5, bias.VBias.Source.Value);
        Assert.Equal(3, f.Wait.SourceCoeff.Value);
        Assert.Equal(0.01, f.Timing.Hold.Value);
        Assert.Equal("PLC", f.Adc.Mode.ToString());
        Assert.Equal("CLOSE", f.SelectorRelay.Channel1.ToString());

        var packed = Dump(f);
        // Settings with a script pack the script name at index 0, for example Bias.Source holds vb
        // rather than 2.5, while settings with only a value pack the number. Fragments ending in a
        // dot only check that some key of that group is present.
        foreach (var part in new[] { "Measurement.Port.", "Measurement.Primary.Sources|0|vd|", "Measurement.Secondary.", "Measurement.Bias.Source|0|vb|",
                                       "Measurement.Timing.Hold|0|th|", "Measurement.Timing.Delay|0|0.002|", "Measurement.Adc.Mode|0|adc|",
                                       "Measurement.Adc.Coeff|0|2|", "Measurement.WaitTime.Source.Coeff|0|wc|", "Measurement.Spgu.Peak|0|1.5|",
                                       ".SemiconductorRelay.Channel1|0|relay|" })
        {
            Assert.Contains(packed, line => line.Contains(part));
        }

        // A second pack is built because `packed` is only text; unpacking it into a fresh function
        // with empty translators must reproduce identical `Dump` lines.
        var package = new ParameterPack();
        f.Pack(package);
        var fresh = IvListSweepScriptFunction.CreateMinimum(context);
        fresh.Unpack(package, new TranslationSet(), new DefaultParameterTranslatorSet());
        Assert.Equal(packed, Dump(fresh));

        // The original is changed after cloning, and the clone's unchanged dump shows that it
        // shares neither the sweep script nor the timing delay with the original.
        var clone = (IvListSweepScriptFunction)f.Clone();
        sweep.VSweep.SourcesScript = "other";
        f.Timing.Delay = new FullScaleQualifiedDouble(9);
        Assert.Equal(packed, Dump(clone));

        // The relay accepted 'CLOSE', but this quoted ADC mode is expected to make `Evaluate`
        // throw `UnresolvedDescriptorException`.
        fresh.Adc.ModeScript = "'FAST'";
        Assert.Throws<UnresolvedDescriptorException>(() => fresh.Evaluate(scripts));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(3)]
    public void CreateMinimumPortsBiasesAndSweep(int count)
    {
        var f = IvListSweepScriptFunction.CreateMinimum(new SetupContext(Smus.Take(count).ToArray()));
        // With no SMUs in the context, the expected port and sweep channel is virtual descriptor 1
        // instead of a real SMU.
        var first = count == 0 ? SmuDescriptor.CreateVirtual(1) : Smus[0];

        var ports = Enumerable.Range(0, f.Port.Sequence.Count).Select(i => ((SmuPortSetup)f.Port.Sequence[i]).SmuDscr);
        Assert.Equal(count == 0 ? new[] { first } : Smus.Take(count), ports);

        // Every SMU except the swept first one gets a bias, so three SMUs give two biases, and
        // both zero and one SMU give none.
        Assert.Equal(Math.Max(count - 1, 0), f.Bias.Sequence.Count);
        for (int i = 0; i < f.Bias.Sequence.Count; i++)
        {
            // Each bias's active setting is its voltage bias instance.
            Assert.Same(f.Bias.Sequence[i].VBias, f.Bias.Sequence[i].Bias);
        }

        Assert.Equal(1, f.Sweep.Primary.Sequence.Count);
        var sweep = (SmuIvListSweepScript)f.Sweep.Primary.Sequence[0];
        // The single sweep is a voltage list sweep, and it runs on the first port's descriptor.
        Assert.Same(sweep.VSweep, sweep.Sweep);
        Assert.Equal(first, sweep.VSweep.SmuDscr);
    }

    [Fact]
    public void CreateMinimumWithoutContextThrows()
    {
        Assert.Throws<ArgumentNullException>(() => IvListSweepScriptFunction.CreateMinimum(null));
    }
}
