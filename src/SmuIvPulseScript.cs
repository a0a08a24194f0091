/*
 * Pulse setup whose current and voltage children are script objects. Evaluation, packing and
 * unpacking act only on the active child and return at once when the active pulse is disabled.
 * Unlike the channel variant, Pack and Unpack take no index.
 */
using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuIvPulseScript :
        SmuIvPulseSetup,
        ISmuIvPulseScript
    {
        // definition of ISmuIvPulseScript
        ISmuIPulseScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvPulseScript.IPulse
        {
            get
            {
                // The cast relies on the constructors placing a SmuIPulseScript in the base.
                return (ISmuIPulseScript)base.IPulse;
            }
        }
        public new SmuIPulseScript IPulse
        {
            get
            {
                return (SmuIPulseScript)base.IPulse;
            }
        }

        ISmuVPulseScript Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISmuIvPulseScript.VPulse
        {
            get
            {
                return (ISmuVPulseScript)base.VPulse;
            }
        }
        public new SmuVPulseScript VPulse
        {
            get
            {
                return (SmuVPulseScript)base.VPulse;
            }
        }


        /// <summary>
        /// A null context and a virtual descriptor give an argument-free constructor that still has
        /// both script children.
        /// </summary>
        public SmuIvPulseScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuIPulseScript(), new SmuVPulseScript()) { }

        public SmuIvPulseScript(ISetupContext context, SmuDescriptor smuDscr) :
            base(context, smuDscr, new SmuIPulseScript(), new SmuVPulseScript())
		{ }

        protected SmuIvPulseScript(SmuIvPulseScript x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvPulseScript(this);
        }

        // definition of IScript
        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // When the pulse is disabled, its scripts are not evaluated, so unresolved script text
            // on that pulse causes no error.
            if (this.Pulse.Enabled == false)
            {
                return;
            }

            this.EvaluatePulseScript(context);
        }

        // definition of IPackable
        public void Pack(Agilent.B1500.Transport.IParameterPack package)
        {
            Throw.ForNull(package);

            // A disabled pulse adds nothing to the package, so a reader of the package sees no
            // pulse parameters at all.
            if (this.Pulse.Enabled == false)
            {
                return;
            }

            // Reference comparison picks the active child; if Pulse is neither child, the package
            // is left unchanged.
            if (this.Pulse == this.IPulse)
            {
                this.IPulse.Pack(package);
                return;
            }

            if (this.Pulse == this.VPulse)
            {
                this.VPulse.Pack(package);
                return;
            }
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package)
        {
            Throw.ForNull(package);

            // A disabled pulse reads nothing, so package values meant for it are ignored and the
            // current settings stay.
            if (this.Pulse.Enabled == false)
            {
                return;
            }

            if (this.Pulse == this.IPulse)
            {
                this.IPulse.Unpack(package);
                return;
            }

            if (this.Pulse == this.VPulse)
            {
                this.VPulse.Unpack(package);
                return;
            }
        }

        private void EvaluatePulseScript(IScriptContext context)
        {
            // Any Pulse object that does not implement IScript is skipped.
            IScript script = this.Pulse as IScript;
            if (script != null)
            {
                script.Evaluate(context);
            }
        }
    }
}
