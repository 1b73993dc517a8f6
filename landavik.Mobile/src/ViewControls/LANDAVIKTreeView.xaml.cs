/*
 * Wraps an inner collection view, colView, as a reusable tree control whose item template and
 * action commands can be bound from outside. Setting ItemTemplateForView pushes the template
 * straight into colView through a change callback. Tap, edit and swipe handlers take the gesture's
 * parameter and forward it unchanged to the matching bound command. Sub-item tap and edit fall
 * back to each other when only one is bound. The scroll helpers bring an item, or the current
 * selection, to the top of the list.
 */
using landavik.Common.Controls;
using landavik.Mobile.Tools;
using landavik.Mobile.ViewControls.LANDAVIKTreeViewControl;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace landavik.Mobile.ViewControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LANDAVIKTreeView : ContentView
    {
        /// <summary>
        /// Only this property has a change callback. The command properties are read each time a
        /// gesture fires, so rebinding one takes effect on the next tap.
        /// </summary>
        public static BindableProperty ItemTemplateForViewProperty = BindableProperty.Create("ItemTemplateForViewProperty", typeof(DataTemplate), typeof(LANDAVIKTreeView), propertyChanged: ItemTemplatePropertyChanged);
        public static BindableProperty ShowActiveProperty = BindableProperty.Create("ShowActive", typeof(bool), typeof(LANDAVIKTreeView), null);
        public static BindableProperty GroupTapCommandProperty = BindableProperty.Create("GroupTapCommand", typeof(ICommand), typeof(LANDAVIKTreeView), null);
        public static BindableProperty GroupItemEditCommandProperty = BindableProperty.Create("GroupItemEditCommand", typeof(ICommand), typeof(LANDAVIKTreeView), null);
        public static BindableProperty SubItemTapCommandProperty = BindableProperty.Create("SubItemTapCommand", typeof(ICommand), typeof(LANDAVIKTreeView), null);
        public static BindableProperty SubItemEditCommandProperty = BindableProperty.Create("SubItemEditCommand", typeof(ICommand), typeof(LANDAVIKTreeView), null);
        public static BindableProperty DeleteEntityCommandProperty = BindableProperty.Create("DeleteEntityCommand", typeof(ICommand), typeof(LANDAVIKTreeView), null);

        public LANDAVIKTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when bindable is not this control. A null or non-DataTemplate value becomes
        /// null after the cast and clears colView's template.
        /// </summary>
        private static void ItemTemplatePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var treeView = bindable as LANDAVIKTreeView;
            if (treeView != null)
            {
                var template = newValue as DataTemplate;
                treeView.colView.ItemTemplate = template;
            }
        }

        public DataTemplate ItemTemplateForView
        {
            get { return (DataTemplate)GetValue(ItemTemplateForViewProperty); }
            set { SetValue(ItemTemplateForViewProperty, value); }
        }

        public bool ShowActive
        {
            get { return (bool)GetValue(ShowActiveProperty); }
            set { SetValue(ShowActiveProperty, value); }
        }

        public ICommand GroupTapCommand
        {
            get { return (ICommand)GetValue(GroupTapCommandProperty); }
            set { SetValue(GroupTapCommandProperty, value); }
        }

        public ICommand GroupItemEditCommand
        {
            get { return (ICommand)GetValue(GroupItemEditCommandProperty); }
            set { SetValue(GroupItemEditCommandProperty, value); }
        }

        public ICommand SubItemTapCommand
        {
            get { return (ICommand)GetValue(SubItemTapCommandProperty); }
            set { SetValue(SubItemTapCommandProperty, value); }
        }

        public ICommand SubItemEditCommand
        {
            get { return (ICommand)GetValue(SubItemEditCommandProperty); }
            set { SetValue(SubItemEditCommandProperty, value); }
        }

        public ICommand DeleteEntityCommand
        {
            get { return (ICommand)GetValue(DeleteEntityCommandProperty); }
            set { SetValue(DeleteEntityCommandProperty, value); }
        }

        /// <summary>
        /// The tapped-event Parameter, set on the gesture in XAML, is passed on as the command
        /// argument. With no command bound, the tap is ignored.
        /// </summary>
        private void GroupItem_Tapped(object sender, EventArgs e)
        {
            var args = e as TappedEventArgs;
            GroupTapCommand?.Execute(args.Parameter);
        }

        /// <summary>
        /// The tap command is preferred. When only SubItemEditCommand is bound, tapping a sub-item
        /// still runs it, so a list wired only for editing opens items on tap.
        /// </summary>
        private void SubItem_Tapped(object sender, EventArgs e)
        {
            var args = e as TappedEventArgs;
            if (SubItemTapCommand != null)
            {
                SubItemTapCommand.Execute(args.Parameter);
                return;
            }

            SubItemEditCommand?.Execute(args.Parameter);
        }

        /// <summary>
        /// Mirrors SubItem_Tapped with the order reversed: the edit command wins, and the tap
        /// command is used only when no edit command is bound.
        /// </summary>
        private void SubItemEdit_Clicked(object sender, EventArgs e)
        {
            var model = e as TappedEventArgs;
            if (SubItemEditCommand != null)
            {
                SubItemEditCommand.Execute(model.Parameter);
                return;
            }

            SubItemTapCommand?.Execute(model.Parameter);
        }

        /// <summary>
        /// Has no fallback. When DeleteEntityCommand is unbound, the swipe does nothing.
        /// </summary>
        private void SwipeItemDelete_Clicked(object sender, EventArgs e)
        {
            var model = e as TappedEventArgs;
            DeleteEntityCommand?.Execute(model.Parameter);
        }

        private void GroupItemEdit_Clicked(object sender, EventArgs e)
        {
            var model = e as TappedEventArgs;
            GroupItemEditCommand?.Execute(model.Parameter);
        }

        /// <summary>
        /// Aligns the item to the start of the list without animation. Any exception thrown while
        /// scrolling is swallowed, so the call never fails for its caller but may leave the list
        /// where it was.
        /// </summary>
        public void ScrollTo(object item)
        {
            try
            {
                if (item != null)
                {
                    this.colView.ScrollTo(item, -1, ScrollToPosition.Start, false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing when colView has no selection; otherwise it behaves exactly like ScrollTo,
        /// including the swallowed exceptions.
        /// </summary>
        public void ScrollToSelected()
        {
            if (this.colView.SelectedItem != null)
            {
                this.ScrollTo(this.colView.SelectedItem);
            }
        }
    }
}
