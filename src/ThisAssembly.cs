using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.4.255.64262")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The version of the assembly
    /// </summary>
    internal const string AssemblyVersion = "1.21.18.1067";

    /// <summary>
    /// The version of the assembly file
    /// </summary>
    internal const string AssemblyFileVersion = "1.21.18.1067";

    /// <summary>
    /// The configuration of the assembly
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The informational version of the assembly
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.21.18+2b04df4a48";

    /// <summary>
    /// The name of the project that output this assembly
    /// </summary>
    internal const string AssemblyName = "Resto.Front.Api.LorraNix";

    /// <summary>
    /// The name of the assembly without the version
    /// </summary>
    internal const string AssemblyTitle = "Resto.Front.Api.LorraNix";

    /// <summary>
    /// Indicates whether the assembly was built from a public release
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// Indicates whether the assembly was built from a prerelease
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// The root namespace for the project that this assembly was built from (if any)
    /// </summary>
    internal const string RootNamespace = "Resto.Front.Api.LorraNix";

    /// <summary>
    /// The commit id for the source used to build the assembly
    /// </summary>
    internal const string GitCommitId = "2b04df4a481aa7f36755a43672fb2b6919ea58f2";

    /// <summary>
    /// The commit date/time for the source used to build the assembly
    /// </summary>
    internal static readonly DateTime GitCommitDate = new DateTime(637782956340000000L, DateTimeKind.Utc);
}
