namespace FenvaVik.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("FenvaVik.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap DRAVAREL_Brand_SplashScreen_NewYear
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("DRAVAREL_Brand_SplashScreen_NewYear"); }
        }

        internal static global::System.Drawing.Bitmap splash_ФоиС
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("splash_ФоиС"); }
        }
    }
}
