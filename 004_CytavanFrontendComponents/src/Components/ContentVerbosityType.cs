namespace Cytavan.FrontendComponents.Components;

/// <summary>
/// Which representation of the rich text editor's content is read and raised: Quill's Delta JSON or HTML.
/// </summary>
public enum ContentVerbosityType
{
    Delta,
    Html
}
