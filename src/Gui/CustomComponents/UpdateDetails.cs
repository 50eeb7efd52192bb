using Rendavan.Beans;

namespace Rendavan.Gui.CustomComponents
{
	/// <summary>
	/// An update as a row of the windows shows it: what the user chose for it and whether its
	/// properties are shown.
	/// </summary>
	public class UpdateDetails
	{
		/// <summary>
		/// PICKLIST: not chosen; REVIEW: to install; TODEFER: to download only; HIDDEN: declined.
		/// </summary>
		public enum ReviewType { PICKLIST, REVIEW, TODEFER, HIDDEN }

		private Update update;
		private ReviewType type= ReviewType.PICKLIST;
		private bool expanded= false;

		public UpdateDetails(Update update)
		{
			this.update= update;
		}

		public Update Update
		{
			get{return update;}
		}

		public ReviewType Type
		{
			get{return type;}
			set{type= value;}
		}

		public bool Expanded
		{
			get{return expanded;}
			set{expanded= value;}
		}
	}
}
