using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CompiledAvaloniaXaml {
    public partial class dc {
        // The style file names no XML namespaces of its own, so its namespace table is empty.
        public sealed class dg : IAvaloniaXamlIlXmlNamespaceInfoProvider {
            public static readonly dg Singleton = new();
            public IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces { get; } = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
        }

        private static class XamlClosure_2 {
            // Text on the accent fills ("act" buttons): plain white.
            public static object Build_1(IServiceProvider prov) {
                return new SolidColorBrush { Color = Color.FromUInt32(4294967295u) };
            }
        }

        // Nested, so that ur finds these before the compiler's own top-level helpers of App.axaml.
        private static class XamlIlHelpers {
            // The property a setter's value is provided for.
            public static object uq() => typeof(Setter).GetProperty(nameof(Setter.Value))!;
        }

        private static class XamlIlContext {
            /// <summary>What markup extensions ask of the style file while ur builds it: the parent stack, the root,
            /// the target, the file's address, its name scope and the static providers.</summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            public sealed class Context<TTarget> : IServiceProvider, IAvaloniaXamlIlParentStackProvider, IRootObjectProvider, IProvideValueTarget, IUriContext {
                private readonly IServiceProvider? _services;
                private readonly object[] _static;
                private readonly List<object> _parents = new();

                public Context(IServiceProvider? services, object[] staticProviders, string baseUri) {
                    _services = services;
                    _static = staticProviders;
                    BaseUri = new Uri(baseUri);
                }

                public TTarget? RootObject { get; set; }
                public object? IntermediateRoot { get; set; }
                public object? ProvideTargetProperty { get; set; }
                public INameScope AvaloniaNameScope { get; } = new NameScope();
                public Uri BaseUri { get; set; }

                public void PushParent(object parent) => _parents.Add(parent);
                public void PopParent() => _parents.RemoveAt(_parents.Count - 1);

                // The nearest parent comes first.
                public IEnumerable<object> Parents => Enumerable.Reverse(_parents);
                object IRootObjectProvider.RootObject => RootObject!;
                object IRootObjectProvider.IntermediateRootObject => IntermediateRoot ?? RootObject!;
                object IProvideValueTarget.TargetObject => _parents[^1];
                object IProvideValueTarget.TargetProperty => ProvideTargetProperty!;

                public object? GetService(Type serviceType) {
                    if (serviceType == typeof(INameScope)) return AvaloniaNameScope;
                    if (serviceType.IsInstanceOfType(this)) return this;
                    return _static.FirstOrDefault(serviceType.IsInstanceOfType) ?? _services?.GetService(serviceType);
                }
            }
        }
    }
}
