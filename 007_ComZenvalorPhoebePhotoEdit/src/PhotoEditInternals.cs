using System.Runtime.CompilerServices;

// The edit overlay (Phoebe.exe) builds the pixel effects; the tests run them.
[assembly: InternalsVisibleTo("Phoebe")]
[assembly: InternalsVisibleTo("Phoebe.Tests")]
