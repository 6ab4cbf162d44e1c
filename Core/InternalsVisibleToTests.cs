// The tests reach the internal rules of the parts (e.g. 041's licence expiry checks, marked internal for tests).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
