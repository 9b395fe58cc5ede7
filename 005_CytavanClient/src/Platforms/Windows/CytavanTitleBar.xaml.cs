/*
 * A WinUI title bar grid that recolors itself, shows or hides itself and runs a game search box,
 * all in response to messenger messages. The constructor registers for three message types and
 * runs each handler on the dispatcher queue it captured, so field changes and notifications happen
 * on the thread that owns the control. Theme updates rewrite private brushes and colors, raise
 * PropertyChanged under their names, then push the selection highlight onto the search box's inner
 * TextBox, which is found by walking the visual tree. A game list message attaches status icons
 * and becomes the data that typed text filters, and a submitted query becomes a navigation
 * message.
 */
namespace Cytavan.Client.Platforms.Windows;

using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Cytavan.Client.Data.Constants;
using Cytavan.Client.Data.Objects;
using Cytavan.Client.Data.Objects.Messages;
using Cytavan.Models.Enums;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using global::Windows.UI;

public sealed partial class CytavanTitleBar : Grid, INotifyPropertyChanged
{
    /// <summary>
    /// Replaced wholesale by SetupGameSearch and empty until a GamesLoadedMessage arrives, so
    /// typing before then yields only the no-results placeholder.
    /// </summary>
    List<GameSearchEntry> GameSearchEntries = new();
    string SearchPlaceholderText = "Game Search";
    string NoResultsText = "No games found.";
    static readonly Color TransparentColor = Color.FromArgb(0, 0, 0, 0);
    /// <summary>
    /// Id given to the placeholder suggestion built when a search matches nothing; QuerySubmitted
    /// returns early for entries carrying it.
    /// </summary>
    static readonly int NoResultsFoundId = -404;
    readonly DispatcherQueue _dispatcherQueue;

    // Properties
    private SolidColorBrush TitleBarBackground;
    private SolidColorBrush SearchSelectionHighlightBrush;
    private Color PlaceholderColor;
    private Color SearchIconColor;
    private Color SearchIconPointerOverColor;
    private Color SearchIconBackgroundPointerOverColor;
    private bool TitleBarVisibility;

    // Icons
    readonly BitmapImage GameAvailableIcon;
    readonly BitmapImage GameRequestedIcon;
    readonly BitmapImage GameInProgressIcon;
    readonly BitmapImage GameTeamChoiceIcon;
    readonly BitmapImage GameNotPossibleIcon;
    readonly BitmapImage GameRetiredIcon;

    /// <summary>
    /// CtsLastQuery stays null until the first user input, which is why the first keystroke fills
    /// the list at once while later ones go through the delayed path.
    /// </summary>
    CancellationTokenSource CtsLastQuery;
    CancellationTokenSource CtsCurrentQuery;
    TextBox SearchTextBox;

