// Stand-in for MaterialDesignThemes.Wpf (not served): the names of the icons the client uses.
namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Which Material Design icon a PackIcon draws. Only the kinds the client names are here:
    /// the menu icons of the code.
    /// </summary>
    public enum PackIconKind
    {
        AccountMultiple,
        ArchiveSearchOutline,
        BatteryPositive,
        Calendar,
        CloudSearch,
        History,
        Menu,
        NoteText,
    }
}
