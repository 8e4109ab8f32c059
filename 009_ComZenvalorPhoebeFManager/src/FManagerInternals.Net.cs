using System.Runtime.CompilerServices;

// The tests build fresh stores to read the files back as after a restart.
[assembly: InternalsVisibleTo("Phoebe.Tests")]
