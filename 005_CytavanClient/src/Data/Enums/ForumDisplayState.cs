namespace Cytavan.Client.Data.Enums;

/// <summary>
/// Defines the states of the forum component of the client.
/// </summary>
public enum ForumDisplayState
{
    /// <summary>
    /// Displays the forum threads. Used as default state.
    /// </summary>
    Threads,

    /// <summary>
    /// Displays the new post view. Used when a user clicks the "Write" button.
    /// Is also used when editing new posts.
    /// </summary>
    NewThread,

    /// <summary>
    /// Displays the posts of a given thread.
    /// </summary>
    Posts,
}
