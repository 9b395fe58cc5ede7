using Cytavan.Models.Country;

namespace Cytavan.Client.Services.Comparers;

/// <summary>Orders countries by Sort first (unsorted ones last), then by the shown name in the UI culture.</summary>
public class CountryComparer : IComparer<CountryDto>
{
    public int Compare(CountryDto? x, CountryDto? y)
    {
        if (ReferenceEquals(x, y)) return 0;
        if (x is null) return -1;
        if (y is null) return 1;

        var bySort = (x.Sort ?? int.MaxValue).CompareTo(y.Sort ?? int.MaxValue);
        return bySort != 0 ? bySort : string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
    }
}
