/// <summary>
/// Body parts an aim can target: the head, the torso, or either hand.
/// </summary>
public enum AimTargetBodyPart
{
	Head,
	Torso,
	LeftHand,
	RightHand
}
