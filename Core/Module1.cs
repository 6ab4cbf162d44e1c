/// <summary>
/// Internal class whose static Initialize method has an empty body and does nothing.
/// </summary>
internal class Module1 {

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Initialize() {
    }
}
