/*
 * Shows categories: it builds its view model once, reloads data whenever it appears, drops the
 * view model's message subscriptions once detached, and opens an edit form for a tapped item.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using landavik.Common.ViewModels;
using landavik.Common.ViewModels.Base;
using landavik.Common.Models;
using landavik.Mobile.ViewModels;
using evsaNor.Repository.Entities;

namespace landavik.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage
    {
        private readonly CategoriesViewModel _vm;
        public CategoriesPage ()
        {
            InitializeComponent ();

            _vm = BaseViewModel.CreateBaseViewModel<CategoriesViewModel>(this, null);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the data is fetched again each time the page is shown.
            await _vm.ReloadData();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null Parent means the page was detached, so subscriptions end here.
            if (Parent == null) _vm.UnsubscribeMsg();
        }

        //Click Item selecionado.
        private async void Category_Tapped(object sender, ItemTappedEventArgs e)
        {
            if(e.Item is Category)
            {
                var category = new CategoryEntity((CategoryEntity)e.Item);
                var bundle = new InitParamBundle();
                bundle.Add("Entity", category);
                // Wrapping the form in a NavigationPage gives the modal its own navigation stack.
                await Navigation.PushModalAsync(new NavigationPage(new CategoryEditFormPage(bundle)));
            }
        }
    }
}
