/*
 * These tests cover the script-driven SMU sweeps: single-channel primary and secondary sweeps, a
 * secondary list sweep and a two-channel primary sweep. Most tests set values and scripts, call
 * `Evaluate` with a variable context and check the resolved values. They then pack the sweep,
 * unpack it into a fresh instance and clone it, and require every pack to `Dump` identically.
 * Further tests check shared rules: compliance limits enforced at pack time, option names outside
 * the allowed set, a log-scale step that is NaN until the ranges are numeric, and number text
 * replacing a script. The helpers at the end build the two-channel sweep, contexts and packs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

public class SweepTests
{
    // Single-channel sweeps, either sweep active.

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PrimarySweepEvaluatesPacksUnpacksAndClones(bool voltage)
    {
        var sweep = new PrimaryIvSweepScript();
        // A new sweep starts on its current range; the voltage case switches to the voltage range,
        // and the clone assertion below confirms the default.
        if (voltage) { sweep.Sweep = sweep.VSweep; }
        // The range is held as dynamic because the current and voltage range types differ.
        dynamic range = sweep.Sweep;
        range.Start = Q(0.25);
        range.StopScript = "ve";
        range.ComplianceScript = "cmp";
        sweep.StopConditionScript = "stop";
        // The option at `Set[1]` is the one that prints as STOP, as the join below confirms.
        sweep.PostOutput = PostSweepOutput.Set[1];
        sweep.BiasRetentionScript = "ret";

        // Option names resolve whether quoted ('ON') or bare (COMPLIANCE).
        sweep.Evaluate(Vars("ve", "2", "cmp", "0.05", "stop", "COMPLIANCE", "ret", "'ON'"));
        Assert.Equal(new[] { 2, 0.05 }, new[] { sweep.Sweep.Stop.Value, sweep.Sweep.Compliance.Value });
        Assert.Equal("COMPLIANCE STOP ON", string.Join(" ", sweep.StopCondition, sweep.PostOutput, sweep.BiasRetention));

        // The unscripted start packs as 0.25, scripted settings pack their names (ve, stop), and
        // the directly set post-output packs its option name.
        ParameterPack pack = Packed(sweep.Pack);
        Assert.Equal(0.25, pack.Parameters["Measurement.Primary.Start"].Value);
        Assert.Equal("ve", pack.Parameters["Measurement.Primary.Stop"].Value);
        Assert.Equal("stop", pack.Parameters["Measurement.Aborting.Condition"].Value);
        Assert.Equal("STOP", pack.Parameters["Measurement.PostOutput.Value"].Value);

        var fresh = new PrimaryIvSweepScript();
        if (voltage) { fresh.Sweep = fresh.VSweep; }
        fresh.Unpack(pack);
        // Equal dumps show that unpacking and repacking loses nothing.
        Assert.Equal(Dump(pack), Dump(Packed(fresh.Pack)));

        var copy = (PrimaryIvSweepScript)sweep.Clone();
        // The `(object)` cast lets the conditional choose between two different range types.
        Assert.Same(voltage ? copy.VSweep : (object)copy.ISweep, copy.Sweep);
        // The clone owns a separate range yet keeps the evaluated stop of 2.
        Assert.NotSame(sweep.Sweep, copy.Sweep);
        Assert.Equal(2, copy.Sweep.Stop.Value);
        Assert.Equal(Dump(pack), Dump(Packed(copy.Pack)));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SecondarySweepEvaluatesPacksUnpacksAndClones(bool voltage)
    {
        var sweep = new SecondaryIvSweepScript();
        if (voltage) { sweep.Sweep = sweep.VSweep; }
        var range = (SmuSecondaryISweepScript)sweep.Sweep;
        range.Start = Q(0.5);
        range.StopScript = "ve";
        range.ComplianceScript = "cmp";

        sweep.Evaluate(Vars("ve", "2", "cmp", "0.05"));
        Assert.Equal(new[] { 0.5, 2, 0.05 }, new[] { range.Start.Value, range.Stop.Value, range.Compliance.Value });

        ParameterPack pack = Packed(sweep.Pack);
        Assert.Equal(0.5, pack.Parameters["Measurement.Secondary.Start"].Value);
        Assert.Equal("ve", pack.Parameters["Measurement.Secondary.Stop"].Value);

        var fresh = new SecondaryIvSweepScript();
        if (voltage) { fresh.Sweep = fresh.VSweep; }
        fresh.Unpack(pack);
        Assert.Equal(Dump(pack), Dump(Packed(fresh.Pack)));

        var copy = (SecondaryIvSweepScript)sweep.Clone();
        Assert.Same(voltage ? copy.VSweep : copy.ISweep, copy.Sweep);
        Assert.NotSame(sweep.Sweep, copy.Sweep);
        Assert.Equal(2, copy.Sweep.Stop.Value);
        Assert.Equal(Dump(pack), Dump(Packed(copy.Pack)));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SecondaryListSweepEvaluatesPacksUnpacksAndClones(bool voltage)
    {
        var sweep = new SecondaryIvListSweepScript();
        if (voltage) { sweep.Sweep = sweep.VSweep; }
        var range = (SmuSecondaryIListSweepScript)sweep.Sweep;
        // The sources are a table of three values. They pack as a byte array, which `Dump` shows
        // as Base64, and the unpack below decodes them back to 1, 2, 3.
        range.Sources = new QualifiedDoubleTable(new[] { 1.0, 2, 3 }, new QualifiedDouble());
        range.ComplianceScript = "cmp";
        range.PowerComplianceScript = "pw";

        sweep.Evaluate(Vars("cmp", "0.05", "pw", "0.2"));
        Assert.Equal(new[] { 0.05, 0.2 }, new[] { range.Compliance.Value, range.PowerCompliance.Value });

        ParameterPack pack = Packed(sweep.Pack);
        Assert.IsType<byte[]>(pack.Parameters["Measurement.Secondary.Sources"].Value);
        Assert.Equal("cmp", pack.Parameters["Measurement.Secondary.Compliance"].Value);
        Assert.Equal("pw", pack.Parameters["Measurement.Secondary.PowerCompliance"].Value);

        var fresh = new SecondaryIvListSweepScript();
        if (voltage) { fresh.Sweep = fresh.VSweep; }
        fresh.Unpack(pack);
        Assert.Equal(new[] { 1.0, 2, 3 }, fresh.Sweep.Sources[0]);
        Assert.Equal(Dump(pack), Dump(Packed(fresh.Pack)));

        var copy = (SecondaryIvListSweepScript)sweep.Clone();
        Assert.Same(voltage ? copy.VSweep : copy.ISweep, copy.Sweep);
        Assert.NotSame(sweep.Sweep, copy.Sweep);
        Assert.Equal(0.05, copy.Sweep.Compliance.Value);
        Assert.Equal(Dump(pack), Dump(Packed(copy.Pack)));
    }

    [Fact]
    public void DisabledSecondaryIsNeitherEvaluatedNorPacked()
    {
        var sweep = new SecondaryIvSweepScript();
        sweep.ISweep.Stop = Q(5);
        sweep.ISweep.StopScript = "ve";
        // While disabled, neither sweep evaluates its script, so the stored 5 and 0.01 survive,
        // and nothing at all is packed.
        sweep.Sweep.Enabled = false;
        var list = new SecondaryIvListSweepScript();
        list.ISweep.Compliance = Q(0.01);
        list.ISweep.ComplianceScript = "cmp";
        list.Sweep.Enabled = false;

        sweep.Evaluate(Vars("ve", "2"));
        list.Evaluate(Vars("cmp", "0.05"));
        Assert.Equal(new[] { 5, 0.01 }, new[] { sweep.Sweep.Stop.Value, list.Sweep.Compliance.Value });

        var pack = new ParameterPack();
        sweep.Pack(pack);
        list.Pack(pack);
        Assert.Equal(0, pack.Parameters.Count);
    }

    // Multi-channel primary sweep.

    [Fact]
    public void MultiChannelSweepEvaluatesPacksUnpacksAndClones()
    {
        // `TwoChannels` makes channel 0 a current range and channel 1 a voltage range.
        var sweep = TwoChannels();
        var current = (SmuIvSweepRangeScript)sweep.Sequence[0];
        var voltage = (SmuIvSweepRangeScript)sweep.Sequence[1];
        current.ISweep.StartScript = "i0";
        current.ISweep.StopScript = "i1";
        voltage.VSweep.StartScript = "v0";
        voltage.VSweep.Stop = Q(3);
        sweep.LocusScript = "loc";
        sweep.ScaleScript = "sc";
        sweep.StepScript = "n";
        sweep.StopConditionScript = "stop";
        sweep.PostOutputScript = "post";
        sweep.BiasRetentionScript = "ret";

        // Pairs are name and value; LINEAR is quoted to show that quoted and bare option names are
        // both accepted.
        sweep.Evaluate(Vars("i0", "0.001", "i1", "0.002", "v0", "1", "loc", "DOUBLE", "sc", "'LINEAR'",
            "n", "21", "stop", "COMPLIANCE", "post", "STOP", "ret", "ON"));
        Assert.Equal(new[] { 0.001, 0.002, 1 }, new[] { current.ISweep.Start.Value, current.ISweep.Stop.Value, voltage.VSweep.Start.Value });
        Assert.Equal("DOUBLE LINEAR 21 COMPLIANCE STOP ON",
            string.Join(" ", sweep.Locus, sweep.Scale, sweep.Step.Value, sweep.StopCondition, sweep.PostOutput, sweep.BiasRetention));

        ParameterPack pack = Packed(sweep.Pack);
        // Per-channel settings pack at the channel's index, so Start appears at 0 with i0 and at 1
        // with v0.
        Assert.Equal("i0", pack.Parameters["Measurement.Primary.Start", 0].Value);
        Assert.Equal("v0", pack.Parameters["Measurement.Primary.Start", 1].Value);
        Assert.Equal(3.0, pack.Parameters["Measurement.Primary.Stop", 1].Value);
        // Locus belongs to the whole sweep, so it is packed once and not once per channel.
        Assert.Single(pack.Parameters.IndicesOf("Measurement.Primary.Locus"));

        var fresh = TwoChannels();
        fresh.Unpack(pack);
        Assert.Equal(Dump(pack), Dump(Packed(fresh.Pack)));

        var copy = (PrimaryMultiChannelIvSweepScript)sweep.Clone();
        Assert.NotSame(sweep.Sequence[1], copy.Sequence[1]);
        Assert.Same(copy.Sequence[1].VSweep, copy.Sequence[1].Sweep);
        Assert.Equal(0.002, copy.Sequence[0].ISweep.Stop.Value);
        Assert.Equal(Dump(pack), Dump(Packed(copy.Pack)));
    }

    [Fact]
    public void LogSweepStepIsNaNWhileRangesHoldStartOrStopScripts()
    {
        var sweep = TwoChannels();
        // `Set[1]` is the log scale here; `Step` is then derived from the ranges rather than
        // stored.
        sweep.Scale = SweepScale.Set[1];
        var current = (SmuIvSweepRangeScript)sweep.Sequence[0];
        current.ISweep.Start = Q(0.001);
        current.ISweep.StopScript = "i1";
        // While a range holds a script instead of a number for its stop, no step can be derived,
        // so it reads NaN.
        Assert.True(double.IsNaN(sweep.Step.Value));

        current.ISweep.Stop = Q(0.1);
        // Once channel 0 runs from 0.001 to 0.1 with both ends numeric, the derived step reads 21.
        Assert.Equal(21, sweep.Step.Value);
    }

    // Rules the sweeps share.

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CompliancePastLimitThrowsNamingTheVariable(bool voltage)
    {
        var primary = new PrimaryIvSweepScript();
        var secondary = new SecondaryIvSweepScript();
        var list = new SecondaryIvListSweepScript();
        var multi = TwoChannels();
        if (voltage) { primary.Sweep = primary.VSweep; secondary.Sweep = secondary.VSweep; list.Sweep = list.VSweep; }
        // A voltage sweep's compliance is a current, so 0.2 exceeds its limit; a current sweep's
        // compliance is a voltage, so 101 exceeds its limit.
        IQualifiedDouble past = Q(voltage ? 0.2 : 101);
        primary.Sweep.Compliance = secondary.Sweep.Compliance = list.Sweep.Compliance = past;
        // The multi-channel sweep gets the bad compliance on the channel whose mode matches, 1 for
        // voltage and 0 for current.
        multi.Sequence[voltage ? 1 : 0].Sweep.Compliance = past;

        var cases = new (Action<IParameterPack> Pack, string Var)[]
            { (primary.Pack, "VAR1"), (multi.Pack, "VAR1"), (secondary.Pack, "VAR2"), (list.Pack, "VAR2") };
        foreach (var c in cases)
        {
            // Assigning the compliance did not throw; the limit is checked when packing, and the
            // exception names VAR1 for primary sweeps and VAR2 for secondary ones.
            Exception e = Record.Exception(() => c.Pack(new ParameterPack()));
            Assert.IsType(voltage ? typeof(SmuICmpOutOfRangeException) : typeof(SmuVCmpOutOfRangeException), e);
            Assert.Equal(c.Var, ((ComplianceOutOfRangeException)e).Var);
        }
    }

    [Fact]
    public void NameOutsideOptionsThrowsOutOfOptions()
    {
        IScriptContext context = Vars("x", "NEVER");
        // `Check` evaluates a sweep whose option script resolves to NEVER and expects the given
        // out-of-options exception, with the rejected text in `Value`.
        void Check<T>(Action<IScriptContext> evaluate) where T : OutOfOptionsException
            => Assert.Equal("NEVER", Assert.Throws<T>(() => evaluate(context)).Value);

        Check<SmuSweepStopConditionOutOfOptionsException>(new PrimaryIvSweepScript { StopConditionScript = "x" }.Evaluate);
        Check<PostOutputOutOfOptionsException>(new PrimaryIvSweepScript { PostOutputScript = "x" }.Evaluate);
        Check<BiasRetentionOutOfOptionsException>(new PrimaryIvSweepScript { BiasRetentionScript = "x" }.Evaluate);
        Check<SmuSweepStopConditionOutOfOptionsException>(new PrimaryMultiChannelIvSweepScript { StopConditionScript = "x" }.Evaluate);
        Check<PostOutputOutOfOptionsException>(new PrimaryMultiChannelIvSweepScript { PostOutputScript = "x" }.Evaluate);
        Check<BiasRetentionOutOfOptionsException>(new PrimaryMultiChannelIvSweepScript { BiasRetentionScript = "x" }.Evaluate);
        Check<SmuSweepScaleOutOfOptionsException>(new PrimaryMultiChannelIvSweepScript { ScaleScript = "x" }.Evaluate);
        Check<SmuSweepLocusOutOfOptionsException>(new PrimaryMultiChannelIvSweepScript { LocusScript = "x" }.Evaluate);
    }

    [Fact]
    public void RangePowerComplianceNumberTextReplacesScript()
    {
        var sweep = TwoChannels();
        foreach (var range in new dynamic[] { sweep.Sequence[0].ISweep, sweep.Sequence[1].VSweep })
        {
            range.PowerComplianceScript = "pw";
            // Setting number text after a script replaces the script, so both channels pack the
            // number 0.3 as a double.
            range.PowerComplianceScript = "0.3";
        }

        ParameterPack pack = Packed(sweep.Pack);
        Assert.Equal(0.3, pack.Parameters["Measurement.Primary.PowerCompliance", 0].Value);
        Assert.Equal(0.3, pack.Parameters["Measurement.Primary.PowerCompliance", 1].Value);
    }

    /// <summary>
    /// Builds a primary sweep whose first channel, SMU1, keeps its current range and whose second,
    /// SMU2, is switched to voltage; tests depend on this index order.
    /// </summary>
    private static PrimaryMultiChannelIvSweepScript TwoChannels()
    {
        var sweep = new PrimaryMultiChannelIvSweepScript();
        sweep.Sequence.Add(SmuDescriptor.Parse("SMU1"));
        SmuIvSweepRangeSetup voltage = sweep.Sequence.Add(SmuDescriptor.Parse("SMU2"));
        voltage.Sweep = voltage.VSweep;
        return sweep;
    }

    private static IQualifiedDouble Q(double value) { return new FullScaleQualifiedDouble(value); }

    /// <summary>
    /// Takes name and value pairs, so it needs an even count; a repeated name keeps its last value.
    /// </summary>
    private static VariableScriptContext Vars(params string[] pairs)
    {
        var variables = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2) { variables[pairs[i]] = pairs[i + 1]; }
        return new VariableScriptContext(variables);
    }

    /// <summary>
    /// Accepts a method group such as `sweep.Pack` and returns the pack it filled.
    /// </summary>
    private static ParameterPack Packed(Action<IParameterPack> packer)
    {
        var pack = new ParameterPack();
        packer(pack);
        return pack;
    }

    /// <summary>
    /// Writes each parameter as `Key[Index]=Value`, showing byte arrays as Base64 so that
    /// list-sweep sources are compared by their contents.
    /// </summary>
    private static string Dump(ParameterPack pack)
    {
        return string.Join("; ", Enumerable.Range(0, pack.Parameters.Count).Select(i => pack.Parameters[i]).Select(p =>
            p.Key + "[" + p.Index + "]=" + (p.Value is byte[] b ? Convert.ToBase64String(b) : p.Value)));
    }
}
