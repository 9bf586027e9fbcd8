/*
 * Holds the user-scoped values that steer training and gesture set creation. Each value is read
 * and written by name through the settings base class and falls back to its attribute default
 * until a user value is saved. Worker_DoWork reads them from the worker thread.
 */
namespace GestureRecognizer.Properties
{
    /// <summary>
    /// User settings of the training and gesture set dialogs, bound to their controls. Each
    /// default lies inside the range of the control bound to it.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so it can be read from the training worker while
        /// the window's thread also uses it.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// At most 500 epochs per gesture; the decimal is cast to int for Train.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public decimal MaximumEpochs
        {
            get { return ((decimal)(this["MaximumEpochs"])); }
            set { this["MaximumEpochs"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public decimal PatternsToCreate
        {
            get { return ((decimal)(this["PatternsToCreate"])); }
            set { this["PatternsToCreate"] = value; }
        }

        /// <summary>
        /// This applies per other gesture: with 10 and three other gestures, training gets up to 30
        /// negatives.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public decimal MaximumNegativesExamples
        {
            get { return ((decimal)(this["MaximumNegativesExamples"])); }
            set { this["MaximumNegativesExamples"] = value; }
        }

        /// <summary>
        /// LearningRate, Momentum and ErrorLimit are cast to double, and Worker_DoWork passes
        /// momentum before the learning rate to BackPropagationLearning.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.5")]
        public decimal LearningRate
        {
            get { return ((decimal)(this["LearningRate"])); }
            set { this["LearningRate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.1")]
        public decimal Momentum
        {
            get { return ((decimal)(this["Momentum"])); }
            set { this["Momentum"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.01")]
        public decimal ErrorLimit
        {
            get { return ((decimal)(this["ErrorLimit"])); }
            set { this["ErrorLimit"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ClearPatterns
        {
            get { return ((bool)(this["ClearPatterns"])); }
            set { this["ClearPatterns"] = value; }
        }

        /// <summary>
        /// When true, each training set is joined by the other gestures' training gestures with
        /// negated targets.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseNegativeExamples
        {
            get { return ((bool)(this["UseNegativeExamples"])); }
            set { this["UseNegativeExamples"] = value; }
        }

        /// <summary>
        /// False by default, so every gesture with a training set is retrained and its network
        /// replaced.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TrainUntrainedOnly
        {
            get { return ((bool)(this["TrainUntrainedOnly"])); }
            set { this["TrainUntrainedOnly"] = value; }
        }
    }
}
