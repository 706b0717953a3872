using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xunit;

namespace IxdeTia.Droid.Tests
{
    public class HostCommandTests
    {
        static string Do(string command) => AndroidHost.Run(() => AndroidHost.Host.Execute(command));

        // The row of the shown list whose text is given, as "show" numbers it.
        static string RowOf(string list, string text) =>
            Regex.Match(Do("show"), $@"list {list}:[^\n]*(\n    .*)*?\n    \[(\d+)\] {Regex.Escape(text)}\n").Groups[2].Value;

        [Fact]
        public void TypedTextStaysAndLongPressesAndNativeRowButtonsReachTheApp()
        {
            AndroidHost.Run(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync());
            Do("tap START CLIMBING!");
            Do("wait 1");
            Assert.Contains("Set by setter | Graded 6B+", Do("hold LstVwProblems 0"));
            Assert.Equal("closed the context menu", Do("answer cancel"));
            // The add-to-list button the problem's native row carries opens MY LISTS.
            Assert.Contains("addButton", Do("row LstVwProblems 0 #1"));
            Assert.Contains("page MyLists", Do("show"));

            Do("menu");
            Do("row list " + RowOf("list", "GENERAL"));
            Do("type #1 7");
            // The field loses the focus after the keyboard's done key, and only then keeps the text.
            Assert.Equal(7, AndroidHost.Run(() => App.Settings.BluetoothTimeout));
        }
    }
}
