using System.Windows;

namespace GetManySubmits;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
