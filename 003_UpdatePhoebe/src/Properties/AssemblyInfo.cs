using System.Runtime.CompilerServices;

// The tests reach UpdateProcess and PhoebeGlobalUtil, which are internal.
[assembly: InternalsVisibleTo("Phoebe.Tests")]
