/*
 * Static limits and ids grouped under TicketConstants: three numeric field ids, a role name,
 * allowed attachment extensions, attachment count and size caps, subject length bounds and one
 * content string.
 */
namespace Cytavan.Models.Constants;

public static class TicketConstants
{
    public static readonly long GameTitleFieldId = 5088481324317;
    public static readonly long NotificationsFieldId = 5088537533213;
    public static readonly long TicketTypeFieldId = 4998995150237;
    
    public static readonly string EndUserRole = "end-user";
    
    /// <summary>
    /// A plain Contains check on this list is case-sensitive, so ".PNG" would not match ".png".
    /// </summary>
    public static readonly List<String> AttachmentAllowedExtensions = new()
    {
        ".txt", ".png", ".jpg", ".jpeg", ".zip", ".rar", ".pdf", ".log"
    };
    
    public static readonly int MaxNumberOfAttachments = 5;
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes.
    /// </summary>
    public static readonly long MaxAttachmentSize = 10 * 1024 * 1024;

    public static readonly int MinSubjectLength = 1;
    public static readonly int MaxSubjectLength = 64;
    
    /// <summary>
    /// Markup of an empty paragraph that holds only a line break.
    /// </summary>
    public static readonly string InvalidTicketContent = "<p><br></p>";
}
