/*
 * Data objects describing a client tour step: its URL, a progress value, overlay title and text
 * (each a required textblock string with an optional plain-text counterpart), an optional overlay
 * selector and anchor, and a list of cut-out elements. Each cut-out element has a selector, four
 * paddings and its own list of descriptions.
 */
namespace Cytavan.Client.Data.Objects.ClientTour
{
    public class ClientTourStep
    {
        public int StepNumber { get; set; }
        public required string Url { get; set; }
        public int StepProgress { get; set; }
        public required string OverlayTitleTextblock { get; set; }
        public string? OverlayTitle { get; set; }
        public required string OverlayTextTextblock { get; set; }
        public string? OverlayText { get; set; }
        public bool SkipVisible { get; set; }
        public string? OverlayRelativeElementSelector { get; set; }
        public string? OverlayAnchor { get; set; }
        public bool NoVeil { get; set; }
        /// <summary>
        /// Starts as an empty list, so a step with no cut-outs can be iterated without a null
        /// check.
        /// </summary>
        public List<CutOutElement> CutOutElements { get; set; } = [];
    }

    public class CutOutElement
    {
        public required string ElementSelector { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingBottom { get; set; }
        public string? HighlightedElementSelector { get; set; }
        public List<CutOutElementDescription> ElementDescriptions { get; set; } = [];
    }

    public class CutOutElementDescription
    {
        public required string ElementSelector { get; set; }
        public string? ElementDescriptionTextblock { get; set; }
        public string? ElementDescription { get; set; }

        /// <summary>
        /// Computed from DescriptionOnTheRight: true returns the arrow-back icon path and false
        /// returns the arrow-forward one. Both are relative paths with a v=1 query.
        /// </summary>
        public string IconData
        {
            get
            {
                if (DescriptionOnTheRight)
                    return "../../images/icons/multipurpose/arrow-back.svg?v=1";

                return "../../images/icons/multipurpose/arrow-forward.svg?v=1";
            }
        }

        public bool DescriptionOnTheRight { get; set; }
    }
}
