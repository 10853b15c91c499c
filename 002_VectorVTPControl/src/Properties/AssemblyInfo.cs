using System.Runtime.CompilerServices;

// The tests reach the native helpers (NativeInterop) directly.
[assembly: InternalsVisibleTo("Vector.VTP.ControlAPI.Tests")]
