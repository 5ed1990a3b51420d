/*
 * Holds inspector settings for logging, push notification registration, a sender ID and
 * persistence.
 */
using UnityEngine;
public class FuseAPI_Android : FuseAPI
{
    public bool logging;
    public bool registerForPushNotifications;
    public string GCM_SenderID = string.Empty;
    public bool persistent = true;
}
