using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("braneZa Sdk")]
[assembly: AssemblyDescription("This assembly implements the Communications and Repository classes used by the Sdk")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("braneZa Inc.")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyCopyright("Copyright © braneZa Inc. 2005-2016")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("93DFAB85-0151-48e1-BD08-CD848C5AF861")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyFileVersion("1.1.1.0")]
[assembly: CLSCompliant(true)]
[assembly: InternalsVisibleTo("Sdk.Executable, PublicKey=0024000004800000940000000602000000240000525341310004000001000100351a7734e7aa3612ba1f079a9080063d2860c7164159e8bbb30cc40f161a7b2d8d69ff3c6d60a5aec839248ac21b361b63dc5b470d18aa3e246fea838019c2898b5a9d57544e70c05b9acef0f1ff9260c07a23226edae8fc555fa77c57eb61bd97d038ee3acacc33999d7182237c9ca9cd2c26e2b99be65a3bdd9c33daec261")]
[assembly: InternalsVisibleTo("TorriRa.Sdk.Test, PublicKey=0024000004800000940000000602000000240000525341310004000001000100351a7734e7aa3612ba1f079a9080063d2860c7164159e8bbb30cc40f161a7b2d8d69ff3c6d60a5aec839248ac21b361b63dc5b470d18aa3e246fea838019c2898b5a9d57544e70c05b9acef0f1ff9260c07a23226edae8fc555fa77c57eb61bd97d038ee3acacc33999d7182237c9ca9cd2c26e2b99be65a3bdd9c33daec261")]
[assembly: InternalsVisibleTo("TorriRa.Sdk.ConnectionTest, PublicKey=0024000004800000940000000602000000240000525341310004000001000100351a7734e7aa3612ba1f079a9080063d2860c7164159e8bbb30cc40f161a7b2d8d69ff3c6d60a5aec839248ac21b361b63dc5b470d18aa3e246fea838019c2898b5a9d57544e70c05b9acef0f1ff9260c07a23226edae8fc555fa77c57eb61bd97d038ee3acacc33999d7182237c9ca9cd2c26e2b99be65a3bdd9c33daec261")]
