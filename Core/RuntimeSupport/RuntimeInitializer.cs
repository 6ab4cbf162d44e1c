/*
 * Declares an internal class with a static initialized flag, an empty static Initialize method and
 * an empty public constructor.
 */
namespace RuntimeSupport
{
	using System.Runtime.CompilerServices;
	
	
	internal class RuntimeInitializer
	{
		private static bool initialized;
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RuntimeInitializer()
		{
		}
	}
}
