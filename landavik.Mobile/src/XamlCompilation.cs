using Xamarin.Forms.Xaml;

// Compile every XAML file of the assembly at build time, including the pages whose classes do not
// carry the attribute themselves (App, AboutPage, MenuPage, TransactionsListPage).
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
