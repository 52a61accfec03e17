/*
 * On registration, finds the TimeshiftingTransform on the headset and on each hand's current
 * controller. It then switches all three on or off together, starting in the state given by
 * activateTimeshiftOnStart.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerTimeshiftSystem : PlayerSystem<PlayerTimeshiftSystem>
{
    private TimeshiftingTransform headTimeshiftTransform;
    private TimeshiftingTransform leftHandTimeshiftTransform;
    private TimeshiftingTransform rightHandTimeshiftTransform;
    public bool activateTimeshiftOnStart = true;

    public override void OnPlayerRegister()
    {
        // Each of the three objects must carry a TimeshiftingTransform, since SetPlayerTimeshift
        // calls them without null checks.
        headTimeshiftTransform = playerAvatar.HmdController.GetComponent<TimeshiftingTransform>();
        rightHandTimeshiftTransform = playerAvatar.RightController.CurrentController.GetComponent<TimeshiftingTransform>();
        leftHandTimeshiftTransform = playerAvatar.LeftController.CurrentController.GetComponent<TimeshiftingTransform>();
        SetPlayerTimeshift(activateTimeshiftOnStart);
    }

    /// <summary>
    /// Works only after OnPlayerRegister has filled the three fields.
    /// </summary>
    public void SetPlayerTimeshift(bool isActive)
    {
        if (isActive)
        {
            headTimeshiftTransform.Activate();
            rightHandTimeshiftTransform.Activate();
            leftHandTimeshiftTransform.Activate();
        }
        else
        {
            headTimeshiftTransform.Deactivate();
            rightHandTimeshiftTransform.Deactivate();
            leftHandTimeshiftTransform.Deactivate();
        }

    }

}
