/// <summary>
/// Nine named rendering effect groups, plus All as value zero.
/// </summary>
public enum FogOverriderEffectData
{
	All,
	Fog,
	VrLoading,
	ClassicPass,
	Skybox,
	LocalAmbient,
	DynamicAmbient,
	VertexRipple,
	VertexFlag,
	Visibility
}
