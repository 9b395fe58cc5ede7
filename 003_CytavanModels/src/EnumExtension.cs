namespace Cytavan.Models;

public static class EnumExtension
{
    public static IEnumerable<T> Enumerate<T>() where T : struct, Enum => Enum.GetValues<T>();
}
