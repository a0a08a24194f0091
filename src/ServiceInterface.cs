/*
 * Declares the script-side interfaces that the IV list sweep classes implement, along with one
 * exception type. Sweep, pulse and range scripts pair a current part with a voltage part, and
 * several of them extend IScript, so they can be evaluated through that interface.
 * IIvListSweepScriptFunction gathers the parts of a function, and many of the other interfaces
 * declare no members.
 */
using System;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface
{
    public interface ISmuVSweepRangeScript : IScript { }
    public interface ISmuISweepRangeScript : IScript { }
    /// <summary>
    /// A range script can both be evaluated and be packed by position, because it extends IScript
    /// and IPackableItem.
    /// </summary>
    public interface ISmuIvSweepRangeScript : IScript, IPackableItem
    {
        ISmuISweepRangeScript ISweep { get; }
        ISmuVSweepRangeScript VSweep { get; }
    }
    /// <summary>
    /// The sequence interfaces expose only a read-only indexer, so callers cannot replace entries
    /// through them.
    /// </summary>
    public interface ISmuIvSweepRangeScriptSequence { ISmuIvSweepRangeScript this[int index] { get; } }
    public interface IPrimaryMultiChannelIvSweepScript { ISmuIvSweepRangeScriptSequence Sequence { get; } }

    public interface ISmuPrimaryISweepScript : IScript { }
    public interface ISmuPrimaryVSweepScript : IScript { }
    public interface IPrimaryIvSweepScript
    {
        ISmuPrimaryISweepScript ISweep { get; }
        ISmuPrimaryVSweepScript VSweep { get; }
    }
    public interface ISmuSecondaryISweepScript : IScript { }
    public interface ISmuSecondaryVSweepScript : IScript { }
    public interface ISecondaryIvSweepScript
    {
        ISmuSecondaryISweepScript ISweep { get; }
        ISmuSecondaryVSweepScript VSweep { get; }
    }
    public interface ISmuSecondaryIListSweepScript : IScript { }
    public interface ISmuSecondaryVListSweepScript : IScript { }
    public interface ISecondaryIvListSweepScript
    {
        ISmuSecondaryIListSweepScript ISweep { get; }
        ISmuSecondaryVListSweepScript VSweep { get; }
    }

    public interface ISmuIPulseChannelScript : IScript { }
    public interface ISmuVPulseChannelScript : IScript { }
    /// <summary>
    /// A pulse channel script is both an IScript and an IPackableItem, which is what lets the pulse
    /// container evaluate, pack and unpack each channel.
    /// </summary>
    public interface ISmuIvPulseChannelScript : IScript, IPackableItem
    {
        ISmuIPulseChannelScript IPulse { get; }
        ISmuVPulseChannelScript VPulse { get; }
    }
    public interface ISmuIvPulseChannelScriptSequence { ISmuIvPulseChannelScript this[int index] { get; } }
    public interface ISmuIPulseScript : IScript { }
    public interface ISmuVPulseScript : IScript { }
    public interface ISmuIvPulseScript
    {
        ISmuIPulseScript IPulse { get; }
        ISmuVPulseScript VPulse { get; }
    }

    /// <summary>
    /// These interfaces declare no members, so they only mark a type.
    /// </summary>
    public interface ISmuPortScript { }
    public interface ISmuIBiasScript { }
    public interface ISmuIListSweepScript { }
    public interface IWaitTimeScript { }
    public interface ISelectorSemiconductorRelayScript { }

    public interface IMonitorScriptSequence { }
    public interface IMultiChannelSmuMonitorScript { IMonitorScriptSequence Sequence { get; } }
    /// <summary>
    /// The list sweep monitor adds nothing to the multi-channel monitor and exposes its Sequence.
    /// </summary>
    public interface IIvListSweepMonitorScript : IMultiChannelSmuMonitorScript { }
    public interface IMultiChannelPortScript { }
    public interface IIvListSweepSourceScript { }
    public interface IMultiChannelBiasScript { }
    public interface IMultiChannelIvPulseScript { }
    public interface IIvListSweepTimingScript { }
    public interface IAdcScript { }
    public interface IMultiChannelSpguScript { }
    /// <summary>
    /// Ten getter-only properties, one for each part of the function.
    /// </summary>
    public interface IIvListSweepScriptFunction
    {
        IMultiChannelPortScript Port { get; }
        IIvListSweepSourceScript Sweep { get; }
        IMultiChannelBiasScript Bias { get; }
        IMultiChannelIvPulseScript Pulse { get; }
        IIvListSweepMonitorScript Monitor { get; }
        IIvListSweepTimingScript Timing { get; }
        IAdcScript Adc { get; }
        IWaitTimeScript Wait { get; }
        ISelectorSemiconductorRelayScript SelectorRelay { get; }
        IMultiChannelSpguScript Spgu { get; }
    }

    public class NonSmuDescriptorScriptException : Exception
    {
        /// <summary>
        /// The message is a fixed prefix followed by the script text, so for the script "x" it ends
        /// in ": x".
        /// </summary>
        public NonSmuDescriptorScriptException(string script) : base("Not an SMU descriptor script: " + script) { }
    }
}
