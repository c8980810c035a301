using System.Reflection;

// Information about this assembly is defined by the following attributes.
// Change them to the values specific to your project.

#if WINDOWS_UWP
[assembly: AssemblyTitle("PelviDor.Mobile.Libraries.Interfaces UWP")]
#elif __IOS__
[assembly: AssemblyTitle("PelviDor.Mobile.Libraries.Interfaces iOS")]
#elif __ANDROID__
[assembly: AssemblyTitle("PelviDor.Mobile.Libraries.Interfaces Android")]
#else
[assembly: AssemblyTitle("PelviDor.Mobile.Libraries.Interfaces")]
#endif

[assembly: AssemblyDescription("PelviDor.Mobile.Libraries.Interfaces.ApplicationDescription")]
[assembly: AssemblyConfiguration("PelviDor.Mobile.Libraries.Interfaces.ApplicationConfiguration")]
[assembly: AssemblyCompany("Melriria SL")]
[assembly: AssemblyProduct("PelviDor.Mobile.Libraries.Interfaces")]
[assembly: AssemblyCopyright("PelviDor.Mobile.Libraries.Interfaces © Melriria SL. All rights reserved.")]
[assembly: AssemblyTrademark("PelviDor.Mobile.Libraries.Interfaces")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0.0")]
