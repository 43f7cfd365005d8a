/*
 * A Unity lifetime manager that caches one instance per key. The key is read from the supplied
 * getter on every get, set and remove, so the container reuses an instance only while the getter
 * returns the same key.
 */
namespace RalneRa.Apps.Tools
{
    using Unity;
    using Unity.Lifetime;
    using System;
	using System.Collections.Generic;

    // Based on https://github.com/unitycontainer/unity/wiki/Custom-Lifetime-Manager
	public class CustomKeyLifetimeManager<T> : LifetimeManager, ITypeLifetimeManager, IFactoryLifetimeManager
	{
		private readonly Func<T> keyGetter;
		private readonly Dictionary<T, object> _values = new Dictionary<T, object>();

		public CustomKeyLifetimeManager(Func<T> keyGetter) => this.keyGetter = keyGetter;

		public override object GetValue(ILifetimeContainer container)
		{
			var key = this.keyGetter();
			// NoValue tells the container nothing is cached for this key. The container then
			// builds an instance and stores it through SetValue under the key current at that
			// moment.
			return _values.ContainsKey(key) ? _values[key] : NoValue;
		}

		public override void RemoveValue(ILifetimeContainer container)
		{
			var key = this.keyGetter();
			_values.Remove(key);
		}

		public override void SetValue(object newValue, ILifetimeContainer container)
		{
			var key = this.keyGetter();
			_values[key] = newValue;
		}

		/// <summary>
		/// Returning this instead of a fresh manager means registrations built from it share one
		/// dictionary.
		/// </summary>
		protected override LifetimeManager OnCreateLifetimeManager() => this;
	}
}
