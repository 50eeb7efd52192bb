namespace Telrevex.ConnectionSettings
{
	/// <summary>
	/// The credentials a server accepted, and whether the user asked to save them.
	/// </summary>
	public class ConnectionSettingsBean
	{
		private string user;
		private string password;
		private bool storeCredentials;

		public ConnectionSettingsBean(string user, string password, bool storeCredentials)
		{
			this.user= user;
			this.password= password;
			this.storeCredentials= storeCredentials;
		}

		public string User
		{
			get { return user; }
		}

		public string Password
		{
			get { return password; }
		}

		public bool StoreCredentials
		{
			get { return storeCredentials; }
		}
	}
}
