/*
 * Holds wait-time settings for a source side and a monitor side, each with a coefficient, an
 * offset and a state. Every setting is either a concrete value kept by the base setup or a script
 * string still to be evaluated. Assigning a value through a public override drops its script.
 * Evaluate computes the scripts through an IScriptContext and writes the results straight into the
 * base, so the scripts survive. The states are descriptors chosen from Switch.Set rather than
 * numbers: they are resolved from script text by DescriptorResolver and written to the package as
 * text. Pack and Unpack move all six settings through an IParameterPack under fixed keys at index
 * 0.
 */
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	[ XmlRoot( "WaitTimeScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo" ) ]
	public class WaitTimeScript : WaitTimeSetup, IWaitTimeScript
	{
		//
		// Member variables.
		//
		private string sourceCoeffScript;
		private string sourceOffsetScript;
		private string sourceStatScript;
		private string monitorCoeffScript;
		private string monitorOffsetScript;
		private string monitorStatScript;

		//
		// Constructors.
		//
		public
		WaitTimeScript( ) : base( new NullSetupContext( ) )
		{
			// Starts with no scripts, so all six settings begin as values of the base setup built
			// on a NullSetupContext.
			sourceCoeffScript = null;
			sourceOffsetScript = null;
			sourceStatScript = null;
			monitorCoeffScript = null;
			monitorOffsetScript = null;
			monitorStatScript = null;
		}
		protected
		WaitTimeScript( WaitTimeScript x ) : base( x )
		{
			// Copies the six script strings after the base copy constructor runs; Clone relies on
			// this.
			sourceCoeffScript = x.sourceCoeffScript;
			sourceOffsetScript = x.sourceOffsetScript;
			sourceStatScript = x.sourceStatScript;
			monitorCoeffScript = x.monitorCoeffScript;
			monitorOffsetScript = x.monitorOffsetScript;
			monitorStatScript = x.monitorStatScript;
		}

		//
		// Public properties.
		//
		[ XmlIgnore ]
		public override IQualifiedDouble
		SourceCoeff
		{
			get { return base.SourceCoeff; }
			// Assigning a value clears the matching script field directly, and the other five
			// value overrides follow the same pattern; XmlIgnore excludes these overrides from XML
			// serialization, while the public script string properties carry no such attribute.
			set { base.SourceCoeff = value; sourceCoeffScript = null; }
		}
		public string
		SourceCoeffScript
		{
			get { return sourceCoeffScript; }
			// Setting a script leaves base.SourceCoeff untouched; it only takes effect on the next
			// Evaluate.
			set { sourceCoeffScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		SourceOffset
		{
			get { return base.SourceOffset; }
			set { base.SourceOffset = value; sourceOffsetScript = null; }
		}
		public string
		SourceOffsetScript
		{
			get { return sourceOffsetScript; }
			set { sourceOffsetScript = value; }
		}
		[ XmlIgnore ]
		public override IDescriptor
		SourceStat
		{
			get { return base.SourceStat; }
			set { base.SourceStat = value; sourceStatScript = null; }
		}
		public string
		SourceStatScript
		{
			get { return sourceStatScript; }
			set { sourceStatScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		MonitorCoeff
		{
			get { return base.MonitorCoeff; }
			set { base.MonitorCoeff = value; monitorCoeffScript = null; }
		}
		public string
		MonitorCoeffScript
		{
			get { return monitorCoeffScript; }
			set { monitorCoeffScript = value; }
		}
		[ XmlIgnore ]
		public override IQualifiedDouble
		MonitorOffset
		{
			get { return base.MonitorOffset; }
			set { base.MonitorOffset = value; monitorOffsetScript = null; }
		}
		public string
		MonitorOffsetScript
		{
			get { return monitorOffsetScript; }
			set { monitorOffsetScript = value; }
		}
		[ XmlIgnore ]
		public override IDescriptor
		MonitorStat
		{
			get { return base.MonitorStat; }
			set { base.MonitorStat = value; monitorStatScript = null; }
		}
		public string
		MonitorStatScript
		{
			get { return monitorStatScript; }
			set { monitorStatScript = value; }
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new WaitTimeScript( this );
		}
		public void
		Evaluate( IScriptContext context )
		{
			// Runs the six evaluations in the order source coeff, offset, state, then monitor
			// coeff, offset, state; the first failure stops the remainder, leaving earlier results
			// already written.
			Throw.ForNull( context );
			EvaluateSourceCoeffScript( context );
			EvaluateSourceOffsetScript( context );
			EvaluateSourceStatScript( context );
			EvaluateMonitorCoeffScript( context );
			EvaluateMonitorOffsetScript( context );
			EvaluateMonitorStatScript( context );
		}
		public void
		Pack( IParameterPack package )
		{
			Throw.ForNull( package );
			// Every entry goes to index 0; each key carries the script text if one is set,
			// otherwise the current value.
			if ( SourceCoeffScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Source.Coeff", 0, SourceCoeffScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Source.Coeff", 0, SourceCoeff.Value );
			}
			if ( SourceOffsetScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Source.Offset", 0, SourceOffsetScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Source.Offset", 0, SourceOffset.Value );
			}
			// With no script the state is sent as its descriptor's ToString text, which Unpack
			// looks up again with Switch.FindInSet.
			if ( SourceStatScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Source.State", 0, SourceStatScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Source.State", 0, SourceStat.ToString( ) );
			}
			if ( MonitorCoeffScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.Coeff", 0, MonitorCoeffScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.Coeff", 0, MonitorCoeff.Value );
			}
			if ( MonitorOffsetScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.Offset", 0, MonitorOffsetScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.Offset", 0, MonitorOffset.Value );
			}
			if ( MonitorStatScript != null )
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.State", 0, MonitorStatScript );
			}
			else
			{
				package.AddParameter( "Measurement.WaitTime.Monitor.State", 0, MonitorStat.ToString( ) );
			}
		}
		public void
		Unpack( IParameterPack package )
		{
			Throw.ForNull( package );
			// Keys are read without an index. A missing key leaves the setting as it is. A string
			// becomes the script with the value untouched. Otherwise a number, read into a
			// variable seeded with the current value, is assigned through the public setter and
			// drops the script.
			Parameter parameter = package.Parameters[ "Measurement.WaitTime.Source.Coeff" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					SourceCoeffScript = script;
				}
				else
				{
					double value = SourceCoeff.Value;
					parameter.GetValue( ref value );
					SourceCoeff = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.WaitTime.Source.Offset" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					SourceOffsetScript = script;
				}
				else
				{
					double value = SourceOffset.Value;
					parameter.GetValue( ref value );
					SourceOffset = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.WaitTime.Source.State" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				// The state text is matched against Switch.Set first: a match becomes the
				// descriptor and clears the script, and any other text is kept as a script to be
				// resolved at Evaluate time.
				IDescriptor descriptor = Switch.FindInSet( script );
				if ( descriptor != null )
				{
					SourceStat = descriptor;
				}
				else
				{
					SourceStatScript = script;
				}
			}
			parameter = package.Parameters[ "Measurement.WaitTime.Monitor.Coeff" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					MonitorCoeffScript = script;
				}
				else
				{
					double value = MonitorCoeff.Value;
					parameter.GetValue( ref value );
					MonitorCoeff = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.WaitTime.Monitor.Offset" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				if ( script != null )
				{
					MonitorOffsetScript = script;
				}
				else
				{
					double value = MonitorOffset.Value;
					parameter.GetValue( ref value );
					MonitorOffset = new FullScaleQualifiedDouble( value );
				}
			}
			parameter = package.Parameters[ "Measurement.WaitTime.Monitor.State" ];
			if ( parameter != null )
			{
				string script = null;
				parameter.GetValue( ref script );
				IDescriptor descriptor = Switch.FindInSet( script );
				if ( descriptor != null )
				{
					MonitorStat = descriptor;
				}
				else
				{
					MonitorStatScript = script;
				}
			}
		}

		//
		// Private methods.
		//
		private void
		EvaluateSourceCoeffScript( IScriptContext context )
		{
			if ( sourceCoeffScript == null ) { return; }
			// Writing to base.SourceCoeff rather than the override keeps the script, so Evaluate
			// can be run again against a different context.
			try { base.SourceCoeff = context.EvaluateAsNumeric( sourceCoeffScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateSourceOffsetScript( IScriptContext context )
		{
			if ( sourceOffsetScript == null ) { return; }
			try { base.SourceOffset = context.EvaluateAsNumeric( sourceOffsetScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateSourceStatScript( IScriptContext context )
		{
			if ( sourceStatScript == null ) { return; }
			// The script must yield text that DescriptorResolver.Resolve can match in Switch.Set;
			// text it cannot match is reported as SrcWaitStatOutOfOptionsException carrying the
			// rejected value and the allowed set.
			try { base.SourceStat = DescriptorResolver.Resolve( context.EvaluateAsString( sourceStatScript ), Switch.Set ); }
			catch ( NonStringScriptException ) { throw; }
			catch ( UnresolvedDescriptorException ex ) { throw new SrcWaitStatOutOfOptionsException( ex.Value, Switch.Set ); }
		}
		private void
		EvaluateMonitorCoeffScript( IScriptContext context )
		{
			if ( monitorCoeffScript == null ) { return; }
			try { base.MonitorCoeff = context.EvaluateAsNumeric( monitorCoeffScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateMonitorOffsetScript( IScriptContext context )
		{
			if ( monitorOffsetScript == null ) { return; }
			try { base.MonitorOffset = context.EvaluateAsNumeric( monitorOffsetScript ); }
			catch ( NonNumericScriptException ) { throw; }
		}
		private void
		EvaluateMonitorStatScript( IScriptContext context )
		{
			if ( monitorStatScript == null ) { return; }
			// Same as the source state, but unmatched text raises
			// MntWaitStatOutOfOptionsException, so the two sides raise different exception types.
			try { base.MonitorStat = DescriptorResolver.Resolve( context.EvaluateAsString( monitorStatScript ), Switch.Set ); }
			catch ( NonStringScriptException ) { throw; }
			catch ( UnresolvedDescriptorException ex ) { throw new MntWaitStatOutOfOptionsException( ex.Value, Switch.Set ); }
		}
	}
}
