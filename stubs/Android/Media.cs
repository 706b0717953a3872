// Stand-in for Mono.Android's Android.Media namespace: the player keeps its state and plays nothing.
namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        bool hasDataSource;
        bool prepared;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            if (hasDataSource) throw new Java.Lang.IllegalStateException();
            hasDataSource = true;
        }

        public void Prepare()
        {
            if (!hasDataSource) throw new Java.Lang.IllegalStateException();
            prepared = true;
        }

        /// <summary>
        /// Plays no sound, unlike Android's MediaPlayer, which starts playback here.
        /// </summary>
        public void Start()
        {
            if (!prepared) throw new Java.Lang.IllegalStateException();
        }
    }
}
