/*
 * An eagerly created singleton that holds the current ProjectSettings, starting with a fresh
 * ProjectSettings. The setter replaces the whole object, so code that kept the old reference does
 * not see later replacements.
 */
using PELVAVAN.MainObjects;

namespace PELVAVAN.Singletons
{
    public sealed class SettingsManager
    {
        private static readonly SettingsManager _instance = new SettingsManager();

        private ProjectSettings projectSettings_ = new ProjectSettings();

        #region singleton implementaion
        #region Singleton pattern realization
        private SettingsManager()
        {
        }

        public static SettingsManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion
        #endregion

        #region Properties
        /// <summary>
        /// Current project settings
        /// </summary>
        public ProjectSettings ProjectSettings
        {
            get
            {
                return projectSettings_;
            }
            set
            {
                projectSettings_ = value;
            }
        }
        #endregion
    }
}
