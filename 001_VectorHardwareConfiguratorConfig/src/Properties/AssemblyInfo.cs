using System.Runtime.CompilerServices;

// The tests reach the internal selection and validation members that the program's own flow calls.
[assembly: InternalsVisibleTo("Vector.HardwareConfigurator.WPFInterface.Tests")]
