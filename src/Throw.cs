/*
 * Static argument guards that throw ArgumentNullException for a null argument and
 * ArgumentException for a failed check, with no message or parameter name.
 */
using System;

using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
	public class Throw
	{
		public static void
		ForNotBindable( ModuleBinding binding )
		{
			ForNull( binding );
			if ( !( binding.IsBindable ) ) { throw new ArgumentException( ); }
		}
		public static void
		ForNotBindableItem( ModuleBinding[ ] array )
		{
			ForNull( array );
			// A null element surfaces as ArgumentException; only a null array itself gives
			// ArgumentNullException.
			try { foreach ( ModuleBinding item in array ) { ForNotBindable( item ); } }
			catch ( ArgumentNullException ) { throw new ArgumentException( ); }
		}
		public static void
		ForNull( object x )
		{
			if ( x == null ) { throw new ArgumentNullException( ); }
		}
		public static void
		ForNullItem( Array array )
		{
			ForNull( array );
			try { foreach ( object item in array ) { ForNull( item ); } }
			catch ( ArgumentNullException ) { throw new ArgumentException( ); }
		}
		public static void
		ForNullArgs( params object[ ] objs )
		{
			// A null params array passes silently, but a null element throws ArgumentNullException
			// unconverted.
			if ( objs == null ) { return; }
			foreach ( object item in objs ) { ForNull( item ); }
		}
	}
}
