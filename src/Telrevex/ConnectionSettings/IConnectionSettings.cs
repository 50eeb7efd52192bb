namespace Telrevex.ConnectionSettings
{
	/// <summary>
	/// Gives the credentials to connect to a URL with.
	/// </summary>
	public interface IConnectionSettings
	{
		ConnectionSettingsBean GetConnectionForURL(string url);
	}
}
