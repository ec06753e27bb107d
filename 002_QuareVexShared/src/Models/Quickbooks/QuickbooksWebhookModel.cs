/*
 * Models a QuickBooks webhook payload as a nested shape: a list of notifications, each with a
 * realm id and a change event that lists the changed entities.
 */
namespace QuareVex.Shared.Models.Quickbooks;

public class QuickbooksWebhookModel {
    public List<QbEventNotification> eventNotifications { get; set; }
}

public class QbEventNotification {
    public string realmId { get; set; }
    public QbDataChangeEvent dataChangeEvent { get; set; }
}

public class QbDataChangeEvent {
    public List<QbEntity> entities { get; set; }
}

public class QbEntity {
    public string name { get; set; }
    public string id { get; set; }
    public string operation { get; set; }
    /// <summary>
    /// Not nullable, so a payload that leaves it out ends up with DateTime's default value.
    /// </summary>
    public DateTime lastUpdated { get; set; }
}