    public CytavanTitleBar()
    {
        // Same mapping UpdateTitleBar uses: background color feeds the background, the selection
        // brush and the pointer-over icon color, and icon color feeds the placeholder, icon and
        // pointer-over icon background.
        var defaultColors = SkinConstants.GetSkinTitlebarColors();

        TitleBarBackground = new SolidColorBrush(defaultColors.BackgroundColor);
        SearchSelectionHighlightBrush = new SolidColorBrush(defaultColors.BackgroundColor);
        PlaceholderColor = defaultColors.IconColor;
        SearchIconColor = defaultColors.IconColor;
        SearchIconPointerOverColor = defaultColors.BackgroundColor;
        SearchIconBackgroundPointerOverColor = defaultColors.IconColor;
        GameAvailableIcon = new BitmapImage(new Uri("ms-appx:///checkmark.png"));
        GameRequestedIcon = new BitmapImage(new Uri("ms-appx:///requested.png"));
        GameInProgressIcon = new BitmapImage(new Uri("ms-appx:///in_progress.png"));
        GameTeamChoiceIcon = new BitmapImage(new Uri("ms-appx:///team_choice.png"));
        GameNotPossibleIcon = new BitmapImage(new Uri("ms-appx:///not_possible.png"));
        GameRetiredIcon = new BitmapImage(new Uri("ms-appx:///update_disabled.png"));
        InitializeComponent();
        // Captured after InitializeComponent on the constructing thread; every message handler and
        // NotifyPropertyChanged compare against it to decide whether to run inline or enqueue.
        _dispatcherQueue = DispatcherQueue;

        // Receive messages from our viewmodels and handle updating the titlebar
        WeakReferenceMessenger.Default.Register<TitleBarUpdateMessage>(this, (r, m) =>
        {
            if (_dispatcherQueue.HasThreadAccess)
            {
                UpdateTitleBar(m.BackgroundColor, m.IconColor, m.SearchPlaceholderText, m.NoResultsText);
            }
            else
            {
                _dispatcherQueue.TryEnqueue(() => UpdateTitleBar(m.BackgroundColor, m.IconColor, m.SearchPlaceholderText, m.NoResultsText));
            }
        });
        WeakReferenceMessenger.Default.Register<GamesLoadedMessage>(this, (r, m) =>
        {
            if (_dispatcherQueue.HasThreadAccess)
            {
                SetupGameSearch(m.GameList);
            }
            else
            {
                _dispatcherQueue.TryEnqueue(() => SetupGameSearch(m.GameList));
            }
        });
        WeakReferenceMessenger.Default.Register<TitleBarVisibilityMessage>(this, (r, m) =>
        {
            if (_dispatcherQueue.HasThreadAccess)
            {
                UpdateTitleBarVisibility(m.IsVisible);
            }
            else
            {
                _dispatcherQueue.TryEnqueue(() => UpdateTitleBarVisibility(m.IsVisible));
            }
        });

        SearchBar.QueryIcon.Margin = new(3);
        // The AutoSuggestBox's inner TextBox only exists once its template is built, so the lookup
        // and handler hookup wait for Loaded.
        SearchBar.Loaded += SearchBar_Loaded;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Only a message with both texts non-empty makes the bar visible; for example a placeholder of
    /// "Search" with a null no-results text hides the bar and keeps the previous texts.
    /// NoResultsText gets no notification because it is read only when the placeholder entry is
    /// built.
    /// </summary>
    private void UpdateTitleBar(Color backgroundColor, Color iconColor, string? searchPlaceholderText = null, string? noResultsText = null)
    {
        TitleBarBackground = new SolidColorBrush(backgroundColor);
        SearchSelectionHighlightBrush = new SolidColorBrush(backgroundColor);
        PlaceholderColor = iconColor;
        SearchIconColor = iconColor;
        SearchIconPointerOverColor = backgroundColor;
        SearchIconBackgroundPointerOverColor = iconColor;
        NotifyPropertyChanged(nameof(TitleBarBackground));
        NotifyPropertyChanged(nameof(PlaceholderColor));
        NotifyPropertyChanged(nameof(SearchIconColor));
        NotifyPropertyChanged(nameof(SearchIconPointerOverColor));
        NotifyPropertyChanged(nameof(SearchIconBackgroundPointerOverColor));
        // The selection brush is applied through resources and TextBox properties rather than a
        // notification, so it must be pushed again after every color change.
        ApplySearchSelectionColors();

        if (!string.IsNullOrEmpty(searchPlaceholderText) && !string.IsNullOrEmpty(noResultsText))
        {
            SearchPlaceholderText = searchPlaceholderText;
            NoResultsText = noResultsText;
            TitleBarVisibility = true;
            NotifyPropertyChanged(nameof(SearchPlaceholderText));
        }
        else
        {
            TitleBarVisibility = false;
        }

        NotifyPropertyChanged(nameof(TitleBarVisibility));
    }

    public void UpdateTitleBarVisibility(bool isVisible)
    {
        TitleBarVisibility = isVisible;
        NotifyPropertyChanged(nameof(TitleBarVisibility));
    }

    /// <summary>
    /// Mutates the passed entries in place and keeps the same list object. Retired is checked
    /// before Available; any other status uses the request state, and a null or unlisted state
    /// leaves StatusIconSource untouched.
    /// </summary>
    void SetupGameSearch(List<GameSearchEntry> value)
    {
        foreach (var game in value)
        {
            if (game.GameStatus == GameStatus.Retired)
            {
                game.StatusIconSource = GameRetiredIcon;
            }
            else if (game.GameStatus == GameStatus.Available)
            {
                game.StatusIconSource = GameAvailableIcon;
            }
            else if (game.GameRequestStatus != null)
            {
                switch (game.GameRequestStatus)
                {
                    case GameRequestStates.Requested:
                        game.StatusIconSource = GameRequestedIcon;
                        break;
                    case GameRequestStates.InProgress:
                        game.StatusIconSource = GameInProgressIcon;
                        break;
                    case GameRequestStates.Voting:
                        game.StatusIconSource = GameTeamChoiceIcon;
                        break;
                    case GameRequestStates.NotPossible:
                        game.StatusIconSource = GameNotPossibleIcon;
                        break;
                }
            }
        }
        GameSearchEntries = value;
        NotifyPropertyChanged(nameof(GameSearchEntries));
    }

    /// <summary>
    /// Every call here passes a name explicitly, so the caller-name default is never used; off the
    /// UI thread the event is raised later through the queue.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
        if (_dispatcherQueue.HasThreadAccess)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        else
        {
            _dispatcherQueue.TryEnqueue(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
        }
    }

    /// <summary>
    /// Loaded can fire more than once, so the handler is removed before being added to keep exactly
    /// one LostFocus subscription.
    /// </summary>
    private void SearchBar_Loaded(object sender, RoutedEventArgs e)
    {
        if (SearchTextBox == null)
        {
            SearchTextBox = FindDescendant<TextBox>(SearchBar);
        }

        if (SearchTextBox != null)
        {
            SearchTextBox.LostFocus -= SearchTextBox_LostFocus;
            SearchTextBox.LostFocus += SearchTextBox_LostFocus;
        }

        ApplySearchSelectionColors();
    }

    /// <summary>
    /// Setting both the resource keys and the TextBox properties covers the case where the TextBox
    /// is not yet found. The unfocused highlight is transparent, and LostFocus also clears the
    /// selection itself.
    /// </summary>
    private void ApplySearchSelectionColors()
    {
        SearchBar.Resources["TextControlSelectionHighlightColor"] = SearchSelectionHighlightBrush;
        SearchBar.Resources["TextControlSelectionHighlightColorWhenNotFocused"] = new SolidColorBrush(TransparentColor);

        if (SearchTextBox == null)
        {
            SearchTextBox = FindDescendant<TextBox>(SearchBar);
            if (SearchTextBox != null)
            {
                SearchTextBox.LostFocus -= SearchTextBox_LostFocus;
                SearchTextBox.LostFocus += SearchTextBox_LostFocus;
            }
        }

        if (SearchTextBox != null)
        {
            SearchTextBox.SelectionHighlightColor = SearchSelectionHighlightBrush;
            SearchTextBox.SelectionHighlightColorWhenNotFocused = new SolidColorBrush(TransparentColor);
        }
    }

    /// <summary>
    /// Static because it works only on the sender; setting SelectionLength to 0 drops the selection
    /// while leaving the caret.
    /// </summary>
    private static void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox textBox)
        {
            textBox.SelectionLength = 0;
        }
    }

    /// <summary>
    /// Depth-first, pre-order, returning the first match; the root itself is never tested. For Grid
    /// → Border → TextBox, the Border fails the type test, recursion into it returns the TextBox,
    /// and the loop stops.
    /// </summary>
    private static T? FindDescendant<T>(DependencyObject root) where T : DependencyObject
    {
        if (root == null)
        {
            return null;
        }

        int childCount = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < childCount; i++)
        {
            var child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(root, i);
            if (child is T match)
            {
                return match;
            }

            var nestedMatch = FindDescendant<T>(child);
            if (nestedMatch != null)
            {
                return nestedMatch;
            }
        }

        return null;
    }

    private void AutoSuggestBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Resizes the query icon's parent button on every text change, whatever the reason.
        if (sender.QueryIcon.Parent is Button queryIconButton)
        {
            queryIconButton.Height = 24;
            queryIconButton.Width = 28;
            queryIconButton.CornerRadius = new(3);
        }

        if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
        {
            // For "  souls dark " the keywords are ["souls", "dark"], and an entry matches when
            // any one of its titles contains every keyword ignoring case, so "Dark Souls" matches.
            // Whitespace-only text gives no keywords, All then returns true, and every entry with
            // titles matches.
            var keywords = sender.Text.Trim().Split([' '], StringSplitOptions.RemoveEmptyEntries).ToList();
            // Matches are ordered by TopGameUserCount, highest first.
            var filtered = GameSearchEntries
                                .Where(x => x.AllTitles != null && x.AllTitles.Any(gt => keywords.All(k => gt.Contains(k, StringComparison.InvariantCultureIgnoreCase))))
                                .OrderByDescending(g => g.TopGameUserCount)
                                .ToList();
            if (filtered.Count == 0)
                filtered.Add(new GameSearchEntry
                {
                    Id = NoResultsFoundId,
                    CoverImageUrl = "ms-appx:///no_results.png",
                    Title = NoResultsText
                });
            // Later keystrokes cancel the previous pending update and wait 250 ms; a keystroke
            // inside that window cancels this one too, so only the last list in a quick burst is
            // shown. A cancelled Task.Delay throws, ending the task without touching ItemsSource.
            if (CtsLastQuery == null)
            {
                CtsCurrentQuery = new CancellationTokenSource();
                CtsLastQuery = CtsCurrentQuery;
                sender.ItemsSource = filtered;
            }
            else
            {
                CtsLastQuery?.Cancel();
                CtsCurrentQuery = new CancellationTokenSource();
                CtsLastQuery = CtsCurrentQuery;
                Task.Run(async () =>
                {
                    await Task.Delay(250, CtsCurrentQuery.Token);

                    if (!CtsCurrentQuery.IsCancellationRequested)
                    {
                        // The delayed work runs on the thread pool, and ItemsSource must be set on
                        // the box's own dispatcher thread.
                        if (sender.DispatcherQueue?.HasThreadAccess ?? false)
                        {
                            sender.ItemsSource = filtered;
                        }
                        else
                        {
                            sender.DispatcherQueue?.TryEnqueue(() => sender.ItemsSource = filtered);
                        }
                    }
                }, CtsCurrentQuery.Token);
            }
        }
    }

    /// <summary>
    /// Available or Retired games open their details page by Id, any other chosen game opens the
    /// requests page searching its title, and free text opens the explore search, so "a b" becomes
    /// "/game-explore/search?s=a%20b". No choice and empty text sends nothing.
    /// </summary>
    private void AutoSuggestBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        string target = null;
        if (args.ChosenSuggestion is GameSearchEntry selectedEntry)
        {
            if (selectedEntry.Id == NoResultsFoundId)
                return;
            if (selectedEntry.GameStatus == GameStatus.Available || selectedEntry.GameStatus == GameStatus.Retired)
            {
                target = $"/game-details/{selectedEntry.Id}";
            }
            else
            {
                target = $"/game-requests?search_value={Uri.EscapeDataString(selectedEntry.Title ?? string.Empty)}";
            }
        }
        else if (!string.IsNullOrEmpty(args.QueryText))
        {
            target = $"/game-explore/search?s={Uri.EscapeDataString(args.QueryText)}";
        }

        if (target != null)
        {
            WeakReferenceMessenger.Default.Send(new NavigationMessage()
            {
                Target = target,
                ForceLoad = true
            });
        }
    }

    private void AutoSuggestBox_GotFocus(object sender, RoutedEventArgs e)
    {
        if (sender is AutoSuggestBox autoSuggestBox)
        {
            // Clears any earlier query each time the box gains focus, so the suggestion list
            // restarts from the next keystroke.
            autoSuggestBox.Text = string.Empty;
        }
    }

    //// This event handler is triggered when the user clicks the back button in this custom titlebar.
    private void TitleBar_BackRequested(TitleBar sender, object args)
    {
        // Sends two messages in order: a NavigationMessage with GoBack set, then a
        // NativeBackRequestedMessage.
        WeakReferenceMessenger.Default.Send(new NavigationMessage()
        {
            GoBack = true
        });
        WeakReferenceMessenger.Default.Send(new NativeBackRequestedMessage());
    }
}
