namespace Vector.VTP.ControlPlugin.Converters
{
    using System;
    using System.Windows.Markup;

    /// <summary>
    /// Implements <see cref="MarkupExtension"/> to allow using windows/silverlight converters
    /// without specifying a key converter instance. This allows us to get rid of defining instances
    /// of Converters in static resource sections.
    /// </summary>
    public class AbstractConverter : MarkupExtension
    {
        /// <summary>
        /// Keep the basic method to define this object as an implemened <see cref="MarkupExtension"/>
        /// </summary>
        /// <param name="serviceProvider">Not used</param>
        /// <returns>This object</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance lets XAML use a converter inline, as {local:SomeConverter},
            // and each such use creates its own converter without a shared resource entry.
            return this;
        }
    }
}
