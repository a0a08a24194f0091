/*
 * Adds optional scripts to the base and peak values of an SPGU setup. A non-null script overrides
 * the fixed value: Evaluate computes the script as a number and stores it through base, so the
 * script remains in place. Pack writes the script text or the fixed number at index 0, and Unpack
 * reads a string entry back as a script and any other entry as a fixed value. Assigning Base or
 * Peak through the public property clears its script.
 */
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	[ XmlRoot( "MultiChannelSpguScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo" ) ]
	public class MultiChannelSpguScript : MultiChannelSpguSetupStub, IMultiChannelSpguScript
	{
		//
		// Member variables.
		//
		/// <summary>
		/// Each field's script, when non-null, overrides the fixed value of the matching base
		/// property.
		/// </summary>
		private string baseScript;
		private string peakScript;

		//
		// Constructors.
		//
		public
		MultiChannelSpguScript( ) : base( new NullSetupContext( ) )
		{
			baseScript = null;
			peakScript = null;
		}
		protected
		MultiChannelSpguScript( MultiChannelSpguScript x ) : base( x )
		{
			// Script text is copied along with the base values, so the clone evaluates the same
			// way.
			baseScript = x.baseScript;
			peakScript = x.peakScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IQualifiedDouble
		Base
		{
			get { return base.Base; }
			// A fixed base value replaces any script, so Evaluate will not overwrite it.
			set { base.Base = value; baseScript = null; }
		}
		public string
		BaseScript
		{
			get { return baseScript; }
			// The base value stays as it is until Evaluate computes this script.
			set { baseScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		Peak
		{
			get { return base.Peak; }
			set { base.Peak = value; peakScript = null; }
		}
		public string
		PeakScript
		{
			get { return peakScript; }
			set { peakScript = value; }
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new MultiChannelSpguScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			Throw.ForNull( context );
			// Base is evaluated before peak, so if the base script fails, the peak script is not
			// evaluated.
			EvaluateBaseScript( context );
			EvaluatePeakScript( context );
		}
		/// <summary>
		/// All SPGU parameters go to index 0, so only one set is stored per package.
		/// </summary>
		public void
		Pack( IParameterPack package )
		{
			Throw.ForNull( package );
			// Only one of the two forms is written for each key, and the type of the entry tells
			// Unpack which one it was.
			if ( BaseScript != null )
			{
				package.AddParameter( "Measurement.Spgu.Base", 0, BaseScript );
			}
			else
			{
				package.AddParameter( "Measurement.Spgu.Base", 0, Base.Value );
			}
			if ( PeakScript != null )
			{
				package.AddParameter( "Measurement.Spgu.Peak", 0, PeakScript );
			}
			else
			{
				package.AddParameter( "Measurement.Spgu.Peak", 0, Peak.Value );
			}
		}
		public void
		Unpack( IParameterPack package )
		{
			Throw.ForNull( package );
			Parameter parameter = package.Parameters[ "Measurement.Spgu.Base" ];
			if ( parameter != null )
			{
				string script = null;
				// A script that is still null after GetValue means the entry is read as a number
				// instead.
				parameter.GetValue( ref script );
				if ( script != null )
				{
					BaseScript = script;
				}
				else
				{
					// value is seeded with the current base before GetValue reads into it.
					double value = Base.Value;
					parameter.GetValue( ref value );
					// The public setter also clears baseScript.
					Base = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.Spgu.Peak" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					PeakScript = script;
				}
				else
				{
					double value = Peak.Value;
					parameter.GetValue( ref value );
					Peak = new FullScaleQualifiedDouble( value );
				}
			}
		}

		//
		// Private methods.
		//
		private void
		EvaluateBaseScript( IScriptContext context )
		{
			// With no script, the fixed base is left as it is.
			if ( baseScript == null ) { return; }
			// Storing through base.Base keeps baseScript for later evaluations. A
			// NonNumericScriptException passes to the caller unchanged.
			try { base.Base = context.EvaluateAsNumeric( baseScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluatePeakScript( IScriptContext context )
		{
			if ( peakScript == null ) { return; }
			// Same as the base case: peakScript survives, and a non-numeric result propagates to
			// the caller.
			try { base.Peak = context.EvaluateAsNumeric( peakScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
	}
}
