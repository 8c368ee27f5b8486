// Stand-in for Xamarin.Forms (not the real library): name scopes holding x:Name elements, and FindByName.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    /// <summary>
    /// Maps names to objects in one scope per bindable object; FindByName searches only the nearest
    /// scope up the Parent chain.
    /// </summary>
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        static readonly ConditionalWeakTable<BindableObject, INameScope> Scopes = new ConditionalWeakTable<BindableObject, INameScope>();
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public object FindByName(string name) => names.TryGetValue(name, out var element) ? element : null;

        public void RegisterName(string name, object scopedElement) => names.Add(name, scopedElement);

        public static INameScope GetNameScope(BindableObject bindable) => Scopes.TryGetValue(bindable, out var scope) ? scope : null;

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            Scopes.Remove(bindable);
            Scopes.Add(bindable, value);
        }
    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
                if (NameScope.GetNameScope(e) is INameScope scope)
                    return (T)scope.FindByName(name);
            return default;
        }
    }
}
