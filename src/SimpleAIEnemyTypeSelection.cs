/// <summary>
/// What a prototype enemy is; a civilian carries no weapon.
/// </summary>
public enum SimpleAIEnemyTypeSelection
{
	Enemy,
	Civilian,
}
