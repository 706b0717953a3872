/*
 * Platform loading indicator that can be shown and hidden and has settable text.
 */
namespace IxdeTia
{
    public interface ILoading
    {
        void Show();
        void Hide();

        string Text { get; set; }
    }
}
