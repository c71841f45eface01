using System.Windows;

namespace Weather {
    public partial class App : Application {
    }
}
