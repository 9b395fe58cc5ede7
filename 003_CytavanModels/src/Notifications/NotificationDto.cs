namespace Cytavan.Models.Notifications;

/// <summary>A notice for the user: sticky ones stay on top, the rest are grouped by Date.</summary>
public class NotificationDto
{
    public long Id { get; set; }
    public string? Header { get; set; }
    public string? Content { get; set; }
    public string? Href { get; set; }
    public string? HrefTarget { get; set; }
    public string? ImageUri { get; set; }
    public DateTime Date { get; set; }
    public bool IsSticky { get; set; }
}
