/*
 * Gives one ResourceManager over this assembly's embedded Resources table, built on first access
 * and reused after that.
 */
using System.Resources;

namespace Ixtelin.Daltevia.Settings.Properties
{
    /// <summary>
    /// The texts of Resources.resx, looked up by key.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager m_ResourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_ResourceManager == null)
                {
                    // The base name must equal the embedded resource's full name for lookups to
                    // find it.
                    m_ResourceManager = new ResourceManager("Ixtelin.Daltevia.Settings.Properties.Resources", typeof(Resources).Assembly);
                }
                return m_ResourceManager;
            }
        }
    }
}
