/*
 * Username and Content are required at construction; AvatarUri is optional.
 */
namespace Cytavan.Models.Game;

public class GameTestimonialDto
{
    public required string Username { get; set; }
    public string AvatarUri { get; set; }
    public required string Content { get; set; }
}
