/*
 * A Trigger subclass with no members, which AimWatcher activates and deactivates by raycast.
 */
using UnityEngine;
public class AimTrigger : Trigger {
}
