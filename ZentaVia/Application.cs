using System;
using System.Collections.Generic;

namespace ZentaVia
{
    /// <summary>
    /// ПО, подписанное на обновления: его версия, найденные обновления и отказы пользователей
    /// </summary>
    public class Application
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Version CurrentVersion { get; set; }
        public string RootFolderPath { get; set; }

        private List<Update> updates = new List<Update>();
        public List<Update> Updates
        {
            get { return updates; }
        }

        private Dictionary<string, User_Cancel> dictionary_users = new Dictionary<string, User_Cancel>();
        /// <summary>
        /// пользователи ПО и их отказы от оповещений
        /// </summary>
        public Dictionary<string, User_Cancel> Dictionary_Users
        {
            get { return dictionary_users; }
        }

        public void Add_User_Cancel(string userName, Version cancelVersion, bool is_Cancel_Check)
        {
            dictionary_users[userName] = new User_Cancel { CancelVersion = cancelVersion, Is_Cancel_Check = is_Cancel_Check };
        }

        public void Remove_User_Cancel(string userName)
        {
            dictionary_users.Remove(userName);
        }

        /// <summary>
        /// пользователь отказался от всех оповещений по расписанию
        /// </summary>
        public bool Is_Cancel_Check(string userName)
        {
            User_Cancel user;
            return dictionary_users.TryGetValue(userName, out user) && user.Is_Cancel_Check;
        }

        /// <summary>
        /// пользователь отложил обновление до этой версии
        /// </summary>
        public bool Is_CancelVersion(string userName, Version version)
        {
            User_Cancel user;
            return dictionary_users.TryGetValue(userName, out user) && user.CancelVersion != null && user.CancelVersion == version;
        }
    }

    /// <summary>
    /// Отказ пользователя: отложенная версия и/или отказ от всех оповещений
    /// </summary>
    public class User_Cancel
    {
        public Version CancelVersion { get; set; }
        public bool Is_Cancel_Check { get; set; }
    }
}
