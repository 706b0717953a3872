/*
 * Kinds of entries in a menu list: menu item, separator or header.
 */
namespace IxdeTia.Masters
{
    public enum ItemType { MenuItem, Seperator, Header }
}
