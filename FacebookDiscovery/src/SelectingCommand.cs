namespace FacebookDiscovery {

    /// <summary>
    /// The placeholder of a command's InsertText that is selected once the command is inserted, so
    /// that typing replaces it. A struct, so every Command has one (not selecting by default).
    /// </summary>
    public struct SelectingCommand {
        public bool IsSelectingCommand;

        /// <summary>
        /// Offset within InsertText, which is put after the "/".
        /// </summary>
        public int SelectionStart;
        public int SelectionLength;
    }
}
