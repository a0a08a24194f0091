using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	/// <summary>
	/// Represents scriptable voltage sweep of the single-channel primary sweep.
	/// </summary>
	public class SmuPrimaryVSweepScript : SmuVSweepRangeScript, ISmuPrimaryVSweepScript
	{
		//
		// Constructors.
		//
		public
		SmuPrimaryVSweepScript( ) : base( )
		{
		}
		protected
		SmuPrimaryVSweepScript( SmuPrimaryVSweepScript x ) : base( x )
		{
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new SmuPrimaryVSweepScript( this );
		}
		public void
		Pack( IParameterPack package )
		{
			// The single sweep takes index 0.
			Pack( package, 0 );
		}
		public void
		Unpack( IParameterPack package )
		{
			Unpack( package, 0 );
		}
	}
}
