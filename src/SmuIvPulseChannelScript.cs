/*
 * Wraps a pulse channel whose current and voltage pulse children are script objects, and sends
 * packing, unpacking and script evaluation to whichever child is active. The active child is found
 * by comparing the base Pulse reference with IPulse and VPulse, so each call acts on at most one
 * child. The constructors here always supply SmuIPulseChannelScript and SmuVPulseChannelScript
 * children, and the casting accessors depend on that. The IPulseIO and VPulseIO overrides are
 * blanked out for XML, and the Scriptable properties take over their serialized role with
 * script-typed values.
 */
using System.Xml.Serialization;

using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    [XmlRoot("SmuIvPulseChannelScript", Namespace="Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo")]
    public class SmuIvPulseChannelScript :
        SmuIvPulseChannelSetup,
        ISmuIvPulseChannelScript
    {
        // definition of IPackableItem
        public void Pack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // The test compares references, so it is true only when Pulse is the same object as
            // IPulse. If Pulse matches neither child, nothing is packed and the call returns
            // without error.
            if (this.Pulse == this.IPulse)
            {
                this.IPulse.Pack(package, index);
                return;
            }

            if (this.Pulse == this.VPulse)
            {
                this.VPulse.Pack(package, index);
                return;
            }
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Unpack mirrors Pack. Only the active child is written, so the inactive child keeps
            // whatever values it already had.
            if (this.Pulse == this.IPulse)
            {
                this.IPulse.Unpack(package, index);
                return;
            }

            if (this.Pulse == this.VPulse)
            {
                this.VPulse.Unpack(package, index);
                return;
            }
        }

        // definition of ISmuIvPulseChannelScript
        [XmlIgnore]
        Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIPulseChannelScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvPulseChannelScript.IPulse
        {
            get
            {
                // The cast relies on the base holding a script-typed current child, as the
                // constructors below arrange.
                return (Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIPulseChannelScript)base.IPulse;
            }
        }

        [XmlIgnore]
        public new SmuIPulseChannelScript IPulse
        {
            get
            {
                return (SmuIPulseChannelScript)base.IPulse;
            }
        }

        /// <summary>
        /// This member returns null, drops any value written to it, and is ignored by
        /// XmlSerializer. The setup-typed member therefore never reaches XML, and
        /// ScriptableIPulseIO carries the same base value with the script type instead.
        /// </summary>
        [XmlIgnore]
        public override SmuIPulseChannelSetup IPulseIO
        {
            get
            {
                return null;
            }
            set { }
        }

        /// <summary>
        /// Reads and writes base.IPulseIO directly. The getter throws InvalidCastException if the
        /// base holds a plain setup rather than a SmuIPulseChannelScript.
        /// </summary>
        public virtual SmuIPulseChannelScript ScriptableIPulseIO
        {
            get
            {
                return (SmuIPulseChannelScript)base.IPulseIO;
            }
            set
            {
                base.IPulseIO = value;
            }
        }

        [XmlIgnore]
        Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuVPulseChannelScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvPulseChannelScript.VPulse
        {
            get
            {
                return (Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuVPulseChannelScript)base.VPulse;
            }
        }

        [XmlIgnore]
        public new SmuVPulseChannelScript VPulse
        {
            get
            {
                return (SmuVPulseChannelScript)base.VPulse;
            }
        }

        /// <summary>
        /// Blanked for the same reason as IPulseIO; ScriptableVPulseIO serializes the voltage child
        /// instead.
        /// </summary>
        [XmlIgnore]
        public override SmuVPulseChannelSetup VPulseIO
        {
            get
            {
                return null;
            }
            set { }
        }

        public virtual SmuVPulseChannelScript ScriptableVPulseIO
        {
            get
            {
                return (SmuVPulseChannelScript)base.VPulseIO;
            }
            set
            {
                base.VPulseIO = value;
            }
        }


        /// <summary>
        /// A null context and a virtual SMU descriptor let an instance be built without arguments,
        /// which XmlSerializer needs for deserialization.
        /// </summary>
        public SmuIvPulseChannelScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuIPulseChannelScript(), new SmuVPulseChannelScript()) { }

        public SmuIvPulseChannelScript(ISetupContext context, SmuDescriptor smuDscr) :
            base(context, smuDscr, new SmuIPulseChannelScript(), new SmuVPulseChannelScript())
        { }

        /// <summary>
        /// Used by Clone; all copying is left to the base copy constructor.
        /// </summary>
        protected SmuIvPulseChannelScript(SmuIvPulseChannelScript x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvPulseChannelScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);
            // Evaluation goes through the IScript interface on whichever object Pulse holds, not
            // through the typed children.
            this.EvaluatePulseScript(context);
        }

        public void EvaluateForSingle(IScriptContext context)
        {
            Throw.ForNull(context);
            this.EvaluatePulseScriptForSingle(context);
        }

        private void EvaluatePulseScript(IScriptContext context)
        {
            IScript script = this.Pulse as IScript;
            // A Pulse that is not an IScript is skipped silently rather than raising an error.
            if (script != null)
            {
                script.Evaluate(context);
            }
        }

        private void EvaluatePulseScriptForSingle(IScriptContext context)
        {
            // Single evaluation uses the same reference test as Pack. It calls EvaluateForSingle
            // on the typed child directly, so a Pulse matching neither child is not evaluated at
            // all.
            if (this.Pulse == this.IPulse)
            {
                this.IPulse.EvaluateForSingle(context);
                return;
            }

            if (this.Pulse == this.VPulse)
            {
                this.VPulse.EvaluateForSingle(context);
                return;
            }
        }
    }
}
