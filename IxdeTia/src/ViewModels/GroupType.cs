/*
 * Membership states a user can have in a group, including none.
 */
namespace IxdeTia.ViewModels
{
    public enum GroupType { None, Approved, Pending, Blocked }

}
