/*
 * Platform service that returns the culture the device is currently using.
 */
using System.Globalization;

namespace IxdeTia.Localization
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
