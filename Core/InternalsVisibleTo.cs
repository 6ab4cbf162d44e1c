// The start of the wind manager reads the switches that Args keeps internal.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("SesamWindManager")]
