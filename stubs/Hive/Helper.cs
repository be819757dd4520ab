// Stand-in for Hive's helper namespaces: Hive.Helper's colour extension; Hive.Utils is imported by offers that call nothing from it.
using UnityEngine;

namespace Hive.Helper
{
    public static class ColorExtensions
    {
        public static Color SetOpacity(this Color color, float opacity)
        {
            color.a = opacity;
            return color;
        }
    }
}

namespace Hive.Utils
{
    public static class HiveUtils
    {
    }
}
