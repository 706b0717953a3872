/*
 * Carries a single ApiId value, with no other fields or behaviour.
 */
namespace IxdeTia.DataViews
{
    public class ApiIdView
    {
        public int ApiId { get; set; }
    }
}
