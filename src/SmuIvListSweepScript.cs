/*
 * List sweep channel that holds a current sweep and a voltage sweep, both script types, created
 * fresh by each public constructor. Pack and Unpack pick the active sweep by comparing Sweep with
 * each one by reference, so the inactive sweep's settings are never written to or read from the
 * package. ISweep and VSweep recast the base class's sweeps to the script types and are kept out
 * of XML serialization.
 */
using System.Xml.Serialization;

using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// List sweep channel whose current and voltage sweeps are script-capable; only the active one
    /// is packed, unpacked or evaluated.
    /// </summary>
    [XmlRoot("SmuIvListSweepScript", Namespace="Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo")]
    public class SmuIvListSweepScript :
        SmuIvListSweepSetup,
        IScript,
        IPackableItem
    {
        // definition of IPackableItem
        public void Pack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Reference comparison picks the active sweep; if Sweep is neither, nothing is
            // written.
            if (this.Sweep == this.ISweep)
            {
                // Packing stops after the active sweep, so the voltage sweep is never written when
                // the current sweep is active.
                this.ISweep.Pack(package, index);
                return;
            }

            if (this.Sweep == this.VSweep)
            {
                this.VSweep.Pack(package, index);
                return;
            }
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Unpacking fills only the sweep active at this moment, so Sweep must be chosen before
            // Unpack is called.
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
        public new SmuIListSweepScript ISweep
        {
            get
            {
                // The cast relies on the base holding the script sweep passed by the constructors.
                return (SmuIListSweepScript)base.ISweep;
            }
        }

        [XmlIgnore]
        public new SmuVListSweepScript VSweep
        {
            get
            {
                return (SmuVListSweepScript)base.VSweep;
            }
        }

        /// <summary>
        /// The parameterless form uses a null setup context and a virtual SMU descriptor.
        /// </summary>
        public SmuIvListSweepScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuIListSweepScript(), new SmuVListSweepScript()) { }

        public SmuIvListSweepScript(ISetupContext context, SmuDescriptor smuDscr) :
            base(context, smuDscr, new SmuIListSweepScript(), new SmuVListSweepScript())
        { }

        protected SmuIvListSweepScript(SmuIvListSweepScript x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvListSweepScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);
            this.EvaluateSweep(context);
        }

        private void EvaluateSweep(IScriptContext context)
        {
            // Evaluation goes through the IScript interface, not the reference comparison used by
            // Pack, so any active Sweep that implements IScript is evaluated.
            IScript script = this.Sweep as IScript;
            if (script != null)
            {
                script.Evaluate(context);
            }
        }
    }
}
