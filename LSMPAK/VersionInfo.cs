/// <summary>
/// Holds a version string as a compile-time constant for internal use.
/// </summary>
internal class VersionInfo
{
	/// <summary>
	/// As a const, its value is compiled into each referencing call site.
	/// </summary>
	internal const string Version = "20213.757";
}
