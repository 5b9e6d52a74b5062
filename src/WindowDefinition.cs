/*
 * Declares, as a XAML-friendly freezable object, how a keyed window should be created. It holds
 * the window type, title, placement, data context or data-context type, and flags for multiple
 * instances and command propagation. Every setting is a dependency property with a registered
 * default, so a definition can be bound and styled like other WPF objects. Definitions compare
 * equal by Key alone, which is the value triggers and the windows operation manager use to refer
 * to a window.
 */
namespace WOP
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media.Animation;    

    public class WindowDefinition : Animatable, IEquatable<WindowDefinition>
    {
        /// <summary>
        /// These assignments store local values equal to the registered defaults. In WPF a local
        /// value outranks style setters, so a style cannot change Left, Top or
        /// WindowStartupLocation on a definition.
        /// </summary>
        public WindowDefinition()
        {
            Left = null; 
            Top = null;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        [Category("Behavior")]
        [Description("Get or sets the flag which determines this window definition can be used to open multiple window instances. In this case window should not be used as modal dialog.")]
        public bool MultipleInstances
        {
            get { return (bool)GetValue(MultipleInstancesProperty); }
            set { SetValue(MultipleInstancesProperty, value); }
        }

        /// <summary>
        /// Defaults to false, so a definition describes a single instance unless this is set.
        /// </summary>
        public static readonly DependencyProperty MultipleInstancesProperty =
           DependencyProperty.Register("MultipleInstances", typeof(bool), typeof(WindowDefinition),
           new UIPropertyMetadata(false)); 
                

        [Category("Behavior")]
        [Description("Get or sets the flag which determines if DialogCommands should be propagated to the created window. Default value is true.")]
        public bool PropagateCommands
        {
            get { return (bool)GetValue(PropagateCommandsProperty); }
            set { SetValue(PropagateCommandsProperty, value); }
        }

        /// <summary>
        /// Defaults to true, the only flag here that is on by default.
        /// </summary>
        public static readonly DependencyProperty PropagateCommandsProperty =
           DependencyProperty.Register("PropagateCommands", typeof(bool), typeof(WindowDefinition),
           new UIPropertyMetadata(true));

        
        [Description("Get or sets the created window title. When set overrides original window title.")]
        [Category("Common")]
        [Localizable(true)]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title", typeof(string), typeof(WindowDefinition),
           new UIPropertyMetadata(null));
        

        [Category("Common")]
        [Description("Get or sets the created window start up position. Default value is WindowStartupLocation.CenterOwner.")]
        public WindowStartupLocation WindowStartupLocation
        {
            get { return (WindowStartupLocation)GetValue(WindowStartupLocationProperty); }
            set { SetValue(WindowStartupLocationProperty, value); }
        }

        public static readonly DependencyProperty WindowStartupLocationProperty =
           DependencyProperty.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(WindowDefinition),
               new UIPropertyMetadata(WindowStartupLocation.CenterOwner));

        /// <summary>
        /// Nullable so that an unset position (null) can be told apart from a position of zero.
        /// </summary>
        [Description("Get or sets created window Top. This property is ignored if WindowStartupLocation value isn't set to System.Windows.WindowStartupLocation.Manual.")]
        [Category("Layout")]
        public double? Top
        {
            get { return (double?)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public static readonly DependencyProperty TopProperty =
           DependencyProperty.Register("Top", typeof(double?), typeof(WindowDefinition),
           new UIPropertyMetadata(null));        

        [Description("Get or sets created window Left. This property is ignored if WindowStartupLocation value isn't set to System.Windows.WindowStartupLocation.Manual.")]
        [Category("Layout")]
        public double? Left
        {
            get { return (double?)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        public static readonly DependencyProperty LeftProperty =
           DependencyProperty.Register("Left", typeof(double?), typeof(WindowDefinition),
           new UIPropertyMetadata(null));

        [Category("WOP")]
        [Description("Gets or sets actual window type. The default value is set by WindowDefinition.DefaultType property.")]
        public Type Type
        {
            get { return (Type)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Defaults to plain Window when no other type is given.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(Type), typeof(WindowDefinition),
                new UIPropertyMetadata(typeof(Window)));


        [Category("WOP")]
        [Description("Gets or sets unique window definition key. The key is used to handle the window in view model or in xaml. Better practice to specify key as constant in a static class.")]
        [Localizable(false)]
        public string Key
        {
            get { return (string)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        /// <summary>
        /// Null by default; Equals compares this value, so two definitions without a key are equal
        /// to each other.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
           DependencyProperty.Register("Key", typeof(string), typeof(WindowDefinition),
           new UIPropertyMetadata(null));        


        /// <summary>
        /// BindableAttribute is designer metadata only; it does not limit binding direction at
        /// runtime.
        /// </summary>
        [Bindable(true, BindingDirection.OneWay)]
        [Category("Common")]
        [Description("Get or sets window data context object which is normally the window view model.")]
        public object DataContext
        {
            get { return GetValue(DataContextProperty); }            
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property so it can be the target of a binding.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
           DependencyProperty.Register("DataContext", typeof(object), typeof(WindowDefinition),
           new UIPropertyMetadata(null));

        [Category("Common")]
        [Description("Get or sets window data context object type to construct. The specified type must have default constructor; Ignored when DataContext property is specified.  For multiple instance windows a new instance will be created for each window instance.")]
        public Type DataContextType
        {
            get { return (Type)GetValue(DataContextTypeProperty); }
            set { SetValue(DataContextTypeProperty, value); }
        }


        /// <summary>
        /// This class only stores DataContext and DataContextType; nothing here reads them.
        /// </summary>
        public static readonly DependencyProperty DataContextTypeProperty =
            DependencyProperty.Register("DataContextType", typeof(Type), typeof(WindowDefinition),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Freezable needs this factory to create the new instance that Clone and similar copies
        /// fill in. A subclass that does not override it clones as a plain WindowDefinition.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new WindowDefinition();
        }

        #region IEquatable<WindowDefinition> Members

        /// <summary>
        /// Only Key is compared, so definitions with the same key but different titles or types are
        /// equal; a null other is never equal.
        /// </summary>
        public bool Equals(WindowDefinition other)
        {
            return other != null && other.Key == Key;
        }

        #endregion
    }
}
