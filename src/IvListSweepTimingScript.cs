/*
 * Adds optional scripts to the hold and delay timing values of an IV list sweep. A non-null script
 * stands in place of the fixed value: Evaluate computes it as a number and writes it to the base
 * property. Pack writes either the script text or the fixed number, always at index 0. Unpack
 * turns a string entry back into a script and any other entry into a fixed value. Setting Hold or
 * Delay through the public property clears its script, while evaluation writes through base, so
 * the script is kept for later evaluations.
 */
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	[ XmlRoot( "IvListSweepTimingScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo" ) ]
	public class IvListSweepTimingScript : IvListSweepTimingSetup, IIvListSweepTimingScript
	{
		//
		// Member variables.
		//
		/// <summary>
		/// Each field's script, when non-null, overrides the fixed value of the matching base
		/// property.
		/// </summary>
		private string holdScript;
		private string delayScript;

		//
		// Constructors.
		//
		public
		IvListSweepTimingScript( ) : base( new NullSetupContext( ) )
		{
			holdScript = null;
			delayScript = null;
		}
		protected
		IvListSweepTimingScript( IvListSweepTimingScript x ) : base( x )
		{
			// A copy keeps the script text as well as the base values, so it can be evaluated on
			// its own.
			holdScript = x.holdScript;
			delayScript = x.delayScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IQualifiedDouble
		Hold
		{
			get { return base.Hold; }
			// Assigning a fixed hold drops any script, so a stale script cannot overwrite it at
			// the next Evaluate.
			set { base.Hold = value; holdScript = null; }
		}
		public string
		HoldScript
		{
			get { return holdScript; }
			// Setting a script leaves the current hold unchanged until Evaluate runs.
			set { holdScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		Delay
		{
			get { return base.Delay; }
			set { base.Delay = value; delayScript = null; }
		}
		public string
		DelayScript
		{
			get { return delayScript; }
			set { delayScript = value; }
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new IvListSweepTimingScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			Throw.ForNull( context );
			// Hold is evaluated first, so if its script fails, the delay script is never
			// evaluated.
			EvaluateHoldScript( context );
			EvaluateDelayScript( context );
		}
		/// <summary>
		/// All timing parameters go to index 0, so only one set is stored per package.
		/// </summary>
		public void
		Pack( IParameterPack package )
		{
			Throw.ForNull( package );
			// The script text takes the place of the number, and Unpack tells the two apart by
			// whether the entry reads back as a string.
			if ( HoldScript != null )
			{
				package.AddParameter( "Measurement.Timing.Hold", 0, HoldScript );
			}
			else
			{
				package.AddParameter( "Measurement.Timing.Hold", 0, Hold.Value );
			}
			if ( DelayScript != null )
			{
				package.AddParameter( "Measurement.Timing.Delay", 0, DelayScript );
			}
			else
			{
				package.AddParameter( "Measurement.Timing.Delay", 0, Delay.Value );
			}
		}
		public void
		Unpack( IParameterPack package )
		{
			Throw.ForNull( package );
			Parameter parameter = package.Parameters[ "Measurement.Timing.Hold" ];
			if ( parameter != null )
			{
				string script = null;
				// When script is still null after GetValue, the entry is read as a number instead.
				parameter.GetValue( ref script );
				if ( script != null )
				{
					HoldScript = script;
				}
				else
				{
					// value is seeded with the current hold before GetValue reads into it.
					double value = Hold.Value;
					parameter.GetValue( ref value );
					// Going through the public setter also clears holdScript.
					Hold = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Timing.Delay" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					DelayScript = script;
				}
				else
				{
					double value = Delay.Value;
					parameter.GetValue( ref value );
					Delay = new FullScaleQualifiedDouble( value );
				}
			}
		}

		//
		// Private methods.
		//
		private void
		EvaluateHoldScript( IScriptContext context )
		{
			// With no script, the fixed hold is left as it is.
			if ( holdScript == null ) { return; }
			// Writing base.Hold instead of Hold keeps holdScript, so it can be evaluated again. A
			// NonNumericScriptException passes to the caller unchanged.
			try { base.Hold = context.EvaluateAsNumeric( holdScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateDelayScript( IScriptContext context )
		{
			if ( delayScript == null ) { return; }
			try { base.Delay = context.EvaluateAsNumeric( delayScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
	}
}
