/*
 * Registers an "im" command that opens a chat window with the first online contact whose name
 * contains the typed text, using the client handed in by the plugin manager.
 */
using FacebookDiscovery.Facebook;
using FacebookDiscovery.IMWindows;

namespace FacebookDiscovery.Plugins
{
	public class SmartIMCommand : IFBDPlugin
	{
		private FacebookClient _facebookClient;

		#region IFBDPlugin Members

		public void Load()
		{
			Command smartIMCommand = new Command();
			smartIMCommand.Category = CommandCategories.Conversation;
			smartIMCommand.CommandText = "im";
			smartIMCommand.Description = "Start a conversation using part of a friends name";
			smartIMCommand.InsertText = "im <name>";
			smartIMCommand.Raised += new Commands.CommandRaisedHandler(smartIMCommand_Raised);
			SelectingCommand si = new SelectingCommand();
			si.IsSelectingCommand = true;
			// Selects the "<name>" placeholder in "im <name>", which starts at index 3 and is 6
			// characters long.
			si.SelectionStart = 3;
			si.SelectionLength = 6;
			smartIMCommand.SelectingData = si;
			Commands.Register(smartIMCommand);
		}

		void smartIMCommand_Raised(object sender, Command c, string param)
		{
			// The command does nothing until a client is set, or after it is released.
			if (_facebookClient == null) return;

			foreach (Contact contact in _facebookClient.Contacts.ContactList)
			{
				// Matching ignores case and surrounding spaces: a parameter of " bob " matches
				// "Bobby Smith". A blank parameter matches any online contact. The break opens
				// only the first match in list order.
				if (contact.Status != ContactStatus.Offline
					&& contact.Name.ToLower().Contains(param.Trim().ToLower()))
				{
					IMWindow imw = IMWindowManager.CreateIMWindow(contact);
					IMWindowManager.ShowOpenIMWindow(imw);
					break;
				}
			}
		}

		public FacebookClient FacebookClient
		{
			set { _facebookClient = value; }
		}

		public void ReleaseFacebookClient()
		{
			_facebookClient = null;
		}

		#endregion
	}
}
