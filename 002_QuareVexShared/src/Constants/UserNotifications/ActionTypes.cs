namespace QuareVex.Shared.Constants.UserNotifications
{
    /// <summary>
    /// Denotes which module or entity type caused the notification to be sent
    /// </summary>
    public static class ActionTypes
    {
        /// <summary>
        /// The value doubles as the label for the notification source, so renaming it changes what
        /// gets matched.
        /// </summary>
        public const string Projects = "Projects";
        public const string Clients = "Clients";
        public const string Invoices = "Invoices";
        public const string Tickets = "Tickets";
    }
}
