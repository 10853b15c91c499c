/*
 * Builds property-grid models that ask their target object whether each property is visible and
 * enabled, using IDynamicPropertyStateProvider when the target implements it and true otherwise.
 * The factory subclass makes the grid wrap every property descriptor in such a model. Each answer
 * is cached in a nullable field on first read. Afterwards, only enabled state is refreshed: for a
 * few named properties, a value change re-queries the provider and raises IsEnabled so bindings
 * update. Visibility is asked once per model and then kept.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl
{
    using System;
    using System.Windows;
    using ActiproSoftware.Windows.Controls.Grids;
    using ActiproSoftware.Windows.Controls.Grids.PropertyData;
    using Vector.Networkinterfaces.ConfigData;

    /// <summary>
    /// Custom Property Model factory.
    /// </summary>
    [Obsolete]
    public class CustomPropertyModel : PropertyDescriptorPropertyModel
    {
        /// <summary>
        /// Null means the provider has not been asked yet; after the first IsVisible read this
        /// value is reused and nothing in this class resets it.
        /// </summary>
        private bool? isVisible;

        /// <summary>
        /// Same lazy cache as isVisible, but it can be overwritten by the setter and is re-queried
        /// in OnPropertyChanged for the listed property names.
        /// </summary>
        private bool? isEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomPropertyModel"/> class.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="propertyDescriptor">PropertyDescriptor.</param>
        public CustomPropertyModel(object target, System.ComponentModel.PropertyDescriptor propertyDescriptor)
                                      : base(target, propertyDescriptor)
        {
        }

        /// <summary>
        /// Gets a value indicating whether the Property Model is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                if (!this.isVisible.HasValue)
                {
                    if (this.Target is IDynamicPropertyStateProvider propertyStateProvider)
                    {
                        this.isVisible = propertyStateProvider.GetPropertyVisibility(this.Name);
                    }
                    else
                    {
                        this.isVisible = true;
                    }
                }

                return this.isVisible.Value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Property Model is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!this.isEnabled.HasValue)
                {
                    if (this.Target is IDynamicPropertyStateProvider propertyStateProvider)
                    {
                        this.isEnabled = propertyStateProvider.GetPropertyIsEnabled(this.Name);
                    }
                    else
                    {
                        this.isEnabled = true;
                    }
                }

                return this.isEnabled.Value;
            }

            set
            {
                // A value set here is returned until a matching change notification in
                // OnPropertyChanged replaces it with the provider's answer.
                this.isEnabled = value;
            }
        }

        /// <summary>
        /// Event which rise the a property by changing.
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs.</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base notification is raised first; the enabled refresh below follows it.
            base.OnPropertyChanged(e);

            // ActivateLegacyMode refreshes on ValueAsString changes, while IsActive, LTMasterPort,
            // LTMasterSlave and Transparency refresh on Value changes; any other name keeps its
            // first cached enabled state.
            if (this.Name == "ActivateLegacyMode")
            {
                if (e.PropertyName == "ValueAsString")
                {
                    if (this.Target is IDynamicPropertyStateProvider propertyStateProvider)
                    {
                        this.isEnabled = propertyStateProvider.GetPropertyIsEnabled(this.Name);
                        // Raised only when the target is a provider, so a non-provider target
                        // keeps its cached value and no IsEnabled notification is sent.
                        this.NotifyPropertyChanged("IsEnabled");
                    }
                }
            }
            else if (this.Name == "IsActive")
            {
                if (e.PropertyName == "Value")
                {
                    if (this.Target is IDynamicPropertyStateProvider propertyStateProvider)
                    {
                        this.isEnabled = propertyStateProvider.GetPropertyIsEnabled(this.Name);
                        this.NotifyPropertyChanged("IsEnabled");
                    }
                }
            }
            else if (this.Name == "LTMasterPort" || this.Name == "LTMasterSlave" || this.Name == "Transparency")
            {
                if (e.PropertyName == "Value")
                {
                    if (this.Target is IDynamicPropertyStateProvider propertyStateProvider)
                    {
                        this.isEnabled = propertyStateProvider.GetPropertyIsEnabled(this.Name);
                        this.NotifyPropertyChanged("IsEnabled");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Custom factory.
    /// </summary>
    [Obsolete]
    public class CustomDataFactory : TypeDescriptorFactory
    {

        /// <summary>
        /// Create a custom Property Model.
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="propertyDescriptor">Property Descriptor.</param>
        /// <param name="request">IDataFactoryRequest.</param>
        /// <returns>Custome Property Model.</returns>
        protected override IPropertyModel CreatePropertyModel(object target, System.ComponentModel.PropertyDescriptor propertyDescriptor, IDataFactoryRequest request)
        {
            // The request is ignored; every descriptor gets a CustomPropertyModel.
            return new CustomPropertyModel(target, propertyDescriptor);
        }
    }
}
