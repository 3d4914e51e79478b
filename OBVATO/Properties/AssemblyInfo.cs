using System.Reflection;
using System.Runtime.InteropServices;

// The OBVATO assembly's identity. Its Guid is part of the keys that protect the passwords the program
// stores (CorePasswordEncryptor and the modules' own encryptors read it).
[assembly: AssemblyTitle("OBVATO")]
[assembly: AssemblyProduct("OBVATO")]
[assembly: ComVisible(false)]
[assembly: Guid("6b664cd2-cff4-460b-84fd-b31b94b21f92")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
