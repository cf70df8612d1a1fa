using System.Windows;
using System.CodeDom;

namespace EwokEVK
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
