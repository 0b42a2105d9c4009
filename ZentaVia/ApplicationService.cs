using System;
using System.Collections.Generic;

namespace ZentaVia
{
    /// <summary>
    /// Список ПО, подписанного на работу со службой обновлений
    /// </summary>
    public class ApplicationService
    {
        private Dictionary<Guid, Application> dictionary_applications = new Dictionary<Guid, Application>();

        public Dictionary<Guid, Application> Dictionary_Applications
        {
            get { return dictionary_applications; }
        }

        /// <summary>
        /// ПО по идентификатору; null, если оно не подписано
        /// </summary>
        public Application Get(Guid applicationId)
        {
            Application application;
            dictionary_applications.TryGetValue(applicationId, out application);
            return application;
        }

        public void Add(Application application)
        {
            dictionary_applications[application.Id] = application;
        }
    }
}
