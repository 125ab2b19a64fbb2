/*
 * Keeps one process-wide registry of slash commands and sends typed text to the commands it names.
 * A leading "/" marks a command, and the first space splits the name from its parameter. Names
 * match with case ignored and surrounding spaces trimmed. Each match fires the static
 * CommandRaised event and then the command's own RaiseRaised. Registering by text fields and
 * Deregister both fire CommandListChanged, but Register(Command) does not.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FacebookDiscovery {
    

    public static class Commands {
        /// <summary>
        /// All callers share this list, and RegisteredCommands hands out the list itself rather
        /// than a copy.
        /// </summary>
        private static readonly List<Command> _registeredCommands = new List<Command>();

        public delegate void CommandRaisedHandler(object sender, Command c, string param);
        public static event CommandRaisedHandler CommandRaised;

        public delegate void CommandListChangedHandler();
        public static event CommandListChangedHandler CommandListChanged;

        public static void Register(Command c) {
            // Contains screens out a command that is already in the list, using the default
            // equality comparer.
            if(!_registeredCommands.Contains(c))
                _registeredCommands.Add(c);
        }

        public static IEnumerable<Command> RegisteredCommands {
            get {
                return _registeredCommands;
            }
        }

        public static Command Register(string commandText, string insertText, string description, CommandCategories category) {
            Command c = new Command();
            c.CommandText = commandText;
            c.InsertText = insertText;
            c.Description = description;
            c.Category = category;
            _registeredCommands.Add(c);
            if (CommandListChanged != null)
                CommandListChanged();

            return c;
        }

        public static void Deregister(Command c) {
            if (_registeredCommands.Contains(c))
                _registeredCommands.Remove(c);

            // Listeners are told even when c was never registered.
            if (CommandListChanged != null)
                CommandListChanged();
        }

        public static bool IsCommand(string commandText) {
            if (string.IsNullOrEmpty(commandText))
                return false;

            if (!commandText.StartsWith("/"))
                return false;

            
            // For example, "/Find cats" becomes "Find cats" and then "Find" before it is compared.
            commandText = commandText.Substring(1);
            if (commandText.Contains(" "))
                commandText = commandText.Substring(0, commandText.IndexOf(' '));

            foreach (Command c in _registeredCommands)
                if (c.CommandText.ToLower().Trim() == commandText.ToLower().Trim()) 
                    return true;

            return false;
        }

        public static void RaiseCommand(object sender, string commandAndParam) {
            if (string.IsNullOrEmpty(commandAndParam))
                return;

            if (!IsCommand(commandAndParam))
                return;

            if (!commandAndParam.StartsWith("/"))
                return;

            // Only the first space splits the text, so "/say hi there" gives the command "/say"
            // and the parameter "hi there".
            if (commandAndParam.Contains(" ")) {
                string commandText = commandAndParam.Substring(0, commandAndParam.IndexOf(' '));
                string param = commandAndParam.Substring(commandAndParam.IndexOf(' ') + 1);
                RaiseCommand(sender, commandText, param);
            } else {
                RaiseCommand(sender, commandAndParam, string.Empty);
            }



        }

        public static void RaiseCommand(object sender, string commandText, string param) {


            if (!IsCommand(commandText))
                return;

            // With no subscriber, nothing fires, not even the command's own RaiseRaised.
            if (CommandRaised == null)
                return;

            if (!commandText.StartsWith("/"))
                return;

            // IsCommand matched the name without its slash, so the stored names are compared the
            // same way here.
            commandText = commandText.Substring(1);

            // Every matching entry is raised, so a name registered twice fires twice.
            foreach (Command c in _registeredCommands) {
                if (c.CommandText.ToLower().Trim() == commandText.ToLower().Trim()) {
                    CommandRaised(sender, c, param);
                    c.RaiseRaised(sender, param);                
                }
            }

        }
    }
}
