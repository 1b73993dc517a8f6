/*
 * Code-behind for a menu page that passes taps on group headers and on single items to a
 * MenuPageViewModel, which is created once in the constructor and kept for the page's life. Each
 * tap handler reads the gesture's parameter and forwards it only when it has the expected menu
 * type. When the page loses its parent, the view model's message subscriptions are dropped.
 */
using landavik.Common.Controls;
using landavik.Common.ViewControls;
using landavik.Common.Views;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Mobile.Models;
using landavik.Mobile.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuPage : LANDAVIKContentPageBase
    {
        private readonly MenuPageViewModel _vm;

        public MenuPage()
        {
            InitializeComponent();
            _vm = BaseViewModel.CreateBaseViewModel<MenuPageViewModel>(this, null);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Parent becomes null when the page is detached, so unsubscribing happens on removal
            // and not on attachment.
            if (Parent == null)
            {
                _vm.UnsubscribeMsg();
            }
        }

        private void GroupMenu_Tapped(object sender, EventArgs e)
        {
            // The XAML binds CommandParameter to the group header's context, so anything that is
            // not a LANDAVIKParentMenuItem is ignored.
            LANDAVIKParentMenuItem menu = (e as TappedEventArgs).Parameter as LANDAVIKParentMenuItem;
            if (menu != null)
            {
                _vm.GroupMenuTap(menu);
            }
        }

        private void ItemMenu_Tapped(object sender, EventArgs e)
        {
            // Item taps follow the group-tap pattern, and a parameter that is not a
            // LANDAVIKMenuItem is ignored.
            LANDAVIKMenuItem menu = (e as TappedEventArgs).Parameter as LANDAVIKMenuItem;
            if (menu != null)
            {
                _vm.HandleMenu(menu);
            }
        }
    }
}
