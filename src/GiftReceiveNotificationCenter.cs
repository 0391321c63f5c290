using System.Collections.Generic;

/// <summary>
///   If user has already recieved the gift, will not send the notification again
/// </summary>
/// <param name="notificationName"></param>
/// <param name="parameter"></param>
public delegate void GiftReceiveNotificationHandler (string notificationName, Dictionary<string, object> parameter = null);
