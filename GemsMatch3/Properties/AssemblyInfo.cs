using System.Runtime.CompilerServices;

// The game's classes are internal; the host program and the tests reach them.
[assembly: InternalsVisibleTo("GemsMatch3Host")]
[assembly: InternalsVisibleTo("GemsMatch3.Tests")]
