using System.Windows;

namespace GameSetup
{
    public partial class App : Application
    {
    }
}
