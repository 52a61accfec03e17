/// <summary>
/// How a prototype enemy acts once aware: a gunman closes in and shoots, an idle one stays put.
/// </summary>
public enum SimpleAIBehaviourType
{
	Gunman,
	Idle,
}
