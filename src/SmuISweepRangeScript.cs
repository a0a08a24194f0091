/*
 * Holds a current sweep's start, stop, compliance and power compliance, each as a fixed value on
 * the setup base class or as a script string kept here. Pack writes the script text when one is
 * set and the number otherwise under the Measurement.Primary keys, and Unpack reads either form
 * back. Evaluate computes each set script through the context and stores the number on the base
 * class directly, leaving the script for the next run. Power compliance differs: text that
 * ParseAsPowerCompliance accepts is not kept as a script. The value properties are excluded from
 * XML serialization while the script strings are not.
 */
using System;
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	/// <summary>
	/// Represents scriptable current sweep measurement range.
	/// </summary>

	[ XmlRoot( "SmuISweepRangeScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo" ) ]
	public class SmuISweepRangeScript : SmuISweepRangeSetup, ISmuISweepRangeScript
	{
		//
		// Member variables.
		//
		private string startScript;
		/// <summary>
		/// Each script field is null while its quantity is a plain fixed value.
		/// </summary>
		private string stopScript;
		private string complianceScript;
		private string powerComplianceScript;

		//
		// Constructors.
		//
		public
		SmuISweepRangeScript( ) : base( new NullSetupContext( ), Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor.CreateVirtual( ) )
		{
			// The parameterless form uses a null setup context and a virtual SMU descriptor, and
			// starts with no scripts.
			startScript = null;
			stopScript = null;
			complianceScript = null;
			powerComplianceScript = null;
		}
		protected
		SmuISweepRangeScript( SmuISweepRangeScript x ) : base( x )
		{
			// Copy constructor used by Clone; the script strings are shared, which is harmless
			// because strings are immutable.
			startScript = x.startScript;
			stopScript = x.stopScript;
			complianceScript = x.complianceScript;
			powerComplianceScript = x.powerComplianceScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IQualifiedDouble
		Start
		{
			get { return base.Start; }
			// Going through StartScript clears the script, so the fixed value is what Pack writes
			// next.
			set { base.Start = value; StartScript = null; }
		}
		public string
		StartScript
		{
			get { return startScript; }
			// Storing a script leaves base.Start unchanged until Evaluate runs.
			set { startScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		Stop
		{
			get { return base.Stop; }
			set { base.Stop = value; StopScript = null; }
		}
		public string
		StopScript
		{
			get { return stopScript; }
			set { stopScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		Compliance
		{
			get { return base.Compliance; }
			set { base.Compliance = value; ComplianceScript = null; }
		}
		public string
		ComplianceScript
		{
			get { return complianceScript; }
			set { complianceScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		PowerCompliance
		{
			get { return base.PowerCompliance; }
			set { base.PowerCompliance = value; PowerComplianceScript = null; }
		}
		public string
		PowerComplianceScript
		{
			get { return powerComplianceScript; }
			set
			{
				// Text that ParseAsPowerCompliance accepts clears any stored script. Only text
				// that makes it throw ArgumentException is kept as the script, so the field holds
				// only strings the base class could not parse.
				try
				{
					base.ParseAsPowerCompliance( value );
					powerComplianceScript = null;
				}
				catch ( ArgumentException )
				{
					powerComplianceScript = value;
				}
			}
		}

		/// <summary>
		/// False whenever a power-compliance script is stored, whatever the base class says; with
		/// no script it defers to the base.
		/// </summary>
		[ XmlIgnore ]
		public override bool
		PowerCompliant { get { return powerComplianceScript == null && base.PowerCompliant; } }

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new SmuISweepRangeScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			Throw.ForNull( context );
			// Evaluation order is start, stop, compliance, then power compliance; an exception
			// from one script leaves the later ones unevaluated.
			EvaluateStartScript( context );
			EvaluateStopScript( context );
			EvaluateComplianceScript( context );
			EvaluatePowerComplianceScript( context );
		}
		public void
		Pack( IParameterPack package, int index )
		{
			Throw.ForNull( package );
			// Each of the four parameters is written under the same index, as script text when set
			// or as the current number.
			if ( StartScript != null )
			{
				package.AddParameter( "Measurement.Primary.Start", index, StartScript );
			}
			else
			{
				package.AddParameter( "Measurement.Primary.Start", index, Start.Value );
			}
			if ( StopScript != null )
			{
				package.AddParameter( "Measurement.Primary.Stop", index, StopScript );
			}
			else
			{
				package.AddParameter( "Measurement.Primary.Stop", index, Stop.Value );
			}
			if ( ComplianceScript != null )
			{
				package.AddParameter( "Measurement.Primary.Compliance", index, ComplianceScript );
			}
			else
			{
				package.AddParameter( "Measurement.Primary.Compliance", index, Compliance.Value );
			}
			if ( PowerComplianceScript != null )
			{
				package.AddParameter( "Measurement.Primary.PowerCompliance", index, PowerComplianceScript );
			}
			else
			{
				package.AddParameter( "Measurement.Primary.PowerCompliance", index, PowerCompliance.Value );
			}
		}
		public void
		Unpack( IParameterPack package, int index )
		{
			Throw.ForNull( package );
			// A missing parameter leaves that quantity unchanged; for a present one a string read
			// comes first, then a double read.
			Parameter parameter = package.Parameters[ "Measurement.Primary.Start", index ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					StartScript = script;
				}
				else
				{
					// The double read is seeded with the current value, so if GetValue leaves it
					// untouched, Start keeps its number.
					double value = Start.Value;
					parameter.GetValue( ref value );
					// The property setter also clears StartScript, so the unpacked number replaces
					// any earlier script.
					Start = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Primary.Stop", index ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					StopScript = script;
				}
				else
				{
					double value = Stop.Value;
					parameter.GetValue( ref value );
					Stop = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Primary.Compliance", index ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					ComplianceScript = script;
				}
				else
				{
					double value = Compliance.Value;
					parameter.GetValue( ref value );
					Compliance = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Primary.PowerCompliance", index ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					// The text passes through the same parse check as any assignment, so a string
					// the base class can parse is not kept as a script.
					PowerComplianceScript = script;
				}
				else
				{
					double value = PowerCompliance.Value;
					parameter.GetValue( ref value );
					PowerCompliance = new FullScaleQualifiedDouble( value );
				}
			}
		}

		//
		// Private methods.
		//
		private void
		EvaluateStartScript( IScriptContext context )
		{
			if ( startScript == null ) { return; }
			// The result is written to base.Start so this class's setter does not clear
			// startScript.
			try { base.Start = context.EvaluateAsNumeric( startScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateStopScript( IScriptContext context )
		{
			if ( stopScript == null ) { return; }
			try { base.Stop = context.EvaluateAsNumeric( stopScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateComplianceScript( IScriptContext context )
		{
			if ( complianceScript == null ) { return; }
			try { base.Compliance = context.EvaluateAsNumeric( complianceScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluatePowerComplianceScript( IScriptContext context )
		{
			if ( powerComplianceScript == null ) { return; }
			// The result bypasses the PowerCompliance override, so the stored script survives for
			// the next Evaluate.
			try { base.PowerCompliance = context.EvaluateAsNumeric( powerComplianceScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
	}
}
