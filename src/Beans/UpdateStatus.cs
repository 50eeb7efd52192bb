namespace Rendavan.Beans {

	/// <summary>
	/// The states of an update, from a candidate found on the repository to its install result.
	/// </summary>
	public enum UpdateStatus {
		CANDIDATE, NEW, PICK_LIST, DECLINED, DEFERRED, EXPIRED, NOT_SUPPORTED,
		INSTALL_PENDING, INSTALL_SUCCESSFUL, INSTALL_FAILED, INSTALL_AFTER_REBOOT
	}
}
