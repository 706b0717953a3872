// Stand-in for the Square.Picasso image loader binding: Into shows the placeholder; nothing is fetched.
namespace Square.Picasso
{
    using Android.Content;
    using Android.Widget;

    public class Picasso : Java.Lang.Object
    {
        Picasso() { }

        /// <summary>
        /// A new instance is made on each call, where Picasso's With returns one shared instance.
        /// </summary>
        public static Picasso With(Context context) => new Picasso();

        public RequestCreator Load(string path) => new RequestCreator(path);
    }

    public class RequestCreator : Java.Lang.Object
    {
        internal RequestCreator(string path) { Path = path; }

        internal string Path { get; }
        internal int PlaceholderResId { get; private set; }
        internal int ErrorResId { get; private set; }

        public RequestCreator Placeholder(int placeholderResId) { PlaceholderResId = placeholderResId; return this; }
        public RequestCreator Error(int errorResId) { ErrorResId = errorResId; return this; }
        public RequestCreator NoFade() => this;
        public RequestCreator CenterCrop() => this;
        public RequestCreator Fit() => this;

        public void Into(ImageView target)
        {
            if (PlaceholderResId != 0) target.SetImageResource(PlaceholderResId);
        }
    }
}
