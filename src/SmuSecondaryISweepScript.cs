/*
 * Holds the start, stop and compliance of a secondary current sweep, each either as a number kept
 * in the base class or as a script string that takes its place. Setting a number through Start,
 * Stop or Compliance clears the matching script, while setting a script leaves the number as it
 * is. Evaluate runs each non-null script through the script context and writes the result into the
 * base property directly, so the script stays for the next evaluation. Pack writes one parameter
 * per field at index 0, and Unpack reads the three back in the same order, each field on its own.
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
	/// Represents scriptable current sweep of the secondary sweep.
	/// </summary>
	public class SmuSecondaryISweepScript : SmuSweepRangeSetup, ISmuSecondaryISweepScript
	{
		//
		// Member variables.
		//
		private string startScript;
		private string stopScript;
		private string complianceScript;

		//
		// Constructors.
		//
		public
		SmuSecondaryISweepScript( ) : base( )
		{
			// With no scripts set, Pack sends the numbers held by the base class until a script is
			// assigned.
			startScript = null;
			stopScript = null;
			complianceScript = null;
		}
		protected
		SmuSecondaryISweepScript( SmuSecondaryISweepScript x ) : base( x )
		{
			// Strings are immutable, so sharing the script references between the copy and the
			// original is enough.
			startScript = x.startScript;
			stopScript = x.stopScript;
			complianceScript = x.complianceScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IQualifiedDouble
		Start
		{
			get { return base.Start; }
			// Clearing the script here lets a number set later win over an earlier script; the
			// private evaluate helpers write base.Start instead, so an evaluated script is kept.
			set { base.Start = value; StartScript = null; }
		}
		public string
		StartScript
		{
			get { return startScript; }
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

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new SmuSecondaryISweepScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			Throw.ForNull( context );
			// Runs start, stop, then compliance; if one script throws, the fields before it keep
			// their new values and those after it keep their old ones.
			EvaluateStartScript( context );
			EvaluateStopScript( context );
			EvaluateComplianceScript( context );
		}
		public void
		Pack( IParameterPack package )
		{
			Throw.ForNull( package );
			// Each field is packed either as its script text or as its number, never both, under
			// the same key at index 0.
			if ( StartScript != null )
			{
				package.AddParameter( "Measurement.Secondary.Start", 0, StartScript );
			}
			else
			{
				package.AddParameter( "Measurement.Secondary.Start", 0, Start.Value );
			}
			if ( StopScript != null )
			{
				package.AddParameter( "Measurement.Secondary.Stop", 0, StopScript );
			}
			else
			{
				package.AddParameter( "Measurement.Secondary.Stop", 0, Stop.Value );
			}
			if ( ComplianceScript != null )
			{
				package.AddParameter( "Measurement.Secondary.Compliance", 0, ComplianceScript );
			}
			else
			{
				package.AddParameter( "Measurement.Secondary.Compliance", 0, Compliance.Value );
			}
		}
		public void
		Unpack( IParameterPack package )
		{
			Throw.ForNull( package );
			// A key missing from the package leaves that field as it was, so a package holding
			// only some keys changes only those fields.
			Parameter parameter = package.Parameters[ "Measurement.Secondary.Start", 0 ];
			if ( parameter != null )
			{
				string script = null;
				// A non-null string from GetValue is taken as a script entry; only otherwise is
				// the number read.
				parameter.GetValue( ref script );
				if ( script != null )
				{
					StartScript = script;
				}
				else
				{
					// The value starts as the current number, so if GetValue leaves it unchanged,
					// Start keeps that number: for example, 1.0e-3 stays 1.0e-3. It is rewrapped
					// as a FullScaleQualifiedDouble, and the setter clears any start script.
					double value = Start.Value;
					parameter.GetValue( ref value );
					Start = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Secondary.Stop", 0 ];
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
			parameter = package.Parameters[ "Measurement.Secondary.Compliance", 0 ];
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
		}

		//
		// Private methods.
		//
		private void
		EvaluateStartScript( IScriptContext context )
		{
			if ( startScript == null ) { return; }
			// Assigning base.Start skips the override's setter, so startScript is not cleared by
			// its own evaluation.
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
	}
}
