using System;
using MaterialDesignThemes.Wpf;
using Prism.Mvvm;

namespace Bravinex.Communicator.Infrastructure.Model.Controls
{
    /// <summary>
    /// An entry of the main menu (MenuService.Menus): its label, icon, what choosing it does,
    /// and a badge count, such as unread conversations.
    /// </summary>
    public class NavMenuItem : BindableBase
    {
        private int badgeCount;

        public NavMenuItem(string name, Action menuAction, bool alignBottom = false)
        {
            this.Name = name;
            this.MenuAction = menuAction;
            this.AlignBottom = alignBottom;
        }

        public string Name { get; set; }

        public PackIconKind Icon { get; set; }

        /// <summary>
        /// Run when the entry is chosen.
        /// </summary>
        public Action MenuAction { get; set; }

        /// <summary>
        /// Whether the entry sits at the bottom of the menu instead of with the others at the top.
        /// </summary>
        public bool AlignBottom { get; set; }

        public int BadgeCount
        {
            get => this.badgeCount;
            set => this.SetProperty(ref this.badgeCount, value);
        }
    }
}
