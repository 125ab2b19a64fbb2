/*
 * Keeps the static list of plugins and gives each one the current Facebook client, whichever of
 * Load and the Client setter runs first.
 */
using System.Collections.Generic;
using FacebookDiscovery.Facebook;

namespace FacebookDiscovery.Plugins
{
	public static class PluginManager
	{
		private static readonly List<IFBDPlugin> _loadedPlugins = new List<IFBDPlugin>();
		private static FacebookClient _client = null;

		internal static void Load()
		{
			_loadedPlugins.Add(new SmartIMCommand());

			foreach (IFBDPlugin plugin in _loadedPlugins)
			{
				plugin.Load();

				// This covers a client that was set before Load ran, because the setter only
				// reaches plugins already in the list.
				if (_client != null) plugin.FacebookClient = _client;
			}
		}

		internal static FacebookClient Client
		{
			set
			{
				_client = value;
				foreach (IFBDPlugin plugin in _loadedPlugins)
				{
					if (value != null) plugin.FacebookClient = value;
					else plugin.ReleaseFacebookClient();
				}
			}
		}

	}
}
