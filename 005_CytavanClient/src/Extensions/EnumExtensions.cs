/*
 * Builds a "TypeName.MemberName" string from an enum value, which the helpers use as a
 * localization key.
 */
namespace Cytavan.Client.Extensions;

public static class EnumExtensions
{
    public static string GetFullName<T>(this T value) where T : Enum
    {
        return $"{typeof(T).Name}.{Enum.GetName(typeof(T), value)}";
    }
}
