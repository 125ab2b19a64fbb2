namespace FacebookDiscovery {

    /// <summary>
    /// One slash command, typed in a conversation as "/" + CommandText; registered through
    /// Commands, which raises it.
    /// </summary>
    public class Command {

        /// <summary>
        /// The command's name without the leading "/", e.g. "im".
        /// </summary>
        public string CommandText { get; set; }

        /// <summary>
        /// The text put in the input box after the "/" when the command is picked from the menu.
        /// </summary>
        public string InsertText { get; set; }

        /// <summary>
        /// Shown as the menu item's tooltip.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The menu the command is listed under.
        /// </summary>
        public CommandCategories Category { get; set; }

        /// <summary>
        /// The part of InsertText to select after inserting it; a command that never sets it
        /// selects nothing, because IsSelectingCommand is then false.
        /// </summary>
        public SelectingCommand SelectingData { get; set; }

        /// <summary>
        /// Raised for this command only, after the shared Commands.CommandRaised.
        /// </summary>
        public event Commands.CommandRaisedHandler Raised;

        public void RaiseRaised(object sender, string param) {
            if (Raised != null)
                Raised(sender, this, param);
        }
    }
}
