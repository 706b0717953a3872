/*
 * Plays two bundled WAV clips through Android MediaPlayer and is registered as the Xamarin.Forms
 * dependency for IMoonMedia. Initialize loads and prepares both players, and the play methods only
 * start them, so Initialize must run first.
 */
using Android.App;
using Android.Media;
using Android.Util;
using IxdeTia.Audio;
using IxdeTia.Extensions;
using IxdeTia.Media;

[assembly: Xamarin.Forms.Dependency(typeof(Media))]
namespace IxdeTia.Audio
{
	public class Media : IMoonMedia
	{
		MediaPlayer beepPlayer;
		MediaPlayer endBeepPlayer;

		public void Initialize()
		{
			// A player is built only while its field is null, so repeated Initialize calls reuse
			// the prepared players; the offset and length limit playback to the asset's own bytes.
			if (beepPlayer.IsNull())
			{
				beepPlayer = new MediaPlayer();
				var assetFd = Application.Context.Assets.OpenFd("beep.wav");
				beepPlayer.SetDataSource(assetFd.FileDescriptor, assetFd.StartOffset, assetFd.Length);
				beepPlayer.Prepare(); //preload the data
			}

			if (endBeepPlayer.IsNull())
			{
				endBeepPlayer = new MediaPlayer();
				var assetFd = Application.Context.Assets.OpenFd("endbeep.wav");
				endBeepPlayer.SetDataSource(assetFd.FileDescriptor, assetFd.StartOffset, assetFd.Length);
				endBeepPlayer.Prepare(); //preload the data
			}
		}

		public void PlayBeep()
		{
			beepPlayer.Start();
		}

		public void PlayEndBeep()
		{
			endBeepPlayer.Start();
		}
	}
}
