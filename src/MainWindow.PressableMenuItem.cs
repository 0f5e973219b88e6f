using System;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace ObdaZa;

/// <summary>Нативно на Avalonia: лента разделов с карточками и панель журнала под ней.</summary>
public partial class MainWindow : Window
{
    /// <summary>Пункт меню в стиле обычного MenuItem, который можно нажать через автоматизацию (Invoke поднимает Click).</summary>
    private sealed class PressableMenuItem : MenuItem
    {
        /// <summary>
        /// Reuses the stock MenuItem theme, so the subclass looks like any other menu item instead
        /// of having no style.
        /// </summary>
        protected override Type StyleKeyOverride => typeof(MenuItem);

        /// <summary>
        /// The default peer exposes no invoke pattern; this peer lets automation press the item.
        /// </summary>
        protected override global::Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
            => new Peer(this);

        private sealed class Peer(MenuItem owner)
            : Avalonia.Automation.Peers.MenuItemAutomationPeer(owner),
              Avalonia.Automation.Provider.IInvokeProvider
        {
            /// <summary>
            /// Raises Click directly, so handlers run as on a mouse press without the menu opening.
            /// </summary>
            public void Invoke() => Owner.RaiseEvent(new RoutedEventArgs(ClickEvent));
        }
    }
}
