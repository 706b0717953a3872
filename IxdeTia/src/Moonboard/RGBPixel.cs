/*
 * Holds one LED's on/off state and colour, and raises an event when either is set.
 */
using System;
using Xamarin.Forms;

namespace IxdeTia.Moonboard
{
	public class RGBPixel
	{
		bool switchedOn;
		Color color;
		public event EventHandler PixelDidSwitchOn;
		public event EventHandler PixelDidSwitchOff;
		public event EventHandler PixelDidChangeColor;

		public Location PixelLocation { get; set; }
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				// Colour events fire only on an actual change; setting the same colour twice fires
				// once.
				if (color != value)
				{
					color = value;
					PixelDidChangeColor?.Invoke(this, EventArgs.Empty);
				}
			}
		}
		public int Index { get; set; }
		public bool SwitchedOn
		{
			get
			{
				return switchedOn;
			}
			set
			{
				// Every set fires an event, even with no change, so switching off an LED that is
				// already off still raises PixelDidSwitchOff.
				switchedOn = value;
				if (switchedOn)
				{
					PixelDidSwitchOn?.Invoke(this, EventArgs.Empty);
				}
				else
				{
					PixelDidSwitchOff?.Invoke(this, EventArgs.Empty);
				}
			}
		}
	}
}
