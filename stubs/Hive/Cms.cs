// Stand-in for Hive's CMS (remote config): there is no server, so every service keeps its defaults.
using System.Collections.Generic;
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
        private string _backendUrl;
        private readonly List<CustomConfigCmsService> _services = new List<CustomConfigCmsService>();

        public HiveCmsConfig UseLegacyAzureStorageBackend(string url)
        {
            _backendUrl = url;
            return this;
        }

        public HiveCmsConfig AddService(CustomConfigCmsService service)
        {
            _services.Add(service);
            return this;
        }
    }

    public class HiveCms
    {
        private static HiveCms _instance;
        private HiveCmsConfig _config;

        public static HiveCms Instance
        {
            get { return _instance ?? (_instance = new HiveCms()); }
        }

        // No config is ever downloaded: FillProperties is never called.
        public void Start(HiveCmsConfig config)
        {
            _config = config;
        }

        public void OnApplicationResume()
        {
        }

        public void OnApplicationPause()
        {
        }
    }
}
