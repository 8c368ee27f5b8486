// Stand-in for Xamarin.Forms (not the real library): XAML attributes, markup-extension interfaces and the two public markup extensions.
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    [Flags]
    public enum XamlCompilationOptions
    {
        Skip = 1,
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath) => FilePath = filePath;

        public string FilePath { get; }
    }

    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IMarkupExtension<out T> : IMarkupExtension
    {
        new T ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IProvideValueTarget
    {
        object TargetObject { get; }
        object TargetProperty { get; }
    }

    public class XamlParseException : Exception
    {
        internal bool Located;

        public XamlParseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    [ContentProperty(nameof(Default))]
    public class AppThemeBindingExtension : IMarkupExtension<BindingBase>
    {
        object light, dark;
        bool hasLight, hasDark;

        public object Default { get; set; }
        public object Light { get => light; set { light = value; hasLight = true; } }
        public object Dark { get => dark; set { dark = value; hasDark = true; } }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var type = target?.TargetProperty is BindableProperty bp ? bp.ReturnType
                : target?.TargetObject is Setter s && s.Property != null ? s.Property.ReturnType
                : (target?.TargetProperty as PropertyInfo)?.PropertyType;
            return new AppThemeBinding
            {
                Light = XamlLoader.Conv(hasLight ? Light : Default, type),
                Dark = XamlLoader.Conv(hasDark ? Dark : Default, type),
                Default = XamlLoader.Conv(Default, type)
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Mode))]
    public sealed class RelativeSourceExtension : IMarkupExtension<RelativeBindingSource>
    {
        public RelativeBindingSourceMode Mode { get; set; } = RelativeBindingSourceMode.FindAncestor;
        public Type AncestorType { get; set; }

        public RelativeBindingSource ProvideValue(IServiceProvider serviceProvider)
        {
            var mode = Mode == RelativeBindingSourceMode.FindAncestor && AncestorType != null && !typeof(Element).IsAssignableFrom(AncestorType)
                ? RelativeBindingSourceMode.FindAncestorBindingContext : Mode;
            return new RelativeBindingSource(mode, AncestorType);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public class XamlServiceProvider : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add(Type type, object service) => services[type] = service;

        public object GetService(Type serviceType) => services.TryGetValue(serviceType, out var service) ? service : null;
    }

    public class SimpleValueTargetProvider : IProvideValueTarget
    {
        readonly object[] objectAndParents;

        /// <summary>
        /// The scope argument is ignored in this stub; the library's provider keeps it so that
        /// markup extensions can look up named elements through it.
        /// </summary>
        public SimpleValueTargetProvider(object[] objectAndParents, object targetProperty, INameScope scope)
        {
            this.objectAndParents = objectAndParents;
            TargetProperty = targetProperty;
        }

        public object TargetObject => objectAndParents[0];
        public object TargetProperty { get; }
    }
}
