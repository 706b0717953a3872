/*
 * Profile data for a signed-in user: name, id, picture url and email.
 */
namespace IxdeTia.Social
{
    public interface IUserProfile
    {
        string ProfileName { get; set; }
        string UserId { get; set; }
        string ProfilePictureUrl { get; set; }
        string Email { get; set; }
    }
}
