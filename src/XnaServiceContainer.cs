using System;
using System.Collections.Generic;

namespace MideVan
{
	/// <summary>
	/// Simple service provider container.
	/// </summary>
    public sealed class XnaServiceContainer: IServiceProvider
    {
		private Dictionary<Type, object> m_services;

		/// <summary>
		/// Construct.
		/// </summary>
		public XnaServiceContainer()
		{
			m_services = new Dictionary<Type, object>();
		}

		/// <summary>
		/// Aggiunge un servizio generico.
		/// </summary>
		/// <typeparam name="T">Tipo del servizio.</typeparam>
		/// <param name="service">Riferimento al servizio.</param>
		public void AddService<T>(T service)
		{
			// Keyed by the compile-time type T, not the runtime type of the service; registering
			// the same T twice throws.
			m_services.Add(typeof(T), service);
		}

		/// <summary>
		/// Ottiene un servizio generico.
		/// </summary>
		/// <param name="serviceType">Tipo del servizio.</param>
		/// <returns>Riferimento al servizio.</returns>
		public object GetService(Type serviceType)
		{
			object service;
			// An unregistered type gives null instead of throwing.
			m_services.TryGetValue(serviceType, out service);
			return service;
		}
    }
}
