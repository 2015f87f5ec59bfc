/*
 * Holds Prism region names as constants. The controllers pass the same text, such as "MainRegion",
 * "SubRegion" and "RightRegion", as literals, so renaming a region here requires matching edits
 * there.
 */
namespace Bravinex.Communicator.Client2.Views
{
    public static class Regions
    {
        public const string Main = "MainRegion";
        public const string MainMenu = "MainMenuRegion";

        public const string Navigation = "NavigationRegion";
        public const string Sub = "SubRegion";
        public const string Right = "RightRegion";

        public const string SubMenu = "SubMenuRegion";
        public const string RightMenu = "RightMenuRegion";

        public const string Bottom = "BottomRegion";

        public const string ConferenceSub = "ConferenceSubRegion";

        public const string Modal = "ModalWindowRegion";
        public const string ModalTop = "ModalWindowTopRegion";
        public const string ModalRight = "ModalWindowRightRegion";
    }
}
