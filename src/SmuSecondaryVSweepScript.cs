using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	/// <summary>
	/// Represents scriptable voltage sweep of the secondary sweep; same settings and keys as the
	/// current one.
	/// </summary>
	public class SmuSecondaryVSweepScript : SmuSecondaryISweepScript, ISmuSecondaryVSweepScript
	{
		//
		// Constructors.
		//
		public
		SmuSecondaryVSweepScript( ) : base( )
		{
		}
		protected
		SmuSecondaryVSweepScript( SmuSecondaryVSweepScript x ) : base( x )
		{
		}

		//
		// Public methods.
		//
		public override object
		Clone( )
		{
			return new SmuSecondaryVSweepScript( this );
		}
	}
}
