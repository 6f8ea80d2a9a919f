/// <summary>
/// Linear search extension for arrays; null elements are skipped, so searching for null always
/// returns false.
/// </summary>
public static class ArrayExt
{
    public static bool Contains<T>(this T[] haystack, T needle)
    {
        for (int i = 0; i < haystack.Length; i++)
        {
            if (haystack[i] != null && haystack[i].Equals(needle))
            {
                return true;
            }
        }
        return false;
    }
}
