using System.Collections.Generic;
using System.Linq;
using IxdeTia.DataViews;

namespace IxdeTia.Moonboard
{
	/// <summary>
	/// The board locations of one hold layout and its hold sets, built from the location views the
	/// repository returns. Each gets its draw index and LED index from its grid name.
	/// </summary>
	public class Locations : List<Location>
	{
		/// <summary>
		/// Rows in a column, 1 at the bottom to 18 at the top.
		/// </summary>
		public const int Rows = 18;

		public Locations(IEnumerable<LocationView> views)
		{
			if (views != null)
			{
				AddRange(views.Select(FromView));
			}
		}

		static Location FromView(LocationView view)
		{
			var location = new Location
			{
				Name = view.Description,
				Number = view.HoldNumber,
				Direction = view.Direction,
				Rotation = view.Rotation,
				DrawIndex = ToDrawIndex(view.Description)
			};
			location.Led.Index = location.DrawIndex;
			return location;
		}

		/// <summary>
		/// Columns are walked from A, even ones (A, C, ...) upward from row 1 and odd ones (B,
		/// D, ...) downward from row 18, 18 LEDs each: A1 is 0, A18 17, B18 18, B1 35, C1 36.
		/// </summary>
		public static int ToDrawIndex(string name)
		{
			int column = char.ToUpperInvariant(name[0]) - 'A';
			int row = int.Parse(name.Substring(1));
			return column * Rows + (column % 2 == 0 ? row - 1 : Rows - row);
		}
	}
}
