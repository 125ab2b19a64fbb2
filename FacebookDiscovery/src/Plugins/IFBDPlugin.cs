namespace FacebookDiscovery.Plugins {
	#region Using Directives

	using System.Windows.Forms;
	using FacebookDiscovery.Facebook;

	#endregion

	/// <summary>Defines a class for every plugin</summary>
	public interface IFBDPlugin
		{


		FacebookClient FacebookClient {
			set;
			}


                /// <summary>
                /// Loads the plugin.
                /// </summary>
                void Load();

                /// <summary>
                /// If the plugin has a custom facebook client, dispose it.
                /// </summary>
                void ReleaseFacebookClient();
                }
        }
