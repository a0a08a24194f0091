/*
 * Sweep-range setup whose current and voltage sweep children are script objects, with the active
 * child chosen by comparing references against Sweep. Before packing, it checks that the active
 * sweep's compliance magnitude stays within that sweep's compliance limit, throwing if it does
 * not, and then hands packing to that child. Unpack and Evaluate delegate without any check.
 * Scriptable properties replace the blanked IO members for XML.
 */
using System;
using System.Xml.Serialization;

using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    [XmlRoot("SmuIvSweepRangeScript", Namespace="Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo")]
    public class SmuIvSweepRangeScript :
        SmuIvSweepRangeSetup,
        ISmuIvSweepRangeScript
    {
        // definition of IPackableItem
        public void Pack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            if (this.Sweep == this.ISweep)
            {// check against current range
                // Math.Abs makes the check sign-blind, and the factor 1.0000001 gives a relative
                // tolerance of 1e-7. With a limit of 0.1, the threshold is about 0.10000001: a
                // compliance of -0.1 passes, while 0.1000001 or -0.2 throws.
                if (Math.Abs(this.ISweep.Compliance.Value) > this.ISweep.ComplianceLimit * 1.0000001)
                {
                    // The throw happens before any parameter is added, so a package that fails the
                    // check receives nothing for this sweep.
                    throw new SmuVCmpOutOfRangeException("VAR1", this.ISweep.ComplianceLimit);
                }
                this.ISweep.Pack(package, index);
                return;
            }

            if (this.Sweep == this.VSweep)
            {
                // Same tolerance test for the voltage sweep, against that sweep's own limit.
                if (Math.Abs(this.VSweep.Compliance.Value) > this.VSweep.ComplianceLimit * 1.0000001)
                {
                    throw new SmuICmpOutOfRangeException("VAR1", this.VSweep.ComplianceLimit);
                }
                this.VSweep.Pack(package, index);
                return;
            }
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            // No range check on unpack, so an out-of-range compliance read in is caught only at
            // the next Pack.
            if (this.Sweep == this.ISweep)
            {
                this.ISweep.Unpack(package, index);
                return;
            }

            if (this.Sweep == this.VSweep)
            {
                this.VSweep.Unpack(package, index);
                return;
            }
        }

        [XmlIgnore]
        Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuISweepRangeScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvSweepRangeScript.ISweep
        {
            get
            {
                // Returns the typed property below, which casts the base child.
                return this.ISweep;
            }
        }

        [XmlIgnore]
        public new SmuISweepRangeScript ISweep
        {
            get
            {
                return (SmuISweepRangeScript)base.ISweep;
            }
        }

        /// <summary>
        /// Returns null and ignores writes so XmlSerializer skips the setup-typed member;
        /// ScriptableISweepIO carries the base value instead.
        /// </summary>
        [XmlIgnore]
        public override SmuISweepRangeSetup ISweepIO
        {
            get
            {
                return null;
            }
            set { }
        }

        public virtual SmuISweepRangeScript ScriptableISweepIO
        {
            get
            {
                // Throws InvalidCastException if base.ISweepIO holds a plain setup rather than the
                // script type.
                return (SmuISweepRangeScript)base.ISweepIO;
            }
            set
            {
                base.ISweepIO = value;
            }
        }

        [XmlIgnore]
        Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuVSweepRangeScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvSweepRangeScript.VSweep
        {
            get
            {
                return this.VSweep;
            }
        }

        [XmlIgnore]
        public new SmuVSweepRangeScript VSweep
        {
            get
            {
                return (SmuVSweepRangeScript)base.VSweep;
            }
        }

        /// <summary>
        /// Blanked like ISweepIO; ScriptableVSweepIO serializes the voltage child.
        /// </summary>
        [XmlIgnore]
        public override SmuVSweepRangeSetup VSweepIO
        {
            get
            {
                return null;
            }
            set { }
        }

        public virtual SmuVSweepRangeScript ScriptableVSweepIO
        {
            get
            {
                return (SmuVSweepRangeScript)base.VSweepIO;
            }
            set
            {
                base.VSweepIO = value;
            }
        }

        /// <summary>
        /// An argument-free constructor for deserialization, backed by a null context and a virtual
        /// SMU descriptor.
        /// </summary>
        public SmuIvSweepRangeScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuISweepRangeScript(), new SmuVSweepRangeScript()) { }

        public SmuIvSweepRangeScript(ISetupContext context, SmuDescriptor smuDscr) :
            base(context, smuDscr, new SmuISweepRangeScript(), new SmuVSweepRangeScript())
		{ }

        protected SmuIvSweepRangeScript(SmuIvSweepRangeScript x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvSweepRangeScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);
            this.EvaluateSweep(context);
        }

        private void EvaluateSweep(IScriptContext context)
        {
            // Only a Sweep that implements IScript is evaluated; any other object is skipped
            // silently.
            IScript script = this.Sweep as IScript;
            if (script != null)
            {
                script.Evaluate(context);
            }
        }
    }
}
