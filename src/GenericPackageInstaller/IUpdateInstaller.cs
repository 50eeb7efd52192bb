namespace Rendavan.GenericPackageInstaller
{
	/// <summary>
	/// A false result from InstallUpdate reports failure without giving a reason, so callers
	/// needing detail must find it elsewhere.
	/// </summary>
	public interface IUpdateInstaller
	{
		/// <summary>
		/// if the installation was pssible or not
		/// </summary>
		bool InstallUpdate();
	}
}
