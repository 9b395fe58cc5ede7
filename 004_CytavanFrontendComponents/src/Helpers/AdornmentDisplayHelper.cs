/*
 * Toggles an adornment text and icon between the values given at construction and null. The
 * constructor stores the inverse of isShow and then toggles once, so isShow true ends with both
 * values set and false ends with both null.
 */
namespace Cytavan.FrontendComponents.Helpers;

public class AdornmentDisplayHelper
{
    public string? AdornmentText {  get; private set; }
    public string? AdornmentIcon { get; private set; }
    /// <summary>
    /// Public and writable, so setting it directly changes what the next toggle does without
    /// updating the text or icon.
    /// </summary>
    public bool _isAdornmentShown;
    private readonly string _adormentTextInitValue;
    private readonly string _adormentIconInitValue;

    public AdornmentDisplayHelper(string adormentText, string adormentIcon, bool isShow = true)
    {
        _isAdornmentShown = !isShow;
        _adormentTextInitValue = adormentText;
        _adormentIconInitValue = adormentIcon;
        ChangeAdornmentVisibility();
    }

    public void ChangeAdornmentVisibility()
    {
        if (_isAdornmentShown)
        {
            _isAdornmentShown = false;
            AdornmentText = null;
            AdornmentIcon = null;
        }
        else
        {
            _isAdornmentShown = true;
            AdornmentText = _adormentTextInitValue;
            AdornmentIcon = _adormentIconInitValue;
        }
    }
}
