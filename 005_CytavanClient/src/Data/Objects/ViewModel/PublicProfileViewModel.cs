/*
 * Holds avatar file data for the public profile as a string.
 */
namespace Cytavan.Client.Data.Objects.ViewModel
{
    public class PublicProfileViewModel
    {
        public string AvatarFileData { get; set; }
    }
}
