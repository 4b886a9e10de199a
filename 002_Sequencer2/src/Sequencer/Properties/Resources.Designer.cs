namespace DualHVSupply.Properties
{
    /// <summary>
    /// Strongly-typed resource class, for looking up the program's resources.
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
                    resourceMan = new global::System.Resources.ResourceManager("DualHVSupply.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Icon app
        {
            get
            {
                return (System.Drawing.Icon)ResourceManager.GetObject("app");
            }
        }
    }
}
