namespace FacebookDiscovery {
	#region Using Directives


	#endregion

	/// <summary>Defines the categories for every command</summary>
	public enum CommandCategories
		{
		General,
		Notifications,
		Conversation,
		Status
		}
}
