// Stand-in for the instrument framework's setups and the instrument itself. The setups hold plain
// values, copied by their copy constructors; sequences create their items through Create. A
// SetupContext lists the SMUs it was built with; nothing is measured.
using System;
using System.Collections.Generic;
using System.Globalization;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
    public interface ISetupContext { SetupConfiguration Configuration { get; } }

    public class SetupContext : ISetupContext
    {
        public SetupContext(params SmuDescriptor[] smus) { Configuration = new SetupConfiguration(new SetupMap(smus)); }
        public SetupConfiguration Configuration { get; private set; }
    }

    public class NullSetupContext : SetupContext { }

    public class SetupConfiguration
    {
        public SetupConfiguration(SetupMap map) { Map = map; }
        public SetupMap Map { get; private set; }
    }

    public class SetupMap
    {
        private readonly SmuDescriptor[] smus;
        public SetupMap(SmuDescriptor[] smus) { this.smus = smus; }
        public SmuDescriptorSet GetSmuDescriptors() { return new SmuDescriptorSet(smus); }
    }

    public class DefaultParameterTranslatorSet : IParameterTranslatorSet, IParameterTranslator
    {
        public IParameterTranslator Unit { get { return this; } }
        public object Translate(string text) { return text; }
    }

    public static class SweepStopCriterion
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("NONE", "COMPLIANCE");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }

    public static class SweepScale
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("LINEAR", "LOG10", "LOG25", "LOG50");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }

    public static class AdcMode
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("AUTO", "MANUAL", "PLC");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }

    public abstract class Setup : ICloneable
    {
        private static ISetupContext globalContext = new NullSetupContext();
        public static ISetupContext GlobalContext { get { return globalContext; } set { globalContext = value; } }
        internal ISetupContext Context;
        public virtual object Clone() { return MemberwiseClone(); }
        internal static IQualifiedDouble Number(double value) { return new FullScaleQualifiedDouble(value); }
    }

    public class SetupSequence<T> : Setup where T : Setup
    {
        private readonly List<T> items = new List<T>();
        public SetupSequence() { }
        public SetupSequence(T[] setups) { items.AddRange(setups); }
        protected SetupSequence(SetupSequence<T> x) { Context = x.Context; foreach (T item in x.items) { items.Add((T)item.Clone()); } }
        public int Count { get { return items.Count; } }
        public T this[int index] { get { return items[index]; } }
        public T Add(IResourceDescriptor resDscr) { return Insert(items.Count, resDscr); }
        // A resource that Create makes nothing for adds nothing.
        public T Insert(int position, IResourceDescriptor resDscr)
        {
            T item = Create(Context ?? GlobalContext, resDscr);
            if (item != null) { items.Insert(position, item); }
            return item;
        }
        public void Move(int from, int to) { T item = items[from]; items.RemoveAt(from); items.Insert(to, item); }
        public T[] ToArray() { return items.ToArray(); }
        protected virtual T Create(ISetupContext context, IResourceDescriptor resDscr) { return null; }
    }

    public abstract class MultiChannelSetup<TSequence> : Setup where TSequence : Setup
    {
        private TSequence sequence;
        protected MultiChannelSetup(ISetupContext context, TSequence sequence) { Context = context; Sequence = sequence; }
        protected MultiChannelSetup(MultiChannelSetup<TSequence> x) { Context = x.Context; sequence = (TSequence)x.sequence.Clone(); }
        public TSequence Sequence { get { return sequence; } protected set { sequence = value; sequence.Context = Context; } }
    }

    // A pair of a current and a voltage source of which one is active.
    public abstract class IvSetupPair<TI, TV, TS> : Setup where TS : Setup where TI : TS where TV : TS
    {
        private TI iSetup;
        private TV vSetup;
        private bool vActive;
        protected IvSetupPair(TI iSetup, TV vSetup) { this.iSetup = iSetup; this.vSetup = vSetup; SetLimits(); }
        protected IvSetupPair(IvSetupPair<TI, TV, TS> x) { iSetup = (TI)x.iSetup.Clone(); vSetup = (TV)x.vSetup.Clone(); vActive = x.vActive; }
        protected TI ISetup { get { return iSetup; } set { iSetup = value; SetLimits(); } }
        protected TV VSetup { get { return vSetup; } set { vSetup = value; SetLimits(); } }
        protected TS Active { get { return vActive ? (TS)vSetup : iSetup; } set { vActive = ReferenceEquals(value, vSetup); } }
        // A current source's compliance is a voltage, a voltage source's a current.
        private void SetLimits()
        {
            var i = iSetup as SmuSourceSetup;
            var v = vSetup as SmuSourceSetup;
            if (i != null) { i.ComplianceLimit = 100; }
            if (v != null) { v.ComplianceLimit = 0.1; }
        }
    }

    public class SmuSourceSetup : Setup
    {
        private IQualifiedDouble compliance = Number(0.01);
        public SmuSourceSetup() { Enabled = true; ComplianceLimit = 100; }
        protected SmuSourceSetup(SmuSourceSetup x) { Enabled = x.Enabled; compliance = x.compliance; ComplianceLimit = x.ComplianceLimit; }
        public bool Enabled { get; set; }
        public virtual IQualifiedDouble Compliance { get { return compliance; } set { compliance = value; } }
        public double ComplianceLimit { get; internal set; }
    }

    public class SmuSweepRangeSetup : SmuSourceSetup
    {
        private IQualifiedDouble start = Number(0), stop = Number(1), powerCompliance = Number(0);
        protected SmuSweepRangeSetup() { }
        protected SmuSweepRangeSetup(SmuSweepRangeSetup x) : base(x) { start = x.start; stop = x.stop; powerCompliance = x.powerCompliance; }
        public virtual IQualifiedDouble Start { get { return start; } set { start = value; } }
        public virtual IQualifiedDouble Stop { get { return stop; } set { stop = value; } }
        public virtual IQualifiedDouble PowerCompliance { get { return powerCompliance; } set { powerCompliance = value; } }
        public virtual bool PowerCompliant { get { return powerCompliance.Value != 0; } }
        protected void ParseAsPowerCompliance(string text) { powerCompliance = Number(ParseNumber(text)); }
        internal static double ParseNumber(string text)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) { throw new ArgumentException("Not a number: " + text); }
            return value;
        }
    }

    public class SmuISweepRangeSetup : SmuSweepRangeSetup
    {
        public SmuISweepRangeSetup(ISetupContext context, SmuDescriptor smu) { Context = context; }
        protected SmuISweepRangeSetup(SmuISweepRangeSetup x) : base(x) { }
    }

    public class SmuVSweepRangeSetup : SmuSweepRangeSetup
    {
        public SmuVSweepRangeSetup(ISetupContext context, SmuDescriptor smu) { Context = context; }
        protected SmuVSweepRangeSetup(SmuVSweepRangeSetup x) : base(x) { }
    }

    public class SmuIvSweepRangeSetup : IvSetupPair<SmuISweepRangeSetup, SmuVSweepRangeSetup, SmuSweepRangeSetup>
    {
        public SmuIvSweepRangeSetup(ISetupContext context, SmuDescriptor smu, SmuISweepRangeSetup iSweep, SmuVSweepRangeSetup vSweep) : base(iSweep, vSweep) { Context = context; }
        protected SmuIvSweepRangeSetup(SmuIvSweepRangeSetup x) : base(x) { }
        public SmuISweepRangeSetup ISweep { get { return ISetup; } }
        public SmuVSweepRangeSetup VSweep { get { return VSetup; } }
        public SmuSweepRangeSetup Sweep { get { return Active; } set { Active = value; } }
        public virtual SmuISweepRangeSetup ISweepIO { get { return ISetup; } set { ISetup = value; } }
        public virtual SmuVSweepRangeSetup VSweepIO { get { return VSetup; } set { VSetup = value; } }
    }

    public class SmuIvSweepRangeSetupSequence : SetupSequence<SmuIvSweepRangeSetup>
    {
        public SmuIvSweepRangeSetupSequence() { }
        public SmuIvSweepRangeSetupSequence(SmuIvSweepRangeSetup[] setups) : base(setups) { }
        protected SmuIvSweepRangeSetupSequence(SmuIvSweepRangeSetupSequence x) : base(x) { }
    }

    public class PrimaryMultiChannelIvSweepSetup : MultiChannelSetup<SmuIvSweepRangeSetupSequence>
    {
        private IDescriptor locus = SweepMode.Loci[0], scale = SweepScale.Set[0], stopCondition = SweepStopCriterion.Set[0], postOutput = PostSweepOutput.Set[0], biasRetention = Switch.Off;
        private IQualifiedDouble step = Number(11);

        public PrimaryMultiChannelIvSweepSetup(ISetupContext context, SmuIvSweepRangeSetupSequence sequence) : base(context, sequence) { }
        protected PrimaryMultiChannelIvSweepSetup(PrimaryMultiChannelIvSweepSetup x) : base(x)
        {
            locus = x.locus; scale = x.scale; step = x.step; stopCondition = x.stopCondition; postOutput = x.postOutput; biasRetention = x.biasRetention;
        }

        public virtual SmuIvSweepRangeSetup[] SetupSequenceIO { get { return Sequence.ToArray(); } set { Sequence = CreateSequence(value); } }
        public virtual IDescriptor Locus { get { return locus; } set { locus = value; } }
        public virtual IDescriptor Scale { get { return scale; } set { scale = value; } }
        // A log sweep's count follows from the first range's start and stop; only a linear step is stored.
        public virtual IQualifiedDouble Step
        {
            get
            {
                if (!IsLogSweepMode() || Sequence.Count == 0) { return step; }
                SmuSweepRangeSetup range = Sequence[0].Sweep;
                double decades = Math.Abs(Math.Log10(range.Stop.Value / range.Start.Value));
                return Number(Math.Floor(decades * double.Parse(scale.ToString().Substring(3), CultureInfo.InvariantCulture) + 1e-9) + 1);
            }
            set { if (!IsLogSweepMode()) { step = value; } }
        }
        public virtual IDescriptor StopCondition { get { return stopCondition; } set { stopCondition = value; } }
        public virtual IDescriptor PostOutput { get { return postOutput; } set { postOutput = value; } }
        public virtual IDescriptor BiasRetention { get { return biasRetention; } set { biasRetention = value; } }
        public IDescriptor[] Scales { get { return SweepScale.Set; } }
        public IDescriptor[] StopConditions { get { return SweepStopCriterion.Set; } }
        public IDescriptor[] PostOutputs { get { return PostSweepOutput.Set; } }
        protected IQualifiedDouble GetStepForLinearSweepMode() { return step; }
        protected void SetStepForLinearSweepMode(IQualifiedDouble step) { this.step = step; }
        protected bool IsLogSweepMode() { return scale != null && scale.ToString().StartsWith("LOG"); }
        protected virtual SmuIvSweepRangeSetupSequence CreateSequence(SmuIvSweepRangeSetup[] setups) { return new SmuIvSweepRangeSetupSequence(setups); }
    }

    public class PrimaryIvSweepSetup : IvSetupPair<SmuISweepRangeSetup, SmuVSweepRangeSetup, SmuSweepRangeSetup>
    {
        private IDescriptor stopCondition = SweepStopCriterion.Set[0], postOutput = PostSweepOutput.Set[0], biasRetention = Switch.Off;
        public PrimaryIvSweepSetup(ISetupContext context, SmuDescriptor smu, SmuISweepRangeSetup iSweep, SmuVSweepRangeSetup vSweep) : base(iSweep, vSweep) { Context = context; }
        protected PrimaryIvSweepSetup(PrimaryIvSweepSetup x) : base(x) { stopCondition = x.stopCondition; postOutput = x.postOutput; biasRetention = x.biasRetention; }
        public SmuISweepRangeSetup ISweep { get { return ISetup; } }
        public SmuVSweepRangeSetup VSweep { get { return VSetup; } }
        public SmuSweepRangeSetup Sweep { get { return Active; } set { Active = value; } }
        public virtual IDescriptor StopCondition { get { return stopCondition; } set { stopCondition = value; } }
        public virtual IDescriptor PostOutput { get { return postOutput; } set { postOutput = value; } }
        public virtual IDescriptor BiasRetention { get { return biasRetention; } set { biasRetention = value; } }
        public IDescriptor[] StopConditions { get { return SweepStopCriterion.Set; } }
        public IDescriptor[] PostOutputs { get { return PostSweepOutput.Set; } }
    }

    public class SecondaryIvSweepSetup : IvSetupPair<SmuSweepRangeSetup, SmuSweepRangeSetup, SmuSweepRangeSetup>
    {
        public SecondaryIvSweepSetup(ISetupContext context, SmuDescriptor smu, SmuSweepRangeSetup iSweep, SmuSweepRangeSetup vSweep) : base(iSweep, vSweep) { Context = context; }
        protected SecondaryIvSweepSetup(SecondaryIvSweepSetup x) : base(x) { }
        public SmuSweepRangeSetup ISweep { get { return ISetup; } }
        public SmuSweepRangeSetup VSweep { get { return VSetup; } }
        public SmuSweepRangeSetup Sweep { get { return Active; } set { Active = value; } }
    }

    public class SmuListSweepSetup : SmuSourceSetup
    {
        private QualifiedDoubleTable sources = new QualifiedDoubleTable(new double[0], new QualifiedDouble());
        private IQualifiedDouble powerCompliance = Number(0);
        protected SmuListSweepSetup(ISetupContext context, SmuDescriptor smu) { Context = context; SmuDscr = smu; }
        protected SmuListSweepSetup(SmuListSweepSetup x) : base(x) { SmuDscr = x.SmuDscr; sources = x.sources; powerCompliance = x.powerCompliance; }
        public SmuDescriptor SmuDscr { get; set; }
        public virtual QualifiedDoubleTable Sources { get { return sources; } set { sources = value; } }
        public virtual IQualifiedDouble PowerCompliance { get { return powerCompliance; } set { powerCompliance = value; } }
        protected void ParseAsPowerCompliance(string text) { powerCompliance = Number(SmuSweepRangeSetup.ParseNumber(text)); }
    }

    public class SmuIListSweepSetup : SmuListSweepSetup
    {
        public SmuIListSweepSetup(ISetupContext context, SmuDescriptor smu) : base(context, smu) { }
        protected SmuIListSweepSetup(SmuIListSweepSetup x) : base(x) { }
    }

    public class SmuIvListSweepSetup : IvSetupPair<SmuListSweepSetup, SmuListSweepSetup, SmuListSweepSetup>
    {
        public SmuIvListSweepSetup(ISetupContext context, SmuDescriptor smu, SmuListSweepSetup iSweep, SmuListSweepSetup vSweep) : base(iSweep, vSweep) { Context = context; }
        protected SmuIvListSweepSetup(SmuIvListSweepSetup x) : base(x) { }
        public SmuListSweepSetup ISweep { get { return ISetup; } }
        public SmuListSweepSetup VSweep { get { return VSetup; } }
        public SmuListSweepSetup Sweep { get { return Active; } set { Active = value; } }
    }

    public class SmuIvListSweepSetupSequence : SetupSequence<SmuIvListSweepSetup>
    {
        public SmuIvListSweepSetupSequence() { }
        protected SmuIvListSweepSetupSequence(SmuIvListSweepSetupSequence x) : base(x) { }
    }

    public class SecondaryIvListSweepSetup : IvSetupPair<SmuListSweepSetup, SmuListSweepSetup, SmuListSweepSetup>
    {
        public SecondaryIvListSweepSetup(ISetupContext context, SmuDescriptor smu, SmuListSweepSetup iSweep, SmuListSweepSetup vSweep) : base(iSweep, vSweep) { Context = context; }
        protected SecondaryIvListSweepSetup(SecondaryIvListSweepSetup x) : base(x) { }
        public SmuListSweepSetup ISweep { get { return ISetup; } }
        public SmuListSweepSetup VSweep { get { return VSetup; } }
        public SmuListSweepSetup Sweep { get { return Active; } set { Active = value; } }
    }

    public class PrimaryIvListSweepSetup : MultiChannelSetup<SmuIvListSweepSetupSequence>
    {
        public PrimaryIvListSweepSetup(ISetupContext context, SmuIvListSweepSetupSequence sequence) : base(context, sequence) { }
        protected PrimaryIvListSweepSetup(PrimaryIvListSweepSetup x) : base(x) { }
        public override object Clone() { return new PrimaryIvListSweepSetup(this); }
    }

    public class IvListSweepSourceSetup : Setup
    {
        private PrimaryIvListSweepSetup primary;
        private SecondaryIvListSweepSetup secondary;
        public IvListSweepSourceSetup(ISetupContext context, PrimaryIvListSweepSetup primary, SecondaryIvListSweepSetup secondary) { Context = context; this.primary = primary; this.secondary = secondary; }
        protected IvListSweepSourceSetup(IvListSweepSourceSetup x) { Context = x.Context; primary = (PrimaryIvListSweepSetup)x.primary.Clone(); secondary = (SecondaryIvListSweepSetup)x.secondary.Clone(); }
        public PrimaryIvListSweepSetup Primary { get { return primary; } }
        public SecondaryIvListSweepSetup Secondary { get { return secondary; } }
    }

    public class SmuPulseSetup : SmuSourceSetup
    {
        private IQualifiedDouble baseValue = Number(0), peak = Number(0);
        protected SmuPulseSetup() { }
        protected SmuPulseSetup(SmuPulseSetup x) : base(x) { baseValue = x.baseValue; peak = x.peak; }
        public virtual IQualifiedDouble Base { get { return baseValue; } set { baseValue = value; } }
        public virtual IQualifiedDouble Peak { get { return peak; } set { peak = value; } }
    }

    public class SmuIPulseChannelSetup : SmuPulseSetup
    {
        public SmuIPulseChannelSetup() { }
        protected SmuIPulseChannelSetup(SmuIPulseChannelSetup x) : base(x) { }
    }

    public class SmuVPulseChannelSetup : SmuPulseSetup
    {
        public SmuVPulseChannelSetup() { }
        protected SmuVPulseChannelSetup(SmuVPulseChannelSetup x) : base(x) { }
    }

    public class SmuIvPulseSetup : IvSetupPair<SmuIPulseChannelSetup, SmuVPulseChannelSetup, SmuPulseSetup>
    {
        public SmuIvPulseSetup(ISetupContext context, SmuDescriptor smu, SmuIPulseChannelSetup iPulse, SmuVPulseChannelSetup vPulse) : base(iPulse, vPulse) { Context = context; }
        protected SmuIvPulseSetup(SmuIvPulseSetup x) : base(x) { }
        public SmuIPulseChannelSetup IPulse { get { return ISetup; } }
        public SmuVPulseChannelSetup VPulse { get { return VSetup; } }
        public SmuPulseSetup Pulse { get { return Active; } set { Active = value; } }
    }

    public class SmuIvPulseChannelSetup : IvSetupPair<SmuIPulseChannelSetup, SmuVPulseChannelSetup, SmuPulseSetup>
    {
        public SmuIvPulseChannelSetup(ISetupContext context, SmuDescriptor smu, SmuIPulseChannelSetup iPulse, SmuVPulseChannelSetup vPulse) : base(iPulse, vPulse) { Context = context; }
        protected SmuIvPulseChannelSetup(SmuIvPulseChannelSetup x) : base(x) { }
        public SmuIPulseChannelSetup IPulse { get { return ISetup; } }
        public SmuVPulseChannelSetup VPulse { get { return VSetup; } }
        public SmuPulseSetup Pulse { get { return Active; } set { Active = value; } }
        public virtual SmuIPulseChannelSetup IPulseIO { get { return ISetup; } set { ISetup = value; } }
        public virtual SmuVPulseChannelSetup VPulseIO { get { return VSetup; } set { VSetup = value; } }
    }

    public class SmuIvPulseChannelSetupSequence : SetupSequence<SmuIvPulseChannelSetup>
    {
        public SmuIvPulseChannelSetupSequence() { }
        public SmuIvPulseChannelSetupSequence(SmuIvPulseChannelSetup[] setups) : base(setups) { }
        protected SmuIvPulseChannelSetupSequence(SmuIvPulseChannelSetupSequence x) : base(x) { }
    }

    public class MultiChannelIvPulseSetup : MultiChannelSetup<SmuIvPulseChannelSetupSequence>
    {
        public MultiChannelIvPulseSetup(ISetupContext context, SmuIvPulseChannelSetupSequence sequence) : base(context, sequence) { }
        protected MultiChannelIvPulseSetup(MultiChannelIvPulseSetup x) : base(x) { }
    }

    public class ChannelUnitPortSetup : Setup
    {
        protected ChannelUnitPortSetup() { }
        protected ChannelUnitPortSetup(ChannelUnitPortSetup x) { Context = x.Context; }
    }

    public class SmuPortSetup : ChannelUnitPortSetup
    {
        private SmuDescriptor smuDscr;
        public SmuPortSetup(ISetupContext context, SmuDescriptor smu)
        {
            Context = context; smuDscr = smu;
            SeriesResistor = Resistor.Set[0]; Filter = Switch.On; LowState = LowStateSwitch.Set[0]; HighCap = Switch.Off;
        }
        protected SmuPortSetup(SmuPortSetup x) : base(x)
        {
            smuDscr = x.smuDscr; SeriesResistor = x.SeriesResistor; Filter = x.Filter; LowState = x.LowState; HighCap = x.HighCap;
        }
        public virtual SmuDescriptor SmuDscr { get { return smuDscr; } set { smuDscr = value; } }
        public IDescriptor SeriesResistor { get; set; }
        public IDescriptor Filter { get; set; }
        public IDescriptor LowState { get; set; }
        public IDescriptor HighCap { get; set; }
    }

    public class SmuPortSetupProvider
    {
        internal ChannelUnitPortSetup CreatePort(ISetupContext context, SmuDescriptor smu) { return Create(context, smu); }
        protected virtual ChannelUnitPortSetup Create(ISetupContext context, SmuDescriptor smu) { return new SmuPortSetup(context, smu); }
    }

    public class PortSetupSequence : SetupSequence<ChannelUnitPortSetup>
    {
        private readonly SmuPortSetupProvider provider;
        public PortSetupSequence(SmuPortSetupProvider provider) { this.provider = provider; }
        protected PortSetupSequence(PortSetupSequence x) : base(x) { provider = x.provider; }
        public override object Clone() { return new PortSetupSequence(this); }
        protected override ChannelUnitPortSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            var smu = resDscr as SmuDescriptor;
            return smu == null ? null : provider.CreatePort(context, smu);
        }
    }

    public class MultiChannelPortSetup : MultiChannelSetup<PortSetupSequence>
    {
        public MultiChannelPortSetup(ISetupContext context, SmuPortSetupProvider provider) : base(context, new PortSetupSequence(provider)) { }
        protected MultiChannelPortSetup(MultiChannelPortSetup x) : base(x) { }
    }

    public class SmuIBiasSetup : Setup
    {
        private IQualifiedDouble baseValue = Number(0), source = Number(0), compliance = Number(0.01);
        public SmuIBiasSetup() { }
        protected SmuIBiasSetup(SmuIBiasSetup x) { Context = x.Context; baseValue = x.baseValue; source = x.source; compliance = x.compliance; Sampling = x.Sampling; }
        public virtual IQualifiedDouble Base { get { return baseValue; } set { baseValue = value; } }
        public virtual IQualifiedDouble Source { get { return source; } set { source = value; } }
        public virtual IQualifiedDouble Compliance { get { return compliance; } set { compliance = value; } }
        public bool Sampling { get; set; }
    }

    public class SmuIvBiasSetup : IvSetupPair<SmuIBiasSetup, SmuIBiasSetup, SmuIBiasSetup>
    {
        public SmuIvBiasSetup(ISetupContext context, SmuDescriptor smu, SmuIBiasSetup iBias, SmuIBiasSetup vBias) : base(iBias, vBias) { Context = context; }
        protected SmuIvBiasSetup(SmuIvBiasSetup x) : base(x) { }
        public SmuIBiasSetup IBias { get { return ISetup; } }
        public SmuIBiasSetup VBias { get { return VSetup; } }
        public SmuIBiasSetup Bias { get { return Active; } set { Active = value; } }
    }

    public class SmuIvBiasSetupSequence : SetupSequence<SmuIvBiasSetup>
    {
        public SmuIvBiasSetupSequence() { }
        protected SmuIvBiasSetupSequence(SmuIvBiasSetupSequence x) : base(x) { }
    }

    public class MultiChannelBiasSetup : MultiChannelSetup<SmuIvBiasSetupSequence>
    {
        public MultiChannelBiasSetup(ISetupContext context, SmuIvBiasSetupSequence sequence) : base(context, sequence) { }
        protected MultiChannelBiasSetup(MultiChannelBiasSetup x) : base(x) { }
    }

    public class SmuIvMonitorSetup : Setup
    {
        private IQualifiedDouble source = Number(0), compliance = Number(0.01);
        public SmuIvMonitorSetup(ISetupContext context, SmuDescriptor smu) { Context = context; SmuDscr = smu; }
        protected SmuIvMonitorSetup(SmuIvMonitorSetup x) { Context = x.Context; SmuDscr = x.SmuDscr; source = x.source; compliance = x.compliance; }
        public SmuDescriptor SmuDscr { get; private set; }
        public virtual IQualifiedDouble Source { get { return source; } set { source = value; } }
        public virtual IQualifiedDouble Compliance { get { return compliance; } set { compliance = value; } }
    }

    public class MonitorSetupSequence : SetupSequence<SmuIvMonitorSetup>
    {
        public MonitorSetupSequence() { }
        protected MonitorSetupSequence(MonitorSetupSequence x) : base(x) { }
        public int IndexOf(SmuDescriptor smu)
        {
            for (int i = 0; i < Count; i++) { if (this[i].SmuDscr.Equals(smu)) { return i; } }
            return -1;
        }
    }

    public class IvListSweepMonitorSetup : MultiChannelSetup<MonitorSetupSequence>
    {
        public IvListSweepMonitorSetup(ISetupContext context, MonitorSetupSequence sequence) : base(context, sequence) { }
        protected IvListSweepMonitorSetup(IvListSweepMonitorSetup x) : base(x) { }
    }

    public class IvListSweepTimingSetup : Setup
    {
        private IQualifiedDouble hold = Number(0), delay = Number(0);
        public IvListSweepTimingSetup(ISetupContext context) { Context = context; }
        protected IvListSweepTimingSetup(IvListSweepTimingSetup x) { Context = x.Context; hold = x.hold; delay = x.delay; }
        public virtual IQualifiedDouble Hold { get { return hold; } set { hold = value; } }
        public virtual IQualifiedDouble Delay { get { return delay; } set { delay = value; } }
    }

    public class AdcSetup : Setup
    {
        private IDescriptor mode = AdcMode.Set[0];
        private IQualifiedDouble coeff = Number(1);
        public AdcSetup(ISetupContext context) { Context = context; }
        protected AdcSetup(AdcSetup x) { Context = x.Context; mode = x.mode; coeff = x.coeff; }
        public virtual IDescriptor Mode { get { return mode; } set { mode = value; } }
        public virtual IQualifiedDouble Coeff { get { return coeff; } set { coeff = value; } }
        public IDescriptor[] Modes { get { return AdcMode.Set; } }
    }

    public class MultiChannelSpguSetupStub : Setup
    {
        private IQualifiedDouble baseValue = Number(0), peak = Number(0);
        public MultiChannelSpguSetupStub(ISetupContext context) { Context = context; }
        protected MultiChannelSpguSetupStub(MultiChannelSpguSetupStub x) { Context = x.Context; baseValue = x.baseValue; peak = x.peak; }
        public virtual IQualifiedDouble Base { get { return baseValue; } set { baseValue = value; } }
        public virtual IQualifiedDouble Peak { get { return peak; } set { peak = value; } }
    }

    public class WaitTimeSetup : Setup
    {
        private IQualifiedDouble sourceCoeff = Number(1), sourceOffset = Number(0), monitorCoeff = Number(1), monitorOffset = Number(0);
        private IDescriptor sourceStat = Switch.On, monitorStat = Switch.On;
        public WaitTimeSetup(ISetupContext context) { Context = context; }
        protected WaitTimeSetup(WaitTimeSetup x)
        {
            Context = x.Context; sourceCoeff = x.sourceCoeff; sourceOffset = x.sourceOffset; sourceStat = x.sourceStat;
            monitorCoeff = x.monitorCoeff; monitorOffset = x.monitorOffset; monitorStat = x.monitorStat;
        }
        public virtual IQualifiedDouble SourceCoeff { get { return sourceCoeff; } set { sourceCoeff = value; } }
        public virtual IQualifiedDouble SourceOffset { get { return sourceOffset; } set { sourceOffset = value; } }
        public virtual IDescriptor SourceStat { get { return sourceStat; } set { sourceStat = value; } }
        public virtual IQualifiedDouble MonitorCoeff { get { return monitorCoeff; } set { monitorCoeff = value; } }
        public virtual IQualifiedDouble MonitorOffset { get { return monitorOffset; } set { monitorOffset = value; } }
        public virtual IDescriptor MonitorStat { get { return monitorStat; } set { monitorStat = value; } }
    }

    public class SelectorSemiconductorRelaySetupStub : Setup
    {
        private IDescriptor channel1 = SemiconductorRelayState.Set[0], channel3 = SemiconductorRelayState.Set[0];
        public SelectorSemiconductorRelaySetupStub(ISetupContext context) { Context = context; Enabled = true; }
        protected SelectorSemiconductorRelaySetupStub(SelectorSemiconductorRelaySetupStub x) { Context = x.Context; channel1 = x.channel1; channel3 = x.channel3; Enabled = x.Enabled; }
        public virtual IDescriptor Channel1 { get { return channel1; } set { channel1 = value; } }
        public virtual IDescriptor Channel3 { get { return channel3; } set { channel3 = value; } }
        public bool Enabled { get; set; }
    }
}
