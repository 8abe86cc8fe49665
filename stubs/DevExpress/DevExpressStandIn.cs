// Compile-only stand-in for the DevExpress WPF suite (DevExpress.Mvvm, DevExpress.Xpf.Core,
// DevExpress.Xpf.WindowsUI), a commercial library that no registry here serves: the types, members and
// XAML namespaces that the PC Service Tool uses, so that it builds off Windows. WPF does not run
// here, so nothing in it does the suite's work; on Windows the real packages take its place.
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/windowsui", "DevExpress.Xpf.WindowsUI")]

namespace DevExpress
{
    /// <summary>
    /// Real DevExpress members do their work here. Every stub member that ends in NotHere throws
    /// PlatformNotSupportedException instead.
    /// </summary>
    internal static class StandIn
    {
        internal static Exception NotHere() => new PlatformNotSupportedException("Compile-only stand-in of the DevExpress WPF suite");
    }
}

namespace DevExpress.Mvvm
{
    public interface IDispatcherService
    {
        void Invoke(Action action);
        Task BeginInvoke(Action action);
    }

    public interface ICurrentWindowService
    {
        void Show();
        void SetWindowState(WindowState state);
        void Activate();
    }

    public interface IMessageBoxService
    {
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    public abstract class ViewModelBase
    {
        /// <summary>
        /// The real ViewModelBase returns the service registered for its view. This stub throws
        /// instead.
        /// </summary>
        protected T GetService<T>() where T : class => throw StandIn.NotHere();
    }
}

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class POCOViewModelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class AsyncCommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DependsOnPropertiesAttribute : Attribute
    {
        public DependsOnPropertiesAttribute(params string[] properties) { }
    }
}

namespace DevExpress.Mvvm.POCO
{
    public static class ViewModelSource
    {
        /// <summary>
        /// DevExpress builds a generated POCO subclass from the constructor expression. This stub
        /// throws instead of creating anything.
        /// </summary>
        public static T Create<T>(Expression<Func<T>> constructorExpression) => throw StandIn.NotHere();
    }

    public static class POCOViewModelExtensions
    {
        public static T GetService<T>(this object viewModel) where T : class => throw StandIn.NotHere();

        public static T GetParentViewModel<T>(this object viewModel) where T : class => throw StandIn.NotHere();

        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression) => throw StandIn.NotHere();
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : DependencyObject { }

    public class BehaviorCollection : Collection<Behavior> { }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

        /// <summary>
        /// The real call returns the element's behavior collection. This stub throws.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject element) => throw StandIn.NotHere();
    }
}

namespace DevExpress.Mvvm.UI
{
    using DevExpress.Mvvm.UI.Interactivity;

    /// <summary>
    /// Only EventName and Command are stored. The real behavior subscribes to the named event and
    /// runs the command when it fires.
    /// </summary>
    public class EventToCommand : Behavior
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(EventToCommand));

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    public class DispatcherService : Behavior { }

    public class CurrentWindowService : Behavior { }

    public static class ViewModelExtensions
    {
        public static readonly DependencyProperty ParentViewModelProperty =
            DependencyProperty.RegisterAttached("ParentViewModel", typeof(object), typeof(ViewModelExtensions));

        public static object GetParentViewModel(DependencyObject element) => element.GetValue(ParentViewModelProperty);

        public static void SetParentViewModel(DependencyObject element, object value) => element.SetValue(ParentViewModelProperty, value);
    }

    [MarkupExtensionReturnType(typeof(object))]
    public class ViewModelSourceExtension : MarkupExtension
    {
        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider) => throw StandIn.NotHere();
    }
}

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window { }

    public class DXMessageBoxService : DevExpress.Mvvm.UI.Interactivity.Behavior { }

    public class NotifyIconService : DevExpress.Mvvm.UI.Interactivity.Behavior
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(NotifyIconService));

        public static readonly DependencyProperty LeftClickCommandProperty =
            DependencyProperty.Register(nameof(LeftClickCommand), typeof(ICommand), typeof(NotifyIconService));

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ICommand LeftClickCommand
        {
            get => (ICommand)GetValue(LeftClickCommandProperty);
            set => SetValue(LeftClickCommandProperty, value);
        }
    }

    /// <summary>
    /// The real class shows and closes a splash window. Both calls throw here.
    /// </summary>
    public static class DXSplashScreen
    {
        public static void Show<T>() => throw StandIn.NotHere();

        public static void Close() => throw StandIn.NotHere();
    }
}

namespace DevExpress.Xpf.WindowsUI.Navigation
{
    public class NavigationEventArgs : EventArgs { }
}

namespace DevExpress.Xpf.WindowsUI
{
    using DevExpress.Xpf.WindowsUI.Navigation;

    public class NavigationFrame : ContentControl { }

    public class HamburgerMenu : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(HamburgerMenu));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(HamburgerMenu));

        public static readonly DependencyProperty NavigationTargetProperty =
            DependencyProperty.Register(nameof(NavigationTarget), typeof(object), typeof(HamburgerMenu));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public object NavigationTarget
        {
            get => GetValue(NavigationTargetProperty);
            set => SetValue(NavigationTargetProperty, value);
        }
    }

    public class HamburgerMenuNavigationButton : ContentControl
    {
        public static readonly DependencyProperty NavigationTargetTypeNameProperty =
            DependencyProperty.Register(nameof(NavigationTargetTypeName), typeof(string), typeof(HamburgerMenuNavigationButton));

        public string NavigationTargetTypeName
        {
            get => (string)GetValue(NavigationTargetTypeNameProperty);
            set => SetValue(NavigationTargetTypeNameProperty, value);
        }
    }

    public class NavigationPage : UserControl
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
    }

    public static class WinUIMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => throw StandIn.NotHere();
    }
}
