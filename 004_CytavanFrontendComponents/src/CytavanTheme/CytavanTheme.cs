/*
 * Defines two MudBlazor themes that use the same light palette: dark background and surface
 * colors, white text and a green primary color. StandardClientTheme also fixes the appbar height
 * and sets size, weight, line height and letter spacing for each typography style it lists. Theme
 * overrides only the Arial font, bold headings and buttons, and uppercase button text, so
 * MudBlazor's defaults apply everywhere else. The palette is written out twice, so a color change
 * has to be made in both places.
 */
using MudBlazor;

namespace Cytavan.FrontendComponents.CytavanTheme;

/// <summary>
/// Each readonly field holds one shared MudTheme object, so setting a property on it changes it for
/// every user of that field.
/// </summary>
public static class CytavanTheme
{

    /// <summary>
    /// Body1 at 24px is larger than Body2 at 18px, H3 and H4 are both 24px bold, and Default,
    /// Button and Subtitle1 share 14px. The appbar is 36px high and the right drawer is 470px wide.
    /// </summary>
    public static readonly MudTheme StandardClientTheme = new()
    {
        PaletteLight = new PaletteLight
        {
            Primary = "#78E037",
            Secondary = "#41B2F8",
            Tertiary = "#0B1632",
            Success = "#78E037",
            Warning = "#D0B02D",
            Error = "#E75151",
            TextPrimary = "#FFFFFF",
            TextSecondary = "#FFFFFF",
            Background = "#101B3B",
            Surface = "#101B3B",
            LinesInputs = "#101B3B",
            ActionDefault ="#FFFFFF" ,
            ActionDisabled = "#0B1632",
            ActionDisabledBackground = "#5F6B87",
            Divider = "#304777",
            DrawerBackground = "#101B3B",
            DrawerText = "#FFFFFF",
            OverlayDark = "rgba(11, 22, 50, 0.8)",
        },
        LayoutProperties = new LayoutProperties
        {
            AppbarHeight = "36px",
            DefaultBorderRadius = "3px",
            DrawerWidthRight = "470px"
        },
        Typography = new Typography
        {
            Default = new Default
            {
                FontFamily = ["Arial"],
                FontSize = "14px",
                FontWeight = 400,
                LineHeight = 1.5,
                LetterSpacing = "0.28px",
            },
            H1 = new H1
            {
                FontSize = "48px",
                FontWeight = 700,
                LineHeight = 1.1,
                LetterSpacing = "-0.48px",
            },
            H2 = new H2
            {
                FontSize = "32px",
                FontWeight = 700,
                LineHeight = 1.1
                ,
            },
            H3 = new H3
            {
                FontSize = "24px",
                FontWeight = 700,
                LineHeight = 1.5
                ,
            },
            H4 = new H4
            {
                FontSize = "24px",
                FontWeight = 700,
                LineHeight = 1.5,
            },
            Body1 = new Body1
            {
                FontSize = "24px",
                FontWeight = 400,
                LineHeight = 1.5
                ,
            },
            Body2 = new Body2
            {
                FontSize = "18px",
                FontWeight = 400,
                LineHeight = 1.5
                ,
                LetterSpacing = "0.72px",
            },
            Caption = new Caption
            {
                FontSize = "12px",
                FontWeight = 400,
                LineHeight = 1.1
            },
            Button = new Button
            {
                FontSize = "14px",
                FontWeight = 700,
                TextTransform = "uppercase",
                LineHeight = 1.5,
                LetterSpacing = "0.72px"
            },
            Subtitle1 = new Subtitle1
            {
                FontSize = "14px",
                FontWeight = 400,
                LineHeight = 1.5,
                LetterSpacing = "0.28px"
            },
        }
    };
    
    /// <summary>
    /// Uses the same palette, border radius and drawer width as StandardClientTheme, but
    /// AppbarHeight is not set and typography sizes, line heights and spacing are left at
    /// MudBlazor's defaults.
    /// </summary>
    public static readonly MudTheme Theme = new()
    {
        PaletteLight = new PaletteLight
        {
            Primary = "#78E037",
            Secondary = "#41B2F8",
            Tertiary = "#0B1632",
            Success = "#78E037",
            Warning = "#D0B02D",
            Error = "#E75151",
            TextPrimary = "#FFFFFF",
            TextSecondary = "#FFFFFF",
            Background = "#101B3B",
            Surface = "#101B3B",
            LinesInputs = "#101B3B",
            ActionDefault ="#FFFFFF" ,
            ActionDisabled = "#0B1632",
            ActionDisabledBackground = "#5F6B87",
            Divider = "#304777",
            DrawerBackground = "#101B3B",
            DrawerText = "#FFFFFF",
            OverlayDark = "rgba(11, 22, 50, 0.8)",
        },
        LayoutProperties = new LayoutProperties
        {
            DefaultBorderRadius = "3px",
            DrawerWidthRight = "470px"
        },
        Typography = new Typography
        {
            Default = new Default
            {
                FontFamily = ["Arial"],
            },
            H1 = new H1
            {
                FontWeight = 700,
            },
            H2 = new H2
            {
                FontWeight = 700,
            },
            Button = new Button
            {
                FontWeight = 700,
                TextTransform = "uppercase",
            }
        }
    };
}
