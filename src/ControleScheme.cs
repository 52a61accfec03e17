/// <summary>
/// Two control schemes: classic hold, or pickup with the trigger.
/// </summary>
public enum ControleScheme
{
    ClassicHold,
    TriggerPickup,
}
