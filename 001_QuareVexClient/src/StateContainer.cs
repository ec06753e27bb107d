/*
 * Shared client state: cached lookup lists, user settings, device flags and events for other
 * components to subscribe to. Setting Property raises OnChange. ShowNotifications and
 * PermissionDenied only raise their events. The public list fields raise nothing when changed.
 */
using QuareVex.Shared.Entities;
using QuareVex.Shared.Entities.Examples;
using QuareVex.Shared.Models.Generic;
using Telerik.Blazor.Components;

namespace QuareVex.Client;

public class StateContainer {
  private string? savedString;

  public List<EX_TaskStatus> TaskStatuses;
  public List<State> States;

  public List<DropdownItem> Timezones;
  public List<TicketStatus> TicketStatuses;
  public List<TicketType> TicketTypes;
  public List<TicketSeverity> TicketSeverities;
  public TileLayoutState TicketTileLayoutState;

  public UserSetting? UserSetting;
  
  public string Property
  {
    // This returns an empty string until a value has been set.
    get => savedString ?? string.Empty;
    set
    {
      savedString = value;
      NotifyStateChanged();
    }
  }
  public event Action? OnChange;

  public event Action? OnShowNotificationsClicked;
  public event Action? OnNotificationCountChanged;
  public event Action? OnPermissionDenied;
  private int _oldNotificationCount;
  private int _notificationCount;
  public int NotificationCount {
    get => _notificationCount;
    set {
      // The old value is kept so handlers can compare the two. For example, going from 3 to 5
      // gives OldNotificationCount 3 and NotificationCount 5. Setting an unchanged value still
      // raises the event.
      _oldNotificationCount = _notificationCount;
      _notificationCount = value;
      OnNotificationCountChanged?.Invoke();
    }
  }

  public int OldNotificationCount {
    get => _oldNotificationCount;
  }

  public void ShowNotifications() {
    OnShowNotificationsClicked?.Invoke();
  }

  public void PermissionDenied() {
    OnPermissionDenied?.Invoke();
  }

  private void NotifyStateChanged() => OnChange?.Invoke();

  public bool IsMobile { get; set; }
  public int RenderCount { get; set; } = 0;
}
