/*
 * Wraps shortcut bindings from hosted apps in handles that a shared keyboard shortcut service can
 * fire, and tracks them so they can be removed one at a time or all together on dispose. Each
 * handle's scope check combines a boundary check with the binding's own enabled flag. Firing a
 * handle does not run the binding directly but queues it on a sync runner, and errors are logged
 * rather than thrown. A dictionary keyed by binding links each registration to its handle so that
 * unregistering can find it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using RalneRa.XLL.Logging;

namespace RalneRa.XLL
{
	using Thingie.WPF.KeyboardShortcuts;

	internal sealed class AppShortcutService : MBRO, IShortcutService
	{
		private readonly RalneRa.Apps.Contract.IRalneRaLogger logger;
		private ShortcutService mainShortcutService;
		private readonly IBoundaryChecker boundaryChecker;
		private readonly ISyncRunner proxyInteractionRunner;

		/// <summary>
		/// Always reports that it can execute, so whether it fires depends only on the scope
		/// delegate. That delegate is called again on every check, so a change to the enabled flag
		/// takes effect without registering again.
		/// </summary>
		private class RelayShortcutHandle : ShortcutHandle
		{
			private readonly Action action;
			private readonly Func<bool> isInScope;

			public RelayShortcutHandle(string name, Key key, ModifierKeys modifierKeys, Action action, Func<bool> isInScope)
				: base(name, key, modifierKeys)
			{
				this.action = action;
				this.isInScope = isInScope;
			}

			public override bool CanExecute()
			{
				return true;
			}

			public override void Execute()
			{
				action();
			}

			public override bool IsInScope()
			{
				return isInScope();
			}
		}

		/// <summary>
		/// Holds one handle per binding; its keys are what Shortcuts exposes, as a live view rather
		/// than a copy.
		/// </summary>
		private Dictionary<ShortcutBindingBase, RelayShortcutHandle> myShortcuts = new Dictionary<ShortcutBindingBase, RelayShortcutHandle>();

		public AppShortcutService(ShortcutService mainShortcutService, IBoundaryChecker boundaryChecker,
			ISyncRunner proxyInteractionRunner, BackgroundLogManager runtimeLogManager)
		{
			this.mainShortcutService = mainShortcutService;
			this.boundaryChecker = boundaryChecker;
			this.proxyInteractionRunner = proxyInteractionRunner;
			logger = runtimeLogManager.GetLogger("AppShortcutService");
		}

		public void RegisterShortcut(ShortcutBindingBase binding)
		{
			// The handle's action only queues the binding's work on the runtime runner and
			// returns, so the shortcut service's thread never runs app code itself.
			var handle = new RelayShortcutHandle(binding.Name, binding.Key, binding.ModifierKeys, () =>
			{
				//Prefer to not execute shortcuts directly on the thread that the shortcut service is running.
				//Because the shortcut service mived to the UI thread, while our shortcuts should be on the runtime thread.
				proxyInteractionRunner.Enqueue(() =>
				{
					try
					{
						binding.Execute();
					}
					catch (Exception e)
					{
						logger.Error($"Error while executing shortcut named '{binding.Name}'", e);
					}
				}, false);
			},
			() => boundaryChecker.IsInScope && binding.IsEnabled);

			// The dictionary is filled first, so a binding registered twice throws here before a
			// second handle reaches the shared service.
			myShortcuts.Add(binding, handle);
			mainShortcutService.AddShortcut(handle);
		}

		public void UnregisterShortcut(ShortcutBindingBase binding)
		{
			// A binding that was never registered, or was already removed, is ignored, so
			// unregistering twice has no effect.
			if (myShortcuts.TryGetValue(binding, out RelayShortcutHandle h))
			{
				myShortcuts.Remove(binding);
				mainShortcutService.RemoveShortcut(h);
			}
		}

		public IEnumerable<ShortcutBindingBase> Shortcuts
		{
			get { return myShortcuts.Keys; }
		}

		protected override void Dispose(bool disposing)
		{
			// Removes every handle this instance added from the shared service, which lives on
			// after it, so these shortcuts stop firing once this instance is disposed.
			myShortcuts.Values.ForEach(h => mainShortcutService.RemoveShortcut(h));
			myShortcuts.Clear();
			base.Dispose(disposing);
		}

		[Obsolete("This method kept for backwards compatibility of existing RalneRa apps that use shortcuts " +
		          "(so older versions of these apps still run on the current version of the runtime). " +
		          "This can be removed after a while, e.g. late 2023, especially if all apps are already updated till then.")]
		public void RegisterShortcut(ShortcutBinding shortcutBinding)
		{
			// The cast to the base type makes the call bind to the current overload rather than
			// back to this one.
			this.RegisterShortcut((ShortcutBindingBase)shortcutBinding);
		}

		[Obsolete("This method kept for backwards compatibility of existing RalneRa apps that use shortcuts " +
		          "(so older versions of these apps still run on the current version of the runtime). " +
		          "This can be removed after a while, e.g. late 2023, especially if all apps are already updated till then.")]
		public void UnregisterShortcut(ShortcutBinding shortcutBinding)
		{
			this.UnregisterShortcut((ShortcutBindingBase)shortcutBinding);
		}
	}
}
