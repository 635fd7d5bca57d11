using System.Windows;

namespace TR.Zenrenor.Weigh
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The local database is made from the schema shipped beside it on the first start.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Dao.ZenrenorWeighDataBase.create(Common.Common.DATABASE_PATH, "Dao/zenrenor_weigh.sql");
            base.OnStartup(e);
        }
    }
}
