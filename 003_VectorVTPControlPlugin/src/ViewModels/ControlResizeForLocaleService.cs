namespace Vector.VTP.ControlPlugin.ViewModels
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Vector.VTP.ControlPlugin.Properties;

    /// <summary>
    /// Sizes controls for the language of the user interface: buttons get one common width that
    /// fits the longest button label of the current UI culture.
    /// </summary>
    public sealed class ControlResizeForLocaleService
    {
        /// <summary>
        /// Width of a button whose labels are all short.
        /// </summary>
        private const int cMinimumButtonWidth = 75;

        /// <summary>
        /// Average width of one character of the button font, and the space around the label.
        /// </summary>
        private const int cCharacterWidth = 7;
        private const int cButtonPadding = 16;

        private static readonly Lazy<ControlResizeForLocaleService> sInstance =
            new Lazy<ControlResizeForLocaleService>(() => new ControlResizeForLocaleService());

        /// <summary>
        /// The labels are read when the instance is first used, that is after the host's locale has
        /// been applied.
        /// </summary>
        private ControlResizeForLocaleService()
        {
            var longestLabel = typeof(Resources)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(property => property.PropertyType == typeof(string) && property.Name.Contains("Button"))
                .Select(property => ((string)property.GetValue(null) ?? string.Empty).Length)
                .DefaultIfEmpty(0)
                .Max();

            ButtonWidth = Math.Max(cMinimumButtonWidth, longestLabel * cCharacterWidth + cButtonPadding);
        }

        public static ControlResizeForLocaleService Instance
        {
            get { return sInstance.Value; }
        }

        /// <summary>
        /// Gets the width of the buttons.
        /// </summary>
        public int ButtonWidth { get; private set; }
    }
}
