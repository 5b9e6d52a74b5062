/*
 * Copies one property of a window's data context onto a property of a target object when its
 * trigger fires. Invoke resolves the target, which is either a named window's data context or the
 * action's own target. It finds both properties by reflection on their runtime types, converts the
 * value when the declared types differ, and assigns it. Missing configuration or a missing data
 * context is traced and skipped, while a missing or unusable property throws.
 */
namespace WOP
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Interactivity;

    [Description("Represents interactivity action wich allows to set target property value from specified handled window data context property.")]
    public sealed class SetFromWindowDataContextAction : TargetedTriggerAction<DependencyObject>
    {
        /// <summary>
        /// Names the source property, looked up on the runtime type of the window data context that
        /// Invoke receives.
        /// </summary>
        public static readonly DependencyProperty WindowDataContextPropertyProperty =
            DependencyProperty.Register("WindowDataContextProperty", typeof(string), typeof(SetFromWindowDataContextAction), 
            new PropertyMetadata(null));

        /// <summary>
        /// Names the property to set, looked up on the runtime type of the resolved target.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(SetFromWindowDataContextAction), 
            new PropertyMetadata(null));

        [Description("Gets or sets the name of a source property of the window data context object.")]
        [Category("WOP")]
        public string WindowDataContextProperty
        {
            get { return (string)GetValue(WindowDataContextPropertyProperty); }
            set { SetValue(WindowDataContextPropertyProperty, value); }
        }           
      
        [Category("WOP")]
        [Description("Gets or sets the name of the property on the target object to set.")]
        public string PropertyName
        {
            get { return (string) GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// Throws when the lookup found nothing or found a property without a setter, so Invoke
        /// reaches SetValue only with a writable property.
        /// </summary>
        private void ValidateTargetProperty(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.CurrentCulture, "Target property can not be found.", this.PropertyName, this.Target.GetType().Name));
            }
            else if (!propertyInfo.CanWrite)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.CurrentCulture, "Target property is readonly.", this.PropertyName, this.Target.GetType().Name));
            }
        }

        /// <summary>
        /// Source-side counterpart: rejects a missing property or one without a getter before
        /// Invoke reads it.
        /// </summary>
        private void ValidateSourceProperty(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.CurrentCulture, "Target property can not be found.", this.PropertyName, this.Target.GetType().Name));
            }
            else if (!propertyInfo.CanRead)
            {
                throw new ArgumentException(
                    String.Format(CultureInfo.CurrentCulture, "Target property is non readable.", this.PropertyName, this.Target.GetType().Name));
            }
        }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject == null)
            {
                return;
            }            

            // The action works only when the trigger passes an IActionParameters; any other
            // parameter, including null, makes it return without doing anything.
            IActionParameters ap = parameter as IActionParameters;
            if (ap == null)
            {
                return;
            }

            object target = null;
            // TargetName is used as a window key, and the target becomes that window's data
            // context from the manager. If that lookup gives null, the action falls back to
            // TargetObject and then Target.
            if (!string.IsNullOrEmpty(TargetName))
            {
                target = ap.Manager.GetDataContext(TargetName);
            }
            
            if (target == null)
            {
                target = TargetObject ?? Target;
            }

            if (target == null)
            {
                Trace.WriteLine("Unable to find suitable target for SetFromWindowDataContextAction action.");
                return;
            }            

            if (String.IsNullOrWhiteSpace(WindowDataContextProperty) || string.IsNullOrWhiteSpace(PropertyName))
            {
                Trace.WriteLine("Target property or source for SetFromWindowDataContextAction action is not set.");
                return;
            }

            // The target property is resolved and validated before the data context check, so a
            // wrong PropertyName throws even when there is nothing to copy.
            PropertyInfo targetPropertyInfo = target.GetType().GetProperty(this.PropertyName);
            ValidateTargetProperty(targetPropertyInfo);

            // A closed or posted window with no data context has nothing to copy.
            if (ap.DataContext == null)
            {
                Trace.WriteLine("Window data context for SetFromWindowDataContextAction action is not set.");
                return;
            }

            PropertyInfo sourcePropertyInfo = ap.DataContext.GetType().GetProperty(WindowDataContextProperty);            
            ValidateSourceProperty(sourcePropertyInfo);

            object convertedValue = sourcePropertyInfo.GetValue(ap.DataContext);
            // Types are compared exactly, so a source declared as a subclass of the target's type
            // still goes through the converter search. If no converter handles the pair, the raw
            // value is assigned unchanged.
            if (!sourcePropertyInfo.PropertyType.Equals(targetPropertyInfo.PropertyType))
            {
                // The target type's converter is tried first, converting from the source type.
                // Failing that, the source type's converter is tried, converting to the target
                // type. Both conversions use the invariant culture, so the result does not depend
                // on the user's locale.
                TypeConverter typeConverter = TypeConverterHelper.GetTypeConverter(targetPropertyInfo.PropertyType);
                if (typeConverter != null && typeConverter.CanConvertFrom(sourcePropertyInfo.PropertyType))
                {
                    convertedValue = typeConverter.ConvertFrom(null, CultureInfo.InvariantCulture, convertedValue);
                }
                else
                {
                    typeConverter = TypeConverterHelper.GetTypeConverter(sourcePropertyInfo.PropertyType);
                    if (typeConverter != null && typeConverter.CanConvertTo(targetPropertyInfo.PropertyType))
                    {
                        convertedValue = typeConverter.ConvertTo(
                            null, CultureInfo.InvariantCulture, convertedValue, targetPropertyInfo.PropertyType);
                    }
                }
            }

            // Reflection assignment throws if the value, converted or not, is not compatible with
            // the target property's type.
            targetPropertyInfo.SetValue(target, convertedValue);
        }
    }
}
