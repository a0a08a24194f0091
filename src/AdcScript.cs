using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	[ XmlRoot( "AdcScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo" ) ]
	public class AdcScript : AdcSetup, IAdcScript
	{
		//
		// Member variables.
		//
		/// <summary>
		/// Each field's script, when non-null, overrides the fixed value of the matching base
		/// property.
		/// </summary>
		private string modeScript;
		private string coeffScript;

		//
		// Constructors.
		//
		public
		AdcScript( ) : base( new NullSetupContext( ) )
		{
			modeScript = null;
			coeffScript = null;
		}
		protected
		AdcScript( AdcScript x ) : base( x )
		{
			modeScript = x.modeScript;
			coeffScript = x.coeffScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IDescriptor
		Mode
		{
			get { return base.Mode; }
			// The mode is a descriptor from the ADC mode set; setting one clears its script.
			set { base.Mode = value; modeScript = null; }
		}
		public string
		ModeScript
		{
			get { return modeScript; }
			set { modeScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		Coeff
		{
			get { return base.Coeff; }
			set { base.Coeff = value; coeffScript = null; }
		}
		public string
		CoeffScript
		{
			get { return coeffScript; }
			set { coeffScript = value; }
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new AdcScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			Throw.ForNull( context );
			EvaluateModeScript( context );
			EvaluateCoeffScript( context );
		}
		/// <summary>
		/// All ADC parameters go to index 0, so only one set is stored per package.
		/// </summary>
		public void
		Pack( IParameterPack package )
		{
			Throw.ForNull( package );
			if ( ModeScript != null )
			{
				package.AddParameter( "Measurement.Adc.Mode", 0, ModeScript );
			}
			else
			{
				package.AddParameter( "Measurement.Adc.Mode", 0, Mode.ToString( ) );
			}
			if ( CoeffScript != null )
			{
				package.AddParameter( "Measurement.Adc.Coeff", 0, CoeffScript );
			}
			else
			{
				package.AddParameter( "Measurement.Adc.Coeff", 0, Coeff.Value );
			}
		}
		public void
		Unpack( IParameterPack package )
		{
			Throw.ForNull( package );
			// A missing parameter leaves the field unchanged.
			Parameter parameter = package.Parameters[ "Measurement.Adc.Mode" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				// Text that names a member of the mode set becomes a fixed mode, anything else is
				// kept as a script.
				IDescriptor descriptor = AdcMode.FindInSet( script );
				if ( descriptor != null )
				{
					Mode = descriptor;
				}
				else
				{
					ModeScript = script;
				}
			}
			parameter = package.Parameters[ "Measurement.Adc.Coeff" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					CoeffScript = script;
				}
				else
				{
					double value = Coeff.Value;
					parameter.GetValue( ref value );
					Coeff = new FullScaleQualifiedDouble( value );
				}
			}
		}

		//
		// Private methods.
		//
		private void
		EvaluateModeScript( IScriptContext context )
		{
			if ( modeScript == null ) { return; }
			// A name outside the mode set leaves Resolve's UnresolvedDescriptorException to the
			// caller.
			try { base.Mode = DescriptorResolver.Resolve( context.EvaluateAsString( modeScript ), Modes ); }
			catch ( NonStringScriptException ) { throw; }
		}
		private void
		EvaluateCoeffScript( IScriptContext context )
		{
			if ( coeffScript == null ) { return; }
			try { base.Coeff = context.EvaluateAsNumeric( coeffScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
	}
}
