// Stand-in for Xamarin.Essentials' TextToSpeech (its netstandard build only throws): there is no
// speech engine here, so it prints the text it would speak.
namespace Xamarin.Essentials
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class TextToSpeech
    {
        public static Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            Console.WriteLine("TextToSpeech: " + text);
            return Task.CompletedTask;
        }
    }
}
