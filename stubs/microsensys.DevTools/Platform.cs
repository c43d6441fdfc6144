// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here).
namespace microsensys.DevTools
{
    public static class Platform
    {
        /// <summary>Whether this is one of the maker's own computers: never, here.</summary>
        public static bool IsMSSComputer { get { return false; } }
    }
}
