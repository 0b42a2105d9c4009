using System;

namespace ZentaVia
{
    /// <summary>
    /// Обновление ПО, найденное на сервере обновлений
    /// </summary>
    public class Update
    {
        public string UpdateUrl { get; set; }
        public string UpdateLocalPath { get; set; }
        public Version Version { get; set; }
        public bool IsDownloaded { get; set; }
        public bool IsInstalled { get; set; }
    }
}
