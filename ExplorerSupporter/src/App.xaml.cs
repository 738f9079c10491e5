using System.Windows;


namespace ExplorerSupporter
{
    //この partial クラスは、複数のファイル間で共有できます。
    public partial class App : Application
    {
    }
}
