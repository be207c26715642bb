/*
 * Holds one trimmed English string per row and exposes it as a single column, reached by index 0
 * or the column id "_English".
 */
using System;
using Google2u;


namespace Google2u
{
	[Serializable()]
	public class InterfaceNameDBRow: IGoogle2uRow
	{
		public string _English;


		public InterfaceNameDBRow(string __STRING_ID, string __English) {
		
			// Trimming happens once here, so every getter returns trimmed text; a null argument
			// throws.
			this._English = __English.Trim();
		}

		public int Length {
			get {
				return 1;
			}
		}

		public string this[int i] {
			get {
				return this.GetStringDataByIndex(i);
			}
		}

		public string GetStringDataByIndex(int index)
		{
			var str = String.Empty;
			switch (index)
			{
				case 0:
				str = this._English.ToString();
				break;
				// Any index other than 0, including negatives, yields an empty string rather than
				// an exception.
				default:
				break;
			}
			return str;
		}

		public string GetStringData(string colID)
		{
			var str = String.Empty;
			switch (colID)
			{
				case "_English":
				str = this._English.ToString();
				break;
				default:
				break;
			}
			return str;
		}

		public override string ToString() {

			var str = String.Empty;
			str += "{_English : " + this._English.ToString() + "} ";

			return str;
		}
	}

}
