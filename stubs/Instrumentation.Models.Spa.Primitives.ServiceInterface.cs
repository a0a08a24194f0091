// Stand-in for the instrument framework's setting errors: a compliance past its limit, or a value
// outside its options; each message carries the arguments.
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface
{
    public class OutOfOptionsException : Exception
    {
        public OutOfOptionsException(string what, string value, IDescriptor[] options)
            : base(what + ": '" + value + "' is not one of " + string.Join<IDescriptor>(", ", options)) { Value = value; }
        public string Value { get; private set; }
    }

    public class ComplianceOutOfRangeException : Exception
    {
        public ComplianceOutOfRangeException(string what, string var, double limit)
            : base(var + ": " + what + " compliance is past its limit " + limit) { Var = var; }
        public string Var { get; private set; }
    }

    public class SmuVCmpOutOfRangeException : ComplianceOutOfRangeException { public SmuVCmpOutOfRangeException(string var, double limit) : base("voltage", var, limit) { } }
    public class SmuICmpOutOfRangeException : ComplianceOutOfRangeException { public SmuICmpOutOfRangeException(string var, double limit) : base("current", var, limit) { } }
    public class SmuSweepStopConditionOutOfOptionsException : OutOfOptionsException { public SmuSweepStopConditionOutOfOptionsException(string value, IDescriptor[] options) : base("Stop condition", value, options) { } }
    public class SmuSweepScaleOutOfOptionsException : OutOfOptionsException { public SmuSweepScaleOutOfOptionsException(string value, IDescriptor[] options) : base("Sweep scale", value, options) { } }
    public class SmuSweepLocusOutOfOptionsException : OutOfOptionsException { public SmuSweepLocusOutOfOptionsException(string value, IDescriptor[] options) : base("Sweep locus", value, options) { } }
    public class PostOutputOutOfOptionsException : OutOfOptionsException { public PostOutputOutOfOptionsException(string value, IDescriptor[] options) : base("Post output", value, options) { } }
    public class BiasRetentionOutOfOptionsException : OutOfOptionsException { public BiasRetentionOutOfOptionsException(string value, IDescriptor[] options) : base("Bias retention", value, options) { } }
    public class SelectorSemiconductorRelayOutOfOptionsException : OutOfOptionsException
    {
        public SelectorSemiconductorRelayOutOfOptionsException(string channel, string value, IDescriptor[] options) : base("Relay " + channel, value, options) { Channel = channel; }
        public string Channel { get; private set; }
    }
}
