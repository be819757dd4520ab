// Stand-in for Hive's CMS (remote config): there is no server, so every service keeps its defaults.
using Hive.Json;

namespace Hive.Cms
{
    public abstract class CustomConfigCmsService
    {
        public abstract string ServiceIdentifier { get; }

        protected abstract void FillProperties(JsonObject data);
    }

    public class HiveCmsConfig
    {
        public HiveCmsConfig UseLegacyAzureStorageBackend(string url)
        {
            return this;
        }

        public HiveCmsConfig AddService(CustomConfigCmsService service)
        {
            return this;
        }
    }

    public class HiveCms
    {
        private static HiveCms _instance;

        public static HiveCms Instance
        {
            get { return _instance ?? (_instance = new HiveCms()); }
        }

        // No config is ever downloaded: FillProperties is never called.
        public void Start(HiveCmsConfig config)
        {
        }

        public void OnApplicationResume()
        {
        }

        public void OnApplicationPause()
        {
        }
    }
}
