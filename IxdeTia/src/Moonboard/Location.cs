using IxdeTia.Shared;

namespace IxdeTia.Moonboard
{
	/// <summary>
	/// One hold position on the board grid (A1 to K18) with the LED under it. X and Y are set
	/// when the board is laid out; DrawIndex is the position in the snake order the LEDs are
	/// laid out and numbered in.
	/// </summary>
	public class Location
	{
		public Location()
		{
			Led = new RGBPixel { PixelLocation = this };
		}

		/// <summary>
		/// Grid name, e.g. "F7"; moves refer to it by their Description.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Number of the hold screwed on here.
		/// </summary>
		public string Number { get; set; }

		public float X { get; set; }
		public float Y { get; set; }
		public MoveType Type { get; set; }
		public bool IsStart { get; set; }
		public Direction Direction { get; set; }

		/// <summary>
		/// Degrees the hold is turned by.
		/// </summary>
		public float Rotation { get; set; }

		public int DrawIndex { get; set; }
		public RGBPixel Led { get; set; }
	}
}
