namespace UpdaterClient_DRAVAREL.Properties
{
    /// <summary>
    /// Строго типизированный класс ресурсов (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("UpdaterClient_DRAVAREL.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon DRAVAREL_Logo
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("DRAVAREL_Logo"); }
        }

        internal static global::System.Drawing.Icon DRAVAREL_Logo_Black
        {
            get { return (global::System.Drawing.Icon)ResourceManager.GetObject("DRAVAREL_Logo_Black"); }
        }

        internal static global::System.Drawing.Bitmap Preferences
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Preferences"); }
        }

        internal static global::System.Drawing.Bitmap Close
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Close"); }
        }

        internal static global::System.Drawing.Bitmap Add
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Add"); }
        }

        internal static global::System.Drawing.Bitmap Remove
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Remove"); }
        }

        internal static global::System.Drawing.Bitmap nvalogo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("nvalogo"); }
        }
    }
}
