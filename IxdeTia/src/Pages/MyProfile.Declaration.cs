using IxdeTia.UI;

namespace IxdeTia.Pages
{
    public partial class MyProfile : MoonContentPage
    {
    }
}
