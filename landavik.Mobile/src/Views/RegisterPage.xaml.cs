/*
 * Registration page code-behind that builds its view model against itself, forwards RegisterAction
 * to it, clears validation each time the page appears and unsubscribes the view model's messages
 * once the page is detached from its parent.
 */
using System;
using landavik.Mobile.ViewModels;
using landavik.Common.Views;
using landavik.Common.ViewModels;
using Xamarin.Forms.Xaml;
using landavik.Mobile.ViewControls;
using landavik.Common.Controls;

namespace landavik.Mobile.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RegisterPage : LANDAVIKContentPageBase
  {
    RegisterViewModel _vm;

    public Action RegisterAction 
    { 
      get
      {
        return _vm.RegisterAction;
      }

      set
      {
        _vm.RegisterAction = value;
      }
    }

    public RegisterPage ()
    {
      InitializeComponent();

      // Must run before RegisterAction is read or set, since both accessors go through _vm.
      _vm = BaseViewModel.CreateBaseViewModel<RegisterViewModel>(this, null);
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      _vm.ClearValidation();
    }

    protected override void OnParentSet()
    {
      base.OnParentSet();

      if(Parent == null)
      {
        _vm.UnsubscribeMsg();
      }
    }
  }
}
