/*
 * Provides one shared ProblemsDataSource, a DataSourceBase subclass, created lazily on the first
 * read of Instance. The null check is repeated under a private lock so that concurrent first reads
 * still create only one object.
 */
namespace IxdeTia.DataSources
{
    using IxdeTia.Data.Entities;
    using Newtonsoft.Json;

    public class ProblemsDataSource : DataSourceBase
    {
        private static ProblemsDataSource instance;

        private static object SyncRoot { get; } = new object();

        public static ProblemsDataSource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new ProblemsDataSource();
                        }
                    }
                }

                return instance;
            }
        }
    }
}
